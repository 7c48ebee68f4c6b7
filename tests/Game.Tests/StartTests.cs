using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The start: the player's scene and prefab tables run the game from its first scene and from later scenes.
[Collection("Engine")]
public class StartTests
{
    private static string ResourcesFolder([CallerFilePath] string testFile = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "src", "Assets", "Resources"));
    }

    // A fresh machine (no profile yet) with the player's tables, then scene `scene` loaded.
    private static void Load(string scene)
    {
        Host.Reset();
        Host.LogWriter = null;
        Host.ResourcesRoot = ResourcesFolder();
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "start-tests", Guid.NewGuid().ToString("N"));
        ProfileManager.DestroyAllProfiles();    // the profiles another test made stay loaded in memory
        Player.Prefabs.RegisterAll();
        Host.SetSceneBuilder(name => Player.Scenes.Build(name));
        Host.LoadScene(scene);
    }

    private static void AssertNoException()
    {
        Assert.DoesNotContain(Host.LogLines, line => line.StartsWith("Exception:") || line.StartsWith("Error:"));
    }

    private static bool Shows(string text)
    {
        foreach (GUIDraw draw in Host.Draws)
        {
            if (draw.Text == text)
                return true;
        }
        return false;
    }

    // A left click at (x, y) in GUI pixels (origin top-left), then `frames` frames.
    private static void Click(float x, float y, int frames)
    {
        Host.MouseMove(x, Screen.height - y);
        Host.MouseDown(0);
        Host.RunFrame();
        Host.MouseUp(0);
        Host.RunFrames(1 + frames);
    }

    [Fact]
    public void TheFirstSceneQuitsAtTheSteamLaunchCheck()
    {
        Load(Player.Scenes.First);
        Host.RunFrames(300);

        Assert.True(Host.QuitRequested);
        Assert.Equal("Startup", Application.loadedLevelName);
        AssertNoException();
    }

    [Fact]
    public void TheTitleMenuShowsTheMainMenuOnceANewPlayerHasChosenALanguageAndAName()
    {
        Load(Main.MainMenuLevelName);
        Host.RunFrames(30);
        Assert.False(ProfileManager.HasProfiles);
        Click(256, 320, 5);     // the first flag
        Click(982, 742, 30);    // next
        Click(512, 384, 0);     // the name field
        Host.Type("Hanzo");
        Host.RunFrames(5);
        Click(992, 752, 300);   // ok
        Assert.True(ProfileManager.HasProfiles);

        LanguageManager languageManager = LevelBase.TheLevelBase.LanguageManager;
        foreach (LocalizedStringID button in new[] { LocalizedStringID.Campaign, LocalizedStringID.Skirmish, LocalizedStringID.Gallery_Text })
        {
            string text = languageManager.GetLocalizedString(button);
            Assert.False(string.IsNullOrEmpty(text));
            Assert.True(Shows(text), text);
        }
        Assert.False(Host.QuitRequested);
        AssertNoException();
    }

    [Fact]
    public void EveryBattleLevelStartsWithBothArmiesInTheirCamps()
    {
        foreach (LevelBase.LevelDescription description in LevelBase.LevelDescriptions)
        {
            if (!description.IsGameplayLevel)
                continue;
            Load(description.FileName);
            Host.RunFrames(30);

            Level level = Level.TheLevel;
            Assert.True(level != null && level.LevelStarted, description.FileName);
            Assert.Equal(description.FileName, Application.loadedLevelName);
            Assert.Equal(description.IsMultiplayer, level.Multiplayer);
            BattleField field = level.BattleField;
            foreach (Side side in new[] { Side.Left, Side.Right })
            {
                Assert.True(field.IsGeneralAlive(side), description.FileName + ": " + side + " general");
                Assert.Contains(field.BuildingUnits, building => building.Type == UnitType.HQ && building.Side == side && field.IsInCamp(building.Cell, side));
            }
            AssertNoException();
        }
    }
}
