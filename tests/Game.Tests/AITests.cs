using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The AI opponent (AIDirector and its actions) playing the right side of a battle scene built as the player's
// scene table builds one: the hex grid, the camp limits, the right side's headquarters and a free building slot,
// an attack point and a defence point, and the level object with its AIDirector.
[Collection("Engine")]
public class AITests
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
            ui.OffensivePowerIndicator = Model("OffensivePowerIndicator");
            ui.DefensivePowerIndicator = Model("DefensivePowerIndicator");
            ui.DefensivePowerIndicator.renderer.sharedMaterial = (Material)Resources.Load("PowerIndicator", typeof(Material));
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
        // The models of the units and buildings the battle uses
        foreach (string model in new[] { "Units/Troops/samurai/samurai", "Units/Troops/samurai/samurai_right", "Units/Troops/yari/Yari", "Units/Troops/yari/Yari_right",
                                          "Units/Troops/warbanner/warbanner_boost_flag", "Units/Troops/drum/drum_with_drummer_left", "Units/Troops/drum/drum_with_drummer_right", "Units/Buildings/HQ/HQ", "Units/Buildings/HQ/HQ_scaffolding", "Units/Buildings/market/market", "Units/Buildings/market/market_scaffold" })
        {
            string path = "Prefabs/" + model;
            Host.RegisterPrefab(path, () => Prefab<Animation>(path, null));
        }
    }

    private static GameObject Tagged(string tag, HexGrid grid, int x, int y)
    {
        GameObject marker = new GameObject(tag);
        marker.tag = tag;
        marker.transform.position = grid.GetCellCentreInWorldSpace(x, y);
        return marker;
    }

    // A building template of the right side, turned so that the building keeps its shape's directions.
    private static BuildingTemplate Building(string tag, HexGrid grid, int x, int y, Vector3 originOffset)
    {
        GameObject marker = Tagged(tag, grid, x, y);
        marker.transform.position -= originOffset;
        marker.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        return marker.AddComponent<BuildingTemplate>();
    }

    // Loads a battle whose right side the AIDirector plays; `setup` adjusts the director before the level starts.
    private static AIDirector LoadBattle(Action<AIDirector> setup)
    {
        Host.Reset();
        Host.LogWriter = null;
        Host.ResourcesRoot = ResourcesFolder();
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "ai-tests");
        RegisterPrefabs();
        AIDirector director = null;
        Host.SetSceneBuilder(name =>
        {
            GameObject mainCamera = new GameObject("Main Camera");
            mainCamera.AddComponent<Camera>();
            mainCamera.transform.position = new Vector3(0f, 10f, -10f);
            new GameObject("UI Camera").AddComponent<Camera>();
            HexGrid grid = new GameObject("HexGrid").AddComponent<HexGrid>();
            grid.transform.position = new Vector3(-16f, 0f, 0f);

            for (int y = 0; y < 5; y++)
            {
                Tagged("LeftCampLimitDoNotRender", grid, 3, y);
                Tagged("RightCampLimitDoNotRender", grid, 20, y);
            }
            Building("Tent", grid, 22, 2, new Vector3(-0.5f, 0f, -0.5f));
            BuildingTemplate market = Building("Market", grid, 22, 0, Vector3.zero);
            market.IsInitiallyDeployed = false;
            market.RebuildOrder = 1;
            Tagged("AttackPoint", grid, 19, 1).AddComponent<StrategyPoint>().Weight = 1;
            Tagged("DefencePoint", grid, 20, 3).AddComponent<StrategyPoint>().Weight = 1;

            GameObject levelObject = new GameObject("Level");
            levelObject.AddComponent<GPSetup>();
            director = levelObject.AddComponent<AIDirector>();
            director.BuildingsRestrictAvailableUnits = false;
            director.TurnTime = 1.0f;
            director.AttackingPatternNames = new[] { "SamuraiCharge", "SpearAdvance" };
            director.DefensivePatternNames = new[] { "SpearWall" };
            director.AttackPatternSizeWeights = new[] { 100 };
            if (setup != null)
                setup(director);
            Level level = levelObject.AddComponent<Level>();
            level.ConditionType = VictoryConditionType.TimedSurvival;
            level.ConditionTarget = "600";
        });
        Host.LoadScene("Chap1_40_GP");
        Host.RunFrame();
        return director;
    }

    private static string Log
    {
        get { return string.Join("\n", Host.LogLines); }
    }

    // The job: left to itself, the AI rebuilds its base, fills its bar and sends its units across the field.
    [Fact]
    public void TheAISideBuildsDeploysAndAttacks()
    {
        AIDirector director = LoadBattle(null);
        Assert.True(director.HeadQuarters != null, Log);
        Assert.Equal(2, director.MaxBuildings);
        Assert.Single(director.BuildingsDeployed);

        Host.RunFrames(1200);
        Assert.DoesNotContain("Exception", Log);
        Assert.Contains(director.BuildingsDeployed, building => building.Type == UnitType.Market);
        List<BattleUnit> units = new List<BattleUnit>(director.UnitsOnField);
        Assert.Contains(units, unit => unit.Cell.X < 18);   // marched out of the camp, whose spawn limit is 18
    }

    private static AIDirector LoadInactiveBattle(Action<AIDirector> setup)
    {
        return LoadBattle(director =>
        {
            director.IsActive = false;
            if (setup != null)
                setup(director);
        });
    }

    // A pattern name the tuning parameters or a level's director name but the game does not know is skipped:
    // the loader drops its line, the director ignores it; a name keeps its exact spelling (the loader removes spaces).
    [Fact]
    public void UnknownPatternNamesAreSkipped()
    {
        Assert.Equal(AttackingPatternType.SamuraiCharge, Pattern.GetAttackingType("SamuraiCharge"));
        Assert.Equal(AttackingPatternType.None, Pattern.GetAttackingType("Samurai Charge"));
        Assert.Equal(AttackingPatternType.None, Pattern.GetAttackingType("3"));
        Assert.Equal(DefensivePatternType.None, Pattern.GetDefensiveType("Phalanx"));

        string folder = Path.Combine(Path.GetTempPath(), "ai-tests-tuning");
        Directory.CreateDirectory(folder);
        string tuning = File.ReadAllText(Path.Combine(ResourcesFolder(), "TuningParameters.txt"))
            .Replace("Attacking patterns\n", "Attacking patterns\nPhalanx Of Doom,Samurai\n")
            .Replace("Defensive patterns\n", "Defensive patterns\nTurtle Shell,Yari\n");
        File.WriteAllText(Path.Combine(folder, "TuningWithUnknownPatterns.txt"), tuning);
        Host.ResourcesRoot = folder;
        Dictionary<UnitType, BuildingUnit.TuningParameters> buildings;
        Dictionary<UnitType, BattleUnitDefinition.TuningParameters> battleUnits;
        SkillTuningParameters skills;
        Dictionary<PowerType, PowerTuningParameters> powers;
        Dictionary<AttackingPatternType, Pattern> attacking;
        Dictionary<DefensivePatternType, Pattern> defensive;
        UnitTuningParametersLoader.LoadUnitTuningParameters((TextAsset)Resources.Load("TuningWithUnknownPatterns", typeof(TextAsset)),
            out buildings, out battleUnits, out skills, out powers, out attacking, out defensive);
        // every pattern the game knows is defined (the AI duel level uses them all), the unknown ones are not
        Assert.Equal(Enum.GetValues(typeof(AttackingPatternType)).Length - 1, attacking.Count);
        Assert.Equal(Enum.GetValues(typeof(DefensivePatternType)).Length - 1, defensive.Count);
        Assert.False(attacking.ContainsKey(AttackingPatternType.None));
        Assert.Equal(new[] { UnitType.Yari, UnitType.Samurai, UnitType.Archer }, attacking[AttackingPatternType.MixedLine].Units);

        AIDirector director = LoadInactiveBattle(ai =>
        {
            ai.InitialAttackingPatterns = new[] { "NoSuchPattern", "SamuraiCharge" };
            ai.InitialDefensivePatterns = new[] { "Spear Wall" };
            ai.AttackingPatternNames = new[] { "NoSuchPattern" };
        });
        Assert.DoesNotContain("Exception", Log);
        Pattern produced = Assert.Single(director.AvailableAttackingPatterns);
        Assert.Equal(AttackingPatternType.SamuraiCharge, produced.AttackingType);
        Assert.Empty(director.AvailableDefensivePatterns);
        Assert.Null(director.GetNextAttackingPattern());
    }

    private static Pattern Definition(AttackingPatternType type)
    {
        return Level.TheLevel.AttackingPatternDefinitions[type];
    }

    // An attack waits for a whole wave on the bar and the command power to deploy it; short of either it
    // names the action that would help. Sent, the wave leaves the bar and its units march.
    [Fact]
    public void AttackScoreFollowsTheWaveAndTheCommandPower()
    {
        AIDirector director = LoadInactiveBattle(ai => ai.AttackPatternSizeWeights = new[] { 0, 100 });
        AITuningValues aitv = director.GetComponent<AITuningValues>();
        AttackAction attack = new AttackAction(director, aitv);
        Assert.Equal(2, director.CurrentAttackWaveCount);
        Assert.Equal(9, director.CommandPowerAvailable);

        bool reevaluate;
        Assert.Equal(0f, attack.CalculateScore());
        Assert.Equal(AIAction.Status.NoPatternAvailable, attack.ExecuteAction());
        Assert.Equal(AIActionType.CreateAttackingPattern, attack.NextActionType(AIAction.Status.NoPatternAvailable, out reevaluate));
        Assert.True(reevaluate);

        director.ProduceAttackingPattern(Definition(AttackingPatternType.SamuraiCharge));
        Assert.Equal(aitv.AttackScore / 2, attack.CalculateScore());
        director.ProduceAttackingPattern(Definition(AttackingPatternType.SpearAdvance));
        Assert.Equal(aitv.AttackScore, attack.CalculateScore());

        Assert.Equal(AIAction.Status.Success, attack.ExecuteAction());
        Assert.Empty(director.AvailableAttackingPatterns);
        List<BattleUnit> wave = new List<BattleUnit>(director.UnitsOnField);
        Assert.Equal(4, wave.Count);
        Assert.All(wave, unit => Assert.True(unit.Cell.X >= 18 && unit.Side == Side.Right));
        Assert.Equal(5, director.CommandPowerAvailable);

        // one unit of command power left for a wave of four
        director.ProduceAttackingPattern(Definition(AttackingPatternType.SamuraiCharge));
        director.ProduceAttackingPattern(Definition(AttackingPatternType.SpearAdvance));
        for (int y = 0; y < 4; y++)
            Assert.NotNull(director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(21, y == 2 ? 4 : y)));
        Assert.Equal(1, director.CommandPowerAvailable);
        Assert.Equal(aitv.AttackScore / 4, attack.CalculateScore());
        Assert.Equal(AIAction.Status.InsufficientCommandPower, attack.ExecuteAction());
        Assert.Equal(3, attack.NumUnitsNeedingDisband);
        Assert.Equal(AIActionType.DisbandUnit, attack.NextActionType(AIAction.Status.InsufficientCommandPower, out reevaluate));
        Assert.Equal(2, director.AvailableAttackingPatterns.Length);

        Host.RunFrames(600);
        Assert.Contains(wave, unit => unit.Cell.X < 18);
    }

    // Disbanding trades marching units that lost men for fresh ones, the weakest first, and all or nothing.
    [Fact]
    public void DisbandingTakesTheWeakestWeakenedUnits()
    {
        AIDirector director = LoadInactiveBattle(null);
        DisbandUnitAction disband = new DisbandUnitAction(director, director.GetComponent<AITuningValues>());
        BattleUnit intact = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(19, 0));
        BattleUnit weak = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(19, 2));
        BattleUnit weaker = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(19, 4));
        Host.RunFrames(120);
        weak.SetAtomCount(3);
        weaker.SetAtomCount(2);
        Assert.Equal(0f, disband.CalculateScore());

        Assert.Equal(AIAction.Status.Failed, disband.ExecuteAction(3));
        Assert.False(weak.IsDisbanding || weaker.IsDisbanding || intact.IsDisbanding);
        Assert.Equal(AIAction.Status.Success, disband.ExecuteAction());
        Assert.True(weaker.IsDisbanding);
        Assert.False(weak.IsDisbanding);
        Assert.Equal(AIAction.Status.Success, disband.ExecuteAction(1));
        Assert.True(weak.IsDisbanding);
        Assert.Equal(AIAction.Status.Failed, disband.ExecuteAction(1));
        Assert.False(intact.IsDisbanding);
    }

    // A reactive defence scores by the enemies closing on its point (the closer, the more) less the defenders
    // there, and holds the point with a defensive pattern, or asks for one.
    [Fact]
    public void ReactiveDefenceAnswersEnemiesClosingOnThePoint()
    {
        AIDirector director = LoadInactiveBattle(null);
        AITuningValues aitv = director.GetComponent<AITuningValues>();
        GridCell point = Assert.Single(director.DefencePoints);
        ReactivePointDefenceAction defence = new ReactivePointDefenceAction(director, aitv, point);
        Assert.Equal(0f, defence.CalculateScore());

        Level.TheLevel.CreateInitialBattleUnit(UnitType.Samurai, point.X - aitv.ReactiveDefenceRange - 1, point.Y, Side.Left, -1, true);
        Assert.Equal(0f, defence.CalculateScore());
        Level.TheLevel.CreateInitialBattleUnit(UnitType.Samurai, point.X - 2, point.Y - 1, Side.Left, -1, true);
        float oneEnemy = defence.CalculateScore();
        Assert.True(oneEnemy > 0f);
        Level.TheLevel.CreateInitialBattleUnit(UnitType.Samurai, point.X - 1, point.Y, Side.Left, -1, true);
        float twoEnemies = defence.CalculateScore();
        Assert.True(twoEnemies - oneEnemy > oneEnemy);   // the closer enemy weighs more

        bool reevaluate;
        Assert.Equal(AIAction.Status.NoPatternAvailable, defence.ExecuteAction(false));
        Assert.Equal(AIActionType.CreateDefensivePattern, defence.NextActionType(AIAction.Status.NoPatternAvailable, out reevaluate));
        Assert.True(reevaluate);
        director.ProduceDefensivePattern(Level.TheLevel.DefensivePatternDefinitions[DefensivePatternType.SpearWall]);
        Assert.Equal(AIAction.Status.Success, defence.ExecuteAction());
        Assert.Empty(director.AvailableDefensivePatterns);
        List<BattleUnit> defenders = new List<BattleUnit>(director.UnitsOnField);
        Assert.Equal(2, defenders.Count);
        Assert.All(defenders, unit => Assert.Equal(UnitType.Yari, unit.Type));
        Assert.True(defence.CalculateScore() < twoEnemies);
    }

    // Powers go where they help most (reinforce: the unit that lost most men), only while the AI is losing
    // units, and not again before the minimum time between two powers.
    [Fact]
    public void PowersHelpTheUnitInNeedAfterLosses()
    {
        AIDirector director = LoadInactiveBattle(ai => ai.AllowedPowers = new[] { "Reinforce", "NoSuchPower" });
        AITuningValues aitv = director.GetComponent<AITuningValues>();
        CastPowerAction cast = new CastPowerAction(director, aitv);
        BattleUnit hurt = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(19, 0));
        BattleUnit badlyHurt = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(19, 2));
        Host.RunFrames(2);
        hurt.SetAtomCount(3);
        badlyHurt.SetAtomCount(1);
        Assert.Equal(new[] { PowerType.Reinforce }, director.PowersAvailable);
        Assert.Equal(0f, cast.CalculateScore());

        director.UnitLost();
        director.UnitLost();
        Assert.Equal(2 * aitv.CastPowerScore, cast.CalculateScore());
        Assert.Equal(AIAction.Status.Success, cast.ExecuteAction());
        Assert.Equal(badlyHurt.InitialAtomCount, badlyHurt.AliveAtomCount);
        Assert.Equal(3, hurt.AliveAtomCount);

        cast.LastDecisionTime = director.CurrentDecisionTime;
        Assert.Equal(0f, cast.CalculateScore());
    }

    // The enemy's deployments make the patterns that beat them likelier (spear beats mounted, sword beats
    // spear, mounted beats sword), up to a cap; the others drift back to their base weight.
    [Fact]
    public void PatternWeightsFollowTheEnemysDeployments()
    {
        LoadInactiveBattle(null);
        Pattern spears = Level.TheLevel.DefensivePatternDefinitions[DefensivePatternType.SpearWall].Copy();
        Pattern cavalry = Definition(AttackingPatternType.CavalryRaid).Copy();
        Assert.Equal(Pattern.BaseWeight, spears.Weight);

        spears.RecalculateWeight(UnitType.Cavalry);
        cavalry.RecalculateWeight(UnitType.Cavalry);
        Assert.Equal(Pattern.BaseWeight + 2, spears.Weight);
        Assert.Equal(Pattern.BaseWeight, cavalry.Weight);
        Assert.Equal(spears.Weight, spears.Copy().Weight);
        for (int i = 0; i < 10; i++)
            spears.RecalculateWeight(UnitType.NaginataCavalry);
        Assert.Equal(Pattern.MaxWeight, spears.Weight);
        spears.RecalculateWeight(UnitType.Archer);
        Assert.Equal(Pattern.MaxWeight - 1, spears.Weight);
        cavalry.RecalculateWeight(UnitType.Samurai);
        Assert.Equal(Pattern.BaseWeight + 2, cavalry.Weight);
        cavalry.RecalculateWeight(UnitType.Warbanner);
        Assert.Equal(Pattern.BaseWeight + 1, cavalry.Weight);
    }
}
