/*
 * Starts the game three ways: at its first scene, at the title menu through a new player, and at
 * every gameplay level. Each test checks what the engine host and the level report after a fixed
 * number of frames, and each run ends with Play.AssertNoException.
 */
using UnityEngine;
using Xunit;

// The start: the player's scene and prefab tables run the game from its first scene and from later scenes.
[Collection("Engine")]
public class StartTests
{
    [Fact]
    public void TheFirstSceneQuitsAtTheSteamLaunchCheck()
    {
        Play.Start(Player.Scenes.First);
        // The test expects the first scene to request a quit within these 300 frames while the
        // Startup scene is still the one loaded.
        Host.RunFrames(300);

        Assert.True(Host.QuitRequested);
        Assert.Equal("Startup", Application.loadedLevelName);
        Play.AssertNoException();
    }

    [Fact]
    public void TheTitleMenuShowsTheMainMenuOnceANewPlayerHasChosenALanguageAndAName()
    {
        Play.NewPlayer("Hanzo");
        Assert.True(ProfileManager.HasProfiles);

        // An empty text is rejected before Play.Shows is asked, so a missing translation fails
        // with its own assertion.
        foreach (LocalizedStringID button in new[] { LocalizedStringID.Campaign, LocalizedStringID.Skirmish, LocalizedStringID.Gallery_Text })
        {
            string text = Play.Text(button);
            Assert.False(string.IsNullOrEmpty(text));
            Assert.True(Play.Shows(text), text);
        }
        Assert.False(Host.QuitRequested);
        Play.AssertNoException();
    }

    // Each battle level starts with both armies in their camps, and a campaign or skirmish level runs its game flow.
    [Fact]
    public void EveryBattleLevelStartsWithBothArmiesInTheirCampsAndRunsItsGameFlow()
    {
        foreach (LevelBase.LevelDescription description in LevelBase.LevelDescriptions)
        {
            // Levels not marked as gameplay are skipped, since the checks below need
            // Level.TheLevel and its battle field.
            if (!description.IsGameplayLevel)
                continue;
            Play.Start(description.FileName);
            Host.RunFrames(30);

            Level level = Level.TheLevel;
            Assert.True(level != null && level.LevelStarted, description.FileName);
            Assert.Equal(description.FileName, Application.loadedLevelName);
            Assert.Equal(description.IsMultiplayer, level.Multiplayer);
            BattleField field = level.BattleField;
            foreach (Side side in new[] { Side.Left, Side.Right })
            {
                Assert.True(field.IsGeneralAlive(side), description.FileName + ": " + side + " general");
                // Each side needs an HQ standing in its own camp, not just any HQ of that side.
                Assert.Contains(field.BuildingUnits, building => building.Type == UnitType.HQ && building.Side == side && field.IsInCamp(building.Cell, side));
            }
            // With these 270 frames the level has run 300 in all before the game flow check, which
            // multiplayer levels are exempt from.
            Host.RunFrames(270);
            Assert.True(description.IsMultiplayer || level.GetComponent<GameFlowDescription>() != null, description.FileName);
            Play.AssertNoException();
        }
    }
}
