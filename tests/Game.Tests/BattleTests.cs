using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Battles played from the player's battle scenes with clicks and drags: the headquarters builds a trading post,
// the trading post hires ronin, the ronin are deployed from the units bar.
[Collection("Engine")]
public class BattleTests
{
    private const string Skirmish = "Sk_01_Village";
    private const string ExperienceLevel = "Chap1_401_SD";

    // Where the scene's layout puts things on a 1024x768 screen: the first button of a selected building's bar (the
    // headquarters' trading post), the trading post's heimin and ronin, the first and fifth of the units bar's eight
    // slots, the OK of a building placement, and grid cells.
    private static readonly Vector2 FirstBuildButton = new Vector2(412, 166);
    /// <summary>
    /// The bar's buttons are 50 pixels apart: 412, 462, 512.
    /// </summary>
    private static readonly Vector2 HeiminBuildButton = new Vector2(462, 166);
    private static readonly Vector2 RoninBuildButton = new Vector2(512, 166);
    private static readonly Vector2 FirstSlot = new Vector2(94, 636);
    /// <summary>
    /// Slots are 118 pixels apart: 94 + 4 * 118 = 566.
    /// </summary>
    private static readonly Vector2 FifthSlot = new Vector2(566, 636);
    private static readonly Vector2 PlacementOK = new Vector2(788, 622);
    private static readonly Vector2 CellNextToHQ = new Vector2(109, 339);     // (2, 3)
    private static readonly Vector2 CellAwayFromHQ = new Vector2(145, 384);   // (4, 1)
    private static readonly Vector2 CellInCamp = new Vector2(233, 360);       // (5, 2)

    // Scene `scene` loaded for the player who has the active profile.
    private static Level LoadBattle(string scene)
    {
        Host.LoadScene(scene);
        // Thirty frames let the loaded level start before the test acts on it.
        Host.RunFrames(30);
        return Level.TheLevel;
    }

    private static void Click(Vector2 position, int frames)
    {
        Play.Click(position.x, position.y, frames);
    }

    private static float Resource(ResourceType type)
    {
        // Side.Left is the side the player's buildings and units are asserted on in every test
        // here.
        return Level.TheLevel.GetResourceAmount(Side.Left, type);
    }

    // The skirmish left to itself: the flow's waves reach the general, who falls; the music has followed the battle to
    // the defeat's track, the summary says so, and its restart plays the battle again.
    [Fact]
    public void ASkirmishLeftIdleIsLostWhenTheGeneralFallsAndItsRestartPlaysItAgain()
    {
        Play.NewPlayer("Hanzo");
        Host.LoadScene(Skirmish);
        Level level = Level.TheLevel;
        AudioSource music = GameObject.Find("MusicPlayer").audio;
        List<string> tracks = new List<string>();
        // The variable needs a value before the lambda that assigns it. LevelEnded's out argument
        // overwrites it on every call.
        bool victory = true;
        Assert.True(Play.RunUntil(() =>
        {
            // Each distinct track is kept in the order it was first heard, so tracks[0] is the
            // first track played.
            if (music.isPlaying && !tracks.Contains(music.clip.name))
                tracks.Add(music.clip.name);
            return level.LevelEnded(out victory);
        }, 15000));
        Assert.Equal("Tension", tracks[0]);
        Assert.Contains("Battle", tracks);
        Assert.False(victory);
        Assert.True(Play.RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.Defeat)), 600));
        Assert.False(Play.Shows(Play.Text(LocalizedStringID.Victory)));
        // the music follows within a state change's delay (the track of a battle state changed just before may come first)
        Assert.True(Play.RunUntil(() => music.isPlaying && music.clip.name == "Defeat", 60 * 30));

        // The summary's bottom-right button. The same spot is "next" after a victory.
        Click(new Vector2(980, 656), 0);    // restart
        // The restart builds a new Level, so the reference changes. A GameTime under one second
        // shows the battle began again.
        Assert.True(Play.RunUntil(() => Level.TheLevel != level, 120));
        Assert.True(Level.TheLevel.GameTime < 1f);
        Assert.False(Level.TheLevel.LevelEnded(out victory));
        Play.AssertNoException();
    }

    [Fact]
    public void ATradingPostHiresRoninWhoAreDeployedFromTheUnitsBar()
    {
        Play.NewPlayer("Hanzo");
        Level level = LoadBattle(ExperienceLevel);
        BattleField field = level.BattleField;

        Play.Key(KeyCode.Alpha1, 5);
        Click(FirstBuildButton, 700);
        // What remains of the wood once the trading post is bought.
        Assert.Equal(50f, Resource(ResourceType.Wood));
        Play.Drag(FirstSlot.x, FirstSlot.y, CellNextToHQ.x, CellNextToHQ.y);
        // The drag only proposes the cell. The building is placed once OK is clicked.
        Click(PlacementOK, 700);
        Assert.Contains(field.BuildingUnits, building => building.Type == UnitType.Market && building.Side == Side.Left);

        float gold = Resource(ResourceType.Gold);
        Play.Key(KeyCode.Alpha2, 5);
        Click(RoninBuildButton, 1);
        // The ronin's 40 gold is taken at once, within one frame. The last argument is the
        // precision in decimal places.
        Assert.Equal(gold - 40f, Resource(ResourceType.Gold), 0);
        Host.RunFrames(600);
        // More than 5 gold above the post-hire amount after 600 frames can only come from the
        // trading post's production.
        Assert.True(Resource(ResourceType.Gold) > gold - 40f + 5f);   // the trading post's gold
        Play.Drag(FirstSlot.x, FirstSlot.y, CellInCamp.x, CellInCamp.y);
        Host.RunFrames(300);
        // Column 5 is the column of CellInCamp.
        Assert.Contains(field.Units, unit => unit.Type == UnitType.Ronin && unit.Side == Side.Left && unit.Cell.X == 5);
        Play.AssertNoException();
    }

    // The units bar shows its eight slots on the screen: five heimin hired by a trading post fill the first five, and
    // the fifth, once ready, is deployed from where the bar shows it.
    [Fact]
    public void AUnitInTheFifthSlotOfTheUnitsBarIsDeployed()
    {
        Play.NewPlayer("Hanzo");
        Level level = LoadBattle(Skirmish);
        Play.Key(KeyCode.Alpha1, 5);
        Click(FirstBuildButton, 700);
        Play.Drag(FirstSlot.x, FirstSlot.y, CellNextToHQ.x, CellNextToHQ.y);
        Click(PlacementOK, 700);
        Play.Key(KeyCode.Alpha2, 5);
        for (int heimin = 0; heimin < 5; ++heimin)
            Click(HeiminBuildButton, 0);
        Host.RunFrames(3000);
        List<Vector2> slots = Play.BarButtons(Side.Left, "Action");
        // One slot per hired heimin, so exactly five slots.
        Assert.Equal(5, slots.Count);
        // The fifth slot must be within a pixel of where FifthSlot says, or the drag below would
        // miss it.
        Assert.Contains(slots, slot => (slot - FifthSlot).magnitude < 1f);
        // Every slot must lie inside the screen's width.
        Assert.All(slots, slot => Assert.InRange(slot.x, 0f, Screen.width));

        Play.Drag(FifthSlot.x, FifthSlot.y, CellInCamp.x, CellInCamp.y);
        Host.RunFrames(300);
        Assert.Contains(level.BattleField.Units, unit => unit.Type == UnitType.Heimin && unit.Side == Side.Left && unit.Cell.X == 5);
        // The deployed heimin frees its slot: 5 - 1 = 4.
        Assert.Equal(4, Play.BarButtons(Side.Left, "Action").Count);
        Play.AssertNoException();
    }

    // A side level won by a user's clicks and drags (Scripts/Chap1_401_SD-win.txt, played again after a loss) gives
    // the experience of its first victory; the profile keeps the victory and the experience.
    [Fact]
    public void AnExperienceLevelWonGivesItsExperienceAndTheProfileKeepsIt()
    {
        string data = Play.NewPlayer("Hanzo");
        float experience = ProfileManager.ActivePlayerProfile.Experience;
        Host.LoadScene(ExperienceLevel);
        Play.WinByScript(ExperienceLevel + "-win.txt");
        Level level = Level.TheLevel;
        Assert.True(Play.RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.Victory)), 600));
        Assert.True(ProfileManager.IsCompletedLevel(ExperienceLevel, Difficulty.None));
        Assert.True(ProfileManager.StarCount(ExperienceLevel) > 0);
        Assert.True(level.UnlockedExperience > 0);
        // The victory's experience is added exactly once.
        Assert.Equal(experience + level.UnlockedExperience, ProfileManager.ActivePlayerProfile.Experience);

        // The details, the experience won, then the campaign map
        Play.SummaryDetails();
        Click(new Vector2(980, 656), 60);
        Assert.True(Play.Shows(string.Format(Play.Text(LocalizedStringID.Experience_Points), level.UnlockedExperience)));
        Click(new Vector2(980, 656), 120);
        Assert.Equal(Main.JapanMapLevelName, Application.loadedLevelName);
        Play.AssertNoException();

        // The process restarts with the data saved for the new player. The win and the experience
        // must survive the reload.
        Play.Restart(Main.JapanMapLevelName, data);
        Host.RunFrames(2);
        Assert.True(ProfileManager.IsCompletedLevel(ExperienceLevel, Difficulty.None));
        Assert.Equal(experience + level.UnlockedExperience, ProfileManager.ActivePlayerProfile.Experience);
    }

    [Fact]
    public void WhatThePlayerCannotPayOrPlaceIsRefusedWithItsReason()
    {
        Play.NewPlayer("Hanzo");
        LoadBattle(Skirmish);

        // Two trading posts take all the wood; a third is refused
        Play.Key(KeyCode.Alpha1, 5);
        // Each click tries to buy one trading post. The third finds no wood left.
        Click(FirstBuildButton, 5);
        Click(FirstBuildButton, 5);
        Click(FirstBuildButton, 5);
        Assert.Equal(0f, Resource(ResourceType.Wood));
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.NeedMoreWood)));
        // The refused purchase took no slot of the units bar.
        Assert.False(Level.TheLevel.UnitsMenuBarForSide(Side.Left).IsFull());
        Assert.True(Level.TheLevel.UnitsBarContainsUnitType(UnitType.Market, false));

        // A trading post away from the camp's buildings is not placed; its slot stays
        Host.RunFrames(1300);
        Play.Drag(FirstSlot.x, FirstSlot.y, CellAwayFromHQ.x, CellAwayFromHQ.y);
        Click(PlacementOK, 5);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Can_not_build_disco)));
        Assert.DoesNotContain(Level.TheLevel.BattleField.BuildingUnits, building => building.Type == UnitType.Market);
        Play.AssertNoException();
    }

    [Fact]
    public void ATooltipHeldOpenPausesTheBattleUntilItIsClosed()
    {
        Play.NewPlayer("Hanzo");
        Level level = LoadBattle(Skirmish);

        Play.Key(KeyCode.Alpha1, 5);
        // The mouse's y counts from the bottom of the screen, so the button's y, which counts from
        // the top, is flipped.
        Host.MouseMove(FirstBuildButton.x, Screen.height - FirstBuildButton.y);
        Host.MouseDown(0);
        // Holding the button for 60 frames opens its tooltip instead of buying.
        Host.RunFrames(60);
        Host.MouseUp(0);
        Host.RunFrame();
        Assert.True(level.Tooltip.Enabled);
        Assert.True(Play.Shows(level.GetUnitOrPowerName(UnitType.Market, PowerType.None) + " [2]"));
        float gameTime = level.GameTime;
        Host.RunFrames(30);
        // Game time stays frozen while the tooltip is open.
        Assert.Equal(gameTime, level.GameTime);

        Click(new Vector2(936, 634), 30);   // its close button
        Assert.False(level.Tooltip.Enabled);
        // Closing the tooltip lets the game time run again.
        Assert.True(level.GameTime > gameTime);
        Assert.False(level.UnitsBarContainsUnitType(UnitType.Market, false));   // holding did not produce
        Play.AssertNoException();
    }
}
