using UnityEngine;
using Xunit;

// The campaign's scripted battles: the first tutorial (Chap1_10_GP) played through with the mouse as its texts ask
// (StartTests runs every level's game flow).
[Collection("Engine")]
public class TutorialTests
{
    // Drags the first item of the units bar to a cell of the battle field.
    private static void DragFromUnitsBar(GridCell cell)
    {
        Vector2 target = Play.OnScreen(Level.TheLevel.Camera, cell.WorldPosition);
        // (94, 636) is the units bar's first item, the same point clicked at the trading post
        // step.
        Play.Drag(94, 636, target.x, target.y);
        Host.RunFrames(5);
    }

    [Fact]
    public void TheFirstTutorialAdvancesOnlyWhenThePlayerDoesWhatItsTextsAsk()
    {
        Play.Start("Chap1_10_GP");
        Host.RunFrame();
        string skip = Play.Text(LocalizedStringID.Taptoskip);
        // Both cutscene texts are shown as one text, joined by a newline.
        Assert.True(Play.RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.GP_10_Cutscene_01) + "\n" + Play.Text(LocalizedStringID.GP_10_Cutscene_02)), 1200));
        Assert.True(Play.RunUntil(() => Play.Shows(skip), 300));
        Play.ClickText(skip);

        // A trading post in the units bar, to build in the camp: nothing moves on until it is
        string tradingPost = Play.Text(LocalizedStringID.GP_05_Tuto_06);
        Assert.True(Play.RunUntil(() => Play.Shows(tradingPost), 600));
        // 600 idle frames: the text must still show, since the flow waits for the build.
        Host.RunFrames(600);
        Assert.True(Play.Shows(tradingPost));
        Play.Click(94, 636, 5);
        BattleField battleField = Level.TheLevel.BattleField;
        // A cell of the left camp, where the trading post may go.
        DragFromUnitsBar(battleField.GetGridCell(2, 0));
        Play.Click(788, 622, 5);    // accept the place
        string selectIt = Play.Text(LocalizedStringID.GP_05_Tuto_09);
        Assert.True(Play.RunUntil(() => Play.Shows(selectIt), 120));
        // Still asking after 300 frames: the flow waits for the selection.
        Host.RunFrames(300);
        Assert.True(Play.Shows(selectIt));

        // Selected, it recruits ronin; once they are ready they go to the indicated cells only
        BuildingUnit market = battleField.GetBuildings(UnitType.Market, Side.Left)[0];
        Play.ClickOn(Level.TheLevel.Camera, market.Position, 5);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.GP_05_Tuto_10)));
        Play.Click(536, 166, 5);    // the ronin in the market's bar
        string deploy = Play.Text(LocalizedStringID.GP_05_Tuto_02);
        Assert.True(Play.RunUntil(() => Play.Shows(deploy), 1200));
        DragFromUnitsBar(battleField.GetGridCell(4, 4));
        // A cell other than the indicated one deploys nothing, and the request stays up.
        Assert.False(battleField.ContainsUnit(UnitType.Ronin));
        Assert.True(Play.Shows(deploy));
        DragFromUnitsBar(battleField.GetGridCell("HexTag1"));
        Assert.True(battleField.ContainsUnit(UnitType.Ronin));

        // Then the flow tells what comes next, and the battle is the player's
        Assert.True(Play.RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.Chap1_10_GP_02)), 600));
        Assert.True(Play.RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.GP_05_Tuto_13)), 1200));
        Play.AssertNoException();
    }
}
