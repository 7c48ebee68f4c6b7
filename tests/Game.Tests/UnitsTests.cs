using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// Units fighting on a battle scene built as the player's scene table builds one (the hex grid and the level
// object), with the unit models the atoms animate: contact fights, the skills' tuning, range attacks, and the
// animation clips the atoms' state machines play.
[Collection("Engine")]
public class UnitsTests
{
    private static readonly string[] ms_unitModels =
    {
        "samurai/samurai", "samurai/samurai_right", "general/general_player", "general/general_right",
        "cavalry/cavalry_samurai", "cavalry/cavalry_samurai_right", "archer/Archer", "archer/Archer_right"
    };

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

    // A unit model: animated, with the skeleton nodes the atoms look up.
    private static GameObject UnitModel(string name)
    {
        GameObject model = Prefab<Animation>(name, null);
        Transform spine = new GameObject("Spine").transform;
        spine.parent = new GameObject("Hips").transform;
        spine.parent.parent = new GameObject("Root").transform;
        spine.parent.parent.parent = model.transform;
        return model;
    }

    private static void RegisterPrefabs()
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
            ui.OffensivePowerIndicator = ui.DefensivePowerIndicator = Model("PowerIndicator");
            ui.OffensivePowerIndicator.renderer.material = (Material)Resources.Load("PowerIndicator", typeof(Material));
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
        Host.RegisterPrefab("MandatoryDataPrefabs/TroopTuningValues", () => Prefab<TroopTuningValues>("TroopTuningValues", troops =>
        {
            troops.ArrowPrefab = Model("Arrow");
            troops.HitArmourPrefab = troops.HitKillPrefab = troops.SwordClashPrefab = Model("Effect");
            troops.GeneralStoolPrefabLeft = Prefab<Animation>("Stool", null).transform;
        }));
        Host.RegisterPrefab("MandatoryDataPrefabs/BuildingTuningValues", () => Prefab<BuildingTuningValues>("BuildingTuningValues", null));
        Host.RegisterPrefab("MandatoryDataPrefabs/LevelTypeTuningValues", () => Prefab<LevelTypeTuningValues>("LevelTypeTuningValues", null));
        foreach (string model in ms_unitModels)
        {
            string path = "Prefabs/Units/Troops/" + model;
            Host.RegisterPrefab(path, () => UnitModel(path));
        }
    }

    private static Level LoadBattle()
    {
        Host.Reset();
        Host.LogWriter = null;
        Host.ResourcesRoot = ResourcesFolder();
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "units-tests");
        RegisterPrefabs();
        Host.SetSceneBuilder(name =>
        {
            GameObject mainCamera = new GameObject("Main Camera");
            mainCamera.AddComponent<Camera>();
            mainCamera.transform.position = new Vector3(0f, 10f, -10f);
            new GameObject("UI Camera").AddComponent<Camera>();
            new GameObject("HexGrid").AddComponent<HexGrid>().transform.position = new Vector3(-16f, 0f, 0f);

            GameObject levelObject = new GameObject("Level");
            levelObject.AddComponent<GPSetup>();
            Level level = levelObject.AddComponent<Level>();
            level.ConditionType = VictoryConditionType.TimedSurvival;
            level.ConditionTarget = "1000";
        });
        Host.LoadScene("Chap1_40_GP");
        Host.RunFrame();
        return Level.TheLevel;
    }

    // Runs `frames` frames and reports each clip an atom of `units` starts to play.
    private static void Play(int frames, Action<Atom, string> clipStarted, params BattleUnit[] units)
    {
        Dictionary<Atom, string> playing = new Dictionary<Atom, string>();
        for (int frame = 0; frame < frames; frame++)
        {
            Host.RunFrame();
            foreach (BattleUnit unit in units)
            {
                for (int index = 0; index < unit.AtomCount; index++)
                {
                    Atom atom = unit.Atoms[index];
                    string clip;
                    if (!playing.TryGetValue(atom, out clip) || clip != atom.AnimationName)
                    {
                        playing[atom] = atom.AnimationName;
                        clipStarted(atom, atom.AnimationName);
                    }
                }
            }
        }
    }

    private static BattleUnitDefinition.TuningParameters SamuraiTuning(Level level, float parry, float armour, float hit)
    {
        BattleUnitDefinition.TuningParameters tuning = level.GetBattleUnitDefinition(UnitType.Samurai).TuningValues;
        Array.Clear(tuning.Skills, 0, tuning.Skills.Length);
        tuning.ContactAttackHitChance = hit;
        tuning.ContactDefendParryChance = parry;
        tuning.DefendArmourHitChance = armour;
        tuning.AtomHitPointCount = 1;
        return tuning;
    }

    // Two samurai units meet: every round of their fights has the outcome their tuning leaves possible, both atoms
    // play that outcome's clips, and only kills take atoms out of the battle.
    [Theory]
    [InlineData(BattleAction.Miss, 0f, 0f, 1e-6f, "miss")]
    [InlineData(BattleAction.Parry, 1f, 0f, 1f, "parry")]
    [InlineData(BattleAction.Armour, 0f, 1f, 1f, "armorhit")]
    [InlineData(BattleAction.Kill, 0f, 0f, 1f, "kill")]
    public void SamuraiFightRoundsEndAsTheirTuningDecides(BattleAction outcome, float parry, float armour, float hit, string clipOutcome)
    {
        Level level = LoadBattle();
        SamuraiTuning(level, parry, armour, hit);
        BattleUnit left = level.CreateInitialBattleUnit(UnitType.Samurai, 5, 2, Side.Left, 1001, true);
        BattleUnit right = level.CreateInitialBattleUnit(UnitType.Samurai, 6, 2, Side.Right, 1002, true);

        int attacks = 0, defences = 0;
        Play(1200, (atom, clip) =>
        {
            if (clip.Contains("_atk_") || clip.Contains("_def_"))
            {
                Assert.Equal("KAT_v_KAT_" + (clip.Contains("_atk_") ? "atk_" : "def_") + clipOutcome, clip.Substring(0, clip.LastIndexOf("_00")));
                Assert.Equal(outcome, atom.OrdersBattleAction);
                if (clip.Contains("_atk_"))
                    attacks++;
                else
                    defences++;
            }
        }, left, right);

        Assert.True(attacks >= 4, "rounds fought: " + attacks);
        Assert.Equal(attacks, defences);
        if (outcome == BattleAction.Kill)
        {
            Assert.True(!left.IsAlive || !right.IsAlive);
        }
        else
        {
            Assert.Equal(4, left.AliveAtomCount);
            Assert.Equal(4, right.AliveAtomCount);
        }
    }

    // Kenmaster leaves the enemy its parry chance times the skill's factor: the tuning's "Kenmaster,30" is a 0.7
    // factor, so a defender who always parries fails about three rounds in ten.
    [Fact]
    public void KenmasterCutsTheEnemysParryChanceByItsTuningFactor()
    {
        Level level = LoadBattle();
        Assert.Equal(0.7f, Level.SkillTuningParameters.KenMasterParryReductionFactor, 3);
        Assert.Equal(0.5f, Level.SkillTuningParameters.HeavyArmourHitReductionFactor, 3);
        SamuraiTuning(level, 1f, 1f, 1f).Skills[(int)SkillType.Kenmaster] = true;
        BattleUnit left = level.CreateInitialBattleUnit(UnitType.Samurai, 5, 2, Side.Left, 1001, true);
        BattleUnit right = level.CreateInitialBattleUnit(UnitType.Samurai, 6, 2, Side.Right, 1002, true);

        int rounds = 0, parried = 0;
        Play(9000, (atom, clip) =>
        {
            if (clip.Contains("_atk_"))
            {
                rounds++;
                if (atom.OrdersBattleAction == BattleAction.Parry)
                    parried++;
            }
        }, left, right);

        Assert.True(rounds >= 100, "rounds fought: " + rounds);
        float failed = 1f - (float)parried / rounds;
        Assert.InRange(failed, 0.15f, 0.45f);
    }

    // Archers whose arrows always hit shoot down samurai walking at them before the samurai reach them: the bow's
    // fire clip launches the arrows, and an arrow's kill plays the samurai's death by the bow.
    [Fact]
    public void ArchersShootDownSamuraiComingAtThem()
    {
        Level level = LoadBattle();
        SamuraiTuning(level, 0f, 0f, 1f).RangeDefendDeflectChance = 0f;
        level.GetBattleUnitDefinition(UnitType.Archer).TuningValues.RangeAttackHitChance = 1f;
        BattleUnit archers = level.CreateInitialBattleUnit(UnitType.Archer, 3, 2, Side.Left, 1001, true);
        BattleUnit samurai = level.CreateInitialBattleUnit(UnitType.Samurai, 9, 2, Side.Right, 1002, true);
        archers.RangeAttackEnabled = true;

        bool contact = false;
        int shotDown = 0;
        Play(1500, (atom, clip) =>
        {
            contact |= clip.Contains("_atk_");
            if (!contact && atom.MyUnit == samurai && clip == "KAT_v_BOW_def_kill_001_copy")
                shotDown++;
        }, archers, samurai);

        Assert.True(shotDown > 0);
    }

    // The general waits on his stool in the meditate cell, stands up and jumps to the battle cell (the next one) when
    // an enemy comes, and fights there; a cavalry unit gallops in and fights samurai. Each atom only plays the clips
    // its atom type registered, and the rider's fight clips are the ones against a samurai.
    [Fact]
    public void GeneralAndCavalryPlayTheClipsTheirAtomsRegistered()
    {
        Level level = LoadBattle();
        SamuraiTuning(level, 0.3f, 0.3f, 0.7f);
        BattleUnit general = level.CreateInitialBattleUnit(UnitType.General, 3, 2, Side.Left, 1001, true);
        BattleUnit cavalry = level.CreateInitialBattleUnit(UnitType.Cavalry, 9, 4, Side.Right, 1002, true);
        BattleUnit samurai = level.CreateInitialBattleUnit(UnitType.Samurai, 9, 2, Side.Right, 1003, true);
        BattleUnit defender = level.CreateInitialBattleUnit(UnitType.Samurai, 3, 4, Side.Left, 1004, true);

        List<int> generalClips = new List<int>(level.GetAnimationClipIndices(UnitType.General));
        generalClips.AddRange(level.GetAnimationClipIndices(UnitType.Samurai));
        List<int> cavalryClips = new List<int>(level.GetAnimationClipIndices(UnitType.Cavalry));
        List<string> generalPlayed = new List<string>();
        List<string> cavalryPlayed = new List<string>();
        Play(2400, (atom, clip) =>
        {
            if (atom.MyUnit == general)
            {
                Assert.Contains(atom.AnimationIndex, generalClips);
                Assert.True(!clip.Contains("_atk_") || general.Cell.X == 4);
                generalPlayed.Add(clip);
            }
            else if (atom.MyUnit == cavalry)
            {
                Assert.Contains(atom.AnimationIndex, cavalryClips);
                cavalryPlayed.Add(clip);
            }
        }, general, cavalry, samurai, defender);

        Assert.Equal("GEN_sit_idle_001_copy", generalPlayed[0]);
        Assert.Equal(new[] { "GEN_sit_to_stand_001_copy", "KAT_fwd_001_copy" }, generalPlayed.GetRange(1, 2));
        Assert.Contains(generalPlayed, clip => clip.StartsWith("KAT_v_KAT_atk_"));
        Assert.Equal("CAV_gallop_001_copy", cavalryPlayed[0]);
        Assert.Contains(cavalryPlayed, clip => clip.StartsWith("CAV_v_KAT_"));
    }
}
