using System;
using UnityEngine;
using Xunit;

// The campaign's scripted battles: the player's battle scenes run each level's game flow, and the first tutorial
// (Chap1_10_GP) is played through with the mouse as its texts ask.
[Collection("Engine")]
public class TutorialTests
{
    // Runs frames until `condition` holds, at most `maxFrames`; false if it never did.
    private static bool RunUntil(Func<bool> condition, int maxFrames)
    {
        for (int frame = 0; frame < maxFrames && !condition(); ++frame)
        {
            Host.RunFrame();
        }
        return condition();
    }

    // Where the main camera shows a world position, in GUI pixels (origin top-left).
    private static Vector2 OnScreen(Vector3 worldPosition)
    {
        Vector3 screen = Level.TheLevel.Camera.WorldToScreenPoint(worldPosition);
        return new Vector2(screen.x, Screen.height - screen.y);
    }

    // Drags the first item of the units bar to a cell of the battle field.
    private static void DragFromUnitsBar(GridCell cell)
    {
        Vector2 target = OnScreen(cell.WorldPosition);
        Play.Drag(566, 636, target.x, target.y);
        Host.RunFrames(5);
    }

    [Fact]
    public void TheFirstTutorialAdvancesOnlyWhenThePlayerDoesWhatItsTextsAsk()
    {
        Play.Start("Chap1_10_GP");
        Host.RunFrame();
        string skip = Play.Text(LocalizedStringID.Taptoskip);
        Assert.True(RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.GP_10_Cutscene_01) + "\n" + Play.Text(LocalizedStringID.GP_10_Cutscene_02)), 1200));
        Assert.True(RunUntil(() => Play.Shows(skip), 300));
        GameFlowTests.ClickText(skip);

        // A trading post in the units bar, to build in the camp: nothing moves on until it is
        string tradingPost = Play.Text(LocalizedStringID.GP_05_Tuto_06);
        Assert.True(RunUntil(() => Play.Shows(tradingPost), 600));
        Host.RunFrames(600);
        Assert.True(Play.Shows(tradingPost));
        Play.Click(566, 636, 5);
        BattleField battleField = Level.TheLevel.BattleField;
        DragFromUnitsBar(battleField.GetGridCell(2, 0));
        Play.Click(788, 622, 5);    // accept the place
        string selectIt = Play.Text(LocalizedStringID.GP_05_Tuto_09);
        Assert.True(RunUntil(() => Play.Shows(selectIt), 120));
        Host.RunFrames(300);
        Assert.True(Play.Shows(selectIt));

        // Selected, it recruits ronin; once they are ready they go to the indicated cells only
        BuildingUnit market = battleField.GetBuildings(UnitType.Market, Side.Left)[0];
        Vector2 marketOnScreen = OnScreen(market.Position);
        Play.Click(marketOnScreen.x, marketOnScreen.y, 5);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.GP_05_Tuto_10)));
        Play.Click(536, 166, 5);    // the ronin in the market's bar
        string deploy = Play.Text(LocalizedStringID.GP_05_Tuto_02);
        Assert.True(RunUntil(() => Play.Shows(deploy), 1200));
        DragFromUnitsBar(battleField.GetGridCell(4, 4));
        Assert.False(battleField.ContainsUnit(UnitType.Ronin));
        Assert.True(Play.Shows(deploy));
        DragFromUnitsBar(battleField.GetGridCell("HexTag1"));
        Assert.True(battleField.ContainsUnit(UnitType.Ronin));

        // Then the flow tells what comes next, and the battle is the player's
        Assert.True(RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.Chap1_10_GP_02)), 600));
        Assert.True(RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.GP_05_Tuto_13)), 1200));
        Play.AssertNoException();
    }

    [Fact]
    public void EveryCampaignAndSkirmishBattleRunsItsGameFlowWithoutAnException()
    {
        foreach (LevelBase.LevelDescription level in LevelBase.LevelDescriptions)
        {
            if (level.IsGameplayLevel && !level.IsMultiplayer)
            {
                Play.Start(level.FileName);
                Host.RunFrames(300);
                Assert.True(Level.TheLevel.GetComponent<GameFlowDescription>() != null, level.FileName);
                Play.AssertNoException();
            }
        }
    }

    [Fact]
    public void CameraLimitsSetByTheGameFlowLetTheCameraScrollPastTheLevelsOwn()
    {
        GameFlowTests.StartLevelFlow(new ScrollScreenCommand(39, 1), new WaitCommand(2), new CameraLimitsCommand(-11.3f, 39),
                                     new ScrollScreenCommand(39, 1), new WaitCommand(100));
        Host.RunFrames(100);
        Assert.Equal(Level.TheLevel.CameraMaximumX, Level.TheLevel.Camera.transform.position.x, 1);
        Host.RunFrames(120);
        Assert.Equal(39f, Level.TheLevel.Camera.transform.position.x, 1);
    }
}
