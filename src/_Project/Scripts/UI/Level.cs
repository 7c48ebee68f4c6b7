/*
 * Runs one battle scene. Awake loads the shared tuning from the mandatory data prefab and the
 * tuning text, seeds the battle's random generator and turns every switch on or off to its
 * default. Start builds the battle field, camera controller, per-player bars and victory
 * condition, then resumes a saved battle of this scene if there is one. Each Update turns real
 * time into game time, runs as many fixed TimeStepUpdate steps as that time covers, then one
 * FrameStepUpdate for UI, camera and sound. Units, buildings and bars call back into the static
 * TheLevel for resources, counts and events, and EndLevel hands input to the summary, whose
 * dismissal leads to Restart or LeaveLevel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The script of every battle scene. Builds the battle field from the scene's hex grid and tagged objects, the
/// players' bars, the victory condition and the AI, runs the battle in fixed time steps, and ends the level with
/// the level summary.
/// </summary>
public class Level : LevelBase
{
    // The battle runs in fixed time steps so that a game replays the same with the same random seed.
    private const float TimeStep = 1.0f / 30.0f;
    /// <summary>
    /// Caps one frame's real time, so after a hitch of, say, 0.5 s the battle advances only 0.1 s,
    /// which is three time steps of 1/30 s, instead of fifteen steps at once.
    /// </summary>
    private const float MaxFrameTime = 0.1f;

    // Command power (battle units on the field) a player may reach, before the leadership upgrade.
    private const int BaseCommandPowerCap = 9;

    /// <summary>
    /// Used instead of a fresh seed when LevelDebugging.FixedRandomSeed is set, so that runs repeat
    /// their random draws.
    /// </summary>
    private const int FixedRandomSeed = 12345;
    /// <summary>
    /// Each ZoomIn or ZoomOut input moves the normalized zoom by this amount, clamped to [0, 1], so
    /// four steps go from the overview to the closest view; each step is animated over ZoomStepTime
    /// seconds.
    /// </summary>
    private const float ZoomStep = 0.25f;
    private const float ZoomStepTime = 0.25f;

    /// <summary>
    /// Set in Awake and cleared by ClearStaticData only while it still points to this instance, so
    /// a level whose Awake has already replaced it keeps its own reference.
    /// </summary>
    public static Level TheLevel;

    // ---- Set by the scene

    public LevelType LevelType;
    public VictoryConditionType ConditionType;   // None: the battle is won by defeating the enemy general
    /// <summary>
    /// Together with ConditionResourceType and ConditionTarget, handed to VictoryCondition.Create,
    /// with the left side as the side the condition is for.
    /// </summary>
    public UnitType ConditionUnitType;
    public ResourceType ConditionResourceType;
    public string ConditionTarget = "0";         // Comma separated: one target per difficulty
    public BodyguardType LeftBodyguard;
    public BodyguardType RightBodyguard;
    public UnitType UnlockedUnitType = UnitType.None;   // The reinforcement that winning this level unlocks
    public PowerType UnlockedPowerType;
    public int UnlockedExperience;               // Experience the first victory gives
    /// <summary>
    /// Scroll limits for the camera's x position; ClampToLimits uses them unless
    /// CameraLimitsCommand reports limits of its own.
    /// </summary>
    public float CameraMinimumX = -10.0f;
    public float CameraMaximumX = 10.0f;
    public Transform LightSource;
    public float GunMisfireChancePercent = 5.0f;
    public bool DisplayClutter = true;
    /// <summary>
    /// When set, CanPlayerAfford returns true for any cost and cancelling a units bar slot refunds
    /// nothing.
    /// </summary>
    public bool EnableTestingFeatures;
    public bool DebugVisibleEnemyNinjas;
    public bool MultiplayerDraggableUnitEdits = true;

    // ---- Tuning shared by every battle level (children of the mandatory data prefab, and the scene's level object)

    public static SoundTuningValues2D SoundTuningValues2D { get; private set; }
    public static SoundTuningValues3D SoundTuningValues3D { get; private set; }
    public static SoundTuningValuesBuildings SoundTuningValuesBuildings { get; private set; }
    public static TroopTuningValues TroopTuningValues { get; private set; }
    public static BuildingTuningValues BuildingTuningValues { get; private set; }
    public static LevelTypeTuningValues LevelTypeTuningValues { get; private set; }
    public static SkillTuningParameters SkillTuningParameters { get; private set; }
    public static AnimationClipManager AnimationClipManager { get; private set; }
    /// <summary>
    /// Taken from the level object itself, or added to it with the component's default values when
    /// the scene has none (Awake); Debugging below works the same way.
    /// </summary>
    public static GPSetup GamePlaySetup { get; private set; }
    public static LevelDebugging Debugging { get; private set; }
    public static LevelSoundTuning SoundTuning { get; private set; }   // Only in sound tuning scenes

    /// <summary>
    /// Static, so it lasts across scene loads: Awake creates a one-round game only while it is
    /// null, EndLevel counts each round's result into it and LeaveLevel clears it when leaving a
    /// multiplayer level.
    /// </summary>
    public static MultiplayerGameInfo MultiplayerGameInfo { get; set; }
    /// <summary>
    /// Awake resets it to None for every level that is not a skirmish level, so only skirmish
    /// levels keep the difficulty chosen before loading; EndLevel records completion under it.
    /// </summary>
    public static Difficulty Difficulty { get; set; }

    public static readonly Color DefaultTextColour = new Color(0.2f, 0.13f, 0.07f, 1.0f);

    /// <summary>
    /// UpdateFrameIndex counts the Updates that reached a built battle field, TimeStepFrameIndex
    /// the fixed time steps; Awake restarts both at 0.
    /// </summary>
    public static int UpdateFrameIndex { get; private set; }
    public static int TimeStepFrameIndex { get; private set; }

    public static int CompletionBonus { get { return GamePlaySetup.CompletionBonus; } }

    /// <summary>
    /// Menu bars are laid out horizontally on every run mode except mobile.
    /// </summary>
    public static bool HorizontalBuildingUnitMenuBar { get { return RunMode != RunMode.Mobile; } }

    public static int SoundSourceCountPerUnit
    {
        get
        {
            // The per-unit source count follows the quality level: the high count at Maximum, the
            // normal count from Iphone4S up, the low count below that.
            if (QualityLevel >= QualityLevel.Maximum)
                return SoundTuningValues3D.NumAudioSourcesHighQuality;
            return QualityLevel >= QualityLevel.Iphone4S ? SoundTuningValues3D.NumAudioSourcesNormalQuality : SoundTuningValues3D.NumAudioSourcesLowQuality;
        }
    }

    /// <summary>
    /// Created in Awake; every GameStateRandom overload draws from this one generator.
    /// </summary>
    private static RandomGenerator ms_gameStateRandom;

    // ---- Switches (the game flow's SetEnabledCommand turns them off and on)

    public bool CanSelectBattleUnits { get; set; }
    public bool CanSelectBuildingUnits { get; set; }
    public bool CanSelectGeneralUnit { get; set; }
    public bool CanSelectHeadquarters { get; set; }
    public bool CanSelectMarket { get; set; }
    public bool CanSelectBlacksmith { get; set; }
    public bool CanSelectLumbercamp { get; set; }
    public bool CanSelectShrine { get; set; }
    public bool CanSelectDojo { get; set; }
    public bool CanSelectBarracks { get; set; }
    public bool CanSelectMonastery { get; set; }
    public bool CanSelectMenuBarBattleUnits { get; set; }
    public bool CanSelectMenuBarBuildingUnits { get; set; }
    public bool CanPlaceBuildings { get; set; }
    public bool CanProduceResources { get; set; }
    public bool CanSellBuildings { get; set; }
    public bool CanPackupHeadquarters { get; set; }
    public bool CanPackupNonHeadquarters { get; set; }
    public bool LeftCanDisbandBattleUnits { get; set; }
    public bool RightCanDisbandBattleUnits { get; set; }
    public bool AllowDeselectingUnits { get; set; }
    public bool AllowDeselectMenuBarOptions { get; set; }
    public bool AllowMoveAfterBattle { get; set; }
    /// <summary>
    /// These three are the switches SetDefaultSwitches turns off; all others start on.
    /// </summary>
    public bool AllowUnitSelectionOnlyInIndicatedCells { get; set; }
    public bool AllowDiagonalBattles { get; set; }
    public bool GeneralCanFight { get; set; }
    public bool ShowPowerIndicators { get; set; }
    public bool CanShowTooltip { get; set; }
    public bool CanShowTooltipForDeployedUnit { get; set; }
    public bool CanShowBuildingPlacementLineSegment { get; set; }
    public bool KeepSlotOnDeployUnit { get; set; }
    public bool Force100PercentArmour { get; set; }
    public bool ShowVictoryConditions { get; set; }
    /// <summary>
    /// While false the victory condition neither updates nor advances VictoryConditionTimer, and
    /// LevelEnded ignores its completion.
    /// </summary>
    public bool UpdateVictoryConditions { get; set; }
    public bool CanZoom { get; set; }
    /// <summary>
    /// While false TimeStepUpdate skips every AI director's step; the directors still receive the
    /// unit and building events below.
    /// </summary>
    public bool AIDirectorEnabled { get; set; }

    public bool ResourcesBarEnabled
    {
        get { return m_resourcesBarEnabled; }
        set
        {
            m_resourcesBarEnabled = value;
            // The bar exists only once Start's CreatePlayerInterfaces has run; before that the
            // value is only stored, and in multiplayer the bar stays hidden whatever the switch
            // says.
            if (m_resourcesBar != null)
                m_resourcesBar.Enabled = value && !Multiplayer;
        }
    }

    public bool PauseButtonEnabled
    {
        get { return m_pauseButtonEnabled; }
        set
        {
            m_pauseButtonEnabled = value;
            // In multiplayer a player's pause button shows only while the switch is on and that
            // player's units bar is enabled.
            for (int player = 0; player < m_pauseButtons.Length; ++player)
            {
                if (m_pauseButtons[player] != null)
                    m_pauseButtons[player].Enabled = value && (!Multiplayer || m_unitsMenuBars[player].Enabled);
            }
        }
    }

    // ---- State of the battle

    public bool Multiplayer { get; private set; }
    public BattleField BattleField { get; private set; }
    public Tooltip Tooltip { get; private set; }
    public DynamicAudioSystem DynamicAudioSystem { get; private set; }
    public AudioListener AudioListener { get; private set; }
    public bool LevelStarted { get; private set; }
    public bool Victory { get; private set; }
    /// <summary>
    /// Set by EndLevel for a won single-player level the profile had not completed at this
    /// difficulty; it decides whether UnlockedExperience is granted and whether the unlock summary
    /// follows.
    /// </summary>
    public bool WasNewlyCompleteLevel { get; private set; }
    public float GameTime { get { return m_gameTime; } }
    public float GameplayTimer { get; private set; }           // Game time since the battle started
    public float VictoryConditionTimer { get; private set; }   // Game time the victory condition has been running
    /// <summary>
    /// Counts the left side's battle units killed; the challenges and the completion bonus read it,
    /// and it is saved with the battle.
    /// </summary>
    public int UnitLossesCountPlayer1 { get; private set; }
    /// <summary>
    /// The ID of the last battle unit or building deployed as a new deployment; veteran clones
    /// leave it unchanged.
    /// </summary>
    public int LatestDeployedUnitID { get; private set; }
    public List<Unit> PlayerDeployedUnits { get; private set; }
    /// <summary>
    /// Enemy battle units and buildings killed outside multiplayer, in the order they died
    /// (CountEnemyKill).
    /// </summary>
    public List<Unit> UnitsKilledByPlayer { get; private set; }
    public float UIScale { get { return m_uiScale; } }
    /// <summary>
    /// 0 until CreateCamera has made the controller.
    /// </summary>
    public float NormalizedCameraZoom { get { return m_cameraController != null ? m_cameraController.NormalizedZoom : 0.0f; } }
    /// <summary>
    /// The finger each player follows; in multiplayer a finger going down is given to the player
    /// whose half of the screen it lands in (HandleLevelInput).
    /// </summary>
    public FingerID TrackingFingerPlayer1 { get; private set; }
    public FingerID TrackingFingerPlayer2 { get; private set; }

    // Events that the game flow waits for
    public MovementOrder LastPlayerMovementOrder { get; private set; }
    /// <summary>
    /// Only PlayerIssuedMovementOrder changes it, adding one per order.
    /// </summary>
    public int PlayerMovementOrderCount { get; private set; }
    /// <summary>
    /// Grows by one each time BuildingPackupEnded takes a building off the field.
    /// </summary>
    public int BuildingsPackedUpCount { get; private set; }

    /// <summary>
    /// OnUnitDeployed is called for new battle units (not veteran clones) and deployed buildings,
    /// OnUnitDestroyed for each battle unit or building removed, OnUnitKilled for battle unit
    /// deaths and enemy-destroyed buildings; their bool results are not read here.
    /// </summary>
    public Func<Unit, bool> OnUnitDeployed;
    public Func<Unit, bool> OnUnitDestroyed;
    public Func<UnitType, Side, bool> OnUnitKilled;

    public Dictionary<UnitType, BuildingUnit.TuningParameters> BuildingUnitTuningParameters { get { return m_buildingUnitTuningParameters; } }
    public Dictionary<UnitType, BattleUnitDefinition.TuningParameters> BattleUnitTuningParameters { get { return m_battleUnitTuningParameters; } }
    public Dictionary<PowerType, PowerTuningParameters> PowerTuningParameters { get { return m_powerTuningParameters; } }
    public Dictionary<AttackingPatternType, Pattern> AttackingPatternDefinitions { get { return m_attackingPatternDefinitions; } }
    public Dictionary<DefensivePatternType, Pattern> DefensivePatternDefinitions { get { return m_defensivePatternDefinitions; } }

    /// <summary>
    /// Recharge per second: a duration of 4 s gives 0.25 of a full recharge each second.
    /// </summary>
    public float BattleUnitUpDownRechargeSpeed { get { return 1.0f / GameTuningValues.UnitUpDownRechargeDuration; } }
    /// <summary>
    /// Each category volume is scaled by EffectsVolume: the audio multiplier, the effects volume
    /// and the develop mute.
    /// </summary>
    public float BattleUnitVolume { get { return EffectsVolume(m_soundTuningValuesVolumes.UnitVolume); } }
    public float BuildingUnitVolume { get { return EffectsVolume(m_soundTuningValuesVolumes.BuildingVolume); } }
    public float ProjectileVolume { get { return EffectsVolume(m_soundTuningValuesVolumes.ProjectileVolume); } }

    /// <summary>
    /// Created in CreateBattleField, only in sound tuning scenes, from the unit types and cells
    /// that the LevelSoundTuning component names.
    /// </summary>
    public BattleUnit SoundTuningLeftBattleUnit { get; private set; }
    public BattleUnit SoundTuningRightBattleUnit { get; private set; }

    public int PlayerCommandPowerCap
    {
        // The base cap plus the rounded value of the general's leadership upgrade; e.g. an upgrade
        // value of 2.4 gives 9 + 2 = 11.
        get { return BaseCommandPowerCap + Mathf.RoundToInt(UnitUpgradeValue(UnitType.General, UpgradesCatalog.UpgradeType.LeadershipEnhancement)); }
    }

    public int PlayerCommandPowerRemaining
    {
        get
        {
            // Power is the initial amount plus each left-side building's CommandPower, capped at
            // PlayerCommandPowerCap; each left-side battle unit uses one, except the general,
            // Watchtower units and units with the NoCommand skill. E.g. initial 3 and two
            // buildings of 2 each give min(7, 9) = 7, and with five counted units 2 remain; more
            // units than power gives a negative result.
            int commandPower = GamePlaySetup.PlayerInitialCommandPower;
            int used = 0;
            foreach (Unit unit in BattleField.Units)
            {
                if (unit.Side != Side.Left)
                    continue;
                BuildingUnit buildingUnit = unit as BuildingUnit;
                if (buildingUnit != null)
                {
                    commandPower += buildingUnit.CommandPower;
                }
                else if (unit.Type != UnitType.General && unit.Type != UnitType.Watchtower && !BattleUnit.HasSkill(unit.Type, SkillType.NoCommand))
                {
                    ++used;
                }
            }
            return Mathf.Min(commandPower, PlayerCommandPowerCap) - used;
        }
    }

    /// <summary>
    /// Filled in Awake from the tuning text asset by UnitTuningParametersLoader and exposed through
    /// the properties above.
    /// </summary>
    private Dictionary<UnitType, BuildingUnit.TuningParameters> m_buildingUnitTuningParameters;
    private Dictionary<UnitType, BattleUnitDefinition.TuningParameters> m_battleUnitTuningParameters;
    private Dictionary<PowerType, PowerTuningParameters> m_powerTuningParameters;
    private Dictionary<AttackingPatternType, Pattern> m_attackingPatternDefinitions;
    private Dictionary<DefensivePatternType, Pattern> m_defensivePatternDefinitions;

    /// <summary>
    /// Definitions are made on first request and kept for the rest of the level
    /// (GetBattleUnitDefinition, GetBuildingUnitDefinition).
    /// </summary>
    private readonly Dictionary<UnitType, BattleUnitDefinition> m_battleUnitDefinitions = new Dictionary<UnitType, BattleUnitDefinition>();
    private readonly Dictionary<UnitType, BuildingUnitDefinition> m_buildingUnitDefinitions = new Dictionary<UnitType, BuildingUnitDefinition>();
    /// <summary>
    /// Per unit class, the registered clip indices and the state machine states, each built once
    /// per level on first request.
    /// </summary>
    private readonly Dictionary<UnitType, int[]> m_animationClipIndices = new Dictionary<UnitType, int[]>();
    private readonly Dictionary<UnitType, AtomStateMachine.State[]> m_states = new Dictionary<UnitType, AtomStateMachine.State[]>();
    /// <summary>
    /// How many units of each base type have been recruited as elite through upgrades in this
    /// level; RemainingEliteUpgrades subtracts it from the upgrade's allowance.
    /// </summary>
    private readonly Dictionary<UnitType, int> m_eliteRecruitments = new Dictionary<UnitType, int>();
    /// <summary>
    /// Parent object of the battle unit definitions, made in CreateBattleField.
    /// </summary>
    private Transform m_unitDefinitionsGroup;

    // Resource amounts per player (index 0: left, 1: right), each indexed by ResourceType
    private readonly float[][] m_resources = { new float[5], new float[5] };

    /// <summary>
    /// Empty until Awake collects every AIDirector component of the level object; GetAIDirector
    /// matches them by their Side.
    /// </summary>
    private AIDirector[] m_aiDirectors = new AIDirector[0];
    /// <summary>
    /// Null when the level object has no MultiplayerGameFlow component; the multiplayer set-up in
    /// Awake and CreatePlayerInterfaces is then skipped.
    /// </summary>
    private MultiplayerGameFlow m_multiplayerGameFlow;

    // Per player (index 0: left, 1: right in multiplayer)
    private UnitsMenuBar[] m_unitsMenuBars = new UnitsMenuBar[0];
    /// <summary>
    /// These arrays stay empty until CreatePlayerInterfaces sizes them for one player, or two in
    /// multiplayer, so the loops over them do nothing before Start.
    /// </summary>
    private BattleUnitMenuBar[] m_battleUnitMenuBars = new BattleUnitMenuBar[0];
    private InfoBar[] m_infoBars = new InfoBar[0];
    private SelectInputBehaviour[] m_selectInputBehaviours = new SelectInputBehaviour[0];
    private UIButton[] m_pauseButtons = new UIButton[0];
    /// <summary>
    /// Shows only the left player's amounts (m_resources[0]).
    /// </summary>
    private ResourcesBar m_resourcesBar;
    private LevelMenu m_levelMenu;

    /// <summary>
    /// Null when ConditionType is None; a general's death is then the only way the battle ends.
    /// </summary>
    private VictoryCondition m_victoryCondition;
    /// <summary>
    /// Set once the level ends; while set it takes all level input and replaces the select
    /// behaviours' frame update, and it becomes null again when its FrameStepUpdate returns
    /// DestroyMe.
    /// </summary>
    private InputBehaviour m_summaryInputBehaviour;
    /// <summary>
    /// Set by EndLevel; from then on the gameplay timers and the victory condition stop, and
    /// pausing or quitting the application no longer saves the battle.
    /// </summary>
    private bool m_levelEnded;
    /// <summary>
    /// Recorded by EndLevel and passed on to the unlock summary.
    /// </summary>
    private bool m_challengeCompleted;
    /// <summary>
    /// Challenge counters: left buildings destroyed by the enemy, how many of those were
    /// headquarters, and buildings the player placed from shapes.
    /// </summary>
    private int m_playerBuildingsLost;
    private int m_playerHeadquartersLost;
    private int m_playerBuildingsPlaced;
    /// <summary>
    /// Enemy kills per type outside multiplayer; a type never killed has no entry and counts as 0
    /// (EnemyUnitsKilled).
    /// </summary>
    private readonly Dictionary<UnitType, int> m_enemyUnitsKilled = new Dictionary<UnitType, int>();
    /// <summary>
    /// Left buildings currently cut off; BuildingOrphaned shows the disrupt message once per
    /// building until it reconnects or is destroyed.
    /// </summary>
    private readonly List<BuildingUnit> m_disruptedPlayerBuildings = new List<BuildingUnit>();

    private bool m_resourcesBarEnabled = true;
    private bool m_pauseButtonEnabled = true;
    /// <summary>
    /// Game time not yet used up by a whole TimeStep, carried into the next frame.
    /// </summary>
    private float m_timeStepRemainder;
    /// <summary>
    /// The last finger position HandleLevelInput saw, used as the previous position of a camera
    /// drag.
    /// </summary>
    private Vector2 m_previousFingerPosition;
    /// <summary>
    /// Index into the left side's selectable buildings for the next and previous keys; from -1,
    /// stepping +1 picks index 0 and stepping -1 picks the second to last.
    /// </summary>
    private int m_selectedBuildingIndex = -1;
    /// <summary>
    /// Non-null while the debug menu is shown; the DebugMenu input toggles it.
    /// </summary>
    private DebugMenu m_debugMenu;

    /// <summary>
    /// Callbacks waiting for a game time; each time step runs the ones that are due before the
    /// battle field's step.
    /// </summary>
    private readonly List<DelayedCallback> m_delayedCallbacks = new List<DelayedCallback>();

    /// <summary>
    /// A callback with its due time in game time, which is m_gameTime when it was added plus the
    /// delay.
    /// </summary>
    private class DelayedCallback
    {
        public float Time;
        public Action<object> Callback;
        public object Parameter;
    }

    // ---- Statics

    /// <summary>
    /// A random number in [0, 1) from the battle's own generator, which replays the same with a fixed seed.
    /// </summary>
    public static float GameStateRandom()
    {
        return ms_gameStateRandom.GetRandomNumber();
    }

    /// <summary>
    /// A random integer in [minInclusive, maxExclusive).
    /// </summary>
    public static int GameStateRandom(int minInclusive, int maxExclusive)
    {
        // An empty or inverted range gives minInclusive.
        if (maxExclusive <= minInclusive)
            return minInclusive;
        // The Min keeps the result below maxExclusive even if the product reaches the range's
        // width; e.g. [2, 5) with a draw of 0.7 gives 2 + floor(3 × 0.7) = 4.
        return Mathf.Min(maxExclusive - 1, minInclusive + Mathf.FloorToInt((maxExclusive - minInclusive) * GameStateRandom()));
    }

    public static float GameStateRandom(float min, float max)
    {
        // With max below min the result still lies between the two.
        return min + (max - min) * GameStateRandom();
    }

    public static Texture LoadTexture(string resourceName)
    {
        // Null when no texture of that name is found in a Resources folder.
        return (Texture)Resources.Load(resourceName, typeof(Texture));
    }

    public static bool RecruitmentCommandCostNullifiedByUpgrades(UnitType unitType)
    {
        // The answer comes back through the ref flag, which starts false.
        bool present = false;
        UpgradeNullifyingRecruitmentCommandCostForUnit(unitType, ref present);
        return present;
    }

    // ---- Set up

    protected override void Awake()
    {
        try
        {
            // Set before base.Awake, so that TheLevel already points here while the base class
            // wakes.
            TheLevel = this;
            // With this false the music player is not set up by the base class; Start initializes
            // it with the battle field instead.
            m_baseInitializesMusicPlayer = false;
            base.Awake();

            // The mandatory data prefab's children hold the shared tuning components; each named
            // child must exist there.
            Transform mandatoryPrefab = GetMandatoryDataPrefab();
            SoundTuningValues2D = mandatoryPrefab.FindChild("SoundTuningValues2D").GetComponent<SoundTuningValues2D>();
            SoundTuningValues3D = mandatoryPrefab.FindChild("SoundTuningValues3D").GetComponent<SoundTuningValues3D>();
            SoundTuningValuesBuildings = mandatoryPrefab.FindChild("SoundTuningValuesBuildings").GetComponent<SoundTuningValuesBuildings>();
            TroopTuningValues = mandatoryPrefab.FindChild("TroopTuningValues").GetComponent<TroopTuningValues>();
            BuildingTuningValues = mandatoryPrefab.FindChild("BuildingTuningValues").GetComponent<BuildingTuningValues>();
            LevelTypeTuningValues = mandatoryPrefab.FindChild("LevelTypeTuningValues").GetComponent<LevelTypeTuningValues>();
            SoundTuningValuesProjectiles soundTuningValuesProjectiles = mandatoryPrefab.FindChild("SoundTuningValuesProjectiles").GetComponent<SoundTuningValuesProjectiles>();

            // Falls back to a freshly added component with default values when the level object
            // lacks one.
            GamePlaySetup = GetComponent<GPSetup>() ?? gameObject.AddComponent<GPSetup>();
            Debugging = GetComponent<LevelDebugging>() ?? gameObject.AddComponent<LevelDebugging>();
            // Null outside sound tuning scenes; CreateBattleField checks it.
            SoundTuning = GetComponent<LevelSoundTuning>();
            m_aiDirectors = gameObject.GetComponents<AIDirector>();
            m_multiplayerGameFlow = GetComponent<MultiplayerGameFlow>();

            // Whether the level is multiplayer, and whether it is a skirmish, is decided from the
            // loaded scene's name.
            Multiplayer = IsMultiPlayerLevel(Application.loadedLevelName);
            if (!IsSkirmishLevel(Application.loadedLevelName))
                Difficulty = Difficulty.None;
            if (Multiplayer && m_multiplayerGameFlow != null)
            {
                // A multiplayer level started without the multiplayer menu plays one round of the scene's mode
                if (MultiplayerGameInfo == null)
                    MultiplayerGameInfo = new MultiplayerGameInfo(m_multiplayerGameFlow.MultiplayerMode, 1);
                // The flow plays the mode from MultiplayerGameInfo, overriding the one set on the
                // scene's component.
                m_multiplayerGameFlow.MultiplayerMode = MultiplayerGameInfo.Mode;
            }

            // A fixed seed under debugging, otherwise the first draw of a newly created
            // System.Random.
            ms_gameStateRandom = new RandomGenerator(Debugging.FixedRandomSeed ? FixedRandomSeed : new System.Random().Next());
            // m_timeMultiplier scales game time against real time; the debug inputs double or
            // halve it.
            m_timeMultiplier = Debugging.InitialTimeMultiplier;
            UpdateFrameIndex = 0;
            TimeStepFrameIndex = 0;

            SkillTuningParameters skillTuningParameters;
            // One text asset yields the building, battle unit, skill and power tuning and the
            // attacking and defensive patterns in one call.
            UnitTuningParametersLoader.LoadUnitTuningParameters(GameTuningValues.TuningParametersTextAsset,
                out m_buildingUnitTuningParameters, out m_battleUnitTuningParameters, out skillTuningParameters,
                out m_powerTuningParameters, out m_attackingPatternDefinitions, out m_defensivePatternDefinitions);
            SkillTuningParameters = skillTuningParameters;
            // A new clip manager per level; GetAnimationClipIndices registers each unit class's
            // clips in it on first use.
            AnimationClipManager = new AnimationClipManager();

            DynamicAudioSystem = new DynamicAudioSystem(ms_audioMemoryBufferSize, GameTuningValues.AudioVariations, SoundTuningValues3D, soundTuningValuesProjectiles);

            // The switches start at their defaults here, before Start loads a saved battle whose
            // enabled lines replay the game flow's changes.
            SetDefaultSwitches();
            PlayerDeployedUnits = new List<Unit>();
            UnitsKilledByPlayer = new List<Unit>();
            // No finger is tracked until one goes down on the level.
            TrackingFingerPlayer1 = FingerID.None;
            TrackingFingerPlayer2 = FingerID.None;
        }
        catch (Exception exception)
        {
            // The exception is stored through SaveException and then rethrown unchanged; Start and
            // Update do the same.
            SaveException(exception);
            throw;
        }
    }

    /// <summary>
    /// Every switch is set here: all on, except the three in the last line.
    /// </summary>
    private void SetDefaultSwitches()
    {
        CanSelectBattleUnits = CanSelectBuildingUnits = CanSelectGeneralUnit = CanSelectHeadquarters = true;
        CanSelectMarket = CanSelectBlacksmith = CanSelectLumbercamp = CanSelectShrine = true;
        CanSelectDojo = CanSelectBarracks = CanSelectMonastery = true;
        CanSelectMenuBarBattleUnits = CanSelectMenuBarBuildingUnits = CanPlaceBuildings = true;
        CanProduceResources = CanSellBuildings = CanPackupHeadquarters = CanPackupNonHeadquarters = true;
        LeftCanDisbandBattleUnits = RightCanDisbandBattleUnits = true;
        AllowDeselectingUnits = AllowDeselectMenuBarOptions = AllowMoveAfterBattle = true;
        GeneralCanFight = ShowPowerIndicators = CanShowTooltip = CanShowTooltipForDeployedUnit = true;
        CanShowBuildingPlacementLineSegment = ShowVictoryConditions = UpdateVictoryConditions = true;
        CanZoom = AIDirectorEnabled = AllowDiagonalBattles = true;
        AllowUnitSelectionOnlyInIndicatedCells = KeepSlotOnDeployUnit = Force100PercentArmour = false;
    }

    protected override void Start()
    {
        try
        {
            // The skip buttons for game flow text and cutscenes both use the generic button sound;
            // the values are set before base.Start runs.
            m_skipGameFlowTextButtonSound = SoundTuningValues2D.GenericButtonSound;
            m_skipGameFlowTextButtonSoundVolume = SoundTuningValues2D.GenericButtonSoundVolume;
            m_skipRestOfCutsceneButtonSound = SoundTuningValues2D.GenericButtonSound;
            m_skipRestOfCutsceneButtonSoundVolume = SoundTuningValues2D.GenericButtonSoundVolume;

            base.Start();
            // The battle begins unpaused at full master volume.
            MasterVolume = 1.0f;
            Paused = false;

            if (LetterBoxMode)
                CreateBorders();

            // A scene object named AudioListener is preferred; otherwise the camera's own listener
            // is used.
            GameObject audioListenerObject = GameObject.Find("AudioListener");
            AudioListener = audioListenerObject != null ? audioListenerObject.GetComponent<AudioListener>() : Camera.GetComponent<AudioListener>();

            for (int player = 0; player < 2; ++player)
            {
                // Both sides get the same starting gold, wood, iron and honour from GPSetup.
                m_resources[player][(int)ResourceType.Gold] = GamePlaySetup.PlayerInitialGold;
                m_resources[player][(int)ResourceType.Wood] = GamePlaySetup.PlayerInitialWood;
                m_resources[player][(int)ResourceType.Iron] = GamePlaySetup.PlayerInitialIron;
                m_resources[player][(int)ResourceType.Honour] = GamePlaySetup.PlayerInitialHonour;
            }

            // The battle field is built first, because the players' select behaviours, the game
            // flow and the music player are each handed it.
            CreateBattleField();
            CreateCamera();
            CreatePlayerInterfaces();
            CreateVictoryCondition();

            if (m_gameFlowController != null)
                m_gameFlowController.BattleField = BattleField;
            if (m_musicPlayer != null)
                m_musicPlayer.Initialize(BattleField);

            // The level's own input handler, at priority 0 in the input collector.
            m_inputCollector.AddHandler(HandleLevelInput, 0);
            // From here on pausing is possible and sending the application to the background saves
            // the battle.
            LevelStarted = true;

            // A battle saved when the application was paused or quit continues where it was, once
            string savedGameState = TryGetValidSavedGameState;
            // Only a save of this same scene is loaded, and its file is deleted right after, so
            // the state is restored once.
            if (savedGameState != null && GetSavedGameStateLevel() == Application.loadedLevelName)
            {
                LoadGameState(savedGameState);
                DeleteGameStateFile();
            }
        }
        catch (Exception exception)
        {
            SaveException(exception);
            throw;
        }
    }

    private void CreateBattleField()
    {
        // The scene must hold an object named HexGrid with a HexGrid component.
        HexGrid hexGrid = GameObject.Find("HexGrid").GetComponent<HexGrid>();
        m_unitDefinitionsGroup = new GameObject("UnitDefinitions").transform;
        BattleField = new BattleField(hexGrid, this);

        // The AI directors get the battle field before the initial buildings, generals and units
        // are created.
        foreach (AIDirector aiDirector in m_aiDirectors)
            aiDirector.Initialize(this, BattleField);

        BattleField.CreateInitialBuildings();
        // Generals are processed with the bodyguard types chosen in the scene, between the
        // buildings and the other battle units.
        BattleField.ProcessGenerals(LeftBodyguard, RightBodyguard);
        BattleField.CreateInitialBattleUnits();

        if (SoundTuning != null)
        {
            // Each tuning unit is placed at the x its LevelSoundTuning cell gives, with a cell y
            // of 2, an id of -1 and visible.
            SoundTuningLeftBattleUnit = CreateInitialBattleUnit(SoundTuning.SoundTuningLeftUnitType, SoundTuning.SoundTuningLeftCell, 2, Side.Left, -1, true);
            SoundTuningRightBattleUnit = CreateInitialBattleUnit(SoundTuning.SoundTuningRightUnitType, SoundTuning.SoundTuningRightCell, 2, Side.Right, -1, true);
        }
    }

    private void CreateCamera()
    {
        CameraController.ZoomDetails zoomDetails = new CameraController.ZoomDetails(
            GameTuningValues.CameraZoomScaleFactor, GameTuningValues.CameraZoomTargetZOffset, GameTuningValues.CameraZoomRotationFactor,
            GameTuningValues.CameraZoomMoveBackFactor1, GameTuningValues.CameraZoomMoveBackFactor2);
        // The drag scale is the tuning value divided by 100; momentum keeps 70% of the drag speed,
        // is capped at 15, loses frameTime / 0.5 of itself each frame, and a finger held still for
        // over 0.1 s before lifting leaves none.
        CameraController.ScrollDetails scrollDetails = new CameraController.ScrollDetails(CameraMinimumX, CameraMaximumX,
            0.01f * GameTuningValues.CameraDragScale, 0.7f, 15.0f, 0.5f, 0.1f, Camera);
        // Both scroll directions start allowed.
        m_cameraController = new CameraController(Camera, scrollDetails, zoomDetails)
        {
            LeftScrollAllowed = true,
            RightScrollAllowed = true
        };
    }

    private void CreatePlayerInterfaces()
    {
        // One set of bars, select behaviour and pause button per player: one in single player, two
        // in multiplayer.
        int playerCount = Multiplayer ? 2 : 1;
        m_unitsMenuBars = new UnitsMenuBar[playerCount];
        m_battleUnitMenuBars = new BattleUnitMenuBar[playerCount];
        m_infoBars = new InfoBar[playerCount];
        m_selectInputBehaviours = new SelectInputBehaviour[playerCount];
        m_pauseButtons = new UIButton[playerCount];

        // A single resources bar, for the left player and hidden in multiplayer; the tooltip
        // starts hidden.
        m_resourcesBar = new ResourcesBar(1u) { Enabled = !Multiplayer };
        Tooltip = new Tooltip(this, 1u) { Enabled = false };

        for (int player = 0; player < playerCount; ++player)
        {
            // Player 0 plays the left side, player 1 the right.
            Side side = player == 0 ? Side.Left : Side.Right;
            m_unitsMenuBars[player] = new UnitsMenuBar(this, 1u, side);
            m_battleUnitMenuBars[player] = new BattleUnitMenuBar(this, 9u, side);
            m_infoBars[player] = new InfoBar(m_battleUnitMenuBars[player], 0, UIManager, ManagedTextureID.InfoBarStrip, UISkins.SmallSkin);
            m_selectInputBehaviours[player] = new SelectInputBehaviour(this, BattleField, m_unitsMenuBars[player], m_battleUnitMenuBars[player], m_resourcesBar);

            // The left player's pause button is anchored top right, the right player's bottom
            // left.
            m_pauseButtons[player] = new UIButton(0, 0, 60, ManagedTextureID.level_pause, UIManager)
            {
                Origin = side == Side.Left ? OriginType.TopRight : OriginType.BottomLeft,
                UIGroupMask = 1u,
                Enabled = true
            };
            // Clicking a pause button pauses with the level menu, when pausing is allowed.
            m_pauseButtons[player].OnClicked += OnPauseButtonClicked;

            m_unitsMenuBars[player].Enabled = true;
        }

        if (Multiplayer && m_multiplayerGameFlow != null)
        {
            for (int player = 0; player < playerCount; ++player)
            {
                // The rounds each player has won, between the slots of the player's bar
                new RoundsDisplay(m_unitsMenuBars[player]);
                // In multiplayer each player's bar starts with the same units at their build cost
                // and the same powers, given a completion of 1.
                foreach (UnitType unitType in m_multiplayerGameFlow.InitialUnitsInUnitsBar)
                    m_unitsMenuBars[player].AddUnit(unitType, BuildingUnit.GetBuildCost(unitType));
                foreach (PowerType powerType in m_multiplayerGameFlow.InitialPowersInUnitsBar)
                    m_unitsMenuBars[player].AddPower(powerType, 1.0f);
            }
        }

        // The level menu is made last, after every player's bars.
        m_levelMenu = new LevelMenu(this);
    }

    private void CreateVictoryCondition()
    {
        // No objective label is made when the level has no victory condition.
        if (ConditionType == VictoryConditionType.None)
            return;

        // The objective label sits below the top letterbox border at the top right, in UI group 1
        // with the other battle UI, which EndLevel hides.
        UILabel backgroundLabel = new UILabel(0, BorderHeight, 70, ManagedTextureID.Objective, UIManager)
        {
            Origin = OriginType.TopRight,
            TextSkin = UISkins.SmallSkin,
            TextColour = Color.white,
            TextAnchor = TextAnchor.MiddleCenter,
            UIGroupMask = 1u
        };
        // The victory condition is set for the left side and gets ConditionTarget as written in
        // the scene.
        m_victoryCondition = VictoryCondition.Create(ConditionType, Side.Left, ConditionUnitType, ConditionResourceType, ConditionTarget, this, backgroundLabel);
    }

    protected override void ClearStaticData()
    {
        if (TheLevel == this)
            TheLevel = null;
    }

    protected override void CreateUIRectangle()
    {
        if (LetterBoxMode && Camera != null)
        {
            float wantedRatio = WantedSceneAspectRatio;
            float currentRatio = (float)Screen.width / (float)Screen.height;
            // A screen narrower than the wanted ratio gets equal bars above and below; e.g. a
            // wanted 1.778 on a 4:3 screen 768 px high: offset = round(0.5 × 768 × (1 −
            // 1.333/1.778)) = 96, leaving the camera 576 rows.
            if (currentRatio < wantedRatio)
            {
                float offsetY = Mathf.Round(0.5f * Screen.height * (1.0f - currentRatio / wantedRatio));
                Camera.pixelRect = new Rect(0.0f, offsetY, Screen.width, Screen.height - 2.0f * offsetY);
            }
            m_uiScale = GetUIScale();
            // BorderHeight is one bar's height; 0 when the camera's rect fills the screen's
            // height.
            BorderHeight = Mathf.RoundToInt(0.5f * (Screen.height - Camera.pixelRect.height));
            CreateLetterBoxUIRectangle();
        }
        else
        {
            base.CreateUIRectangle();
        }
    }

    // ---- Frame update

    protected override void Update()
    {
        try
        {
            base.Update();
            // Only base.Update runs until Start has built the battle field.
            if (BattleField == null)
                return;

            ++UpdateFrameIndex;
            // Real time for the frame comes from the base class's m_deltaTime, capped by
            // MaxFrameTime.
            float deltaRealTime = Mathf.Min(m_deltaTime, MaxFrameTime);
            // Pausing freezes game time but not real time, so the camera, UI and summary keep
            // moving.
            float deltaGameTime = Paused ? 0.0f : deltaRealTime * m_timeMultiplier;
            RealTime += deltaRealTime;

            // The battle itself, in fixed steps
            SimpleProfiler.BeginFrame();
            // E.g. 0.06 s of game time runs one step and carries 0.0267 s; a second such frame has
            // 0.0867 s, runs two steps and carries 0.02 s.
            m_timeStepRemainder += deltaGameTime;
            while (m_timeStepRemainder >= TimeStep)
            {
                m_timeStepRemainder -= TimeStep;
                SimpleProfiler.BeginSection("TimeStepUpdate");
                TimeStepUpdate(TimeStep);
                SimpleProfiler.EndSection();
            }

            SimpleProfiler.BeginSection("FrameStepUpdate");
            FrameStepUpdate(deltaGameTime, deltaRealTime);
            SimpleProfiler.EndSection();
            SimpleProfiler.EndFrame();

            // The outcome is checked once per frame, after that frame's steps.
            if (!m_levelEnded)
            {
                bool victory;
                if (LevelEnded(out victory))
                    EndLevel(victory);
            }

            // Escape closes the level menu when it is open, otherwise pauses with the menu if
            // allowed; it does nothing while a summary is shown.
            if (Input.GetKeyDown(KeyCode.Escape) && m_summaryInputBehaviour == null)
            {
                if (m_levelMenu.Enabled)
                    Resume();
                else if (CanChangePausedStatus(true))
                    Pause(true, true);
            }
        }
        catch (Exception exception)
        {
            SaveException(exception);
            throw;
        }
    }

    private void TimeStepUpdate(float deltaTime)
    {
        ++TimeStepFrameIndex;
        m_gameTime += deltaTime;
        // The gameplay timers stop once the level has ended, so the summary sees the battle's
        // duration.
        if (!m_levelEnded)
        {
            GameplayTimer += deltaTime;
            if (UpdateVictoryConditions)
                VictoryConditionTimer += deltaTime;
        }

        // Due callbacks run before the battle field's step, so a callback sees the field as the
        // previous step left it.
        UpdateDelayedCallbacks();
        BattleField.TimeStepUpdate(deltaTime);

        if (AIDirectorEnabled)
        {
            foreach (AIDirector aiDirector in m_aiDirectors)
                aiDirector.TimeStepUpdate(deltaTime);
        }

        // Units bars advance their production in game time steps.
        foreach (UnitsMenuBar unitsMenuBar in m_unitsMenuBars)
            unitsMenuBar.TimeStepUpdate(deltaTime);

        if (m_victoryCondition != null && UpdateVictoryConditions && !m_levelEnded)
            m_victoryCondition.TimeStepUpdate(deltaTime);

        // Select behaviours step after the bars and the victory condition.
        foreach (SelectInputBehaviour selectInputBehaviour in m_selectInputBehaviours)
            selectInputBehaviour.TimeStepUpdate(deltaTime);
    }

    private void FrameStepUpdate(float deltaGameTime, float deltaRealTime)
    {
        UIManager.Update();
        BattleField.FrameStepUpdate(deltaGameTime);

        // While a summary is shown it replaces the players' select behaviours for the frame.
        if (m_summaryInputBehaviour != null)
        {
            if (m_summaryInputBehaviour.FrameStepUpdate(deltaGameTime, deltaRealTime) == UpdateResult.DestroyMe)
                m_summaryInputBehaviour = null;
        }
        else
        {
            foreach (SelectInputBehaviour selectInputBehaviour in m_selectInputBehaviours)
            {
                // When paused a select behaviour still updates while the tooltip is open or when
                // it asks to.
                if (!Paused || Tooltip.Enabled || selectInputBehaviour.UpdateWhenPaused())
                    selectInputBehaviour.FrameStepUpdate(deltaGameTime, deltaRealTime);
            }
        }

        foreach (BattleUnitMenuBar battleUnitMenuBar in m_battleUnitMenuBars)
        {
            // A battle unit bar updates only while it shows a unit.
            if (battleUnitMenuBar.Enabled && battleUnitMenuBar.Unit != null)
                battleUnitMenuBar.FrameStepUpdate(deltaGameTime, deltaRealTime);
        }

        foreach (InfoBar infoBar in m_infoBars)
        {
            // Info bars advance in real time, also while paused.
            infoBar.Update(deltaRealTime);
            infoBar.DrawGUI();
        }

        // Draws the left player's amounts and whether that side's resources are boosted.
        if (m_resourcesBar.Enabled)
            m_resourcesBar.DrawGUI(m_resources[0], BattleField.AreLeftSideResourcesBoosted());

        if (m_victoryCondition != null)
        {
            // The objective UI is hidden once the level has ended or when the game flow turns it
            // off.
            m_victoryCondition.EnableUI = ShowVictoryConditions && !m_levelEnded;
            if (UpdateVictoryConditions && !m_levelEnded)
                m_victoryCondition.FrameStepUpdate();
        }

        if (m_levelMenu.Enabled)
            m_levelMenu.FrameStepUpdate(deltaGameTime);

        // Leaving the level (CreateLevelNamePresentation) drops the camera controller for the frames before the load
        if (m_cameraController != null)
            m_cameraController.Update(RealTime, deltaGameTime, deltaRealTime);
        UpdateWavePanItems();

        if (m_ambientAudioSource != null)
            m_ambientAudioSource.volume = AmbientVolume;
    }

    private void UpdateDelayedCallbacks()
    {
        // Due callbacks are collected first, then each is removed before it runs, so a callback
        // may add new ones; one added already due runs at the next step.
        List<DelayedCallback> dueCallbacks = m_delayedCallbacks.FindAll(delayedCallback => delayedCallback.Time <= m_gameTime);
        foreach (DelayedCallback delayedCallback in dueCallbacks)
        {
            m_delayedCallbacks.Remove(delayedCallback);
            delayedCallback.Callback(delayedCallback.Parameter);
        }
    }

    /// <summary>
    /// Calls <paramref name="callback"/> with <paramref name="parameter"/> once <paramref name="delay"/> seconds of game time have passed.
    /// </summary>
    public void AddDelayedCallback(Action<object> callback, object parameter, float delay)
    {
        // A delay of 0 or less runs at the next time step, since callbacks are checked once per
        // step.
        m_delayedCallbacks.Add(new DelayedCallback { Time = m_gameTime + delay, Callback = callback, Parameter = parameter });
    }

    // ---- End of the level

    /// <summary>
    /// Whether the battle is over and, if so, whether the left player won it.
    /// </summary>
    public bool LevelEnded(out bool victory)
    {
        // Once the level has ended the stored outcome is returned.
        victory = Victory;
        if (m_levelEnded)
            return true;
        if (BattleField == null)
            return false;

        // The left general is checked first, so if both generals die in the same step the level is
        // lost.
        if (BattleField.HasGeneral(Side.Left) && !BattleField.IsGeneralAlive(Side.Left))
        {
            victory = false;
            return true;
        }
        if (BattleField.HasGeneral(Side.Right) && !BattleField.IsGeneralAlive(Side.Right))
        {
            victory = true;
            return true;
        }
        // A completed victory condition wins only while the condition is being updated.
        if (m_victoryCondition != null && UpdateVictoryConditions && m_victoryCondition.FractionComplete >= 1.0f)
        {
            victory = true;
            return true;
        }
        return false;
    }

    private void EndLevel(bool victory)
    {
        m_levelEnded = true;
        Victory = victory;
        string levelName = Application.loadedLevelName;

        // In multiplayer a victory means the left player, player 1, won the round; each round uses
        // up one remaining round.
        if (Multiplayer)
        {
            if (MultiplayerGameInfo != null)
            {
                if (victory)
                    MultiplayerGameInfo.RoundsWonPlayer1++;
                else
                    MultiplayerGameInfo.RoundsWonPlayer2++;
                MultiplayerGameInfo.RemainingRounds--;
            }
        }
        else if (victory)
        {
            // Stars only for score levels, else 0; a newly completed level also grants
            // UnlockedExperience through the profile.
            int starRating = LevelSummary.IsScoreLevel(levelName) ? LevelCompletionStarRating() : 0;
            // Read before LevelCompleted records the level, which would otherwise make it look
            // completed already.
            WasNewlyCompleteLevel = !ProfileManager.IsCompletedLevel(levelName, Difficulty);
            ProfileManager.LevelCompleted(levelName, Difficulty, starRating, WasNewlyCompleteLevel ? UnlockedExperience : 0);

            LevelDescription levelDescription = LevelDescriptionForLevel(levelName);
            // The challenge counts only on a win, for a level whose description names one.
            if (levelDescription != null && levelDescription.Challenge != ChallengeType.None && IsChallengeMet(levelDescription.Challenge))
            {
                m_challengeCompleted = true;
                ProfileManager.ChallengeCompleted(levelName);
            }
        }

        // The players' controls give way to the summary
        foreach (SelectInputBehaviour selectInputBehaviour in m_selectInputBehaviours)
            selectInputBehaviour.OnDestroy();
        foreach (UnitsMenuBar unitsMenuBar in m_unitsMenuBars)
            unitsMenuBar.Enabled = false;
        Tooltip.Enabled = false;
        // The battle UI (group 1) is hidden and the paused group shown behind the summary.
        UIManager.EnableUIGroup(1u, false);
        UIManager.EnableUIGroup(UIGroups.GamePaused, true);

        // The summary looks at the objective's focal point after a victory with a condition, else
        // at the losing general: the right one after a victory, the left one after a defeat.
        Vector3 focalPoint = m_victoryCondition != null && victory ? m_victoryCondition.FocalPoint : BattleField.GetGeneralPosition(victory ? Side.Right : Side.Left);
        m_summaryInputBehaviour = new LevelSummaryInputBehaviour(focalPoint, OnSummaryDismissed,
            SoundTuningValues2D.LevelSummaryDismissButtonSound, SoundTuningValues2D.LevelSummaryDismissButtonSoundVolume,
            SoundTuningValues2D.LevelMenuRestartSound, SoundTuningValues2D.LevelMenuRestartSoundVolume,
            SoundTuningValues2D.GenericButtonSound, SoundTuningValues2D.GenericButtonSoundVolume);
    }

    private bool IsChallengeMet(ChallengeType challenge)
    {
        switch (challenge)
        {
            case ChallengeType.NoBattleUnitsKilled: return UnitLossesCountPlayer1 == 0;
            case ChallengeType.LessThan5BattleUnitsKilled: return UnitLossesCountPlayer1 < 5;
            case ChallengeType.NoBuildingsDestroyed: return m_playerBuildingsLost == 0;
            case ChallengeType.NoHeadquartersDestroyed: return m_playerHeadquartersLost == 0;
            // Elite versions count towards the same totals; kills are only counted outside
            // multiplayer (CountEnemyKill).
            case ChallengeType.Kill2Samurais: return EnemyUnitsKilled(UnitType.Samurai) + EnemyUnitsKilled(UnitType.EliteSamurai) >= 2;
            case ChallengeType.KillCannon: return EnemyUnitsKilled(UnitType.Cannon) + EnemyUnitsKilled(UnitType.EliteCannon) >= 1;
            case ChallengeType.DestroyAll4Watchtowers: return EnemyUnitsKilled(UnitType.WatchtowerBuilding) >= 4;
            case ChallengeType.DestroyAll5Watchtowers: return EnemyUnitsKilled(UnitType.WatchtowerBuilding) >= 5;
            case ChallengeType.UseLessThan15Buildings: return m_playerBuildingsPlaced < 15;
            case ChallengeType.DestroyEnemyBase:
                // The enemy base counts as destroyed when no right-side building other than the
                // general's building is alive.
                foreach (BuildingUnit buildingUnit in BattleField.BuildingUnits)
                {
                    if (buildingUnit.Side == Side.Right && buildingUnit.Type != UnitType.GeneralBuilding && buildingUnit.IsAlive)
                        return false;
                }
                return true;
        }
        // Any challenge not listed, None included, is not met.
        return false;
    }

    private int EnemyUnitsKilled(UnitType unitType)
    {
        int count;
        // TryGetValue leaves count at 0 for types never killed.
        m_enemyUnitsKilled.TryGetValue(unitType, out count);
        return count;
    }

    /// <summary>
    /// The score of a won level: the completion bonus plus what is left of the penalty allowances for lost
    /// units and for seconds used (counted over the whole group for the last level of a level group).
    /// </summary>
    public int LevelCompletionBonus()
    {
        int unitLosses = UnitLossesCountPlayer1;
        int secondsUsed = Mathf.FloorToInt(VictoryConditionTimer);
        int levelIndexInGroup;
        bool lastInGroup;
        // For the last level of the chapter 1 group, the chapter-wide losses and seconds stored in
        // the profile are added.
        if (LevelSummary.LevelBelongsToChapter1Group(Application.loadedLevelName, out lastInGroup, out levelIndexInGroup) && lastInGroup)
        {
            ApplicationProfile.SummaryResults previousStats = ProfileManager.ApplicationProfile.GetChapterWideSummaryResults(1);
            unitLosses += previousStats.UnitsLost;
            secondsUsed += previousStats.SecondsUsed;
        }

        // Each penalty is capped at its allowance; e.g. bonus 1000, 50 per death up to 10 deaths,
        // 2 per second up to 300 s: 3 deaths and 120 s give 1000 + (500 − 150) + (600 − 240) =
        // 1710.
        int deadUnitsPenalty = GamePlaySetup.DeadUnitPenalty * Mathf.Min(GamePlaySetup.MaxCompletionDeaths, unitLosses);
        int secondsOverPenalty = GamePlaySetup.PerSecondPenalty * Mathf.Min(GamePlaySetup.MaxCompletionSeconds, secondsUsed);
        return CompletionBonus
             + GamePlaySetup.DeadUnitPenalty * GamePlaySetup.MaxCompletionDeaths - deadUnitsPenalty
             + GamePlaySetup.PerSecondPenalty * GamePlaySetup.MaxCompletionSeconds - secondsOverPenalty;
    }

    public int LevelCompletionStarRating()
    {
        int bonus = LevelCompletionBonus();
        // One star at least, a second at TwoStarThreshold and a third at ThreeStarThreshold, each
        // checked on its own; e.g. thresholds 1500 and 2000 and a bonus of 1710 give 2 stars.
        return 1 + (bonus >= GamePlaySetup.TwoStarThreshold ? 1 : 0) + (bonus >= GamePlaySetup.ThreeStarThreshold ? 1 : 0);
    }

    private void OnSummaryDismissed(bool replayLevel, long score)
    {
        // A replay, or more multiplayer rounds to play, reloads this scene; MultiplayerGameInfo
        // keeps the round count across the reload as it is static.
        if (replayLevel || (Multiplayer && MultiplayerGameInfo != null && MultiplayerRoundsToPlay()))
        {
            Restart();
        }
        else if (Victory && !Multiplayer && WasNewlyCompleteLevel
              && (UnlockedExperience > 0 || UnlockedUnitType != UnitType.None || UnlockedPowerType != PowerType.None))
        {
            // A first win that unlocks experience, a unit or a power shows the unlock summary
            // next; dismissing that leaves the level.
            m_summaryInputBehaviour = new UnlockedSummaryInputBehaviour(this, m_challengeCompleted, OnUnlockedSummaryDismissed,
                SoundTuningValues2D.LevelSummaryDismissButtonSound, SoundTuningValues2D.LevelSummaryDismissButtonSoundVolume);
        }
        else
        {
            LeaveLevel();
        }
    }

    private void OnUnlockedSummaryDismissed(bool replayLevel, long score)
    {
        LeaveLevel();
    }

    private bool MultiplayerRoundsToPlay()
    {
        // Best of Rounds: e.g. 3 rounds need 2 wins, so after a 2 to 0 start the third round is
        // not played although one remains.
        int roundsToWin = (MultiplayerGameInfo.Rounds + 1) / 2;
        return MultiplayerGameInfo.RemainingRounds > 0
            && MultiplayerGameInfo.RoundsWonPlayer1 < roundsToWin && MultiplayerGameInfo.RoundsWonPlayer2 < roundsToWin;
    }

    /// <summary>
    /// Loads the level that follows this one: the next tutorial, the credits after the last battle, the campaign map,
    /// or the skirmish / multiplayer menu.
    /// </summary>
    private void LeaveLevel()
    {
        string levelName = Application.loadedLevelName;
        // The campaign map is the default, also after a defeat in a campaign level.
        string nextLevel = Main.JapanMapLevelName;
        if (Multiplayer)
        {
            Main.FirstMenuToOpen = typeof(MultiplayerMenu);
            // Cleared so that the next multiplayer level begins a new game.
            MultiplayerGameInfo = null;
            nextLevel = Main.MainMenuLevelName;
        }
        else if (IsSkirmishLevel(levelName))
        {
            Main.FirstMenuToOpen = typeof(SkirmishMenu);
            nextLevel = Main.MainMenuLevelName;
        }
        else if (Victory && levelName == Main.FinalLevelName)
        {
            nextLevel = Main.CreditsLevelName;
        }
        else if (Victory && Main.IsTutorialLevelName(levelName))
        {
            // The last tutorial, once won, falls back to the campaign map.
            int tutorialIndex = Array.IndexOf(Main.TutorialLevelNames, levelName);
            if (tutorialIndex < Main.TutorialLevelNames.Length - 1)
                nextLevel = Main.TutorialLevelNames[tutorialIndex + 1];
        }
        StartLevel(nextLevel, false, Victory);
    }

    public void QuitLevel()
    {
        Pause(false, false);
        // A quit counts as not won, so LeaveLevel does not go on to the credits or the next
        // tutorial.
        Victory = false;
        LeaveLevel();
    }

    public void Restart()
    {
        // Unpauses and hides the level menu before reloading the same scene.
        Pause(false, false);
        StartLevel(Application.loadedLevelName, false, false);
    }

    // ---- Pausing

    public new void Pause(bool paused)
    {
        // Hides the level menu, as the menu flag is false.
        Pause(paused, false);
    }

    /// <summary>
    /// Stops or restarts the battle; <paramref name="showLevelMenu"/> opens the level menu (resume, restart, quit) while paused.
    /// </summary>
    public void Pause(bool paused, bool showLevelMenu)
    {
        // Pausing while paused, or resuming while running, only changes the menu's visibility.
        if (paused != Paused)
        {
            base.Pause(paused);
            if (BattleField != null)
                BattleField.PauseUnitAudio(paused);
            if (m_musicPlayer != null)
                m_musicPlayer.Pause(paused);
            // Pausing also stops the battle units' audio, the music and the spot sources.
            PauseSpotSources(paused);
        }
        // The menu shows only while paused with the menu asked for.
        if (m_levelMenu != null)
            m_levelMenu.Enabled = paused && showLevelMenu;
    }

    public void Resume()
    {
        Pause(false, false);
    }

    public override bool CanChangePausedStatus(bool to)
    {
        // Nothing can change before the level starts or after it ends; otherwise pausing is
        // allowed, and unpausing only when paused.
        return LevelStarted && !m_levelEnded && (to || Paused);
    }

    public void ChangePauseStatus(bool paused)
    {
        // Pausing this way opens the level menu.
        Pause(paused, paused);
    }

    private void OnPauseButtonClicked(UIElement element, Vector2 position)
    {
        if (CanChangePausedStatus(true))
            Pause(true, true);
    }

    public void ShowMultiplayerPauseButtons(Side side, bool show)
    {
        // Ignored for a player without a pause button; the button shows only while
        // PauseButtonEnabled is on.
        int player = PlayerIndex(side);
        if (player < m_pauseButtons.Length && m_pauseButtons[player] != null)
            m_pauseButtons[player].Enabled = show && m_pauseButtonEnabled;
    }

    // ---- Saving and resuming

    // What the game flow's SetEnabled commands have switched in this battle, saved with it
    public readonly Dictionary<SetEnabledCommand.OptionType, bool> GameFlowSwitches = new Dictionary<SetEnabledCommand.OptionType, bool>();

    // The battle is saved when the application goes to the background; it is not needed once it comes back
    private new void OnApplicationPause(bool pause)
    {
        base.OnApplicationPause(pause);
        if (!pause)
            DeleteGameStateFile();
        else if (LevelStarted && !m_levelEnded)
            SaveGameState();
    }

    private void OnApplicationQuit()
    {
        // A battle under way is saved, so the next Start of this scene can resume it.
        if (LevelStarted && !m_levelEnded)
            SaveGameState();
    }

    /// <summary>
    /// The battle's own state before the camera and the game flow: its clock, the resources, the game flow's switches,
    /// every unit standing (with where it stands, then its own state), the battle field and the players' units bars.
    /// </summary>
    protected override void SaveState(StreamWriter writer)
    {
        // A whole save ends with "eof" and a CR LF, as TryGetValidSavedGameState reads it
        writer.NewLine = "\r\n";
        writer.WriteLine("level start");
        // The state line holds the game time, the gameplay timer, the victory condition timer and
        // the left side's unit losses.
        writer.WriteLine(string.Format("{0} {1} {2} {3} {4}", "state", m_gameTime, GameplayTimer, VictoryConditionTimer, UnitLossesCountPlayer1));
        // One line per player with every resource amount in ResourceType order.
        for (int player = 0; player < m_resources.Length; ++player)
            writer.WriteLine("resources " + player + " " + string.Join(" ", Array.ConvertAll(m_resources[player], amount => amount.ToString())));
        foreach (KeyValuePair<SetEnabledCommand.OptionType, bool> option in GameFlowSwitches)
            writer.WriteLine(string.Format("{0} {1} {2}", "enabled", option.Key, option.Value));

        foreach (Unit unit in BattleField.Units)
        {
            // A watchtower's archers come back with their tower
            if (!unit.IsAlive || unit.Type == UnitType.Watchtower)
                continue;
            BuildingUnit buildingUnit = unit as BuildingUnit;
            // Buildings store their turn in 60 degree steps, so CreatePlacedBuildingShape can turn
            // a fresh shape the same way.
            int rotation = buildingUnit != null ? BuildingShapeRotation(buildingUnit) : 0;
            bool visible = !(unit is BattleUnit) || ((BattleUnit)unit).IsVisible;
            // The fields are type, ID, cell x and y, side, rotation and visibility, which
            // LoadState reads at the same positions.
            writer.WriteLine(string.Format("{0} {1} {2} {3} {4} {5} {6} {7}", "unit", unit.Type, unit.ID, unit.Cell.X, unit.Cell.Y, unit.Side, rotation, visible));
            unit.SaveState(writer);
        }

        writer.WriteLine("battlefield");
        BattleField.SaveState(writer);
        // Each bar's section follows its own tagged line, so LoadState knows which player's bar it
        // is.
        for (int player = 0; player < m_unitsMenuBars.Length; ++player)
        {
            writer.WriteLine("unitsmenubar " + player);
            m_unitsMenuBars[player].SaveState(writer);
        }
        writer.WriteLine("level end");
        base.SaveState(writer);
    }

    protected override void LoadState(TextReader reader)
    {
        reader.ReadLine(); // header
        // IDs of the units found in the save, so that scene units missing from it can be destroyed
        // afterwards.
        List<int> savedUnitIDs = new List<int>();
        bool done = false;
        while (!done)
        {
            string[] words = reader.ReadWords(' ');
            // Any line with another first word, such as the level end line, ends the loop.
            switch (words[0])
            {
                case "state":
                    m_gameTime = float.Parse(words[1]);
                    GameplayTimer = float.Parse(words[2]);
                    VictoryConditionTimer = float.Parse(words[3]);
                    UnitLossesCountPlayer1 = int.Parse(words[4]);
                    break;
                case "resources":
                    float[] resources = m_resources[int.Parse(words[1])];
                    for (int i = 0; i < resources.Length; ++i)
                        resources[i] = float.Parse(words[2 + i]);
                    break;
                case "enabled":
                    SetEnabledCommand.OptionType option = (SetEnabledCommand.OptionType)Enum.Parse(typeof(SetEnabledCommand.OptionType), words[1]);
                    // Replays the switch through a SetEnabledCommand, so it takes effect as it did
                    // during the battle.
                    new SetEnabledCommand(option, bool.Parse(words[2])).Execute(m_gameFlowController, 0);
                    break;
                case "unit":
                    UnitType unitType = (UnitType)Enum.Parse(typeof(UnitType), words[1]);
                    int id = int.Parse(words[2]);
                    // A unit the scene already made under this ID is reused; otherwise it is
                    // created from the saved fields.
                    Unit unit = BattleField.GetUnit(id) ?? CreateSavedUnit(unitType, id, int.Parse(words[3]), int.Parse(words[4]),
                        (Side)Enum.Parse(typeof(Side), words[5]), int.Parse(words[6]), bool.Parse(words[7]));
                    if (unit != null)
                    {
                        savedUnitIDs.Add(id);
                        unit.LoadState(reader);
                    }
                    else
                    {
                        // A unit that could not be made has its section skipped, so the next
                        // tagged line is read.
                        SkipSavedSection(reader);
                    }
                    break;
                case "battlefield":
                    BattleField.LoadState(reader);
                    break;
                case "unitsmenubar":
                    m_unitsMenuBars[int.Parse(words[1])].LoadState(reader);
                    break;
                default:
                    done = true;
                    break;
            }
        }

        // What the scene starts with and was gone when the battle was saved
        foreach (Unit unit in new List<Unit>(BattleField.Units))
        {
            // Watchtower units are kept, as they are not saved on their own.
            if (!savedUnitIDs.Contains(unit.ID) && unit.Type != UnitType.Watchtower)
                BattleField.DestroyUnit(unit);
        }
        base.LoadState(reader);
    }

    private Unit CreateSavedUnit(UnitType unitType, int id, int cellX, int cellY, Side side, int rotation, bool visible)
    {
        // Buildings are rebuilt at full health as initial builds, turned by the saved rotation.
        if (Unit.IsBuildingUnit(unitType))
            return CreateBuildingUnit(unitType, id, 1.0f, cellX, cellY, side, rotation, true);
        return CreateInitialBattleUnit(unitType, cellX, cellY, side, id, visible);
    }

    // A unit's state is one section ("... start" to "... end") of lines
    private static void SkipSavedSection(TextReader reader)
    {
        // Reads up to and including the first line ending in " end", or to the end of the text.
        string line;
        while ((line = reader.ReadLine()) != null && !line.EndsWith(" end"))
        {
        }
    }

    // The steps of 60 degrees a placed building is turned by from its shape's first direction
    private static int BuildingShapeRotation(BuildingUnit buildingUnit)
    {
        GridCell.Direction[][] directions = BuildingShape.GetDirections(buildingUnit.Type);
        // A building without a placed shape, or a type without shape directions, counts as
        // unturned.
        if (buildingUnit.Shape == null || directions.Length == 0 || directions[0].Length == 0)
            return 0;
        int count = (int)GridCell.Direction.Count;
        // E.g. with 6 directions, a shape whose first component now points to direction 1 while
        // the type's first is 4 gives (1 − 4 + 6) % 6 = 3 steps.
        return ((int)buildingUnit.Shape.ComponentsDirections[0][0] - (int)directions[0][0] + count) % count;
    }

    // ---- Input

    public bool FingerDown(FingerID finger)
    {
        return m_inputCollector.FingerDown(finger);
    }

    public Vector2 FingerPosition(FingerID finger)
    {
        return m_inputCollector.FingerPosition(finger);
    }

    public void AddInputHandler(InputHandler handler, int priority)
    {
        m_inputCollector.AddHandler(handler, priority);
    }

    public void RemoveInputHandler(InputHandler handler)
    {
        m_inputCollector.RemoveHandler(handler);
    }

    public void ClearPlayersTrackingFinger(FingerID finger)
    {
        // A finger is released from whichever player tracked it.
        if (TrackingFingerPlayer1 == finger)
            TrackingFingerPlayer1 = FingerID.None;
        if (TrackingFingerPlayer2 == finger)
            TrackingFingerPlayer2 = FingerID.None;
    }

    private bool HandleLevelInput(InputEvent inputEvent, FingerID finger)
    {
        // Nothing is handled while the level menu is open; once a summary is shown it takes every
        // event.
        if (BattleField == null || m_levelMenu.Enabled)
            return false;
        if (m_summaryInputBehaviour != null)
            return m_summaryInputBehaviour.HandleInput(inputEvent, finger);

        Vector2 position = new Vector2(inputEvent.FingerX, inputEvent.FingerY);
        if (InputEvent.IsFingerEvent(inputEvent.Type))
        {
            int player = 0;
            if (Multiplayer)
            {
                // Player 2 plays from the top half of the screen; a finger put down belongs to one player only
                if (inputEvent.Type == InputEvent.EventType.FingerDown)
                {
                    ClearPlayersTrackingFinger(finger);
                    if (position.y >= 0.5f * Screen.height)
                        TrackingFingerPlayer2 = finger;
                    else
                        TrackingFingerPlayer1 = finger;
                }
                // Moves and lifts go to the player tracking the finger; an untracked finger goes
                // by screen half. E.g. a finger put down at y = 700 on a 1000 px high screen
                // belongs to player 2 wherever it moves after.
                player = finger == TrackingFingerPlayer2 || (finger != TrackingFingerPlayer1 && position.y >= 0.5f * Screen.height) ? 1 : 0;
            }
            else if (inputEvent.Type == InputEvent.EventType.FingerDown)
            {
                // In single player the last finger put down is the tracked one.
                TrackingFingerPlayer1 = finger;
            }

            SelectInputBehaviour selectInputBehaviour = m_selectInputBehaviours[player];
            // An open tooltip pauses the battle and still takes the finger that closes it
            if ((!Paused || Tooltip.Enabled || selectInputBehaviour.UpdateWhenPaused()) && selectInputBehaviour.HandleInput(inputEvent, finger))
            {
                // A handled event still records the position, so a later camera drag measures from
                // it.
                m_previousFingerPosition = position;
                return true;
            }

            // Only single player drags the camera, and not while paused.
            if (!Multiplayer && !Paused)
                DragCamera(inputEvent.Type, position);
            m_previousFingerPosition = position;
            return false;
        }

        switch (inputEvent.Type)
        {
            case InputEvent.EventType.ScrollLeft:
                if (m_cameraController.LeftScrollAllowed)
                    m_cameraController.ForceScroll(0.01f, m_cameraController.UnzoomedPositionX - 10.0f * m_deltaTime * inputEvent.Pressure);
                return true;
            case InputEvent.EventType.ScrollRight:
                if (m_cameraController.RightScrollAllowed)
                    m_cameraController.ForceScroll(0.01f, m_cameraController.UnzoomedPositionX + 10.0f * m_deltaTime * inputEvent.Pressure);
                return true;
            case InputEvent.EventType.ZoomIn:
            case InputEvent.EventType.ZoomOut:
                if (CanZoom)
                {
                    float zoomChange = inputEvent.Type == InputEvent.EventType.ZoomIn ? ZoomStep : -ZoomStep;
                    // E.g. a zoom of 0.5 steps to 0.75 over 0.25 s; a step past either end is
                    // clamped.
                    m_cameraController.ForceZoom(ZoomStepTime, Mathf.Clamp(NormalizedCameraZoom + zoomChange, 0.0f, 1.0f));
                }
                return true;
            // Building keys select the left player's selectable building of that type.
            case InputEvent.EventType.SelectGeneral: return SelectPlayerBuilding(UnitType.GeneralBuilding);
            case InputEvent.EventType.SelectHQ: return SelectPlayerBuilding(UnitType.HQ);
            case InputEvent.EventType.SelectMarket: return SelectPlayerBuilding(UnitType.Market);
            case InputEvent.EventType.SelectBlacksmith: return SelectPlayerBuilding(UnitType.Blacksmith);
            case InputEvent.EventType.SelectLumbercamp: return SelectPlayerBuilding(UnitType.LumberCamp);
            case InputEvent.EventType.SelectShrine: return SelectPlayerBuilding(UnitType.Shrine);
            case InputEvent.EventType.SelectDojo: return SelectPlayerBuilding(UnitType.Dojo);
            case InputEvent.EventType.SelectBarracks: return SelectPlayerBuilding(UnitType.Barracks);
            case InputEvent.EventType.SelectMonastery: return SelectPlayerBuilding(UnitType.Monastery);
            case InputEvent.EventType.SelectNextBuilding: return SelectNextPlayerBuilding(1);
            case InputEvent.EventType.SelectPrevBuilding: return SelectNextPlayerBuilding(-1);
            case InputEvent.EventType.DebugMenu:
                // Toggles the debug menu on and off.
                m_debugMenu = m_debugMenu == null ? CreateDebugMenu() : null;
                return true;
            case InputEvent.EventType.DebugTimeFaster: m_timeMultiplier *= 2.0f; return true;
            case InputEvent.EventType.DebugTimeSlower: m_timeMultiplier *= 0.5f; return true;
            case InputEvent.EventType.DebugStates: Debugging.DebugLogAtomStates = !Debugging.DebugLogAtomStates; return true;
            case InputEvent.EventType.SaveGameState: SaveGameState(); return true;
        }
        return false;
    }

    // The debug menu's options do what the debug input events do
    private DebugMenu CreateDebugMenu()
    {
        DebugMenu debugMenu = new DebugMenu(UITuningValues.DebugMenuSkin);
        debugMenu.AddOption("Faster", () => m_timeMultiplier *= 2.0f);
        debugMenu.AddOption("Slower", () => m_timeMultiplier *= 0.5f);
        debugMenu.AddOption("Atom states", () => Debugging.DebugLogAtomStates = !Debugging.DebugLogAtomStates);
        debugMenu.AddOption("Save", SaveGameState);
        return debugMenu;
    }

    protected override void OnGUI()
    {
        base.OnGUI();
        if (m_debugMenu != null)
            m_debugMenu.OnGUI();
    }

    private void DragCamera(InputEvent.EventType eventType, Vector2 position)
    {
        if (eventType == InputEvent.EventType.FingerDown)
        {
            // A drag begins only when the finger goes down off the UI.
            if (!UIManager.PositionOverUIElements(position))
                m_cameraController.BeginDrag();
        }
        else if (eventType == InputEvent.EventType.FingerMove)
        {
            // UpdateDrag ignores moves when no drag began.
            m_cameraController.UpdateDrag(position, m_previousFingerPosition, m_uiScale);
        }
        else if (eventType == InputEvent.EventType.FingerUp && m_cameraController.CameraDragging)
        {
            // Lifting the finger hands the drag's speed over to momentum.
            m_cameraController.StopDrag(RealTime);
        }
    }

    private bool SelectPlayerBuilding(UnitType buildingType)
    {
        Unit building = BattleField.GetSelectableBuilding(buildingType, Side.Left);
        // A building may offer another unit to select (SelectableUnit); the building itself is
        // selected otherwise.
        return building != null && !Paused && m_summaryInputBehaviour == null && m_selectInputBehaviours[0].SelectUnit(building.SelectableUnit ?? building);
    }

    private bool SelectNextPlayerBuilding(int step)
    {
        List<Unit> buildings = BattleField.GetSelectableBuildings(Side.Left);
        if (buildings.Count == 0 || Paused || m_summaryInputBehaviour != null)
            return false;
        // Wraps both ways: with 3 buildings, +1 from index 2 gives 0 and −1 from 0 gives 2.
        m_selectedBuildingIndex = (m_selectedBuildingIndex + step + buildings.Count) % buildings.Count;
        Unit building = buildings[m_selectedBuildingIndex];
        return m_selectInputBehaviours[0].SelectUnit(building.SelectableUnit ?? building);
    }

    public override void ShowUITooltip(ManagedTextureID texture, UITooltip uiTooltip)
    {
        // Tooltips go to the first player's select behaviour, and not while a summary is shown.
        if (m_selectInputBehaviours.Length > 0 && m_summaryInputBehaviour == null)
            m_selectInputBehaviours[0].ShowUITooltip(texture, uiTooltip);
    }

    // ---- Camera

    public Vector3 WorldPositionOnGround(Vector2 screenPosition)
    {
        Ray ray = Camera.ScreenPointToRay(screenPosition);
        // The ground is the plane at the hex grid's height, or y = 0 before the battle field
        // exists.
        float groundY = BattleField != null ? BattleField.HexGrid.transform.position.y : 0.0f;
        // A ray almost parallel to the ground never meets it; its origin is returned instead.
        if (Mathf.Abs(ray.direction.y) < 0.0001f)
            return ray.origin;
        // E.g. a ray from y = 10 falling 0.5 per unit meets y = 0 after 20 units.
        float distance = (groundY - ray.origin.y) / ray.direction.y;
        return ray.origin + distance * ray.direction;
    }

    // ---- Bars and messages

    private static int PlayerIndex(Side side)
    {
        // Any side other than Right, None included, maps to player 0.
        return side == Side.Right ? 1 : 0;
    }

    public UnitsMenuBar UnitsMenuBarForSide(Side side)
    {
        int player = PlayerIndex(side);
        // Null for the right side in single player, where only one bar exists.
        return player < m_unitsMenuBars.Length ? m_unitsMenuBars[player] : null;
    }

    /// <summary>
    /// The bar of the building that the (first) player has selected.
    /// </summary>
    public BuildingUnitMenuBar BuildingUnitMenuBar
    {
        // Null before Start has made the select behaviours.
        get { return m_selectInputBehaviours.Length > 0 ? m_selectInputBehaviours[0].BuildingUnitMenuBar : null; }
    }

    public BattleUnitMenuBar BattleUnitMenuBarForSide(Side side)
    {
        int player = PlayerIndex(side);
        return player < m_battleUnitMenuBars.Length ? m_battleUnitMenuBars[player] : null;
    }

    public void EnableUnitsMenuBar(UnitsMenuBar unitsMenuBar, bool enable)
    {
        if (unitsMenuBar != null)
            unitsMenuBar.Enabled = enable;
    }

    public void SetInfoBarMessage(Side side, LocalizedStringID stringID)
    {
        int player = PlayerIndex(side);
        // Ignored for a player without an info bar, and for LocalizedStringID.None.
        if (player < m_infoBars.Length && stringID != LocalizedStringID.None)
            m_infoBars[player].SetMessage(GetLocalizedString(stringID));
    }

    public void SetPlayer1InfoBarPosition()
    {
        // Aligns the left info bar with the position its battle unit bar gives.
        if (m_infoBars.Length > 0)
            m_infoBars[0].PositionY = Mathf.RoundToInt(m_battleUnitMenuBars[0].PositionForInfoBar());
    }

    public void AddInfoBarInsufficientResourcesMessage(Side side, UnitCost cost)
    {
        int player = PlayerIndex(side);
        if (player >= m_infoBars.Length)
            return;
        // One message per part of the cost the side lacks, so a cost short in both resources gives
        // two.
        if (cost.ResourceType1 != ResourceType.None && GetResourceAmount(side, cost.ResourceType1) < cost.ResourceAmount1)
            m_infoBars[player].AddMessage(GetLocalizedString(NeedMoreMessage(cost.ResourceType1)));
        if (cost.ResourceType2 != ResourceType.None && GetResourceAmount(side, cost.ResourceType2) < cost.ResourceAmount2)
            m_infoBars[player].AddMessage(GetLocalizedString(NeedMoreMessage(cost.ResourceType2)));
    }

    private static LocalizedStringID NeedMoreMessage(ResourceType resourceType)
    {
        switch (resourceType)
        {
            case ResourceType.Gold: return LocalizedStringID.NeedMoreGold;
            case ResourceType.Wood: return LocalizedStringID.NeedMoreWood;
            case ResourceType.Iron: return LocalizedStringID.NeedMoreIron;
            // Every other resource type, Honour included, gets the honour message.
            default: return LocalizedStringID.NeedMoreHonor;
        }
    }

    public void SetInfoBarProductionDependencyMessage(Side side, UnitType dependentUnitType, bool mustBeDeployed)
    {
        int player = PlayerIndex(side);
        if (player < m_infoBars.Length)
        {
            string message = GetLocalizedString(mustBeDeployed ? LocalizedStringID.NeedPrecursorDeployed : LocalizedStringID.NeedPrecursorBuilt);
            // The localized text takes the dependent unit's name as its first placeholder.
            m_infoBars[player].SetMessage(string.Format(message, GetUnitOrPowerName(dependentUnitType, PowerType.None)));
        }
    }

    public string GetUnitOrPowerName(UnitType unitType, PowerType powerType)
    {
        return GetUnitOrPowerString(unitType, powerType, "_Name");
    }

    public string GetUnitOrPowerDescription(UnitType unitType, PowerType powerType)
    {
        return GetUnitOrPowerString(unitType, powerType, "_Description");
    }

    private string GetUnitOrPowerString(UnitType unitType, PowerType powerType, string suffix)
    {
        // The key is the unit type's name when one is given, else the power's, plus the suffix,
        // e.g. Samurai gives Samurai_Name; a key with no localized string is returned as it is.
        string name = (unitType != UnitType.None ? unitType.ToString() : powerType.ToString()) + suffix;
        return Enum.IsDefined(typeof(LocalizedStringID), name)
             ? GetLocalizedString((LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), name))
             : name;
    }

    // The game flow waits on the tooltip's own Enabled (WaitUntilTooltipDisplayedCommand)
    public void TooltipOpened()
    {
    }

    public void TooltipClosed()
    {
    }

    public void CutsceneEnded()
    {
        ProfileManager.CutsceneCompleted(Application.loadedLevelName);
    }

    public override void PlayButtonProgressCompleteSound(UIButton button)
    {
        PlayUISound(SoundTuningValues2D.UnitBuildCompleted, SoundTuningValues2D.UnitBuildCompletedVolume);
    }

    // ---- Resources

    public float GetResourceAmount(Side side, ResourceType resourceType)
    {
        // ResourceType.None reads as 0; any other type indexes the per-player array directly.
        return resourceType == ResourceType.None ? 0.0f : m_resources[PlayerIndex(side)][(int)resourceType];
    }

    public void AddResourceAmount(Side side, ResourceType resourceType, float amount)
    {
        // Adding to None does nothing.
        if (resourceType != ResourceType.None)
            m_resources[PlayerIndex(side)][(int)resourceType] += amount;
    }

    public void TrySubtractResourceAmount(Side side, ResourceType resourceType, int amount)
    {
        if (resourceType != ResourceType.None)
        {
            float[] resources = m_resources[PlayerIndex(side)];
            // Stops at 0: taking 30 from 20 leaves 0.
            resources[(int)resourceType] = Mathf.Max(0.0f, resources[(int)resourceType] - amount);
        }
    }

    public bool CanPlayerAfford(UnitCost cost)
    {
        // Only the left player's amounts are checked; testing features make every cost affordable.
        return EnableTestingFeatures
            || ((cost.ResourceType1 == ResourceType.None || GetResourceAmount(Side.Left, cost.ResourceType1) >= cost.ResourceAmount1)
             && (cost.ResourceType2 == ResourceType.None || GetResourceAmount(Side.Left, cost.ResourceType2) >= cost.ResourceAmount2));
    }

    private void Refund(Side side, UnitCost cost)
    {
        // Both parts of the cost come back; a part of type None adds nothing.
        AddResourceAmount(side, cost.ResourceType1, cost.ResourceAmount1);
        AddResourceAmount(side, cost.ResourceType2, cost.ResourceAmount2);
    }

    // ---- Production in the units bar

    public UnitCost GetPlayerUnitCost(UnitType unitType)
    {
        BattleUnitDefinition.TuningParameters tuningParameters;
        // A type with no battle unit tuning costs UnitCost.Zero here.
        return m_battleUnitTuningParameters.TryGetValue(unitType, out tuningParameters) ? tuningParameters.BuildCost : UnitCost.Zero;
    }

    public bool UnitIsUnique(UnitType unitType)
    {
        BattleUnitDefinition.TuningParameters tuningParameters;
        return m_battleUnitTuningParameters.TryGetValue(unitType, out tuningParameters) && tuningParameters.IsUniqueUnit;
    }

    public bool UnitsBarContainsUnitType(UnitType unitType, bool finishedOnly)
    {
        // True when any player's bar holds the type.
        foreach (UnitsMenuBar unitsMenuBar in m_unitsMenuBars)
        {
            if (unitsMenuBar.ContainsUnitType(unitType, finishedOnly))
                return true;
        }
        return false;
    }

    public bool CanProduceUnit(UnitType unitType, Side side)
    {
        return BattleField.CanProduceUnit(unitType, side);
    }

    public bool UnitProductionCanBeCompleted(UnitType unitType)
    {
        return BattleField.UnitProductionCanBeCompleted(unitType);
    }

    public bool BuildingIsPlaceable(UnitType buildingType, Side side)
    {
        // The CanPlaceBuildings switch must be on as well.
        return CanPlaceBuildings && BattleField.BuildingIsPlaceable(buildingType, side);
    }

    public bool PlayerHasUnitOfType(UnitType unitType, bool builtIsEnough)
    {
        return builtIsEnough ? BattleField.SideHasBuildingProductionDependency(Side.Left, unitType) : BattleField.SideHasUnitProductionDependency(Side.Left, unitType);
    }

    public bool CanBuildLegendaryUnit(UnitType unitType)
    {
        // Legendary units only outside multiplayer, with an active profile that has the unit
        // available.
        return !Multiplayer && ProfileManager.ActivePlayerProfile != null && ProfileManager.IsUnitAvailable(unitType);
    }

    /// <summary>
    /// The legendary version of a power when the player has one left to use, otherwise the power itself.
    /// </summary>
    public PowerType GetBestPowerType(PowerType powerType)
    {
        PowerType legendaryPowerType = PowerType.None;
        switch (powerType)
        {
            case PowerType.Sustain: legendaryPowerType = PowerType.LegendarySustain; break;
            case PowerType.RainOfSteel: legendaryPowerType = PowerType.RainOfFire; break;
            case PowerType.SlayThemAll: legendaryPowerType = PowerType.ButcherThemAll; break;
        }
        // A legendary power is offered only outside multiplayer, with an active profile that has
        // it available.
        bool legendaryAvailable = legendaryPowerType != PowerType.None && !Multiplayer
                               && ProfileManager.ActivePlayerProfile != null && ProfileManager.IsPowerAvailable(legendaryPowerType);
        return legendaryAvailable ? legendaryPowerType : powerType;
    }

    /// <summary>
    /// How many more units of this type the player's upgrades will recruit as elite units in this level.
    /// </summary>
    public int RemainingEliteUpgrades(UnitType unitType)
    {
        UnitType buildingType = BattleField.GetUnitTypeThatBuildsThisUnitType(unitType);
        // No elite recruits in multiplayer or for units that no building produces.
        if (buildingType == UnitType.None || Multiplayer)
            return 0;
        int level = -1;
        UpgradesCatalog.UpgradeType upgradeType = UpgradeWhichEnhancesRecruitmentElite(buildingType, unitType, ref level);
        if (upgradeType == UpgradesCatalog.UpgradeType.None)
            return 0;
        int recruited;
        m_eliteRecruitments.TryGetValue(unitType, out recruited);
        // The upgrade's rounded value is the number of elite recruits; e.g. a value of 3 with 1
        // elite already recruited leaves 2.
        return Mathf.Max(0, Mathf.RoundToInt(UnitUpgradeValue(buildingType, upgradeType)) - recruited);
    }

    public UpgradesCatalog.UpgradeType RecruitmentTimeEnhancementFromUpgrades(UnitType unitType, ref UnitType unitWithRecruitmentUpgrade, ref float enhancement)
    {
        UnitType buildingType = BattleField.GetUnitTypeThatBuildsThisUnitType(unitType);
        if (buildingType == UnitType.None || Multiplayer)
            return UpgradesCatalog.UpgradeType.None;

        // An instant recruitment upgrade takes precedence and reports 100 as the enhancement;
        // otherwise the time upgrade sets it.
        UpgradesCatalog.UpgradeType upgradeType = UpgradeEnhancementRecruitmentInstant(buildingType, unitType);
        if (upgradeType != UpgradesCatalog.UpgradeType.None)
            enhancement = 100.0f;
        else
            upgradeType = UpgradeEnhancementRecruitmentTime(buildingType, unitType, ref enhancement);

        // The building type is reported only when one of the upgrades applies.
        if (upgradeType != UpgradesCatalog.UpgradeType.None)
            unitWithRecruitmentUpgrade = buildingType;
        return upgradeType;
    }

    public void StartUnitProduction(UnitType unitType, float fractionComplete, UnitCost cost, bool autoBuild, float autoBuildProductionTime)
    {
        UnitType producedType = unitType;
        // While elite upgrades remain, the bar gets the elite type instead and the base type's
        // elite count grows by one; the cost passed in is kept.
        if (Unit.IsBattleUnit(unitType) && Unit.GetEliteType(unitType) != UnitType.None && RemainingEliteUpgrades(unitType) > 0)
        {
            producedType = Unit.GetEliteType(unitType);
            m_eliteRecruitments[unitType] = (m_eliteRecruitments.ContainsKey(unitType) ? m_eliteRecruitments[unitType] : 0) + 1;
        }
        // Production always goes to the left player's bar.
        m_unitsMenuBars[0].AddUnit(producedType, fractionComplete, 1.0f, cost, autoBuild, autoBuildProductionTime);
    }

    public void StartPowerProduction(PowerType powerType, float fractionComplete, bool autoBuild, float autoBuildProductionTime)
    {
        m_unitsMenuBars[0].AddPower(powerType, fractionComplete, autoBuild, autoBuildProductionTime);
    }

    public UnitPowerButton GetFirstPendingUnitBuildInUnitsBar(UnitType[] unitTypes)
    {
        return m_unitsMenuBars[0].GetFirstPendingUnitBuild(unitTypes);
    }

    public UnitPowerButton GetFirstPendingPowerBuildInUnitsBar()
    {
        return m_unitsMenuBars[0].GetFirstPendingPowerBuild();
    }

    public void PlayerCompletedUnitProduction(UnitPowerButton button)
    {
        button.ShowCross = false;
        button.RefreshProgressIndicator();
    }

    /// <summary>
    /// Takes an unfinished unit or power out of the units bar, giving back what the unit cost.
    /// </summary>
    public void CancelUnitsBarProduction(UnitPowerButton button)
    {
        // Units still in production and not auto built give back their cost; finished units,
        // powers and auto builds give nothing.
        if (button.UnitType != UnitType.None && button.FractionComplete < 1.0f && !button.AutoBuild && !EnableTestingFeatures)
            Refund(Side.Left, button.UnitBuildCost);
        button.BuildContributor = null;
        button.Clear();
        // Every bar is compacted after the slot is emptied.
        foreach (UnitsMenuBar unitsMenuBar in m_unitsMenuBars)
            unitsMenuBar.Compact();
    }

    public void DestroyUnfinishedPowers(Side side)
    {
        UnitsMenuBar unitsMenuBar = UnitsMenuBarForSide(side);
        // The right side's bar is changed only in multiplayer.
        if (unitsMenuBar != null && (side == Side.Left || Multiplayer))
            unitsMenuBar.RemoveUnfinishedPowers();
    }

    public float PowerDurationModifier(UnitType unitType, PowerType powerType, float duration)
    {
        // The multiplayer flow's sustain time, when positive, replaces the general sustain power's
        // duration.
        if (Multiplayer && powerType == PowerType.GeneralSustain && m_multiplayerGameFlow != null && m_multiplayerGameFlow.GeneralSustainTime > 0.0f)
            return m_multiplayerGameFlow.GeneralSustainTime;
        return duration;
    }

    public void PowerDeployed(PowerType powerType, Side side)
    {
        // Only single player records power use in the profile.
        if (!Multiplayer)
            ProfileManager.PowerDeployed(powerType, side);
    }

    public void PlayerIssuedMovementOrder(MovementOrder movementOrder)
    {
        LastPlayerMovementOrder = movementOrder;
        ++PlayerMovementOrderCount;
    }

    // ---- Definitions

    public BattleUnitDefinition GetBattleUnitDefinition(UnitType unitType)
    {
        BattleUnitDefinition definition;
        if (!m_battleUnitDefinitions.TryGetValue(unitType, out definition))
        {
            // Needs battle unit tuning for the type; a type missing from the dictionary throws
            // KeyNotFoundException.
            definition = new BattleUnitDefinition(unitType, m_battleUnitTuningParameters[unitType], m_unitDefinitionsGroup);
            m_battleUnitDefinitions[unitType] = definition;
        }
        return definition;
    }

    public BuildingUnitDefinition GetBuildingUnitDefinition(UnitType buildingType)
    {
        BuildingUnitDefinition definition;
        if (!m_buildingUnitDefinitions.TryGetValue(buildingType, out definition))
        {
            definition = new BuildingUnitDefinition(buildingType);
            m_buildingUnitDefinitions[buildingType] = definition;
        }
        return definition;
    }

    /// <summary>
    /// The animation clips that the atoms of a unit class play (registered once per level).
    /// </summary>
    public int[] GetAnimationClipIndices(UnitType unitType)
    {
        int[] indices;
        if (!m_animationClipIndices.TryGetValue(unitType, out indices))
        {
            // Each atom class registers its clips once per level; types without atoms get an empty
            // array.
            switch (unitType)
            {
                case UnitType.Samurai: indices = KatanaAtom.CollectAnimations(AnimationClipManager); break;
                case UnitType.Matchlock: indices = MatchlockAtom.CollectAnimations(AnimationClipManager); break;
                case UnitType.Archer: indices = BowAtom.CollectAnimations(AnimationClipManager); break;
                case UnitType.General: indices = GeneralAtom.CollectAnimations(AnimationClipManager); break;
                case UnitType.Cavalry: indices = CavalryAtom.CollectAnimations(AnimationClipManager); break;
                case UnitType.Cannon: indices = CannonAtom.CollectAnimations(AnimationClipManager); break;
                case UnitType.Ninja: indices = NinjaAtom.CollectAnimations(AnimationClipManager); break;
                case UnitType.Yari: indices = YariAtom.CollectAnimations(AnimationClipManager); break;
                case UnitType.Wardrum: indices = WardrumAtom.CollectAnimations(AnimationClipManager); break;
                default: indices = new int[0]; break;
            }
            m_animationClipIndices[unitType] = indices;
        }
        return indices;
    }

    /// <summary>
    /// The state machine states of a unit class's atoms. The atoms' animations are registered first, as the states refer to them.
    /// </summary>
    public AtomStateMachine.State[] GetStates(UnitType unitType)
    {
        AtomStateMachine.State[] states;
        if (!m_states.TryGetValue(unitType, out states))
        {
            GetAnimationClipIndices(unitType);
            switch (unitType)
            {
                case UnitType.Samurai: states = KatanaAtom.CollectStates().ToArray(); break;
                // Matchlock, archer and general states build on the samurai's, which the recursive
                // call makes and caches first.
                case UnitType.Matchlock: states = MatchlockAtom.CollectStates(GetStates(UnitType.Samurai)).ToArray(); break;
                case UnitType.Archer: states = BowAtom.CollectStates(GetStates(UnitType.Samurai)).ToArray(); break;
                case UnitType.General: states = GeneralAtom.CollectStates(GetStates(UnitType.Samurai)).ToArray(); break;
                case UnitType.Cavalry: states = CavalryAtom.CollectStates().ToArray(); break;
                case UnitType.Cannon: states = CannonAtom.CollectStates().ToArray(); break;
                case UnitType.Ninja: states = NinjaAtom.CollectStates().ToArray(); break;
                case UnitType.Yari: states = YariAtom.CollectStates().ToArray(); break;
                case UnitType.Wardrum: states = WardrumAtom.CollectStates().ToArray(); break;
                case UnitType.Warbanner: states = WarbannerAtom.CollectStates().ToArray(); break;
                // Every other type gets the watchtower's states.
                default: states = WatchtowerAtom.CollectStates().ToArray(); break;
            }
            m_states[unitType] = states;
        }
        return states;
    }

    public void ApplyCharacterShader(Transform prefab)
    {
        Shader characterShader = LevelTypeHelper.CharacterShader(LevelType);
        foreach (Renderer renderer in prefab.GetComponentsInChildren<Renderer>())
        {
            // Without a character shader for the level type the materials keep their shader but
            // still get the building shader variables.
            if (characterShader != null)
                renderer.material.shader = characterShader;
            BuildingUnit.SetShaderVariables(renderer.material);
        }
    }

    // ---- Units

    private AIDirector GetAIDirector(Side side)
    {
        // The first director whose side matches; null when no director plays that side.
        foreach (AIDirector aiDirector in m_aiDirectors)
        {
            if (aiDirector.Side == side)
                return aiDirector;
        }
        return null;
    }

    public bool IsPlayerControlled(BattleUnit battleUnit)
    {
        // In single player only the left side, when no director plays it; in multiplayer any side
        // without a director.
        return GetAIDirector(battleUnit.Side) == null && (Multiplayer || battleUnit.Side == Side.Left);
    }

    public BattleUnit CreateInitialBattleUnit(UnitType unitType, int cellX, int cellY, Side side, int id, bool visible)
    {
        GridCell cell = BattleField.GetGridCell(cellX, cellY);
        if (unitType == UnitType.None || cell == null)
            return null;
        // Made at full health and the type's player cost; the AI directors hear of it like any
        // created unit.
        BattleUnit battleUnit = BattleField.CreateUnit(unitType, id, cell, side, null, 1.0f, GetPlayerUnitCost(unitType), visible, true, false) as BattleUnit;
        BattleUnitCreated(battleUnit);
        return battleUnit;
    }

    /// <summary>
    /// Deploys a battle unit on a cell, if it may stand there. A promoted unit's veteran replacement (<paramref name="isVeteranClone"/>)
    /// is not a new deployment.
    /// </summary>
    public BattleUnit TryPlaceBattleUnit(UnitType unitType, int id, GridCell cell, Side side, UnitCost buildCost, bool checkCell, bool checkEnemyCamp, bool cheer, bool isVeteranClone = false)
    {
        BattleUnit battleUnit = BattleField.TryPlaceBattleUnit(unitType, id, cell, side, buildCost, checkCell, checkEnemyCamp, cheer);
        if (battleUnit == null)
            return null;

        // The directors hear of every placed unit, veteran clones included.
        BattleUnitCreated(battleUnit);
        if (!isVeteranClone)
        {
            LatestDeployedUnitID = battleUnit.ID;
            if (IsPlayerControlled(battleUnit))
            {
                // Player units go on the deployed list and, outside multiplayer, into the profile.
                PlayerDeployedUnits.Add(battleUnit);
                if (!Multiplayer)
                    ProfileManager.UnitDeployed(unitType, side);
            }
            if (OnUnitDeployed != null)
                OnUnitDeployed(battleUnit);
        }
        return battleUnit;
    }

    private void BattleUnitCreated(BattleUnit battleUnit)
    {
        if (battleUnit == null)
            return;
        foreach (AIDirector aiDirector in m_aiDirectors)
        {
            // The unit's own side's director gets the unit; the other directors learn only its
            // type.
            if (aiDirector.Side == battleUnit.Side)
                aiDirector.BattleUnitCreated(battleUnit);
            else
                aiDirector.EnemyDeployededUnit(battleUnit.Type);
        }
    }

    public void SellUnit(Unit unit)
    {
        // Null or destroyed units sell for nothing.
        if (unit == null || unit.Destroyed)
            return;
        Refund(unit.Side, unit.GetSaleValue());
        unit.Sold();
    }

    /// <summary>
    /// Sells what waits in a units bar slot, giving back its sale value.
    /// </summary>
    public void SellUnit(UnitPowerButton slot)
    {
        if (slot == null || slot.Empty)
            return;
        // The slot's sale value goes back to the left player before the slot is cleared and the
        // bar compacted.
        Refund(Side.Left, slot.UnitSaleValue);
        slot.Clear();
        m_unitsMenuBars[0].Compact();
    }

    public void AtomDead(Atom atom)
    {
        if (Debugging.DebugActiveAtomID == atom.ID)
            Debugging.DebugActiveAtomID = 0; // Stop following an atom that is gone
    }

    public void BattleUnitKilled(BattleUnit battleUnit)
    {
        // Left losses always count; enemy kills count only outside multiplayer.
        if (battleUnit.Side == Side.Left)
            ++UnitLossesCountPlayer1;
        else if (!Multiplayer)
            CountEnemyKill(battleUnit);

        if (OnUnitKilled != null)
            OnUnitKilled(battleUnit.Type, battleUnit.Side);

        // The losing side's director learns of the loss.
        AIDirector aiDirector = GetAIDirector(battleUnit.Side);
        if (aiDirector != null)
            aiDirector.UnitLost();
    }

    private void CountEnemyKill(Unit unit)
    {
        UnitsKilledByPlayer.Add(unit);
        m_enemyUnitsKilled[unit.Type] = EnemyUnitsKilled(unit.Type) + 1;
    }

    public void BattleUnitDestroyed(BattleUnit battleUnit)
    {
        // A selected unit is deselected before the directors and the game flow hear of its end.
        if (BattleField.SelectedUnit == battleUnit)
            BattleField.SelectedUnit = null;

        AIDirector aiDirector = GetAIDirector(battleUnit.Side);
        if (aiDirector != null)
            aiDirector.BattleUnitDestroyed(battleUnit);

        if (OnUnitDestroyed != null)
            OnUnitDestroyed(battleUnit);
    }

    // ---- Buildings

    public BuildingUnit CreateBuildingUnit(UnitType buildingType, int id, float healthAmount, int cellX, int cellY, Side side, int rotation, bool isInitialBuild)
    {
        GridCell cell = BattleField.GetGridCell(cellX, cellY);
        if (cell == null)
            return null;
        // The shape is turned by the given rotation and moved onto the cell before the building is
        // made.
        BuildingShape shape = CreatePlacedBuildingShape(buildingType, cell, rotation);
        return BattleField.CreateUnit(buildingType, id, cell, side, shape, healthAmount, BuildingUnit.GetBuildCost(buildingType), true, isInitialBuild, false) as BuildingUnit;
    }

    /// <summary>
    /// Rebuilds a building of an AI's base on its slot, if nothing stands in the way.
    /// </summary>
    public bool CreateBuildingUnit(AIBuildingSlot slot, Side side)
    {
        GridCell cell = BattleField.GetGridCell(slot.XPos, slot.YPos);
        if (slot.Occupied || cell == null)
            return false;

        BuildingShape shape = CreatePlacedBuildingShape(slot.UnitType, cell, slot.HexRotation);
        // A shape that cannot stand there is dropped with its geometry and the slot stays free for
        // another try.
        if (!BattleField.CanPlaceBuildingUnit(shape, false, false, true, true, false, true, true, Side.None))
        {
            shape.DestroyGeometry();
            return false;
        }

        // The slot's health when positive, otherwise full health.
        float healthAmount = slot.InitialHealthAmount > 0.0f ? slot.InitialHealthAmount : 1.0f;
        BuildingUnit buildingUnit = BattleField.CreateUnit(slot.UnitType, -1, cell, side, shape, healthAmount, BuildingUnit.GetBuildCost(slot.UnitType), true, false, false) as BuildingUnit;
        // The slot is taken only when the building was made.
        slot.Occupied = buildingUnit != null;
        return slot.Occupied;
    }

    private BuildingShape CreatePlacedBuildingShape(UnitType buildingType, GridCell cell, int rotation)
    {
        BuildingShape shape = BuildingUnit.CreateBuildingShape(buildingType, BattleField.HexGrid, false);
        // Turned step by step, as many steps as the rotation counts (BuildingShapeRotation).
        for (int step = 0; step < rotation; ++step)
            shape.Rotate(false);
        shape.Position = cell.WorldPosition;
        return shape;
    }

    public AIBuildingSlot AddBuildingTemplateSlot(int rebuildOrder, float initialHealthPercent, UnitType buildingType, bool defendedByAI, int id, int cellX, int cellY, Side side, int rotation)
    {
        // The health percent is rounded to a whole number; a side without a director gets no
        // template.
        AIBuildingSlot slot = new AIBuildingSlot(buildingType, defendedByAI, Mathf.RoundToInt(initialHealthPercent), id, cellX, cellY, rotation);
        AIDirector aiDirector = GetAIDirector(side);
        if (aiDirector != null)
            aiDirector.AddBuildingTemplate(rebuildOrder, slot);
        return slot;
    }

    /// <summary>
    /// Moves a building shape to where the finger is, snapped to the centre of the cell under it when that is within <paramref name="snapRadius"/>.
    /// </summary>
    public void UpdateBuildingShape(BuildingShape shape, Vector2 screenPosition, float snapRadius)
    {
        Vector3 groundPosition = WorldPositionOnGround(screenPosition);
        GridCell cell = BattleField.GetContainingCell(groundPosition);
        // E.g. with a snap radius of 1, a ground point 0.6 from its cell's centre snaps to the
        // centre, one 1.5 away does not.
        shape.Position = cell != null && (cell.WorldPosition - groundPosition).magnitude <= snapRadius ? cell.WorldPosition : groundPosition;
    }

    /// <summary>
    /// Whether the finger is on one of the placed shape's cells; <paramref name="dragOffset"/> is then what keeps the shape under the finger while it drags.
    /// </summary>
    public bool GetLocalShapeHitPosition(BuildingShape shape, Vector2 fingerPosition, out Vector2 dragOffset)
    {
        dragOffset = Vector2.zero;
        GridCell fingerCell = BattleField.GetContainingCell(fingerPosition);
        GridCell originCell = BattleField.GetContainingCell(shape.Position);
        if (fingerCell == null || originCell == null || !BattleField.HexGrid.GetCells(shape).Contains(fingerCell))
            return false;
        // E.g. an origin cell at (400, 300) on screen and a finger at (420, 310) give an offset of
        // (−20, −10).
        dragOffset = originCell.ScreenPosition - fingerPosition;
        return true;
    }

    public void PlaceBuildingFromShape(BuildingShape shape, UnitType buildingType, int id, UnitCost buildCost, float healthAmount, bool isInitialBuild)
    {
        GridCell cell = BattleField.GetContainingCell(shape.Position);
        if (cell == null)
            return;
        BuildingUnit buildingUnit = BattleField.CreateUnit(buildingType, id, cell, Side.Left, shape, healthAmount, buildCost, true, isInitialBuild, false) as BuildingUnit;
        if (buildingUnit == null)
            return;

        // A placed building counts as deployed and towards UseLessThan15Buildings.
        LatestDeployedUnitID = buildingUnit.ID;
        PlayerDeployedUnits.Add(buildingUnit);
        ++m_playerBuildingsPlaced;
        // The left side's building disruptions are recomputed after each placement.
        BattleField.CalculateBuildingDisruptions(Side.Left);
    }

    public void BuildingShapeRotated()
    {
        PlayUISound(SoundTuningValues2D.RotateBuilding, SoundTuningValues2D.RotateBuildingVolume);
    }

    public void BuildingUnitDeployed(BuildingUnit buildingUnit)
    {
        // The building's own side's director hears of it before the game flow.
        AIDirector aiDirector = GetAIDirector(buildingUnit.Side);
        if (aiDirector != null)
            aiDirector.BuildingCreated(buildingUnit);
        if (OnUnitDeployed != null)
            OnUnitDeployed(buildingUnit);
    }

    public void BuildingUnitDestroyed(BuildingUnit buildingUnit)
    {
        // It leaves the disrupted list however it went.
        m_disruptedPlayerBuildings.Remove(buildingUnit);
        AIDirector aiDirector = GetAIDirector(buildingUnit.Side);
        if (aiDirector != null)
            aiDirector.BuildingDestroyed(buildingUnit);

        if (!buildingUnit.IsAlive) // Destroyed by the enemy, not sold or packed up
        {
            if (buildingUnit.Side == Side.Left)
            {
                ++m_playerBuildingsLost;
                // A lost headquarters also counts as a lost building.
                if (buildingUnit.Type == UnitType.HQ)
                    ++m_playerHeadquartersLost;
            }
            else if (!Multiplayer)
            {
                CountEnemyKill(buildingUnit);
            }
            if (OnUnitKilled != null)
                OnUnitKilled(buildingUnit.Type, buildingUnit.Side);
        }

        if (OnUnitDestroyed != null)
            OnUnitDestroyed(buildingUnit);
    }

    public void BuildingOrphaned(BuildingUnit buildingUnit)
    {
        if (buildingUnit.Side == Side.Left && !m_disruptedPlayerBuildings.Contains(buildingUnit))
        {
            m_disruptedPlayerBuildings.Add(buildingUnit);
            SetInfoBarMessage(Side.Left, LocalizedStringID.NoBuildDisrupt);
        }
    }

    public void BuildingReconnected(BuildingUnit buildingUnit)
    {
        m_disruptedPlayerBuildings.Remove(buildingUnit);
    }

    // The game flow waits on the attackers' own state (WaitUntilBuildingContactAttackCommand)
    public void BuildingContactAttackStarted(BuildingUnit buildingUnit)
    {
    }

    /// <summary>
    /// A building starts to pack up: it gets a slot in its player's units bar that fills while it packs.
    /// </summary>
    public void BuildingPackupStarted(BuildingUnit buildingUnit)
    {
        UnitsMenuBar unitsMenuBar = UnitsMenuBarForSide(buildingUnit.Side);
        if (unitsMenuBar != null && buildingUnit.PackupSlot == null)
        {
            // The slot fills as an auto build over PackupTime and keeps the building's remaining
            // share of hit points.
            buildingUnit.PackupSlot = unitsMenuBar.AddUnit(buildingUnit.Type, 0.0f, buildingUnit.RemainingHitPoints / buildingUnit.TotalHitPoints,
                                                           buildingUnit.BuildCost, true, BuildingTuningValues.PackupTime);
        }
    }

    /// <summary>
    /// A building has packed up: it leaves the field and waits, whole, in its slot of the units bar.
    /// </summary>
    public void BuildingPackupEnded(BuildingUnit buildingUnit)
    {
        // A building already destroyed is not packed.
        if (buildingUnit.Destroyed)
            return;
        UnitPowerButton slot = buildingUnit.PackupSlot;
        // A building that had no slot gets a finished one now.
        if (slot == null)
        {
            UnitsMenuBar unitsMenuBar = UnitsMenuBarForSide(buildingUnit.Side);
            if (unitsMenuBar != null)
                slot = unitsMenuBar.AddUnit(buildingUnit.Type, 1.0f, buildingUnit.RemainingHitPoints / buildingUnit.TotalHitPoints, buildingUnit.BuildCost, false);
        }
        if (slot != null)
        {
            slot.FractionComplete = 1.0f;
            slot.RefreshProgressIndicator();
        }
        buildingUnit.PackupSlot = null;
        // The slot no longer belongs to the building, and the packed-up count grows by one.
        ++BuildingsPackedUpCount;
        buildingUnit.Sold();
        // The side's disruptions are recomputed once the building is gone.
        BattleField.CalculateBuildingDisruptions(buildingUnit.Side);
    }

    public UnitType GetDynamicNeedsRelation(WatchtowerBuildingUnit watchtower)
    {
        AIDirector aiDirector = GetAIDirector(watchtower.Side);
        // A side with a director asks it what a watchtower needs; otherwise the type's fixed
        // relation applies.
        return aiDirector != null ? aiDirector.GetDynamicNeedsRelation(watchtower) : BuildingUnit.GetNeedsRelation(watchtower.Type);
    }

    private float EffectsVolume(float categoryVolume)
    {
        // The develop mute turns every effect volume to 0.
        return AudioVolumeMultiplier * m_effectsVolume * categoryVolume * (DevelopMuteAllSounds ? 0 : 1);
    }
}
