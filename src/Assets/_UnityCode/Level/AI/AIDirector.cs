/*
 * Runs a computer opponent for one side of the battlefield. Initialize must be called first: it
 * turns the inspector string lists into pattern, power and elite-unit tables, looks up ninja spawn
 * cells and creates the scored AIAction objects. After that, TimeStepUpdate runs each frame and
 * does four things: it ticks ninja assault spawns, expires queued patterns, nudges units around
 * blocked friends on a tactics timer, and on a turn timer scores every action and executes a
 * randomly drawn high scorer. The building and unit created/destroyed callbacks keep the unit
 * lists, command power and the per-building defence actions in step with the field.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AIDirector : MonoBehaviour
{
	/// <summary>
	/// When false, TimeStepUpdate returns at once, so every timer stops, including ninja assaults
	/// and pattern expiry.
	/// </summary>
	public bool IsActive = true;
	public bool ShowGUI = true;
	public bool PrintConsoleMessages = true;
	/// <summary>
	/// Also chooses the starting command power in Initialize. In GetNextPattern it vetoes patterns
	/// whose units no standing building can produce.
	/// </summary>
	public bool BuildingsRestrictAvailableUnits = true;
	public Side Side = Side.Right;
	
	/// <summary>
	/// Also scales the turn jitter, the economy delay and the RecentlyDefended window. A negative
	/// value stops decision turns, because TimeStepUpdate only runs the turn timer when this is
	/// zero or more.
	/// </summary>
	public float TurnTime = 25.0f;  // execute approximately once every time interval
	/// <summary>
	/// Used as a symmetric random offset when the turn counter restarts. With TurnTime 25 and 15,
	/// the counter starts somewhere in about -3.75 to 3.75, so turns come roughly 21 to 29 seconds
	/// apart before the economy delay is added.
	/// </summary>
	public int TurnTimeVariance = 15;  // the percentage variance to turn time as a whole number from 10 to 100 or greater
	/// <summary>
	/// Feeds EconomyTurnTime, which is subtracted from the turn counter. With every slot empty the
	/// full percentage of TurnTime is added as delay; with every slot built there is no delay.
	/// </summary>
	public int EconomyTurnTimeInfluence = 30;  // the percentage influence economy has on turn timing
	/// <summary>
	/// Actions scoring at least this share of the best positive score join the pool for a uniform
	/// random pick. For example, a best score of 40 with 85 gives a cutoff of 34, so 35 can be
	/// chosen but 30 cannot.
	/// </summary>
	public int Intelligence = 85;  // percentage score threshold which must be exceeded by chosen action a positive score from the best move
	
	/// <summary>
	/// A negative value disables TacticalTimestepUpdate entirely.
	/// </summary>
	public float TacticsTurnTime = 4.71f;  // update tactics at the given interval
	
	//Build Site Spread out
	public int ExclusiveSpawnLimitCellX = 99;  // cells beyond this point are not valid for spawn actions
	
	//Ninja Assaults
	public float NinjaAssaultSpawnTurnTime;
	/// <summary>
	/// Each chance pair is in percent. x is the chance of formation 0 or 1, y the chance of
	/// formation 2, and the remainder goes to formation 3 or 4. NinjaAssaultSpawnUpdate uses this
	/// pair when at least 70% of building slots are filled.
	/// </summary>
	public Vector2 NinjaAssaultChancesBuildingsUp100;
	public Vector2 NinjaAssaultChancesBuildingsUp70;
	public Vector2 NinjaAssaultChancesBuildingsUp35;
	/// <summary>
	/// Percent jitter applied to NinjaAssaultSpawnTurnTime by NinjaAssaultRandomSpawnDelay. With 10
	/// seconds and 30, assaults come roughly 7 to 13 seconds apart.
	/// </summary>
	public int NinjaAssaultSpawnTurnTimeVariance = 30;
	/// <summary>
	/// Chance in percent of using the front-row formation cells while any owned building is under
	/// attack. The next field gives the chance when none is.
	/// </summary>
	public int NinjaAssaultBuildingAttackFrontSpawnChance = 25;
	public int NinjaAssaultBuildingSafeFrontSpawnChance = 60;
	
	//Level Variables
	public string[] InitialAttackingPatterns = new string[] { };
	/// <summary>
	/// Each name is resolved with Pattern.GetDefensiveType; names resolving to None are skipped,
	/// and the rest are queued at start as copies of the level's definitions.
	/// </summary>
	public string[] InitialDefensivePatterns = new string[] { };
	/// <summary>
	/// Pool for GetNextAttackingPattern. In the duel level, a single "None" entry expands to every
	/// attacking pattern type.
	/// </summary>
	public string[] AttackingPatternNames = new string[] { };
	public string[] DefensivePatternNames = new string[] { };
	/// <summary>
	/// Parsed with Enum.Parse during Initialize; each elite is stored under its base type so that
	/// TryDeployBattleUnit replaces base requests with the elite.
	/// </summary>
	public string[] EliteUnits = new string[] { };
	/// <summary>
	/// Names that fail to parse become None in Initialize and are dropped.
	/// </summary>
	public string[] AllowedPowers = new string[] { };
	/// <summary>
	/// GetNextAttackingPattern returns null once this many attacking patterns are queued.
	/// </summary>
	public int MaxAttackingPatterns = 3;
	public int MaxDefensivePatterns = 3;
	/// <summary>
	/// GetNextAttackWaveCount expands these weights into a bag. Weights {10, 0, 30} give ten 1s and
	/// thirty 3s, so 3 is drawn three times as often as 1 and 2 is never drawn; all zeros yields 0.
	/// </summary>
	public int[] AttackPatternSizeWeights = new int[] { 25, 25, 25, 25 };  // the weight to use 1, 2, 3, or 4 patterns; weight to use one pattern is at the zeroth index

	/// <summary>
	/// Pattern types this side may draw from. The Pattern definitions themselves live on the level
	/// and are looked up by type, so EnemyDeployededUnit reweights those shared definitions.
	/// </summary>
	private readonly List<AttackingPatternType> m_attackingPatterns = new List<AttackingPatternType>();
	private readonly List<DefensivePatternType> m_defensivePatterns = new List<DefensivePatternType>();
	private readonly List<PowerType> m_allowedPowers = new List<PowerType>();
	/// <summary>
	/// Maps a base unit type to its elite replacement; a later elite with the same base overwrites
	/// an earlier one.
	/// </summary>
	private readonly Dictionary<UnitType, UnitType> m_baseEliteUnits = new Dictionary<UnitType, UnitType>();
	private readonly List<AIAction> m_possibleActions = new List<AIAction>();
	private readonly List<AICosmeticAction> m_cosmeticActions = new List<AICosmeticAction>();
	/// <summary>
	/// Latest score per action, rewritten each turn. ExecuteAction and GetDefenceActions index it
	/// directly, so every add or remove of an action updates this table and the previous-score
	/// table together.
	/// </summary>
	private readonly Dictionary<AIAction, float> m_actionScores = new Dictionary<AIAction, float>();
	/// <summary>
	/// Holds each action's score from the turn before, copied just before the action is rescored.
	/// </summary>
	private readonly Dictionary<AIAction, float> m_previousActionScores = new Dictionary<AIAction, float>();
	/// <summary>
	/// Building slots keyed by priority. SortedList iterates keys in ascending order, so
	/// GetNextPendingBuildingSlot returns the lowest-keyed free slot and GetDynamicNeedsRelation's
	/// previous slot is the next lower key.
	/// </summary>
	private readonly SortedList<int, AIBuildingSlot> m_buildingSlots = new SortedList<int, AIBuildingSlot>();
	/// <summary>
	/// Standing buildings on this side, excluding the general's building; building counts and
	/// economy timing derive from it.
	/// </summary>
	private readonly List<BuildingUnit> m_buildingUnits = new List<BuildingUnit>();
	/// <summary>
	/// This side's battle units other than the General; tactics and disband counting iterate it.
	/// </summary>
	private readonly List<BattleUnit> m_battleUnits = new List<BattleUnit>();
	private readonly List<Pattern> m_availableAttackingPatterns = new List<Pattern>();
	private readonly List<Pattern> m_availableDefensivePatterns = new List<Pattern>();
	/// <summary>
	/// Seconds left before each queued pattern copy expires. Keys are the copies made in Produce*,
	/// so repeated queues of one type each get their own timer.
	/// </summary>
	private readonly Dictionary<Pattern, float> m_patternTimes = new Dictionary<Pattern, float>();
	/// <summary>
	/// Filled only when ninja assaults are enabled; index i holds the cell named SpawnPoint(i+1).
	/// </summary>
	private readonly GridCell[] m_ninjaSpawnCells = new GridCell[10];

	/// <summary>
	/// Five formations per row. Each number is a 1-based spawn point; 100 added means an elite
	/// ninja spawns there. For example, 102 means spawn point 2 with an elite ninja, and 3 means
	/// spawn point 3 with a regular ninja.
	/// </summary>
	private static readonly int[][] ms_ninjaAssaultFrontRowCellIndices = new int[][] { new int[] { 2, 3, 4 }, new int[] { 1, 3, 5 }, new int[] { 102, 104 }, new int[] { 1, 102, 3, 104, 5 }, new int[] { 101, 103, 105 } };
	/// <summary>
	/// Same layout as the front-row table, using spawn points 6 to 10.
	/// </summary>
	private static readonly int[][] ms_ninjaAssaultBackRowCellIndices = new int[][] { new int[] { 7, 8, 9 }, new int[] { 6, 8, 10 }, new int[] { 107, 109 }, new int[] { 6, 107, 8, 109, 10 }, new int[] { 106, 108, 110 } };

	/// <summary>
	/// Cleared during the first TimeStepUpdate, which seeds both score tables before any turn runs.
	/// </summary>
	private bool m_firstRun = true;

	#region Accessors

	/// <summary>
	/// Returns a new array, so TimeStepUpdate can iterate it while RemoveAttackingPattern shrinks
	/// the underlying list.
	/// </summary>
	public Pattern[] AvailableAttackingPatterns
	{
		get { return m_availableAttackingPatterns.ToArray(); }
	}
	
	public Pattern[] AvailableDefensivePatterns
	{
		get { return m_availableDefensivePatterns.ToArray(); }
	}

	/// <summary>
	/// Becomes true again when a building is destroyed, because destruction removes it from
	/// m_buildingUnits.
	/// </summary>
	public bool HasPendingBuilds
	{
		get
		{
			return BuildingCount < MaxBuildings;
		}
	}

	/// <summary>
	/// Counts decision turns since start. Actions stamp LastDecisionTime with it, so differences
	/// between stamps are in turns, not seconds.
	/// </summary>
	public int CurrentDecisionTime
	{
		get;
		private set;
	}

	/// <summary>
	/// Counts standing buildings that are not orphaned; orphaned buildings are also ignored by
	/// GetBuildingWhichProducesUnit.
	/// </summary>
	public int NondisruptedBuildingCount
	{
		get 
		{
			int count = 0;
			foreach (BuildingUnit buildingUnit in m_buildingUnits)
			{
				if (!buildingUnit.IsOrphaned)
				{
					count++;
				}
			}
			return count;
		}
	}

	public List<GridCell> DefencePoints
	{
		get { return m_battleField.GetDefencePoints(Side); }
	}

	public List<GridCell> AttackPoints
	{
		get { return m_battleField.GetAttackPoints(Side); }
	}

	public List<PowerType> PowersAvailable
	{
		get { return m_allowedPowers; }
	}

	public int MaxBuildings
	{
		get{ return m_buildingSlots.Count; }
	}

	public IEnumerable<BattleUnit> UnitsOnField
	{
		get { return m_battleUnits; }
	}

	public List<BuildingUnit> BuildingsDeployed
	{
		get { return m_buildingUnits; }
	}

	public bool HasWarbanner
	{
		get;
		private set;
	}

	public bool HasWardrum
	{
		get;
		set;
	}

	/// <summary>
	/// Building-provided command power, clamped to the level's player cap; for example, 12 with a
	/// cap of 10 gives 10.
	/// </summary>
	public int CommandPowerTotal
	{
		get { return Mathf.Min(m_commandPower, m_level.PlayerCommandPowerCap); }
	}
	
	/// <summary>
	/// Not clamped at zero, so it goes negative when command-using units outnumber the total.
	/// </summary>
	public int CommandPowerAvailable
	{
		get { return CommandPowerTotal - CommandPowerUsed; }
	}
	
	/// <summary>
	/// False while no General is tracked.
	/// </summary>
	public bool GeneralUnderAttack
	{
		get { return General != null && m_battleField.IsTarget(General); }
	}

	public GeneralBattleUnit General
	{
		get;
		private set;
	}
	
	public int CurrentAttackWaveCount
	{
		get; 
		private set;
	}
	
	public int UnitsLostRecently
	{
		get; 
		private set;
	}
	
	/// <summary>
	/// Converts a gap in turns to rough seconds by multiplying by TurnTime. For example, a reactive
	/// defence executed 2 turns ago with TurnTime 25 counts as 50 seconds and is compared with the
	/// tuning window.
	/// </summary>
	public bool RecentlyDefended
	{
		get
		{
			foreach (AIAction action in m_possibleActions)
			{
				if (action is ReactivePointDefenceAction && action.Executed && (CurrentDecisionTime - action.LastDecisionTime) * TurnTime <= m_aitv.AttackRecentlyDefendedTime)
				{
					return true;
				}
			}
			return false;
		}
	}
	
	#region private accessors

	private int BuildingCount
	{
		get
		{
			return m_buildingUnits.Count;
		}
	}

	/// <summary>
	/// The share of empty slots times the influence percent times TurnTime. For example, 4 slots, 1
	/// built, influence 30 and TurnTime 25 give 0.75 × 0.3 × 25 = 5.625 seconds of extra wait; with
	/// no slots the delay is zero.
	/// </summary>
	private float EconomyTurnTime
	{
		get
		{
			return MaxBuildings == 0 ? 0.0f : (float)(MaxBuildings - BuildingCount) / (float)MaxBuildings * EconomyTurnTimeInfluence * 0.01f * TurnTime;
		}
	}

	private int NumUnitsOnField
	{
		get;
		set;
	}

	public BuildingUnit HeadQuarters
	{
		get; 
		private set;
	}

	private int CommandPowerUsed
	{
		get;
		set;
	}

	/// <summary>
	/// Reads the level's disband permission for whichever side this director plays.
	/// </summary>
	bool CanDisbandBattleUnits
	{
		get
		{
			return Side == Side.Left && m_level.LeftCanDisbandBattleUnits || Side == Side.Right && m_level.RightCanDisbandBattleUnits;
		}
	}

	bool IsBuildingUnderAttack
	{
		get
		{
			foreach (BuildingUnit buildingUnit in m_buildingUnits)
			{
				if (buildingUnit.IsUnderAttack)
				{
					return true;
				}
			}
			return false;
		}
	}
	
	/// <summary>
	/// Each read draws a new random offset, so every assault interval is jittered independently.
	/// </summary>
	float NinjaAssaultRandomSpawnDelay
	{
		get
		{
			return NinjaAssaultSpawnTurnTime * (1 + 0.01f * Level.GameStateRandom(-NinjaAssaultSpawnTurnTimeVariance, NinjaAssaultSpawnTurnTimeVariance));
		}
	}

	#endregion

	#endregion

	#region public methods

	/// <summary>
	/// Must run before TimeStepUpdate, because it sets the level, battlefield and tuning component
	/// that every later call uses. The battlefield has to be assigned before spawn cells and
	/// defence points are read, and the level before the initial patterns are looked up.
	/// </summary>
	public void Initialize(Level level, BattleField battleField)
	{
		if (PrintConsoleMessages)
		{
		}

		//poor man's check for duel AI, as there very little needed difference
		m_commandPower = BuildingsRestrictAvailableUnits ? 0 : 9;  // 9 is a chosen authored command power

		//set stuff
		m_level = level;
		m_battleField = battleField;
	
		// Grab Aitv if present
		m_aitv = gameObject.GetComponent<AITuningValues>();
		// When no tuning component is attached, a default one is added to this GameObject, so
		// m_aitv is set once Initialize has run.
		if (m_aitv == null)
		{
			// Add the default tuning values if not present
			m_aitv = gameObject.AddComponent<AITuningValues>();
		}
		
		//Setup Ninja Assault
		if (NinjaAssaultSpawnTurnTime > 0.0f)
		{
			// The first assault waits one jittered interval instead of firing on the first update.
			m_timeToNextNinjaSpawnTurn = NinjaAssaultRandomSpawnDelay;
			for (int ii = 0; ii < m_ninjaSpawnCells.Length; ++ii)
			{
				// Index ii holds SpawnPoint(ii+1), matching the 1-based numbers in the formation
				// tables.
				m_ninjaSpawnCells[ii] = m_battleField.GetGridCell("SpawnPoint" + (ii + 1));
			}
		}

		//enforce initial patterns
		foreach (string pattern in InitialAttackingPatterns)
		{
			AttackingPatternType attackingPatternEnum = Pattern.GetAttackingType(pattern);
			if (attackingPatternEnum != AttackingPatternType.None)
			{
				// Queues a copy with its own expiry timer; the level's definition itself is not
				// placed on the queue.
				ProduceAttackingPattern(m_level.AttackingPatternDefinitions[attackingPatternEnum]);
			}
		}

		foreach (string pattern in InitialDefensivePatterns)
		{
			DefensivePatternType defensivePatternEnum = Pattern.GetDefensiveType(pattern);
			if (defensivePatternEnum != DefensivePatternType.None)
			{
				ProduceDefensivePattern(m_level.DefensivePatternDefinitions[defensivePatternEnum]);
			}
		}

		foreach (string eliteUnit in EliteUnits)
		{
			UnitType unitType = (UnitType) Enum.Parse(typeof(UnitType), eliteUnit);
			UnitType baseUnitType = Unit.GetBaseType(unitType);
			if (baseUnitType != UnitType.None && unitType != UnitType.None
				&& baseUnitType != unitType)
			{
				// Only records a real elite variant: both types known and the elite differing from
				// its base.
				m_baseEliteUnits[baseUnitType] = unitType;
			}
		}

		//initialize encyclopedia
		if (Application.loadedLevelName == "Level_Code_AI_Duel" && AttackingPatternNames.Length == 1 && AttackingPatternNames[0] == "None")
		{
			// In the duel level, a single "None" name means every attacking pattern type except
			// None is allowed.
			foreach (AttackingPatternType patternName in Enum.GetValues(typeof(AttackingPatternType)))
			{
				if (patternName != AttackingPatternType.None)
				{
					m_attackingPatterns.Add(patternName);
				}
			}
		}
		else
		{
			foreach (string patternName in AttackingPatternNames)
			{
				// Unrecognised names resolve to None and are dropped. Duplicate names stay in the
				// list, and each copy adds its weight again in GetNextPattern.
				AttackingPatternType attackingPatternEnum = Pattern.GetAttackingType(patternName);
				if (attackingPatternEnum != AttackingPatternType.None)
				{
					m_attackingPatterns.Add(attackingPatternEnum);
				}
			}
		}
		if (Application.loadedLevelName == "Level_Code_AI_Duel" && DefensivePatternNames.Length == 1 && DefensivePatternNames[0] == "None")
		{
			foreach (DefensivePatternType defensivePatternEnum in Enum.GetValues(typeof(DefensivePatternType)))
			{
				if (defensivePatternEnum != DefensivePatternType.None)
				{
					m_defensivePatterns.Add(defensivePatternEnum);
				}
			}
		}
		else
		{
			foreach (string patternName in DefensivePatternNames)
			{
				DefensivePatternType defensivePatternEnum = Pattern.GetDefensiveType(patternName);
				if (defensivePatternEnum != DefensivePatternType.None)
				{
					m_defensivePatterns.Add(defensivePatternEnum);
				}
			}
		}

		foreach (string powerName in AllowedPowers)
		{
			PowerType powerEnum;
			try
			{
				// Enum.Parse throws on unknown names; the catch turns that into None so the entry
				// is skipped.
				powerEnum = (PowerType)Enum.Parse(typeof(PowerType), powerName);
			}
			catch (Exception)
			{
				powerEnum = PowerType.None;
			}

			if (powerEnum != PowerType.None)
			{
				m_allowedPowers.Add(powerEnum);
			}
		}

		if(PrintConsoleMessages)
		{
			if (m_attackingPatterns.Count == 0 && m_defensivePatterns.Count == 0)
			{
			}
			if (AttackPoints.Count == 0)
			{
			}
		}

		//initialize actions
		m_disbandUnitAction = new DisbandUnitAction (this, m_aitv);
		m_possibleActions.Add (new CreateDefensivePatternAction(this, m_aitv));
		m_possibleActions.Add (new CreateAttackingPatternAction(this, m_aitv));
		m_possibleActions.Add (new SpawnBuildingAction(this, m_aitv));
		m_possibleActions.Add (new RespawnBodyguardAction(this, m_aitv));
		m_possibleActions.Add (new AttackAction(this, m_aitv));
		m_possibleActions.Add (new DefendOverTimeAction(this, m_aitv));
		m_possibleActions.Add (new CastPowerAction(this, m_aitv));
		// One reactive defence action per defence point, each scored on its own.
		foreach (GridCell point in DefencePoints)
		{
			m_possibleActions.Add (new ReactivePointDefenceAction(this, m_aitv, point));
		}

		m_possibleActions.Add( new BuildWardrumAction( this, m_aitv ) );

		//initialize cosmetic actions
		m_cosmeticActions.Add (new DeployWarbannerAction (this));

		// Rolls the first wave size now. ExecuteAction rolls it again after each attack that
		// succeeds or gives up.
		CurrentAttackWaveCount = GetNextAttackWaveCount();
	}

	/// <summary>
	/// Additive update for fractions of a second.
	/// </summary>
	/// <param name="deltaTime">Time passed.</param>
	public void TimeStepUpdate(float deltaTime)
	{
		if (!IsActive)
		{
			return;
		}

		//First run fix; start the time step and make it good to go
		if (m_firstRun)
		{
			// Seeds both score tables for every action before any turn runs, so
			// ActionTimeSteupUpdate and ExecuteAction find an entry for each action.
			foreach (AIAction action in m_possibleActions)
			{
				float baseWeight = action.CalculateScore();
				m_actionScores[action] = baseWeight;
				m_previousActionScores[action] = baseWeight;
				m_firstRun = false;
			}
			// Delays the first turn by the economy delay. For example, TurnTime 25, influence 30
			// and 0 of 4 slots built give 7.5 seconds, so the first turn comes after 32.5 seconds.
			m_timeSinceLastTurn -= EconomyTurnTime;
		}

		//Update Ninja Assault
		if (NinjaAssaultSpawnTurnTime > 0.0f)
		{
			m_timeToNextNinjaSpawnTurn -= deltaTime;
			if (m_timeToNextNinjaSpawnTurn <= 0.0f)
			{
				// The delay is rolled again before spawning, so the next interval is independent
				// of this one.
				m_timeToNextNinjaSpawnTurn = NinjaAssaultRandomSpawnDelay;
				NinjaAssaultSpawnUpdate();
			}
		}

		//Update Patterns; attacking and defensive
		List<Pattern> removalPatterns = new List<Pattern>();
		// Expired patterns are collected first and removed afterwards. Removal updates both the
		// pattern list and the timer dictionary.
		foreach (Pattern availablePattern in AvailableAttackingPatterns)
		{
			float timeRemaining = m_patternTimes[availablePattern] - deltaTime;
			m_patternTimes[availablePattern] = timeRemaining;

			if (timeRemaining <= 0.0f)
			{
				removalPatterns.Add(availablePattern);
			}
		}

		foreach (Pattern availablePattern in removalPatterns)
		{
			RemoveAttackingPattern(availablePattern);
		}

		removalPatterns = new List<Pattern>();
		foreach (Pattern availablePattern in AvailableDefensivePatterns)
		{
			float timeRemaining = m_patternTimes[availablePattern] - deltaTime;
			m_patternTimes[availablePattern] = timeRemaining;

			if (timeRemaining <= 0.0f)
			{
				removalPatterns.Add(availablePattern);
			}
		}

		foreach (Pattern availablePattern in removalPatterns)
		{
			RemoveDefensivePattern(availablePattern);
		}

		//Update cosmetic timer
		CosmeticTimestepUpdate(deltaTime);

		//Update tactics timer
		if (TacticsTurnTime >= 0.0f)
		{
			// The tactics step runs before the decision turn, so a turn taken this frame sees the
			// moves tactics made.
			TacticalTimestepUpdate(deltaTime);
		}
		
		//Update actions timer
		if (TurnTime >= 0.0f)
		{
			ActionTimeSteupUpdate(deltaTime);
		}
	}

	public void UnitLost()
	{
		// Each loss is counted now, and its own delayed callback reverses the count later, so
		// UnitsLostRecently covers only a trailing window of losses.
		NumUnitsOnField--;
		UnitsLostRecently++;
		m_level.AddDelayedCallback(RecentUnitLossExpires, null, m_aitv.CastPowerRecentlyLostUnitsTime);
	}

	public void BuildingCreated(BuildingUnit buildingUnit)
	{
		// The headquarters and its command power are recorded for every building, including the
		// general's building. That one returns before joining m_buildingUnits or getting a defence
		// action.
		if (buildingUnit.Type == UnitType.HQ)
		{
			HeadQuarters = buildingUnit;
		}
		m_commandPower += buildingUnit.CommandPower;
		
		if (buildingUnit.Type == UnitType.GeneralBuilding)
		{
			return;
		}
		
		m_buildingUnits.Add(buildingUnit);
		
		//Start defending!
		bool defend = true;
		// The matching slot's Defend flag decides; a building on no slot is defended by default.
		foreach (AIBuildingSlot buildingSlot in m_buildingSlots.Values)
		{
			if (buildingSlot.XPos == buildingUnit.Cell.X && buildingSlot.YPos == buildingUnit.Cell.Y)
			{
				defend = buildingSlot.Defend;
				break;
			}
		}
		if (defend)
		{
			// Added to the action list and both score tables at once, so turn selection and
			// ExecuteAction can index it immediately.
			BuildingDefenceAction buildingDefence = new BuildingDefenceAction(this, m_aitv, buildingUnit.Cell);
			float startingWeight = buildingDefence.CalculateScore();
			m_possibleActions.Add(buildingDefence);
			m_actionScores.Add(buildingDefence, startingWeight);
			m_previousActionScores.Add(buildingDefence, startingWeight);
		}
	}

	public void BuildingDestroyed(BuildingUnit buildingUnit)
	{
		//Mark that the slot is now open
		bool wasDefending = true;
		// Frees the matching slot so GetNextPendingBuildingSlot offers it again. A building on no
		// slot counts as having been defended.
		foreach (AIBuildingSlot buildingSlot in m_buildingSlots.Values)
		{
			if (buildingSlot.XPos == buildingUnit.Cell.X && buildingSlot.YPos == buildingUnit.Cell.Y)
			{
				buildingSlot.Occupied = false;
				wasDefending = buildingSlot.Defend;
			}
		}

		//Special cleanup for headquarters
		if (buildingUnit as BuildingUnit == HeadQuarters)
		{
			HeadQuarters = null;
		}
		m_commandPower -= buildingUnit.CommandPower;
		
		if (buildingUnit.Type == UnitType.GeneralBuilding)
		{
			return;
		}

		m_buildingUnits.Remove(buildingUnit);

		//Stop defending!
		if (wasDefending)
		{
			foreach (AIAction possibleAction in m_possibleActions)
			{
				// Only the first defence action on that cell is removed. The break also ends the
				// foreach right after the list is modified.
				if (possibleAction is BuildingDefenceAction && (possibleAction as BuildingDefenceAction).TargetCell == buildingUnit.Cell)
				{
					//de-couple them from each other 
					BuildingDefenceAction[] coupledBuildingDefenceActions = (possibleAction as BuildingDefenceAction).ActionSpread;
					if (coupledBuildingDefenceActions != null)
					{
						bool iAmPrimaryDefenceAction = false;
						foreach (BuildingDefenceAction spreadAction in coupledBuildingDefenceActions)
						{
							if (spreadAction == possibleAction)
							{
								iAmPrimaryDefenceAction = true;
								break;
							}
						}

						if (iAmPrimaryDefenceAction)
						{
							(possibleAction as BuildingDefenceAction).ActionSpread = null;
						}
					}

					//cleanup
					m_possibleActions.Remove(possibleAction);
					m_actionScores.Remove(possibleAction);
					m_previousActionScores.Remove(possibleAction);
					break;
				}
			}
		}
	}

	public void BattleUnitCreated(BattleUnit battleUnit)
	{
		//Keep tabs on cosmetic actions
		if (battleUnit.Type == UnitType.Warbanner)
		{
			HasWarbanner = true;
		}
		
		//If this unit uses command power, track it
		if (!battleUnit.HasSkill(SkillType.NoCommand))
		{
			// Each unit without the NoCommand skill uses one command point; BattleUnitDestroyed
			// gives it back.
			CommandPowerUsed++;
		}
		
		//Building Defense Action Additions
		if (battleUnit.Type == UnitType.SamuraiBodyguard
		    || (General != null && battleUnit != General
		        && (battleUnit.Cell == General.MeditateCell || battleUnit.Cell == General.BattleCell)))
		{
			// Bodyguards, and other units standing on the General's meditate or battle cell, get a
			// defence action keyed by their cell.
			BuildingDefenceAction buildingDefence = new BuildingDefenceAction(this, m_aitv, battleUnit.Cell);
			float startingWeight = buildingDefence.CalculateScore();
			m_possibleActions.Add(buildingDefence);
			m_actionScores.Add(buildingDefence, startingWeight);
			m_previousActionScores.Add(buildingDefence, startingWeight);
		}
		
		//Additionals
		if (battleUnit.Type == UnitType.General)
		{
			// The General is tracked separately and never enters m_battleUnits, so tactics and
			// disband counts leave it out.
			General = battleUnit as GeneralBattleUnit;
		}
		else
		{
			m_battleUnits.Add(battleUnit);
		}
	}

	public void BattleUnitDestroyed(BattleUnit battleUnit)
	{
		//Keep tabs on cosmetic actions
		if (battleUnit.Type == UnitType.Warbanner)
		{
			HasWarbanner = false;
		}
		else if (battleUnit.Type == UnitType.Wardrum)
		{
			HasWardrum = false;
		}
		
		//If this unit used command power, stop tracking it
		if (!battleUnit.HasSkill(SkillType.NoCommand))
		{
			CommandPowerUsed--;
		}
		
		//Building Defense Action Cleanup
		if (General != null)
		{
			// Matches by the dying unit's current cell against the General's cells, so this
			// cleanup only happens while a General is tracked.
			if (battleUnit.Cell == General.MeditateCell || battleUnit.Cell == General.BattleCell)
			{
				if (battleUnit.Type != UnitType.General)
				{
					// is a defender
					foreach (AIAction possibleAction in m_possibleActions)
					{
						// Removes the first matching defence action; the break ends the foreach
						// right after the list is modified.
						if (possibleAction is BuildingDefenceAction && (possibleAction as BuildingDefenceAction).TargetCell == battleUnit.Cell)
						{
							//cleanup
							m_possibleActions.Remove(possibleAction);
							m_actionScores.Remove(possibleAction);
							m_previousActionScores.Remove(possibleAction);
							break;
						}
					}
				}
			}
		}
		
		//Additionals
		if (m_battleUnits.Contains(battleUnit))
		{
			m_battleUnits.Remove(battleUnit);
		}
	}

	public IEnumerable<BattleUnit> GetVisibleUnitsAtHomeInLine(Side side, int lineIndex)
	{
		return m_battleField.GetVisibleBattleUnitsSpawnedInLine(side, lineIndex);
	}

	public IEnumerable<BattleUnit> GetAttackers(Unit unit)
	{
		return m_battleField.GetAttackers(unit);
	}

	public BattleUnit TryDeployBattleUnit(UnitType unitType, GridCell spawnCell)
	{
		// Requests for a base type are swapped for the configured elite before placement.
		if (m_baseEliteUnits.ContainsKey(unitType)){
			unitType = m_baseEliteUnits[unitType];
		}
		// Placed on this side at zero cost; NumUnitsOnField grows only when placement succeeds.
		BattleUnit battleUnit = m_level.TryPlaceBattleUnit(unitType, -1, spawnCell, Side, UnitCost.Zero, true, true, !Level.Debugging.DebugSuppressCheerOnDeploy);
		if (battleUnit != null)
		{
			if (battleUnit.Definition.CanMove)
			{
				battleUnit.Go();
			}
			NumUnitsOnField++;
		}
		return battleUnit;
	}
	
	public bool DisbandUnit(int xPos, int yPos)
	{
		GridCell cell = m_battleField.GetGridCell(xPos, yPos);
		if (cell != null)
		{
			// Prefers the visible unit on the cell and falls back to the invisible one. Units of
			// the other side, units in battle and undisbandable units are refused.
			BattleUnit targetUnit = cell.VisibleBattleUnit ?? cell.InvisibleBattleUnit;
			if (targetUnit != null && targetUnit.CanBeDisbanded && targetUnit.CurrentState != BattleUnit.State.Battle && targetUnit.Side == Side)
			{
				DisbandUnit(targetUnit);
				return true;
			}
		}
		return false;
	}
	
	public void DisbandUnit(BattleUnit battleUnit)
	{
		// Disbanding is done by selling the unit through the level.
		m_level.SellUnit(battleUnit);
	}

	public bool CanDisband(BattleUnit battleUnit)
	{
		// Only walking units qualify, and never the General or the unit on the General's battle
		// cell.
		return battleUnit.CurrentState == BattleUnit.State.Walking
			&& battleUnit.CanBeDisbanded && battleUnit != General && (General == null || battleUnit.Cell != General.BattleCell);
	}

	public int GetNumDisbandableUnits()
	{
		int disbandableUnits = 0;
		foreach (BattleUnit unit in m_battleUnits)
		{
			if (CanDisband(unit))
			{
				disbandableUnits++;
			}
		}
		return disbandableUnits;
	}
	
	public IEnumerable<GridCell> GetSpawnRangeForLine(int lineIndex, int searchDepth, bool allowAdjacentLines, bool allowFrontOfAdjacentLines, bool backToFront)
	{
		// Starts at this side's spawn limit cell on the line; allowAdjacentLines turns on both the
		// line above and the line below. Returns null when that cell does not exist.
		GridCell targetCell = m_battleField.GetGridCell(m_battleField.GetSpawnLimitCellIndex(Side, lineIndex), lineIndex);
		return targetCell == null ? null : GetSpawnLocationsForTarget(targetCell, searchDepth, allowAdjacentLines, allowAdjacentLines, allowFrontOfAdjacentLines, backToFront);
	}
	
	public GridCell[] GetSpawnLocationsForTarget(GridCell targetCell, int searchDepth, bool allowLineBelow, bool allowLineAbove, bool allowFrontOfAdjacentLines, bool backToFront)
	{
		// Scans outward from targetCell toward this side's home edge on up to three rows: the
		// target row, and optionally the rows above and below. Each row moves one cell per
		// iteration and stops at the first missing cell or the first cell on the wrong side of
		// ExclusiveSpawnLimitCellX.
		List<GridCell> gridCells = new List<GridCell>();
		// Rows run from 0 to 4, so row 4 has no row above and row 0 has no row below.
		bool above = allowLineAbove && (targetCell.Y < 4);
		bool below = allowLineBelow && (targetCell.Y > 0);
		
		int aboveAreaTarget = targetCell.X;
		int belowAreaTarget = targetCell.X;
		
		//Support for isometric view
		if (Side == Side.Left && targetCell.Y % 2 == 0)
		{
			// Adjacent rows are offset by half a cell, so the adjacent rows start one cell further
			// toward the enemy for Left on even rows and for Right on odd rows.
			aboveAreaTarget++;
			belowAreaTarget++;
		}
		else if (Side == Side.Right && targetCell.Y % 2 != 0)
		{
			aboveAreaTarget--;
			belowAreaTarget--;
		}
		
		//Support for front of adjacent lines; no loss if turn off because scan ends after the first blocking cell
		int currentAreaTarget = targetCell.X;
		// Moves the adjacent rows' start one cell back toward home, so they never begin ahead of
		// the target's column.
		if (!allowFrontOfAdjacentLines)
		{
			if (Side == Side.Left)
			{
				aboveAreaTarget--;
				belowAreaTarget--;
			}
			else
			{
				aboveAreaTarget++;
				belowAreaTarget++;
			}
		}
		
		//Move outward from this point as far as possible towards AI home side x boundary
		bool lookCurrent = true;
		bool lookAbove = above;
		bool lookBelow = below;
		// Left's home edge is at lower X and Right's at higher X; each step moves one cell toward
		// it.
		int increment = Side == Side.Left ? -1 : 1;
		
		// Depth counts iterations, not cells; depth 3 with all three rows open yields up to 9
		// cells.
		while ((lookCurrent || lookAbove || lookBelow) && searchDepth > 0)
		{
			searchDepth--;
			
			if (lookCurrent)
			{
				GridCell currentCell = m_battleField.GetGridCell(currentAreaTarget, targetCell.Y);
				// Left accepts only X above the limit and Right only X below it; the first failure
				// stops this row for good.
				if (currentCell != null && (Side == Side.Left && currentAreaTarget > ExclusiveSpawnLimitCellX || Side == Side.Right && currentAreaTarget < ExclusiveSpawnLimitCellX))
				{
					if (backToFront)
					{
						// Prepending puts the cells nearest home first in the result.
						gridCells.Insert(0, currentCell);
					}
					else
					{
						gridCells.Add(currentCell);
					}
				}
				else
				{
					lookCurrent = false;
				}
				currentAreaTarget += increment;
			}
			
			if (lookAbove)
			{
				GridCell aboveCell = m_battleField.GetGridCell(aboveAreaTarget, targetCell.Y + 1);
				if (aboveCell != null && (Side == Side.Left && aboveAreaTarget > ExclusiveSpawnLimitCellX || Side == Side.Right && aboveAreaTarget < ExclusiveSpawnLimitCellX))
				{
					if (backToFront)
					{
						gridCells.Insert(0, aboveCell);
					}
					else
					{
						gridCells.Add(aboveCell);
					}
				}
				else
				{
					lookAbove = false;
				}
				aboveAreaTarget += increment;
			}
			
			if (lookBelow)
			{
				GridCell belowCell = m_battleField.GetGridCell(belowAreaTarget, targetCell.Y - 1);
				if (belowCell != null && (Side == Side.Left && belowAreaTarget > ExclusiveSpawnLimitCellX || Side == Side.Right && belowAreaTarget < ExclusiveSpawnLimitCellX))
				{
					if (backToFront)
					{
						gridCells.Insert(0, belowCell);
					}
					else
					{
						gridCells.Add(belowCell);
					}
				}
				else
				{
					lookBelow = false;
				}
				belowAreaTarget += increment;
			}
		}

		return gridCells.ToArray();
	}

	public BuildingUnit GetBuildingWhichProducesUnit(UnitType unitType)
	{
		// Returns the first non-orphaned building, in creation order, that can currently produce
		// the type. GetNextPattern treats null as a veto.
		foreach (BuildingUnit buildingUnit in m_buildingUnits)
		{
			if (buildingUnit.CurrentlyProduceableUnits.Contains(unitType) && !buildingUnit.IsOrphaned)
			{
				return buildingUnit;
			}
		}
		return null;
	}

	public AIBuildingSlot GetNextPendingBuildingSlot()
	{
		AIBuildingSlot buildingSlot = null;
		// Keys iterate in ascending order, so the lowest-keyed unoccupied slot wins; the result is
		// null when every slot is occupied.
		foreach (KeyValuePair<int, AIBuildingSlot> buildingSlotPair in m_buildingSlots)
		{
			if (!buildingSlotPair.Value.Occupied)
			{
				buildingSlot = buildingSlotPair.Value;
				break;
			}
		}
		
		return buildingSlot;
	}

	public bool TryDeployBuilding(AIBuildingSlot buildMe)
	{
		// Building requires a standing headquarters; the level does the actual placement.
		if (HeadQuarters == null)
		{
			return false;
		}
		if (m_level.CreateBuildingUnit(buildMe, Side))
		{
			return true;
		}
		return false;
	}

	public Pattern GetNextAttackingPattern()
	{
		// Returns null at the cap; otherwise GetNextPattern makes a weighted draw.
		if (AvailableAttackingPatterns.Length >= MaxAttackingPatterns)
		{
			//already have all we can integrate
			return null;
		}
		return GetNextPattern(m_attackingPatterns, m_level.AttackingPatternDefinitions, m_availableAttackingPatterns);
	}
	
	public Pattern GetNextDefensivePattern()
	{
		if (m_availableDefensivePatterns.Count >= MaxDefensivePatterns)
		{
			//already have all we can integrate
			return null;
		}
		return GetNextPattern(m_defensivePatterns, m_level.DefensivePatternDefinitions, m_availableDefensivePatterns);
	}

	public void ProduceDefensivePattern(Pattern pattern)
	{
		// Each call queues a separate copy, so one pattern type can be queued more than once with
		// separate timers.
		Pattern builtPattern = pattern.Copy();
		m_availableDefensivePatterns.Add(builtPattern);
		m_patternTimes[builtPattern] = m_aitv.NumSecondsToKeepPatternOnBar;
	}

	public void ProduceAttackingPattern(Pattern pattern)
	{
		Pattern builtPattern = pattern.Copy();
		m_availableAttackingPatterns.Add(builtPattern);
		m_patternTimes[builtPattern] = m_aitv.NumSecondsToKeepPatternOnBar;
	}

	public void RemoveDefensivePattern(Pattern pattern)
	{
		//cleanup
		m_patternTimes.Remove(pattern);
		m_availableDefensivePatterns.Remove(pattern);
	}

	public void RemoveAttackingPattern(Pattern pattern)
	{
		//cleanup
		m_patternTimes.Remove(pattern);
		m_availableAttackingPatterns.Remove(pattern);
	}

	public void CastPower(PowerType powerType, Unit target)
	{
		// Does nothing when the target cannot take the power.
		if (target.CanApplyPower(powerType))
		{
			target.ApplyPower(powerType, true);
		}
	}

	public void EnemyDeployededUnit(UnitType unitType)
	{
		// Reweights the level's shared definitions for each pattern type this side may use, so
		// later GetNextPattern draws see the updated weights.
		foreach (AttackingPatternType patternType in m_attackingPatterns)
		{
			m_level.AttackingPatternDefinitions[patternType].RecalculateWeight(unitType);
		}
		foreach (DefensivePatternType patternType in m_defensivePatterns)
		{
			m_level.DefensivePatternDefinitions[patternType].RecalculateWeight(unitType);
		}
	}

	#endregion
	
	#region private methods

	/// <summary>
	/// Orders pairs by ascending score; equal scores compare as 0.
	/// </summary>
	private static int ActionScoreComparison(KeyValuePair<AIAction, float> first, KeyValuePair<AIAction, float> second)
	{
		if (first.Value < second.Value)
		{
			return -1;
		}
		if (first.Value > second.Value)
		{
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Runs one decision turn once the accumulated time reaches TurnTime. It restarts the counter,
	/// rescores every action and draws uniformly among those at or above the Intelligence cutoff.
	/// When nothing scores above zero, no action runs that turn.
	/// </summary>
	private void ActionTimeSteupUpdate(float deltaTime)
	{
		m_timeSinceLastTurn += deltaTime;
		
		if (m_timeSinceLastTurn < TurnTime)
		{
			return;
		}
		
		//Handle turn increment
		m_timeSinceLastTurn = Level.GameStateRandom(-TurnTime * TurnTimeVariance * 0.01f, TurnTime * TurnTimeVariance * 0.01f);
		m_timeSinceLastTurn -= EconomyTurnTime;
		CurrentDecisionTime++;

		//Score possible actions
		float highestScore = 0.0f;
		foreach (AIAction action in m_possibleActions)
		{
			// Actions added since the last turn may have no previous score yet, so they start from
			// 0.
			float oldWeight = m_actionScores.ContainsKey(action) ? m_actionScores[action] : 0.0f;

			m_previousActionScores[action] = oldWeight;
			
			float score = action.CalculateScore();
			m_actionScores[action] = score;
			
			if (score > highestScore)
			{
				highestScore = score;
			}
		}
		
		//Setup for random sorting
		AIAction actionSelection = null;
		float minimumScore = highestScore * (Intelligence * 0.01f);
		List<AIAction> highestScores = new List<AIAction>();
		// Reads the score table, which holds the same actions as m_possibleActions because adds
		// and removes touch both.
		foreach (KeyValuePair<AIAction, float> scoreActionPair in m_actionScores)
		{
			if (scoreActionPair.Value >= minimumScore && scoreActionPair.Value > 0.0f)
			{
				highestScores.Add(scoreActionPair.Key);
			}
		}

		//Pick one randomly
		if(highestScores.Count != 0)
		{
			// Every qualifying action has an equal chance, however far above the cutoff it scored.
			actionSelection = highestScores[Level.GameStateRandom(0, highestScores.Count)];

			//Pass onto other buildings if we're that kind of an AI
			if (actionSelection is BuildingDefenceAction)
			{
				// A chosen building defence gathers every other building defence into its
				// ActionSpread, sorted by this turn's scores with the highest first.
				List<BuildingDefenceAction> defenceActions = new List<BuildingDefenceAction>();
				foreach (AIAction possibleAction in m_possibleActions)
				{
					if (possibleAction is BuildingDefenceAction && actionSelection != possibleAction)
					{
						defenceActions.Add(possibleAction as BuildingDefenceAction);
					}
				}

				//And reorganize by top score
				(actionSelection as BuildingDefenceAction).ActionSpread = defenceActions.ToArray();
				if ((actionSelection as BuildingDefenceAction).ActionSpread.Length > 1)
				{
					// Bubble sort in descending order: passes repeat until a pass makes no swap.
					bool swapHappened = true;
					while (swapHappened)
					{
						swapHappened = false;
						for (int ii = 0; ii < (actionSelection as BuildingDefenceAction).ActionSpread.Length - 1; ++ii)
						{
							if (m_actionScores[(actionSelection as BuildingDefenceAction).ActionSpread[ii]] < m_actionScores[(actionSelection as BuildingDefenceAction).ActionSpread[ii + 1]])
							{
								//swap it and retry without incrementing
								BuildingDefenceAction onDeckAction = (actionSelection as BuildingDefenceAction).ActionSpread[ii];
								(actionSelection as BuildingDefenceAction).ActionSpread[ii] = (actionSelection as BuildingDefenceAction).ActionSpread[ii + 1];
								(actionSelection as BuildingDefenceAction).ActionSpread[ii + 1] = onDeckAction;
								swapHappened = true;
							}
						}
					}
				}
			}
		}
		
		//Execute the action
		if (actionSelection != null)
		{
			ExecuteAction(actionSelection);
		}
	}
	
	private void TacticalTimestepUpdate(float deltaTime)
	{
		// Every TacticsTurnTime seconds, walks this side's units. A unit stuck behind a friend may
		// sidestep, and a unit hit by ranged attackers that face no ranged fire themselves is sent
		// forward if any forward, up or down move is open.
		m_timeSinceLastTactics += deltaTime;
		if (m_timeSinceLastTactics < TacticsTurnTime)
		{
			return;
		}
		m_timeSinceLastTactics = 0.0f;
		
		foreach (BattleUnit battleUnit in m_battleUnits)
		{
			if (UnitShouldMoveAroundBlockingFriend(battleUnit, battleUnit.BlockingFriend))
			{
				GridCell.Direction dir = DirectionToMoveAroundBlockingFriend(battleUnit, battleUnit.BlockingFriend);
				if (dir != GridCell.Direction.None)
				{
					battleUnit.Go(dir);
					// Ends the whole scan, so at most one sidestep happens per tactics tick and
					// later units get no tactics this tick.
					break;
				}
			}
			
			if (UnitShouldRetaliate(battleUnit))
			{
				if (battleUnit.CanGo(battleUnit.ForwardDirection) || battleUnit.CanGo(battleUnit.UpDirection) || battleUnit.CanGo(battleUnit.DownDirection))
				{
					battleUnit.Go();
				}
			}
		}
	}
	
	private void CosmeticTimestepUpdate(float deltaTime)
	{
		// Cosmetic actions are ticked only about once every pi seconds. Each tick subtracts the
		// current frame's deltaTime from their countdowns, not the time accumulated since the last
		// tick.
		m_timeSinceLastCosmetics += deltaTime;
		if (m_timeSinceLastCosmetics < Mathf.PI)
		{
			return;
		}
		m_timeSinceLastCosmetics = 0.0f;
		
		foreach (AICosmeticAction cosmeticAction in m_cosmeticActions)
		{
			cosmeticAction.TimeToNextExecution -= deltaTime;
			if (cosmeticAction.TimeToNextExecution <= 0.0f)
			{
				if (PrintConsoleMessages)
				{
				}
				cosmeticAction.ExecuteAction();
			}
		}
	}

	private void NinjaAssaultSpawnUpdate()
	{
		//Pick the formation chances by how many buildings are still standing
		Vector2 formationChances = NinjaAssaultChancesBuildingsUp100;
		// With no slots this float division gives NaN or infinity; neither comparison below is
		// true for those, so the full-strength chances are used.
		float buildingRatio = (float)BuildingCount / (float)MaxBuildings;
		if (buildingRatio < 0.35f)
		{
			formationChances = NinjaAssaultChancesBuildingsUp35;
		}
		else if (buildingRatio < 0.7f)
		{
			formationChances = NinjaAssaultChancesBuildingsUp70;
		}

		int formationIndex;
		// Treats GameStateRandom() as a fraction from 0 to 1. With chances (40, 30), a roll of 25
		// picks formation 0 or 1, 55 picks formation 2, and 80 picks formation 3 or 4.
		float formationRoll = 100.0f * Level.GameStateRandom();
		if (formationRoll < formationChances.x)
		{
			formationIndex = Level.GameStateRandom() < 0.5f ? 0 : 1;
		}
		else if (formationRoll < formationChances.x + formationChances.y)
		{
			formationIndex = 2;
		}
		else
		{
			formationIndex = Level.GameStateRandom() < 0.5f ? 3 : 4;
		}

		//Front or back row
		float frontSpawnChance = 0.01f * (IsBuildingUnderAttack ? NinjaAssaultBuildingAttackFrontSpawnChance : NinjaAssaultBuildingSafeFrontSpawnChance);
		bool spawnInFront = Level.GameStateRandom() < frontSpawnChance;
		int[] cellIndices = spawnInFront ? ms_ninjaAssaultFrontRowCellIndices[formationIndex] : ms_ninjaAssaultBackRowCellIndices[formationIndex];
		foreach (int cellIndex in cellIndices)
		{
			// 102 % 100 - 1 gives index 1 (SpawnPoint2); 7 gives index 6 (SpawnPoint7).
			GridCell spawnCell = m_ninjaSpawnCells[cellIndex % 100 - 1];
			// Cells already holding an invisible unit are skipped, so a formation can spawn only
			// in part.
			if (spawnCell.InvisibleBattleUnit == null)
			{
				BattleUnit ninja = Level.TheLevel.TryPlaceBattleUnit(cellIndex >= 100 ? UnitType.EliteNinja : UnitType.Ninja, -1, spawnCell, Side, UnitCost.Zero, true, false, !Level.Debugging.DebugSuppressCheerOnDeploy);
				if (ninja != null)
				{
					ninja.Go();
				}
			}
		}
	}
	
	/// <summary>
	/// Runs the chosen action. Defence actions run as a group. Any other action runs once, and when
	/// it does not succeed it may name a follow-up action type; that action is looked up and run,
	/// and the original may then be retried once.
	/// </summary>
	private void ExecuteAction(AIAction initialAction)
	{
		if (PrintConsoleMessages)
		{
		}
		
		AIAction.Status actionStatus;
		if (initialAction is ReactivePointDefenceAction || initialAction is BuildingDefenceAction)
		{
			actionStatus = AIAction.Status.Success;
			
			//Find out how many actions contribute on the same score as the first
			float minimumScoreThreshold = m_aitv.ReactiveDefenceScoreThreshold * m_actionScores[initialAction];
			int actionsToExecute = 1;  // always count initial action
			foreach (AIAction alternateAction in m_possibleActions)
			{
				if (alternateAction != initialAction)
				{
					if (alternateAction is ReactivePointDefenceAction || alternateAction is BuildingDefenceAction)
					{
						if (m_actionScores[alternateAction] >= minimumScoreThreshold)
						{
							actionsToExecute++;
						}
					}
				}
			}
			
			//Build an action array and sort order of contributing actions by weight
			AIAction[] defenceActions = GetDefenceActions(initialAction, actionsToExecute, minimumScoreThreshold);
			
			// The chosen action runs first with the flag set to true. Only its status decides the
			// group's outcome; the others just get LastDecisionTime stamped when they succeed.
			for (int actionIndex = 0; actionIndex < actionsToExecute; actionIndex++)
			{
				AIAction currentAction = defenceActions[actionIndex];
				AIAction.Status tempActionStatus = AIAction.Status.Success;
				
				if (currentAction is ReactivePointDefenceAction)
				{
					tempActionStatus = (currentAction as ReactivePointDefenceAction).ExecuteAction(actionIndex == 0);
				}
				else if (currentAction is BuildingDefenceAction)
				{
					tempActionStatus = (currentAction as BuildingDefenceAction).ExecuteAction(actionIndex == 0);
				}
				
				if (actionIndex == 0)
				{
					actionStatus = tempActionStatus;
				}
				
				if (tempActionStatus == AIAction.Status.Success)
				{
					currentAction.LastDecisionTime = CurrentDecisionTime;
				}
			}
		}
		else
		{
			actionStatus = initialAction.ExecuteAction();
		}
		// A successful attack also rolls a new wave size.
		if (actionStatus == AIAction.Status.Success)
		{
			initialAction.LastDecisionTime = CurrentDecisionTime;
			//Regenerate attack pattern size
			if (initialAction is AttackAction)
			{
				CurrentAttackWaveCount = GetNextAttackWaveCount();
			}
			return;
		}
		
		//Action had an additional step that it needs completed by another action request
		bool needsImmediateReevaluation;
		// needsImmediateReevaluation asks for one retry of the original action after the follow-up
		// succeeds.
		AIActionType newActionReference = initialAction.NextActionType(actionStatus, out needsImmediateReevaluation);
		if (newActionReference == AIActionType.None)
		{
			//Nothing to do anymore
			if (initialAction is AttackAction)
			{
				CurrentAttackWaveCount = GetNextAttackWaveCount();
			}
			return;
		}
		
		//Enact the action
		AIAction newAction = null;
		// A disband request uses the dedicated disband action only when the level lets this side
		// disband. Otherwise the first entry in m_possibleActions with the requested type is used.
		if (newActionReference == AIActionType.DisbandUnit && CanDisbandBattleUnits)
		{
			newAction = m_disbandUnitAction;
		}
		else
		{
			foreach (AIAction availableAction in m_possibleActions)
			{
				if (availableAction.Type == newActionReference)
				{
					newAction = availableAction;
					break;
				}
			}
		}

		//Hand off to the newly discovered action to finish
		if (newAction != null)
		{
			if (PrintConsoleMessages)
			{
			}
			
			AIAction.Status newActionStatus;
			if (initialAction is AttackAction && newAction is DisbandUnitAction)
			{
				// An attack passes how many units it needs freed, so the disband action knows how
				// many to remove.
				newActionStatus = (newAction as DisbandUnitAction).ExecuteAction((initialAction as AttackAction).NumUnitsNeedingDisband);
			}
			else
			{
				newActionStatus = newAction.ExecuteAction();
			}

			//Our job is done
			if (newActionStatus == AIAction.Status.Success)
			{
				newAction.LastDecisionTime = CurrentDecisionTime;				
				//If requires reevaluation, execute again
				if (needsImmediateReevaluation)
				{
					// Retries the original action once; if it fails again, no further follow-up is
					// attempted.
					actionStatus = initialAction.ExecuteAction();
					if (actionStatus == AIAction.Status.Success)
					{
						initialAction.LastDecisionTime = CurrentDecisionTime;
					}
				}
			}
		}
	}
	
	private AIAction[] GetDefenceActions(AIAction initialDefenceAction, int numActions, float scoreThreshold)
	{
		// Returns exactly numActions entries, with the initial action at index 0 and the other
		// qualifying defences after it in descending score order. numActions has to equal the
		// number of candidates at this threshold, as ExecuteAction computes it, for every slot to
		// be filled.
		AIAction[] defenceActions = new AIAction[numActions];
		defenceActions[0] = initialDefenceAction;
		
		if (numActions != 1)
		{
			foreach (AIAction possibleAction in m_possibleActions)
			{
				// Skips the initial action, anything that is not a reactive or building defence,
				// and anything under the threshold.
				if (possibleAction == initialDefenceAction || (!(possibleAction is ReactivePointDefenceAction) && !(possibleAction is BuildingDefenceAction) || m_actionScores[possibleAction] < scoreThreshold))
				{
					//Not a candidate
				}
				else
				{
					for (int index = 1; index < numActions; index++)
					{
						AIAction checkAction = defenceActions[index];
						
						//If space immediately available, just put it
						if (checkAction == null)
						{
							defenceActions[index] = possibleAction;
							break;
						}
						
						//Find the right sorted order by score
						if (m_actionScores[checkAction] < m_actionScores[possibleAction])
						{
							//Shift things down and free up this space
							for (int shifter = numActions - 1; shifter > index; shifter--)
							{
								// Moves later entries one place toward the end and drops the last,
								// making room at index for the higher-scoring candidate.
								defenceActions[shifter] = defenceActions[shifter - 1];
							}
							defenceActions[index] = possibleAction;
							break;
						}
					}
				}
			}
		}
		
		return defenceActions;
	}

	private Pattern GetNextPattern<T>(IEnumerable<T> patternTypes, IDictionary<T, Pattern> patternDefinitions, List<Pattern> currentPatterns)
	{
		// Weighted draw: each eligible pattern type adds Weight entries to a bag, so weights 3 and
		// 1 give the first a 3-in-4 chance. Types already queued go into a fallback bag. An
		// already-queued pattern is returned only when no new one qualifies; null when neither bag
		// has entries.
		List<Pattern> patterns = new List<Pattern>();
		List<Pattern> existingPatterns = new List<Pattern>();
		foreach (T patternType in patternTypes)
		{
			Pattern pattern = patternDefinitions[patternType];
			bool skipMe = false;
			if (currentPatterns.Contains(pattern))
			{
				for (int i = 0; i < pattern.Weight; i++)
				{
					existingPatterns.Add(pattern);
				}
				skipMe = true;
			}
			else
			{
				foreach (UnitType unitType in pattern.Units)
				{
					// When BuildingsRestrictAvailableUnits is off, production is never checked and
					// every non-queued pattern qualifies.
					if (GetBuildingWhichProducesUnit(unitType) == null && BuildingsRestrictAvailableUnits)
					{
						//can't produce the units for this
						skipMe = true;
						break;
					}
				}
			}
			
			if (!skipMe)
			{
				for (int i = 0; i < pattern.Weight; i++)
				{
					patterns.Add(pattern);
				}
			}
		}
		
		if (patterns.Count != 0)
		{
			return patterns[Level.GameStateRandom(0, patterns.Count)];
		}

		if (existingPatterns.Count != 0)
		{
			return existingPatterns[Level.GameStateRandom(0, existingPatterns.Count)];
		}
		
		return null;
	}

	private static bool UnitShouldMoveAroundBlockingFriend(BattleUnit unit, BattleUnit blockingFriend)
	{
		// Monks and ranged units never sidestep. A melee unit sidesteps when the friend ahead is
		// in melee or contact building attack, or when the unit hasn't reached its destination and
		// the friend is shooting.
		if (blockingFriend == null)
		{
			return false;
		}

		if ( Unit.IsMonkBattleUnit( unit.Type ) )
		{
			return false;
		}

		if (!unit.Definition.CanRangeAttack)
		{
			if (blockingFriend.CurrentState == BattleUnit.State.Battle || blockingFriend.CurrentState == BattleUnit.State.ContactBuildingAttack)
			{
				// would be providing support only in the case that there's a secondary melee target in the way
				return true;
			}
			else if (!unit.IsInDestinationCell && blockingFriend.CurrentState == BattleUnit.State.RangedAttack)
			{
				return true;
			}
		}

		return false;
	}

	private static GridCell.Direction DirectionToMoveAroundBlockingFriend(BattleUnit battleUnit, BattleUnit blockingFriend)
	{
		// When the friend is attacking a building, looks at the building's adjacent cells in the
		// rows one above and one below the unit. It picks a move toward a row with a clear path
		// along it, preferring down when both qualify, and returns None when neither does.
		GridCell.Direction dir = GridCell.Direction.None;

		bool canMoveUp = battleUnit.CanGo(battleUnit.UpDirection);
		bool canMoveDown = battleUnit.CanGo(battleUnit.DownDirection);
		BuildingUnit attackingBuilding = blockingFriend.AttackingBuilding();
		if (attackingBuilding != null)
		{
			// special case where the attack target is the blocking friend's target building
			List<GridCell> adjacentToTheBuilding = attackingBuilding.Cell.GetAdjacentCells();
			if (canMoveUp || canMoveDown)
			{
				int bestIntersectingRowUpDist = 0;
				int bestIntersectingRowDownDist = 0;
				bool canMoveUpToViableTarget = false;
				bool canMoveDownToViableTarget = false;
				foreach (GridCell checkMe in adjacentToTheBuilding)
				{
					if (checkMe != null && Mathf.Abs(checkMe.Y - battleUnit.Cell.Y) == 1)
					{
						int distanceToTarget = 0;
						bool movingFromBelow = (checkMe.Y - battleUnit.Cell.Y) == 1;
						// This check pairs canMoveUp with adjacent cells at Y+1; the second check
						// pairs canMoveDown with cells at Y-1.
						canMoveUpToViableTarget = canMoveUpToViableTarget || (canMoveUp && movingFromBelow && HasLineOfSightOnRow(battleUnit, checkMe.Y, checkMe.X, battleUnit.Cell.X, ref distanceToTarget));
						if (bestIntersectingRowUpDist < distanceToTarget)
						{
							bestIntersectingRowUpDist = distanceToTarget;
						}

						//Same as above, but pushes down above the target instead
						distanceToTarget = 0;
						movingFromBelow = (checkMe.Y - battleUnit.Cell.Y) == -1;
						canMoveDownToViableTarget = canMoveDownToViableTarget || (canMoveDown && movingFromBelow && HasLineOfSightOnRow(battleUnit, checkMe.Y, checkMe.X, battleUnit.Cell.X, ref distanceToTarget));
						if (bestIntersectingRowDownDist < distanceToTarget)
						{
							bestIntersectingRowDownDist = distanceToTarget;
						}
					}
				}

				if (!canMoveUpToViableTarget && !canMoveDownToViableTarget)
				{
					return GridCell.Direction.None;
				}

				dir = canMoveDownToViableTarget ? battleUnit.DownDirection : battleUnit.UpDirection;
			}

			if (dir == GridCell.Direction.None)
			{
				dir = (canMoveUp && canMoveDown) ? (Level.GameStateRandom(0, 2) != 0 ? battleUnit.UpDirection : battleUnit.DownDirection) : canMoveUp ? battleUnit.UpDirection : battleUnit.DownDirection;
			}

			return dir;
		}
		else
		{
			// Without a building target, prefers up when the unit's row is below 2 and down when
			// it is above 2. Otherwise it takes whichever direction is open, or None when neither
			// is.
			if (battleUnit.CanGo(battleUnit.UpDirection) && battleUnit.Cell.Y < 2)
			{
				return battleUnit.UpDirection;
			}
			else if (battleUnit.CanGo(battleUnit.DownDirection) && battleUnit.Cell.Y > 2)
			{
				return battleUnit.DownDirection;
			}
			else if (battleUnit.CanGo(battleUnit.UpDirection))
			{
				return battleUnit.UpDirection;
			}
			else if (battleUnit.CanGo(battleUnit.DownDirection))
			{
				return battleUnit.DownDirection;
			}

			return GridCell.Direction.None;
		}
	}

	private static bool HasLineOfSightOnRow(Unit unit, int y, int leftExclusive, int rightExclusive, ref int distance)
	{
		// Tests the cells strictly between the two bounds on row y, from the right end leftward. A
		// range with at most one interior cell counts as clear and leaves distance unchanged.
		if (leftExclusive + 1 >= rightExclusive - 1)
		{
			return true;
		}
		for (int testCellIndex = rightExclusive - 1; testCellIndex >= leftExclusive + 1; testCellIndex--)
		{
			if (!Level.TheLevel.BattleField.CanPlaceBattleUnit(unit.Type, Level.TheLevel.BattleField.GetGridCell(testCellIndex, y), unit.Side, false))
			{
				// Counts the open cells passed before the blocker; with bounds 2 and 7, a block at
				// 4 gives 6 - 4 = 2.
				distance = rightExclusive - 1 - testCellIndex;
				return false;
			}
		}
		
		return true;
	}

	public static bool HasLineOfSightOnRow(GridCell sourceCell, GridCell targetCell, Side side, out int distance)
	{
		// Cells on different rows fail with distance int.MaxValue.
		distance = int.MaxValue;
		if (sourceCell.Y != targetCell.Y)
		{
			return false;
		}

		int leftExclusive = (side == Side.Right ? targetCell.X + 1 : targetCell.X - 1);
		int rightExclusive = (side == Side.Right ? sourceCell.X - 1 : sourceCell.X + 1);
		// Equal bounds mean exactly one cell lies between source and target; distance is 0 if that
		// cell is open.
		if (leftExclusive == rightExclusive)
		{
			//cells are adjacent
			bool canPlace = Level.TheLevel.BattleField.CellOpenToUnitPlacement(Level.TheLevel.BattleField.GetGridCell(leftExclusive, sourceCell.Y), side, true);
			distance = canPlace ? 0 : int.MaxValue;
			return canPlace;
		}
		
		if (leftExclusive < rightExclusive)
		{
			for (int testCellIndex = rightExclusive; testCellIndex >= leftExclusive; testCellIndex--)
			{
				// For Right with source X 8 and target X 3 the range is 4 to 7; if all are open
				// the loop ends with distance 4. When the cells touch, the range is inverted,
				// nothing is scanned and the result is false.
				distance = rightExclusive - testCellIndex + 1;
				if (!Level.TheLevel.BattleField.CellOpenToUnitPlacement(Level.TheLevel.BattleField.GetGridCell(testCellIndex, sourceCell.Y), side, true))
				{
					distance = int.MaxValue;
					return false;
				}
			}
		}
		return distance < int.MaxValue;
	}

	private void RecentUnitLossExpires(object parameter)
	{
		// Reverses one increment from UnitLost when its delay runs out.
		UnitsLostRecently--;
	}

	private bool UnitShouldRetaliate(BattleUnit unit)
	{
		// True only when ranged attackers exist and none of them is itself under ranged attack.
		List<BattleUnit> possibleAttackers = m_battleField.GetRangedAttackers(unit);
		if (possibleAttackers.Count == 0)
		{
			return false;
		}
		
		bool shouldRetaliate = true;
		foreach (BattleUnit battleUnit in possibleAttackers)
		{
			if (battleUnit.UnderRangeAttack)
			{
				shouldRetaliate = false;
				break;
			}
		}
		
		return shouldRetaliate;
	}

	int GetNextAttackWaveCount()
	{
		// Each index contributes its weight in copies of index + 1, and one copy is drawn at
		// random.
		List<int> sizedAttackWaveSelection = new List<int>();
		for (int index = 0; index < AttackPatternSizeWeights.Length; index++)
		{
			for (int i = 0; i < AttackPatternSizeWeights[index]; i++)
			{
				sizedAttackWaveSelection.Add(index + 1);
			}
		}
		
		if (sizedAttackWaveSelection.Count == 0)
		{
			return 0;
		}
		return sizedAttackWaveSelection[Level.GameStateRandom(0, sizedAttackWaveSelection.Count)];
	}

	public void AddBuildingTemplate(int priority, AIBuildingSlot aiBuildingSlot)
	{
		if (m_buildingSlots.ContainsKey(priority))
		{
		}
		
		// SortedList.Add throws on a duplicate key, so each slot needs a distinct priority.
		m_buildingSlots.Add(priority, aiBuildingSlot);
	}

	public bool OwnsBuilding(BuildingUnit building)
	{
		// Matches by cell position only; the building's type is not compared.
		foreach (AIBuildingSlot buildingSlot in m_buildingSlots.Values)
		{
			if (building.Cell.X == buildingSlot.XPos && building.Cell.Y == buildingSlot.YPos)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns the unit type that the supplied building is waiting to produce.
	/// Currently only returns a relation if the needed building is the immediate predecessor and
	/// the supplied building is still owned.
	/// </summary>
	/// <returns>The dynamic needs relation; UnitType.None if no relation found.</returns>
	/// <param name="buildingUnit">Building unit.</param>
	public UnitType GetDynamicNeedsRelation(BuildingUnit buildingUnit)
	{
		// previousSlot trails one step behind in priority order. With keys 1 (type A) and 2 (type
		// B at this building's cell), the result is A; a match on the first slot returns None.
		AIBuildingSlot previousSlot = null;
		foreach (AIBuildingSlot buildingSlot in m_buildingSlots.Values)
		{
			if (buildingSlot.UnitType == buildingUnit.Type 
				&& buildingSlot.XPos == buildingUnit.Cell.X 
				&& buildingSlot.YPos == buildingUnit.Cell.Y
				&& previousSlot != null)
			{
				return previousSlot.UnitType;
			}
			previousSlot = buildingSlot;
		}
		
		return UnitType.None;
	}

	#endregion

	AITuningValues m_aitv;

	int m_commandPower;  // not the actual command power, but the command power the AI can use given buildings
		
	Level m_level;
	BattleField m_battleField;

	int m_decisionCount;
	/// <summary>
	/// Created in Initialize and reached only through ExecuteAction's follow-up path.
	/// </summary>
	DisbandUnitAction m_disbandUnitAction;

	/// <summary>
	/// Can start negative after the jitter and economy delay, which lengthens the wait to the next
	/// turn.
	/// </summary>
	float m_timeSinceLastTurn;
	float m_timeSinceLastCosmetics;
	float m_timeSinceLastTactics;
	/// <summary>
	/// Counts down each update; when it reaches zero an assault spawns and the delay is rolled
	/// again.
	/// </summary>
	float m_timeToNextNinjaSpawnTurn;
}
