using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Local multiplayer (1024x768): two players on the one screen, player 1 at the bottom bar, player 2 at the top bar;
// a command dragged from a command bar onto a unit; the multiplayer menu's map, mode and rounds, and a match played round
// by round back to the menu.
[Collection("Engine")]
public class MultiplayerTests
{
    // The round is played by clicks until `winner` has felled the other general and the summary shows it: the winner's
    // samurai and archer (the bar's first two units) go down the general's row, the loser sends a samurai down an edge
    // row (player 1 clicks in the bottom half of the screen, player 2 in the top half).
    private static void RoundWonBy(Side winner)
    {
        if (winner == Side.Left)
        {
            Play.Drag(234, 656, 319, 359);  // player 1's samurai to cell (7, 2), its archer to (6, 2)
            Play.Drag(114, 656, 276, 359);
            Play.Drag(790, 112, 721, 320);  // player 2's samurai to (17, 4), sent with Go of the top bar
            Play.Click(721, 320, 5);
            Play.Click(584, 142, 1200);
            Play.Drag(354, 656, 290, 410);  // player 1: the unit the bar gave meanwhile to (7, 0), selected
            Play.Click(290, 410, 5);
            Play.Click(440, 624, 5);        // Go, then Go dragged onto the samurai and onto the archer
            Play.Drag(440, 624, 319, 359);
            Play.Drag(440, 624, 276, 359);
        }
        else
        {
            Play.Drag(790, 112, 747, 359);  // player 2's samurai to (17, 2), its archer to (18, 2), each sent
            Play.Drag(910, 112, 790, 359);
            Play.Click(747, 359, 5);
            Play.Click(584, 142, 5);
            Play.Click(790, 359, 5);
            Play.Click(584, 142, 5);
            Play.Drag(234, 656, 290, 410);  // player 1's samurai to (7, 0), sent
            Play.Click(290, 410, 5);
            Play.Click(440, 624, 5);
        }
        // the multiplayer summary, one side each: a match's last round in words, the others in banners
        Assert.True(Play.RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.Defeat)) || Play.Showing("defeat_banner_left"), 6000));
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Victory)) || Play.Showing("victory_banner_" + (winner == Side.Left ? "left" : "right")));
    }

    [Fact]
    public void AMatchChosenInTheMultiplayerMenuIsPlayedRoundByRoundAndEndsBackAtTheMenu()
    {
        string data = Play.NewPlayer("Hanzo");
        Level.MultiplayerGameInfo = null;
        // A multiplayer map started on its own plays one round; its end leads to the multiplayer menu
        Play.Restart("Local_multi_map1", data);
        Host.RunFrames(30);
        Assert.Equal(1, Level.MultiplayerGameInfo.Rounds);
        RoundWonBy(Side.Right);
        Play.Click(979, 655, 100);  // next
        Assert.StartsWith("title_menu", Application.loadedLevelName);
        Assert.Null(Level.MultiplayerGameInfo);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Local_Multiplayer_Menu_map1)));

        Play.Click(417, 267, 5);    // the third map
        Play.Click(511, 205, 5);    // the second mode
        Play.Click(605, 267, 5);    // best of 5 rounds
        Play.Click(981, 741, 60);   // go
        Assert.Equal("Local_multi_map3", Application.loadedLevelName);
        MultiplayerGameInfo match = Level.MultiplayerGameInfo;
        Assert.Equal(MultiplayerMode.Mode2, match.Mode);
        Assert.Equal(5, match.Rounds);
        Assert.Equal(MultiplayerMode.AdvancedDomination, Level.TheLevel.GetComponent<MultiplayerGameFlow>().MultiplayerMode);

        // 0-1, 1-1, 2-1: the match goes on and each round's level shows the rounds won; 3-1 ends it a round early
        foreach (Side loser in new[] { Side.Left, Side.Right, Side.Right, Side.Right })
        {
            Assert.True(Level.TheLevel.LevelStarted);
            RoundWonBy(loser == Side.Left ? Side.Right : Side.Left);
            Play.Click(979, 655, 60);
            if (match.RoundsWonPlayer1 < 3)
            {
                Assert.Equal("Local_multi_map3", Application.loadedLevelName);
                Assert.Same(match, Level.MultiplayerGameInfo);
                Assert.True(Play.Showing("mp_filledCounterBlue"));
                Assert.Equal(match.RoundsWonPlayer1 > 0, Play.Showing("mp_filledCounterRed"));
            }
        }
        Assert.Equal(3, match.RoundsWonPlayer1);
        Assert.Equal(1, match.RoundsWonPlayer2);
        Assert.Equal(1, match.RemainingRounds);
        Assert.StartsWith("title_menu", Application.loadedLevelName);
        Assert.Null(Level.MultiplayerGameInfo);
        // The menu opens on the last match's choices
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Local_Multiplayer_Menu_map3)));
        Assert.Equal(MultiplayerMode.Mode2, ProfileManager.ApplicationProfile.PreviousMultiplayerMode);
        Assert.Equal(2, ProfileManager.ApplicationProfile.PreviousMultiplayerRoundsIndex);
        Play.AssertNoException();
    }

    [Fact]
    public void EachModeFillsBothBarsFromItsOwnLists()
    {
        string data = Play.NewPlayer("Hanzo");
        foreach (MultiplayerMode mode in new[] { MultiplayerMode.Mode1, MultiplayerMode.Mode2, MultiplayerMode.Mode3 })
        {
            Level.MultiplayerGameInfo = new MultiplayerGameInfo(mode, 3);
            Play.Restart("Local_multi_map2", data);
            // The scene sets each mode's lists; only the chosen mode's are played
            Type modeType = mode == MultiplayerMode.Mode1 ? typeof(MultiplayerGameMode1) : mode == MultiplayerMode.Mode2 ? typeof(MultiplayerGameMode2) : typeof(MultiplayerGameMode3);
            Component chosen = Level.TheLevel.GetComponent(modeType);
            modeType.GetField("InitialUnitsInUnitsBar").SetValue(chosen, new List<UnitType> { UnitType.Cannon });
            modeType.GetField("UnitSpawnPool").SetValue(chosen, new List<UnitType> { UnitType.Ninja });
            Host.RunFrames(30);

            foreach (Side side in new[] { Side.Left, Side.Right })
            {
                UnitsMenuBar bar = Level.TheLevel.UnitsMenuBarForSide(side);
                Assert.True(bar.ContainsUnitType(UnitType.Cannon, true), mode + " " + side);
                Assert.True(bar.ContainsUnitType(UnitType.Ninja, false), mode + " " + side);
                Assert.False(bar.ContainsUnitType(UnitType.Ninja, true), mode + " " + side);
                Assert.False(bar.ContainsUnitType(UnitType.Archer, false), mode + " " + side);
            }
        }
        Play.AssertNoException();
    }

    [Fact]
    public void BothPlayersDeployFromTheirOwnBarWhateverTouchedTheScreenLastAndDragCommandsOntoUnits()
    {
        string data = Play.NewPlayer("Hanzo");
        Level.MultiplayerGameInfo = new MultiplayerGameInfo(MultiplayerMode.Mode1, 1);
        Play.Restart("Local_multi_map1", data);
        Host.RunFrames(30);

        Play.Drag(909, 111, 760, 330);  // player 2: the archer of the top bar
        Host.RunFrames(5);
        Play.Drag(233, 655, 300, 388);  // player 1: the samurai of the bottom bar
        Host.RunFrames(5);
        Play.Drag(909, 111, 700, 330);  // player 2 again: the samurai now first in the top bar
        Host.RunFrames(5);

        List<string> deployed = new List<string>();
        foreach (Unit unit in Level.TheLevel.BattleField.Units)
        {
            if (unit is BattleUnit && unit.Type != UnitType.General)
                deployed.Add(unit.Side + " " + unit.Type);
        }
        deployed.Sort();
        Assert.Equal(new[] { "Left Samurai", "Right Archer", "Right Samurai" }, deployed);

        // Player 1's archer, put in cell (7, 0) and selected, opens its command bar; Go dragged from the bar onto the
        // samurai sends the samurai, not the archer
        Play.Drag(114, 655, 290, 410);
        Play.Click(290, 410, 5);
        Play.Drag(440, 624, 282, 388);
        Host.RunFrames(30);
        foreach (Unit unit in Level.TheLevel.BattleField.Units)
        {
            BattleUnit troop = unit as BattleUnit;
            if (troop != null && troop.Side == Side.Left && troop.Type != UnitType.General)
                Assert.Equal(troop.Type == UnitType.Samurai, troop.CurrentState == BattleUnit.State.Move);
        }
        Play.AssertNoException();
    }
}
