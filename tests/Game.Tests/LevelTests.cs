using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// Plays battle levels through Level as the player's scene table builds them: the mandatory data prefabs, the
// cameras, the scene's hex grid and the level object with its GPSetup.
[Collection("Engine")]
public class LevelTests
{
    private static string ResourcesFolder([CallerFilePath] string testFile = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "src", "Assets", "Resources"));
    }

    private static GameObject Prefab<T>(string name, Action<T> fill) where T : Component
    {
        GameObject prefab = new GameObject(name);
        T component = prefab.AddComponent<T>();
        if (fill != null)
            fill(component);
        return prefab;
    }

    private static Transform Model(string name)
    {
        GameObject model = new GameObject(name);
        model.AddComponent<MeshRenderer>();
        return model.transform;
    }

    private static void RegisterMandatoryDataPrefabs()
    {
        Host.RegisterPrefab("MandatoryDataPrefabs/UITuningValues", () => Prefab<UITuningValues>("UITuningValues", ui =>
        {
            tk2dSpriteCollectionData atlas = new GameObject("Atlas").AddComponent<tk2dSpriteCollectionData>();
            string[] names = Enum.GetNames(typeof(ManagedTextureID));
            atlas.SpriteDefinitions = Array.ConvertAll(names, name => new tk2dSpriteDefinition { name = name, width = 64, height = 32, uvs = new Vector2[4] });
            ui.UIAtlases = new[] { atlas };
            ui.Clarendo = ui.Clarendo_50 = ui.Clarendo_200 = (GUISkin)Resources.Load("GUI/Clarendo", typeof(GUISkin));
            ui.ChineseRocks = ui.ChineseRocks_50 = ui.ChineseRocks_200 = (GUISkin)Resources.Load("GUI/ChineseRocks", typeof(GUISkin));
            ui.ChineseRocksLevel = ui.ChineseRocksLevel_50 = ui.ChineseRocksLevel_200 = (GUISkin)Resources.Load("GUI/ChineseRocksLevel", typeof(GUISkin));
            ui.UnitsBarShelfBackground = Model("Shelf");
            ui.UnitsBarShelfShadowsUp = new Transform[8];
            ui.UnitsBarShelfShadowsDown = new Transform[8];
            for (int i = 0; i < 8; ++i)
            {
                ui.UnitsBarShelfShadowsUp[i] = Model("ShadowUp" + i);
                ui.UnitsBarShelfShadowsDown[i] = Model("ShadowDown" + i);
            }
        }));
        Host.RegisterPrefab("MandatoryDataPrefabs/GameTuningValues", () => Prefab<GameTuningValues>("GameTuningValues", game =>
        {
            game.PCAssetValues = Prefab<PCAssetValues>("PCAssetValues", null);
            game.TuningParametersTextAsset = (TextAsset)Resources.Load("TuningParameters", typeof(TextAsset));
            game.LocalizedStringsMobile = (TextAsset)Resources.Load("LocalizedStringsMobile", typeof(TextAsset));
            game.LocalizedStringsPCMac = (TextAsset)Resources.Load("LocalizedStringsPCMac", typeof(TextAsset));
            game.LocalizedStoryStrings = (TextAsset)Resources.Load("LocalizedStoryStrings", typeof(TextAsset));
            game.LevelsList = (TextAsset)Resources.Load("LevelsList", typeof(TextAsset));
            game.UpgradesExport = (TextAsset)Resources.Load("UpgradesExport", typeof(TextAsset));
            game.AudioVariations = (TextAsset)Resources.Load("AudioVariations", typeof(TextAsset));
        }));
        Host.RegisterPrefab("MandatoryDataPrefabs/SoundTuningValuesVolumes", () => Prefab<SoundTuningValuesVolumes>("SoundTuningValuesVolumes", null));
        Host.RegisterPrefab("MandatoryDataPrefabs/UIAudioPlayer", () => Prefab<AudioSource>("UIAudioPlayer", null));
        Host.RegisterPrefab("MandatoryDataPrefabs/SoundTuningValues2D", () => Prefab<SoundTuningValues2D>("SoundTuningValues2D", null));
        Host.RegisterPrefab("MandatoryDataPrefabs/SoundTuningValues3D", () => Prefab<SoundTuningValues3D>("SoundTuningValues3D", null));
        Host.RegisterPrefab("MandatoryDataPrefabs/SoundTuningValuesBuildings", () => Prefab<SoundTuningValuesBuildings>("SoundTuningValuesBuildings", null));
        Host.RegisterPrefab("MandatoryDataPrefabs/SoundTuningValuesProjectiles", () => Prefab<SoundTuningValuesProjectiles>("SoundTuningValuesProjectiles", null));
        Host.RegisterPrefab("MandatoryDataPrefabs/TroopTuningValues", () => Prefab<TroopTuningValues>("TroopTuningValues", null));
        Host.RegisterPrefab("MandatoryDataPrefabs/BuildingTuningValues", () => Prefab<BuildingTuningValues>("BuildingTuningValues", null));
        Host.RegisterPrefab("MandatoryDataPrefabs/LevelTypeTuningValues", () => Prefab<LevelTypeTuningValues>("LevelTypeTuningValues", null));
    }

    // Loads battle scene `levelName` whose objective is `condition` with `target`, and runs its first frame.
    private static Level LoadBattle(string levelName, VictoryConditionType condition, string target)
    {
        Host.Reset();
        Host.LogWriter = null;
        Host.ResourcesRoot = ResourcesFolder();
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "level-tests");
        RegisterMandatoryDataPrefabs();
        Host.SetSceneBuilder(name =>
        {
            GameObject mainCamera = new GameObject("Main Camera");
            mainCamera.AddComponent<Camera>();
            mainCamera.transform.position = new Vector3(0f, 10f, -10f);
            new GameObject("UI Camera").AddComponent<Camera>();
            new GameObject("HexGrid").AddComponent<HexGrid>().transform.position = new Vector3(-16f, 0f, 0f);

            GameObject levelObject = new GameObject("Level");
            levelObject.AddComponent<GPSetup>().CompletionBonus = 500;
            Level level = levelObject.AddComponent<Level>();
            level.ConditionType = condition;
            level.ConditionTarget = target;
        });
        Host.LoadScene(levelName);
        Host.RunFrame();
        return Level.TheLevel;
    }

    [Fact]
    public void FrameUpdatesAdvanceTheBattleAndPausingStopsIt()
    {
        Level level = LoadBattle("Chap1_40_GP", VictoryConditionType.TimedSurvival, "60");
        Assert.True(level.LevelStarted);

        float gameTime = level.GameTime;
        Host.RunFrames(60);
        Assert.Equal(gameTime + 1f, level.GameTime, 1);
        Assert.Equal(level.GameTime, level.VictoryConditionTimer, 1);

        level.Pause(true, true);
        gameTime = level.GameTime;
        Host.RunFrames(60);
        Assert.Equal(gameTime, level.GameTime);

        level.Resume();
        Host.RunFrames(30);
        Assert.Equal(gameTime + 0.5f, level.GameTime, 1);
        bool victory;
        Assert.False(level.LevelEnded(out victory));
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

    [Fact]
    public void SurvivingTheTimedObjectiveWinsTheBattleWithItsScore()
    {
        Level level = LoadBattle("Chap1_40_GP", VictoryConditionType.TimedSurvival, "2");
        Host.RunFrames(100);
        bool ended;
        Assert.False(level.LevelEnded(out ended));
        Host.RunFrames(200);

        bool victory;
        Assert.True(level.LevelEnded(out victory));
        Assert.True(victory);
        Assert.True(level.Victory);
        Assert.Equal(Level.GamePlaySetup.CompletionBonus + Level.GamePlaySetup.DeadUnitPenalty * Level.GamePlaySetup.MaxCompletionDeaths
                     + Level.GamePlaySetup.PerSecondPenalty * (Level.GamePlaySetup.MaxCompletionSeconds - Mathf.Min(Level.GamePlaySetup.MaxCompletionSeconds, 2)),
                     level.LevelCompletionBonus());
        Assert.True(Shows(level.GetLocalizedString(LocalizedStringID.Victory)));
        Assert.False(Shows(level.GetLocalizedString(LocalizedStringID.Defeat)));
    }
}
