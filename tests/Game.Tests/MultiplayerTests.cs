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
    // The round is played by clicks until `winner` has felled the other general and the summary shows it: the winner
    // puts each unit its bar gives in the row beside the generals' (row 1 for player 1, who clicks in the bottom half of
    // the screen, row 3 for player 2, in the top half) and sends it, and drops each power it gets on its foremost unit;
    // the loser waits. Returns the types of the units seen on the field.
    private static HashSet<UnitType> RoundWonBy(Side winner)
    {
        // Player 1 (Left) holds the lower cell numbers and advances toward higher X; player 2 the
        // reverse.
        bool left = winner == Side.Left;
        HexGrid grid = (HexGrid)UnityEngine.Object.FindObjectOfType(typeof(HexGrid));
        HashSet<UnitType> played = new HashSet<UnitType>();
        bool victory;
        // Capped at 40 waves of 300 frames, so a round that never ends fails at the summary
        // assertion instead of hanging.
        for (int wave = 0; wave < 40 && !Level.TheLevel.LevelEnded(out victory); ++wave)
        {
            // Cells are filled outward from the generals' side, at most three units a wave: 7, 6,
            // 5 for player 1 and 17, 18, 19 for player 2.
            int cellX = left ? 7 : 17;
            List<Vector2> units = Play.BarButtons(winner, "Action");
            foreach (Vector2 unit in units.GetRange(0, Math.Min(3, units.Count)))
            {
                Vector2 cell = Play.OnScreen(Level.TheLevel.Camera, grid.GetCellCentreInWorldSpace(cellX, left ? 1 : 3));
                cellX += left ? -1 : 1;
                Play.Drag(unit.x, unit.y, cell.x, cell.y);
                // A click just off the cell centre, 9 pixels toward the player's own half, selects
                // the unit just put, so its command bar replaces the units bar.
                Play.Click(cell.x, cell.y + (left ? 9 : -9), 5);
                Play.Click(left ? 440 : 584, left ? 624 : 142, 5);  // Go, then back to the units bar
                // The positions in `units` were read from the units bar, so that bar must be
                // showing again before the next drag.
                Play.Click(left ? 150 : 872, left ? 624 : 142, 5);
            }
            foreach (Vector2 power in Play.BarButtons(winner, "Power"))
            {
                Unit foremost = null;
                foreach (Unit unit in Level.TheLevel.BattleField.Units)
                {
                    // Generals and units not yet on a cell are skipped. The foremost unit is the
                    // one nearest the enemy: highest X for player 1, lowest for player 2.
                    if (unit is BattleUnit && unit.Side == winner && unit.Type != UnitType.General && unit.Cell != null
                        && (foremost == null || (left ? unit.Cell.X > foremost.Cell.X : unit.Cell.X < foremost.Cell.X)))
                        foremost = unit;
                }
                // With no unit to take a power, the remaining powers wait for a later wave.
                if (foremost == null)
                    break;
                Vector2 target = Play.OnScreen(Level.TheLevel.Camera, grid.GetCellCentreInWorldSpace(foremost.Cell.X, foremost.Cell.Y));
                Play.Drag(power.x, power.y, target.x, target.y);
            }
            // Recorded every wave, so units felled before the summary still count.
            foreach (Unit unit in Level.TheLevel.BattleField.Units)
            {
                if (unit is BattleUnit && unit.Type != UnitType.General)
                    played.Add(unit.Type);
            }
            Host.RunFrames(300);
        }
        // the multiplayer summary, one side each: a match's last round in words, the others in banners
        Assert.True(Play.RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.Defeat)) || Play.Showing("defeat_banner_left"), 6000));
        // The banner's name carries the winner's side, so this checks who won, not only that a
        // round ended.
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Victory)) || Play.Showing("victory_banner_" + (winner == Side.Left ? "left" : "right")));
        return played;
    }

    [Fact]
    public void AMatchChosenInTheMultiplayerMenuIsPlayedRoundByRoundAndEndsBackAtTheMenu()
    {
        // The returned data folder lets the restart below keep the new profile.
        string data = Play.NewPlayer("Hanzo");
        // Level.MultiplayerGameInfo is static. Clearing it makes the map, started on its own,
        // build its own one-round match instead of keeping an earlier test's.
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

        // Menu rows sit 62 pixels apart from y 144, so y 267 is the third row.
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
            // Three wins of five settle the match. At 3 the next click leads to the menu instead
            // of the next round's level.
            if (match.RoundsWonPlayer1 < 3)
            {
                Assert.Equal("Local_multi_map3", Application.loadedLevelName);
                // The same instance: the match's state is carried across each round's reload, not
                // rebuilt.
                Assert.Same(match, Level.MultiplayerGameInfo);
                Assert.True(Play.Showing("mp_filledCounterBlue"));
                // Player 2 wins the first round, so the blue counter always shows. The red one
                // shows once player 1 has a win.
                Assert.Equal(match.RoundsWonPlayer1 > 0, Play.Showing("mp_filledCounterRed"));
            }
        }
        Assert.Equal(3, match.RoundsWonPlayer1);
        Assert.Equal(1, match.RoundsWonPlayer2);
        // Five rounds chosen and four played leaves one unplayed.
        Assert.Equal(1, match.RemainingRounds);
        Assert.StartsWith("title_menu", Application.loadedLevelName);
        Assert.Null(Level.MultiplayerGameInfo);
        // The menu opens on the last match's choices
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Local_Multiplayer_Menu_map3)));
        Assert.Equal(MultiplayerMode.Mode2, ProfileManager.ApplicationProfile.PreviousMultiplayerMode);
        // Index 2 is the third rounds row, the one clicked for best of 5.
        Assert.Equal(2, ProfileManager.ApplicationProfile.PreviousMultiplayerRoundsIndex);
        Play.AssertNoException();
    }

    // Each mode chosen in the menu brings the units that the menu shows for it: both bars start with its first two, and
    // a round played to its summary (best of one, back to the menu) brings no other.
    [Fact]
    public void EachModeChosenInTheMenuBringsTheUnitsTheMenuShowsForIt()
    {
        // One row per mode, in menu order. Both bars must start with the first two units of the
        // row.
        UnitType[][] unitsForModes =
        {
            new[] { UnitType.Ronin, UnitType.Heimin, UnitType.NaginataMonk, UnitType.EliteNaginataCavalry },
            new[] { UnitType.Ronin, UnitType.Heimin, UnitType.Samurai, UnitType.Archer, UnitType.ArcherMonk },
            new[] { UnitType.Samurai, UnitType.Cavalry, UnitType.Matchlock, UnitType.MatchlockMonk, UnitType.Cannon }
        };
        string data = Play.NewPlayer("Hanzo");
        Level.MultiplayerGameInfo = null;
        Play.Restart("Local_multi_map1", data);
        Host.RunFrames(30);
        // Escape opens the level menu. The two clicks quit and confirm, landing on the multiplayer
        // menu rather than the title.
        Play.Key(KeyCode.Escape, 30);   // the level menu's quit, accepted: the multiplayer menu
        Play.Click(512, 486, 10);
        Play.Click(972, 648, 100);
        for (int mode = 0; mode < unitsForModes.Length; ++mode)
        {
            Play.Click(418, 206, 5);                // the second map, the mode, one round, go
            // Mode rows at y 144, 206 and 268.
            Play.Click(512, 144 + 62 * mode, 5);
            Play.Click(606, 144, 5);
            Play.Click(982, 742, 60);
            Assert.Equal("Local_multi_map2", Application.loadedLevelName);
            foreach (Side side in new[] { Side.Left, Side.Right })
            {
                UnitsMenuBar bar = Level.TheLevel.UnitsMenuBarForSide(side);
                Assert.True(bar.ContainsUnitType(unitsForModes[mode][0], true) && bar.ContainsUnitType(unitsForModes[mode][1], true));
                // UnitType.None is skipped. The message names the mode and type so a failure says
                // which one.
                foreach (UnitType other in Enum.GetValues(typeof(UnitType)))
                    Assert.False(other != UnitType.None && Array.IndexOf(unitsForModes[mode], other) < 0 && bar.ContainsUnitType(other, false), mode + " " + other);
            }
            // Every unit seen on the field, from either side, must be one of the mode's.
            Assert.Subset(new HashSet<UnitType>(unitsForModes[mode]), RoundWonBy(Side.Left));
            // Best of one returns to the menu, where the next mode's clicks land.
            Play.Click(979, 655, 100);      // next
        }
        Play.AssertNoException();
    }

    [Fact]
    public void BothPlayersDeployFromTheirOwnBarWhateverTouchedTheScreenLastAndDragCommandsOntoUnits()
    {
        string data = Play.NewPlayer("Hanzo");
        // Set before the restart, so the map plays this mode over one round instead of making its
        // own match.
        Level.MultiplayerGameInfo = new MultiplayerGameInfo(MultiplayerMode.Mode1, 1);
        Play.Restart("Local_multi_map1", data);
        Host.RunFrames(30);

        // The drags alternate between the top and bottom bars. Each player must deploy from their
        // own bar, whichever bar was touched last.
        Play.Drag(909, 111, 760, 330);  // player 2: the ronin of the top bar
        Host.RunFrames(5);
        Play.Drag(233, 655, 300, 388);  // player 1: the heimin of the bottom bar
        Host.RunFrames(5);
        // The ronin has gone out, so the heimin now fills the first slot of the top bar.
        Play.Drag(909, 111, 700, 330);  // player 2 again: the heimin now first in the top bar
        Host.RunFrames(5);

        List<string> deployed = new List<string>();
        foreach (Unit unit in Level.TheLevel.BattleField.Units)
        {
            if (unit is BattleUnit && unit.Type != UnitType.General)
                deployed.Add(unit.Side + " " + unit.Type);
        }
        // Sorted so the check does not depend on the field's unit order.
        deployed.Sort();
        Assert.Equal(new[] { "Left Heimin", "Right Heimin", "Right Ronin" }, deployed);

        // Player 1's ronin, put in cell (7, 0) and selected, opens its command bar; Go dragged from the bar onto the
        // heimin sends the heimin, not the ronin
        Play.Drag(114, 655, 290, 410);
        Play.Click(290, 410, 5);
        // Dropped close to where the second drag put the heimin.
        Play.Drag(440, 624, 282, 388);
        Host.RunFrames(30);
        foreach (Unit unit in Level.TheLevel.BattleField.Units)
        {
            BattleUnit troop = unit as BattleUnit;
            if (troop != null && troop.Side == Side.Left && troop.Type != UnitType.General)
                Assert.Equal(troop.Type == UnitType.Heimin, troop.CurrentState == BattleUnit.State.Move);
        }
        Play.AssertNoException();
    }
}
