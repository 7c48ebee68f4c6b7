using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public abstract partial class BattleUnit : Unit
{
	/// <summary>
	/// Half of the unit's X extent; GetBattleOffset subtracts (CellWidth - UnitSizeX) from a weapon
	/// pair's fighting distance.
	/// </summary>
	private const float UnitSizeX = 1.448684f / 2.0f;
	private const float UnitSizeZ = 0.6f;
	/// <summary>
	/// Sizes m_enabledAtomSlots (2 * 2 = 4 entries), bounds the last front slot checked in
	/// AtomSlotHasEmptyNeighbours ((2 + 1) * 3 - 1 = 8), and decides when rear slot 10 is enabled
	/// (fewer than 3 enemies).
	/// </summary>
	private const int FrontLineSize = 2;
	/// <summary>
	/// Slots 0-8 are the front line in three columns of three (0-2, 3-5, 6-8) and slots 9 and 10
	/// are the rear line.
	/// </summary>
	private const int AtomSlotCount = 11;

	/// <summary>
	/// Only the first AtomCount entries are live; AddAtom appends at AtomCount and RemoveAtom moves
	/// the last entry into the freed index, so an atom's index can change when another atom is
	/// removed.
	/// </summary>
	public readonly Atom[] Atoms = new Atom[4];
	/// <summary>
	/// Counts every stored atom, including ones whose HealthState is no longer Normal; they stay in
	/// the array until they reach Dead and TimeStepUpdate removes them.
	/// </summary>
	public int AtomCount;
	/// <summary>
	/// Holds the adjacent contact enemies in Battle, the single chosen target in RangedAttack, or
	/// the building in ContactBuildingAttack; UpdateBattleState and UpdateAdjacentEnemyBattleUnits
	/// replace the list instead of editing it.
	/// </summary>
	public List<Unit> Enemies = new List<Unit>();
	public readonly BattleUnitDefinition Definition;

	/// <summary>
	/// 1 means full; CanGo refuses up or down moves below 1, a visible unit's direct sideways step
	/// sets it to 0, and TimeStepUpdate refills it at the level's recharge speed.
	/// </summary>
	protected float m_upDownCharge = 1.0f;
	/// <summary>
	/// Refilled in TimeStepUpdate by m_switchModeRechargeSpeed per second and capped at 1; the base
	/// SwitchMode sets it full and the speed to zero.
	/// </summary>
	protected float m_switchModeCharge = 1.0f;
	protected float m_switchModeRechargeSpeed;
	/// <summary>
	/// When false, HasSuitableAdjacentEnemyBattleUnits reports no enemies and UpdateBattleState
	/// skips slot rearrangement.
	/// </summary>
	protected bool m_canBattle = true;

	/// <summary>
	/// Shared by all units, so atom IDs never repeat across units; AddAtom takes the value and
	/// increments it.
	/// </summary>
	private static int ms_nextUniqueAtomID = 1;
	/// <summary>
	/// Symmetric table indexed [own weapon class, enemy weapon class], filled once by
	/// InitializeBattleDistances.
	/// </summary>
	private static float[,] ms_battleDistances;

	/// <summary>
	/// Per-slot flags rebuilt by UpdateEnabledAtomSlots; the slot logic treats disabled front slots
	/// as places to pull atoms from.
	/// </summary>
	private readonly bool[] m_atomSlotEnabled = new bool[AtomSlotCount];
	/// <summary>
	/// Ascending list of enabled slot indices, valid up to m_enabledAtomSlotCount; every branch of
	/// UpdateEnabledAtomSlots enables at most four slots.
	/// </summary>
	private readonly int[] m_enabledAtomSlots = new int[FrontLineSize * 2];
	private int m_enabledAtomSlotCount;
	private Transform m_parent;
	private BattleUnit.State m_state;
	private float m_stateChangeTime;
	private Vector3 m_position;
	/// <summary>
	/// Guards RemoveFromGrid so cells are only cleared once; SetCell sets it again.
	/// </summary>
	private bool m_onGrid = true;
	private bool m_canBeDisbanded = true;
	private GridCell.Direction m_previousDirection;
	/// <summary>
	/// Cleared by StopBuildingAttack and set back to true whenever the unit enters a new cell, so a
	/// cancelled building attack lasts until the next step.
	/// </summary>
	private bool m_allowBuildingAttack = true;
	/// <summary>
	/// Pending player orders from Go; they turn into the executing flags only when a step actually
	/// moves the unit in that direction.
	/// </summary>
	private bool m_orderedToGoUp;
	private bool m_orderedToGoDown;
	/// <summary>
	/// While set, NextCell keeps trying that sideways direction when blocked and refuses to step
	/// the opposite way; cleared at the next cell change.
	/// </summary>
	private bool m_executingUpOrder;
	private bool m_executingDownOrder;
	/// <summary>
	/// Set by Sold; suppresses the kill notification when the atom count reaches zero.
	/// </summary>
	private bool m_disbanding;
	/// <summary>
	/// Cached result of NextCell from UpdateNextCell; UpdatePosition uses it to curve the second
	/// half of a step and SetMovePace checks for a friend in it.
	/// </summary>
	private GridCell m_nextCell;
	/// <summary>
	/// Multiplies the base walk speed; ApplyPower sets 1.7 for SlayThemAll and ButcherThemAll on
	/// non-cavalry units and PowerEnd restores 1.
	/// </summary>
	private float m_walkSpeedFactor = 1.0f;
	/// <summary>
	/// Cell before PreviousCell; UpdatePosition needs three consecutive cells to decide whether the
	/// first half of a step is an arc.
	/// </summary>
	private GridCell m_previousPreviousCell;
	/// <summary>
	/// Current straight or turning state; a change rescales each atom's walk animation in
	/// SetWalkSpeedFactor.
	/// </summary>
	private BattleUnit.WalkDirection m_walkDirection;
	/// <summary>
	/// Heading offset (0, 60 or -60) that UpdatePosition uses when the previous and current cells
	/// are on the same row.
	/// </summary>
	private int m_fromAngle;
	/// <summary>
	/// While set, UpdateWaitMove does not start moving; ChangeState clears it for any state other
	/// than Wait.
	/// </summary>
	private bool m_doInitialCheer;
	/// <summary>
	/// Counts Wait-state updates before the cheer; Initialize sets 5, so the cheer fires on the
	/// fifth UpdateWaitState call.
	/// </summary>
	private int m_initialCheerDelayCount;
	private Transform m_powerIndicator;
	protected float m_powerIndicatorAlpha;
	private static AtomSlot[] ms_atomSlots;
	protected readonly UnitAudioPlayer m_audioPlayer;
	/// <summary>
	/// Seconds left during which SetMovePace keeps the slow pace; TimeStepUpdate decrements it
	/// while the unit is alive and SetMovePace sets it to 3 when a friend is close ahead.
	/// </summary>
	private float m_delayToWalkFast;
	private int m_enemyUnitsKilledCount;
	/// <summary>
	/// Last enemy unit counted for the Head_Hunter progress, so repeated kills in the same unit
	/// count once.
	/// </summary>
	private BattleUnit m_lastEnemyKilledUnit;
	/// <summary>
	/// Running total of enemy units revealed by the Alert skill, used for the Legendary_Sohei
	/// progress.
	/// </summary>
	private int m_revealedUnitCount;

	/// <summary>
	/// Each unit gets its own GameObject for audio with Level.SoundSourceCountPerUnit sources;
	/// Destroy removes that object.
	/// </summary>
	protected BattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost)
		: base(id, definition.Type, battleField, side, buildCost)
	{
		Definition = definition;
		var gameObject = new GameObject("Unit audio " + id);
		m_audioPlayer = gameObject.AddComponent<UnitAudioPlayer>();
		m_audioPlayer.CreateAudioSources(gameObject, Level.SoundSourceCountPerUnit);
		m_audioPlayer.DynamicAudioSystem = Level.TheLevel.DynamicAudioSystem;
	}

	/// <summary>
	/// Runs on first use of the type and reads Level.TheLevel.GameTuningValues, so a level must
	/// exist by then.
	/// </summary>
	static BattleUnit()
	{
		InitializeBattleDistances();
		InitializeAtomSlots();
	}

	public virtual bool RangeAttackEnabled { get; set; }

	public GridCell NextGridCell { get { return m_nextCell; } }

	public float CellOffset { get; private set; }

	/// <summary>
	/// Up, down and forward are mirrored per side; up always means a higher Y row (CurrentDirection
	/// and NextCell pick UpDirection when the target Y is greater).
	/// </summary>
	public GridCell.Direction DownDirection { get { return (GridCell.Direction)(Side == global::Side.Left ? 5 : 4); } }

	public GridCell.Direction ForwardDirection { get { return (GridCell.Direction)(Side == global::Side.Left ? 0 : 3); } }

	public GridCell.Direction UpDirection { get { return (GridCell.Direction)(Side == global::Side.Left ? 1 : 2); } }

	public virtual bool IsVisible { get { return true; } }

	public bool IsDisbanding { get { return m_disbanding; } }

	public bool WantsUncloak { get; set; }

	public bool MustUncloak { private get; set; }

	public bool HasBeenPromoted { get; set; }

	/// <summary>
	/// Counts only Normal atoms, so it can be lower than AtomCount while wounded or dying atoms are
	/// still stored; NonDeadAtomCount counts everything not yet Dead.
	/// </summary>
	public int AliveAtomCount
	{
		get
		{
			int aliveAtomCount = 0;
			for (int index = 0; index < AtomCount; ++index)
			{
				if (Atoms[index].HealthState == Atom.Health.Normal)
					aliveAtomCount++;
			}
			return aliveAtomCount;
		}
	}

	/// <summary>
	/// Derived from the destination, not the actual step: with Cell.Y 2 and DestinationCellY 3 it
	/// returns UpDirection, and Self only when both X and Y match the destination.
	/// </summary>
	public GridCell.Direction CurrentDirection
	{
		get
		{
			if (DestinationCellY == Cell.Y)
			{
				return DestinationCellX == Cell.X ? GridCell.Direction.Self : ForwardDirection;
			}
			else
			{
				return DestinationCellY > Cell.Y ? UpDirection : DownDirection;
			}
		}
	}

	public State CurrentState { get { return m_state; } }

	public float TimeSinceLastStateChange { get { return Level.TheLevel.GameTime - m_stateChangeTime; } }

	/// <summary>
	/// IsWalking and IsWalkingSlow require every Normal atom to be walking, and both return true
	/// when no atom is Normal.
	/// </summary>
	public bool IsMoving { get { return IsWalking || IsWalkingSlow; } }

	protected abstract Atom CreateAtom(BattleUnit battleUnit, int id);

	/// <summary>
	/// Box 1.5 wide and deep, 0.5 high, centred 0.25 above Position, so it spans from the unit's
	/// ground height up to 0.5 above it.
	/// </summary>
	public override Bounds Bounds
	{
		get
		{
			return new Bounds(Position + 0.25f * Vector3.up, new Vector3(1.5f, 0.5f, 1.5f));
		}
	}

	public override bool IsSelectable
	{
		get
		{
			return true;
		}
	}

	public float Rotation { get; private set; }

	public int InitialAtomCount { get; private set; }

	public int DestinationCellY { get; private set; }

	public bool IsPlayerControlled { get { return Level.TheLevel.IsPlayerControlled(this); } }

	/// <summary>
	/// Always false while in Battle, whatever the stored flag says.
	/// </summary>
	public virtual bool CanBeDisbanded
	{
		get
		{
			return m_canBeDisbanded && !(m_state == State.Battle);
		}
		set
		{
			m_canBeDisbanded = value;
		}
	}

	public float UpDownCharge { get { return m_upDownCharge; } }

	public float SwitchModeCharge { get { return m_switchModeCharge; } }

	public BattleAction ForcedBattleAction { get; set; }

	/// <summary>
	/// The first matching weapon skill in the order Arrows, Guns, Shurikens, Cannon decides the
	/// range and Reach adds one; GunRangeMax 3 with Reach gives 4, and a unit with none of these
	/// skills gets 0.
	/// </summary>
	public int MaximumRangeAttackDistance
	{
		get
		{
			var skillTuningParameters = Level.SkillTuningParameters;
			var reachBonus = HasSkill(SkillType.Reach) ? 1 : 0;
			if (HasSkill(SkillType.Arrows))
				return skillTuningParameters.ArrowsRangeMax + reachBonus;
			if (HasSkill(SkillType.Guns))
				return skillTuningParameters.GunRangeMax + reachBonus;
			if (HasSkill(SkillType.Shurikens))
				return skillTuningParameters.ShurikensRangeMax + reachBonus;
			if (HasSkill(SkillType.Cannon))
				return skillTuningParameters.CannonRangeMax + reachBonus;
			return 0;
		}
	}

	/// <summary>
	/// True as soon as any stored atom is Normal.
	/// </summary>
	public override bool IsAlive
	{
		get
		{
			for (int index = 0; index < AtomCount; ++index)
				if (Atoms[index].HealthState == Atom.Health.Normal)
					return true;
			return false;
		}
	}

	public override Vector3 Position { get { return m_position; } }

	/// <summary>
	/// True when some enemy in Battle that only fights in contact and is not a monk unit has a
	/// Normal front-line atom that may fight and is not in a fight yet; each Enemies entry is
	/// treated as a BattleUnit.
	/// </summary>
	public bool HasFreeNonMonkContactBattleEnemyAtoms
	{
		get
		{
			if (Enemies != null)
			{
				foreach (BattleUnit enemyBattleUnit in Enemies)
				{
					if (enemyBattleUnit.CurrentState == State.Battle && enemyBattleUnit.Definition.CanContactAttack &&
						!enemyBattleUnit.Definition.CanRangeAttack                                                  &&
						!IsMonkBattleUnit(enemyBattleUnit.Type))
					{
						for (int atomIndex = 0; atomIndex < enemyBattleUnit.AtomCount; ++atomIndex)
						{
							var enemyAtom = enemyBattleUnit.Atoms[atomIndex];
							if (IsFrontlineSlotIndex(enemyAtom.SlotIndex) && enemyAtom.HealthState == Atom.Health.Normal &&
								enemyAtom.CanFight && enemyAtom.Fight == null)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Same test as the non-monk version, but only enemy monk units count.
	/// </summary>
	public bool HasFreeMonkContactBattleEnemyAtoms
	{
		get
		{
			if (Enemies != null)
			{
				foreach (BattleUnit enemyBattleUnit in Enemies)
				{
					if (enemyBattleUnit.CurrentState == State.Battle && enemyBattleUnit.Definition.CanContactAttack &&
						!enemyBattleUnit.Definition.CanRangeAttack                                                  &&
						IsMonkBattleUnit(enemyBattleUnit.Type))
					{
						for (int atomIndex = 0; atomIndex < enemyBattleUnit.AtomCount; ++atomIndex)
						{
							var enemyAtom = enemyBattleUnit.Atoms[atomIndex];
							if (IsFrontlineSlotIndex(enemyAtom.SlotIndex) && enemyAtom.HealthState == Atom.Health.Normal &&
								enemyAtom.CanFight && enemyAtom.Fight == null)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// True when any Normal atom is targeted, has a projectile on the way, or has range attackers
	/// waiting.
	/// </summary>
	public bool UnderRangeAttack
	{
		get
		{
			for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
			{
				var atom = Atoms[atomIndex];
				if (atom.HealthState == Atom.Health.Normal && (atom.RangeAttacker != null || atom.IncomingProjectile != null || atom.HasWaitingRangeAttackers))
					return true;
			}
			return false;
		}
	}

	public bool CanBuff
	{
		get
		{
			return HasSkill(SkillType.ContactAttackBuff) || HasSkill(SkillType.ContactDefendBuff) ||
				   HasSkill(SkillType.RangeAttackBuff) || HasSkill(SkillType.RangeDefendBuff) || HasSkill(SkillType.Taiko);
		}
	}

	/// <summary>
	/// Only a same-side visible unit anchored in the forward cell (its Cell is that cell) and not
	/// walking counts, so a friend still leaving or walking through does not block.
	/// </summary>
	public BattleUnit BlockingFriend
	{
		get
		{
			GridCell nextCell = Cell.GetCell(ForwardDirection);
			if (nextCell != null)
			{
				BattleUnit otherBattleUnit = nextCell.VisibleBattleUnit;
				return otherBattleUnit != null && otherBattleUnit.Side == Side && otherBattleUnit.Cell == nextCell && !otherBattleUnit.IsWalking
					? otherBattleUnit
					: null;
			}
			return null;
		}
	}

	protected virtual bool CanApplyPowerNow { get { return true; } }

	/// <summary>
	/// Every index other than the rear slots 9 and 10 counts as front line.
	/// </summary>
	public static bool IsFrontlineSlotIndex(int slotIndex)
	{
		return (slotIndex != 9) && (slotIndex != 10);
	}

	/// <summary>
	/// NoCommand is also granted when upgrades nullify the unit type's recruitment command cost;
	/// otherwise the skill table of the type is indexed by the enum value.
	/// </summary>
	public static bool HasSkill(UnitType unitType, SkillType skillType)
	{
		if (skillType == SkillType.NoCommand && Level.RecruitmentCommandCostNullifiedByUpgrades(unitType))
		{
			return true;
		}
		else
		{
			return Level.TheLevel.BattleUnitTuningParameters[unitType].Skills[(int)skillType];
		}
	}

	/// <summary>
	/// Only Expendable units return anything; each amount is scaled and rounded to nearest by
	/// adding 0.5 before truncation, so factor 0.5 on 15 gives 7.5 + 0.5 = 8.
	/// </summary>
	public static UnitCost GetSaleValue(UnitType unitType, UnitCost buildCost)
	{
		if (HasSkill(unitType, SkillType.Expendable))
		{
			var parameter = Level.SkillTuningParameters.ExpendableDisbandCostFactor;
			return new UnitCost
			{
				ResourceType1 = buildCost.ResourceType1,
				ResourceType2 = buildCost.ResourceType2,
				ResourceAmount1 = (int)(0.5f + parameter * buildCost.ResourceAmount1),
				ResourceAmount2 = (int)(0.5f + parameter * buildCost.ResourceAmount2)
			};
		}

		return UnitCost.Zero;
	}

	/// <summary>
	/// Makes the current cell the destination, so Stopped becomes true and NextCell returns null,
	/// and drops all pending and executing up/down orders.
	/// </summary>
	public void Stop()
	{
		DestinationCellX = Cell.X;
		DestinationCellY = Cell.Y;
		m_orderedToGoUp = false;
		m_orderedToGoDown = false;
		m_executingUpOrder = false;
		m_executingDownOrder = false;
	}

	/// <summary>
	/// Only acts when the sole enemy is a building and it is off the given line or the unit is
	/// firing at range; the flag stays off until the unit enters another cell.
	/// </summary>
	public void StopBuildingAttack(int attackLineIndex)
	{
		if (Enemies.Count == 1 && Enemies[0] is BuildingUnit)
		{
			if (Enemies[0].Cell.Y != attackLineIndex || CurrentState == State.RangedAttack)
			{
				m_allowBuildingAttack = false;
			}
		}
	}

	public bool HasSkill(SkillType skillType)
	{
		return HasSkill(Type, skillType);
	}

	/// <summary>
	/// Collapses cell history to the one cell and resets the heading offset so UpdatePosition
	/// computes no arc, then moves Normal atoms to the new position.
	/// </summary>
	public void SetCell(GridCell cell)
	{
		cell.SetBattleUnit(this);
		Cell = cell;
		PreviousCell = cell;
		m_previousPreviousCell = cell;
		m_fromAngle = 0;
		UpdatePosition();
		for (int index = 0; index < AtomCount; ++index)
		{
			if (Atoms[index].HealthState == Atom.Health.Normal)
				Atoms[index].UpdatePosition();
		}
		m_onGrid = true;
	}

	/// <summary>
	/// Moves are only allowed from Wait or Move, and sideways moves only with a full up/down
	/// charge.
	/// </summary>
	public bool CanGo(GridCell.Direction direction)
	{
		if (m_state != State.Wait && m_state != State.Move)
		{
			return false;
		}

		if (direction == UpDirection || direction == DownDirection)
		{
			if (UpDownCharge < 1.0f)
			{
				return false;
			}
		}

		// The target cell must exist, hold no clutter and no same-side visible unit, and have
		// either no main building or, for a visible unit, an enemy one; cloaked units never enter
		// main-building cells here.
		var cell = Cell.GetCell(direction);
		return cell != null && cell.Clutter == null &&
			   (cell.VisibleBattleUnit == null || cell.VisibleBattleUnit.Side != Side) &&
			   (cell.MainBuilding == null || (IsVisible && cell.MainBuilding.Side != Side));
	}

	public void Go()
	{
		Go(ForwardDirection);
	}

	/// <summary>
	/// Aims at the far end of the grid on the adjacent cell's row; a missing neighbour leaves
	/// everything unchanged.
	/// </summary>
	public void Go(GridCell.Direction direction)
	{
		GridCell cell = Cell.GetCell(direction);
		if (cell != null)
		{
			SetEndOfGridDestinationX();
			DestinationCellY = cell.Y;
			// Only player orders are recorded as pending up/down orders; other units still change
			// row because DestinationCellY differs from their row.
			if (IsPlayerControlled)
			{
				if (direction == UpDirection)
				{
					m_orderedToGoUp = true;
					m_orderedToGoDown = false;
				}
				else if (direction == DownDirection)
				{
					m_orderedToGoUp = false;
					m_orderedToGoDown = true;
				}
			}
			UpdateNextCell();

			// While walking, the position is recomputed for the new next cell and the unit is
			// re-anchored without moving atoms, so they blend to the new path instead of jumping;
			// moves under a squared distance of 0.001 (about 0.03 units) are ignored.
			if (CurrentState == State.Move)
			{
				Vector3 newPosition;
				float newRotation;
				CalculatePositionAndRotation(out newPosition, out newRotation);
				bool changed = (newPosition - m_position).sqrMagnitude > 0.001f;
				if (changed)
				{
					SetRotationWithoutMovingAtoms(newRotation);
					SetPositionWithoutMovingAtoms(newPosition);
					StartAtomPositionBlend();
				}
			}
		}
	}

	/// <summary>
	/// Base behaviour: charge full and recharge stopped.
	/// </summary>
	public virtual void SwitchMode()
	{
		m_switchModeCharge = 1.0f;
		m_switchModeRechargeSpeed = 0.0f;
	}

	/// <summary>
	/// Dead units, units that cannot take powers right now, and units on their side's general
	/// building cell are refused; each power then has its own condition, and the rain and sustain
	/// powers only need those first checks.
	/// </summary>
	public override bool CanApplyPower(PowerType powerType)
	{
		if (!IsAlive || !CanApplyPowerNow)
			return false;

		if (m_battleField.IsGeneralBuildingCell(Side, Cell))
			return false;

		return
			powerType == PowerType.Reinforce && (AliveAtomCount < InitialAtomCount) ||
			powerType == PowerType.SlayThemAll && !IsCannonBattleUnit(Type) && (Definition.CanRangeAttack || Definition.CanContactAttack) ||
			powerType == PowerType.ButcherThemAll && (Definition.CanRangeAttack || Definition.CanContactAttack) ||
			powerType == PowerType.Veterans && (GetVeteranType(Type) != UnitType.None) ||
			powerType == PowerType.RainOfSteel || powerType == PowerType.RainOfFire || powerType == PowerType.Sustain ||
			powerType == PowerType.LegendarySustain;
	}

	public override void ApplyPower(PowerType powerType, bool showPowerIndicator, float time)
	{
		// Veterans is carried out by the battlefield and then passed to the base as None, so the
		// switch below does nothing for it.
		if (powerType == PowerType.Veterans)
		{
			m_battleField.VeteraniseBattleUnit(this);
			powerType = PowerType.None;
		}

		base.ApplyPower(powerType, showPowerIndicator, time);

		switch (powerType)
		{
			// Adds at most one atom back; like Reinforce it clears enemies and returns to Wait
			// unless the unit is walking.
			case PowerType.LegendarySustain:
				if (AliveAtomCount < InitialAtomCount)
					SetAtomCount(AliveAtomCount + 1);
				Enemies.Clear();
				if (m_state != State.Move)
				{
					Wait();
					ChangeState(State.Wait);
				}
				break;

			// Restores the full initial atom count and refills the hit points of every Normal
			// atom.
			case PowerType.Reinforce:
				SetAtomCount(InitialAtomCount);
				ResetAtomHitPoints();
				Enemies.Clear();
				if (m_state != State.Move)
				{
					Wait();
					ChangeState(State.Wait);
				}
				break;

			// Sends the unit toward the far end and speeds up non-cavalry units by 1.7;
			// ButcherThemAll only speeds up.
			case PowerType.SlayThemAll:
				SetEndOfGridDestinationX();
				if (Definition.ContactWeaponClass != WeaponClass.Cavalry)
					SetWalkSpeedFactor(1.7f, m_walkDirection);
				break;

			case PowerType.ButcherThemAll:
				if (Definition.ContactWeaponClass != WeaponClass.Cavalry)
					SetWalkSpeedFactor(1.7f, m_walkDirection);
				break;
		}
	}

	private void ResetAtomHitPoints()
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			var atom = Atoms[atomIndex];
			if (atom.HealthState == Atom.Health.Normal)
				atom.HitPointsRemaining = Definition.TuningValues.AtomHitPointCount;
		}
	}

	/// <summary>
	/// Restores the normal walk speed for the two powers that raised it.
	/// </summary>
	protected override void PowerEnd()
	{
		if (ActivePower == PowerType.SlayThemAll || ActivePower == PowerType.ButcherThemAll)
			SetWalkSpeedFactor(1.0f, m_walkDirection);
		base.PowerEnd();
	}

	/// <summary>
	/// Order matters: charges refill, the state handler runs, atoms update and dead ones leave the
	/// array, and only then is the new state applied, so handlers see the state of the previous
	/// update.
	/// </summary>
	public override UpdateResult TimeStepUpdate(float deltaTime)
	{
		// Charges are capped at 1; with a recharge speed of 0.5 and steps of 0.1 s an empty charge
		// needs 20 steps.
		if (m_upDownCharge < 1.0f)
		{
			m_upDownCharge += deltaTime * Level.TheLevel.BattleUnitUpDownRechargeSpeed;
			m_upDownCharge = Mathf.Min(1.0f, m_upDownCharge);
		}

		if (m_switchModeCharge < 1.0f)
		{
			m_switchModeCharge += deltaTime * m_switchModeRechargeSpeed;
			m_switchModeCharge = Mathf.Min(1.0f, m_switchModeCharge);
		}

		State newState = m_state;

		// Units with skill alert will uncloak adjacent, alive enemy units,
		// even if they are not moving themselves
		if (IsAlive)
		{
			// Alert units uncloak adjacent enemies every update, whether or not they move.
			m_delayToWalkFast -= deltaTime;

			if (HasSkill(SkillType.Alert))
			{
				int alertCount = UncloakAdjacentUnits();
				// Progress only counts for the left side in single player; 2 reveals give round(2
				// / 3 * 100) = 67 and 3 or more give 100.
				if (alertCount > 0 && !Level.TheLevel.Multiplayer && Side == global::Side.Left)
				{
					m_revealedUnitCount += alertCount;
					if (!Level.TheLevel.Multiplayer && IsMonkBattleUnit(Type))
						ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Legendary_Sohei, Mathf.Min(100, Mathf.RoundToInt(m_revealedUnitCount / (3.0f /*you have to reveal atleast 3 units for achievement*/) * 100.0f)));
				}
			}

			// Each handler returns the wanted next state; ChangeState is called later in this
			// method.
			switch (m_state)
			{
				case State.Wait:
					newState = UpdateWaitState(deltaTime);
					break;

				case State.Move:
					newState = UpdateMoveState(deltaTime);
					break;

				case State.Battle:
					newState = UpdateBattleState();
					break;

				case State.ContactBuildingAttack:
					newState = UpdateContactBuildingAttackState();
					break;

				case State.RangedAttack:
					newState = UpdateRangeAttackState();
					break;

				case State.SoundTuningStart:
					newState = UpdateSoundTuningStartState();
					break;

				case State.SoundTuning:
					newState = UpdateSoundTuningState();
					break;
			}
		}
		else if (CurrentState != State.Battle)
		{
			// A unit with no Normal atoms leaves the grid at once unless it is in Battle.
			RemoveFromGrid();
		}

		// The index only advances when no atom was removed, because RemoveAtom puts the last atom
		// into the current index and it still has to be updated.
		var atomIndex = 0;
		while (atomIndex < AtomCount)
		{
			Atom atom = Atoms[atomIndex];
			atom.TimeStepUpdate(deltaTime);
			if (atom.HealthState == Atom.Health.Dead)
			{
				RemoveAtom(atomIndex);
				m_battleField.AtomDead(atom);
			}
			else
			{
				++atomIndex;
			}
		}

		// Applied after the atom updates.
		if (newState != m_state)
		{
			ChangeState(newState);
		}

		// With no atoms left the unit asks to be destroyed; a kill is only reported when it was
		// not sold.
		if (AtomCount == 0)
		{
			if (!m_disbanding)
			{
				Level.TheLevel.BattleUnitKilled(this);
			}
			return UpdateResult.DestroyMe;
		}

		return base.TimeStepUpdate(deltaTime);
	}

	/// <summary>
	/// Entering any state other than Wait cancels a pending initial cheer.
	/// </summary>
	protected virtual void ChangeState(State newState)
	{
		if (newState != State.Wait)
		{
			m_doInitialCheer = false;
		}

		m_state = newState;
		m_stateChangeTime = Level.TheLevel.GameTime;
	}

	/// <summary>
	/// Restores ranged attack to what the definition allows; Initialize and GetRangeAttackTarget
	/// rely on this to re-enable shooting after cloaking.
	/// </summary>
	public virtual void Uncloak()
	{
		WantsUncloak = false;
		MustUncloak = false;
		RangeAttackEnabled = Definition.CanRangeAttack;
	}

	public override UnitCost GetSaleValue()
	{
		return GetSaleValue(Type, BuildCost);
	}

	/// <summary>
	/// Normal atoms get the disband order; the unit is destroyed by TimeStepUpdate once they are
	/// gone, without a kill report because of m_disbanding.
	/// </summary>
	public override void Sold()
	{
		RemoveFromGrid();

		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atom atom = Atoms[atomIndex];
			if (atom.HealthState == Atom.Health.Normal)
			{
				atom.Disband();
			}
		}

		m_disbanding = true;
	}

	/// <summary>
	/// Buff and debuff marks are recomputed every frame; the unit counts as debuffed when the
	/// multiple-enemy factor is below 1.
	/// </summary>
	public override void FrameStepUpdate()
	{
		base.FrameStepUpdate();

		bool isBuffed, buffingUnitHasFocusSkill;
		m_battleField.IsBuffed(this, out isBuffed, out buffingUnitHasFocusSkill);
		bool isDebuffed = GetMutipleEnemyDefenseReductionFactor() < 1.0f;

		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			var atom = Atoms[atomIndex];
			if (atom.HealthState == Atom.Health.Normal)
				atom.UpdateBuffIndicator(isBuffed, buffingUnitHasFocusSkill, isDebuffed);
			atom.FrameStepUpdate();
		}

		if (m_powerIndicator != null)
		{
			m_powerIndicator.position = Position;
		}
	}

	public override void Destroy()
	{
		RemoveFromGrid();
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atoms[atomIndex].Destroy();
		}
		UnityEngine.Object.Destroy(m_audioPlayer.gameObject);

		base.Destroy();
	}

	/// <summary>
	/// While a step is in progress the unit is registered in both PreviousCell and Cell, so both
	/// registrations are removed.
	/// </summary>
	public override void RemoveFromGrid()
	{
		if (m_onGrid)
		{
			if (PreviousCell != Cell)
			{
				PreviousCell.RemoveBattleUnit(this);
			}
			Cell.RemoveBattleUnit(this);
			m_onGrid = false;
		}
	}

	public void PlaceInCell(GridCell cell)
	{
		RemoveFromGrid();
		SetCell(cell);
	}

	/// <summary>
	/// Sets the cell, offset and destination first, then chooses slots and spawns atoms, because
	/// AddAtom places atoms in m_enabledAtomSlots.
	/// </summary>
	public virtual void Initialize(GridCell cell, Transform parent, bool cheer)
	{
		InitialAtomCount = Definition.TuningValues.AtomCount;

		Cell = cell;
		PreviousCell = cell;
		m_previousPreviousCell = cell;
		// An offset equal to the cell width means the unit stands fully inside its cell, which is
		// the point where UpdateMoveState looks for the next cell.
		CellOffset = m_battleField.CellWidth;
		DestinationCellY = cell.Y;
		m_parent = parent;

		RangeAttackEnabled = Definition.CanRangeAttack;
		ForcedBattleAction = BattleAction.None;
		m_stateChangeTime = Level.TheLevel.GameTime;
		m_doInitialCheer = cheer;
		m_initialCheerDelayCount = 5;

		if (!IsVisible && Definition.CanBeUncloaked)
		{
			RangeAttackEnabled = false;
		}

		// Enemies are still empty here, so 1 atom gets slots 4, 9 and 10 and more atoms get 3, 5,
		// 9 and 10; three atoms therefore spawn in 3, 5 and 9.
		UpdateEnabledAtomSlots(InitialAtomCount);

		for (int index = 0; index < InitialAtomCount; ++index)
		{
			AddAtom(m_enabledAtomSlots[index]);
		}

		// Right-side units face 180 unless the definition is Static.
		Rotation = InitialRotation;
		UpdatePosition();
		for (int index = 0; index < AtomCount; ++index)
		{
			Atoms[index].UpdatePosition();
		}

		// Aims at the far end first, then cancels the move for player units, units that do not
		// move after deploy, and single-player units placed on a general battle cell.
		SetEndOfGridDestinationX();
		if (IsPlayerControlled || !Definition.MovesAfterDeploy
			||
			(!Level.TheLevel.Multiplayer && m_battleField.IsGeneralBattleCell(Cell, Side)))
		{
			Stop();
		}
		// Units placed on the general building neither walk nor shoot.
		if (cell.BuildingUnit != null && cell.BuildingUnit.Type == UnitType.GeneralBuilding)
		{
			Stop();
			RangeAttackEnabled = false;
		}

		// A sound tuning setup sends every unit into the SoundTuningStart state.
		if (Level.SoundTuning != null)
		{
			ChangeState(State.SoundTuningStart);
		}
	}

	/// <summary>
	/// Returns the first Normal atom in that slot, or null; wounded or dying atoms are ignored.
	/// </summary>
	public Atom GetAliveAtom(int slotIndex)
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			var atom = Atoms[atomIndex];
			if (atom.HealthState == Atom.Health.Normal && atom.SlotIndex == slotIndex)
			{
				return atom;
			}
		}

		return null;
	}

	public void VariableJump(Vector3 offset)
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atoms[atomIndex].VariableJump(Atoms[atomIndex].LocalPosition + offset);
		}
	}

	/// <summary>
	/// Half of how much the weapon pair's fighting distance exceeds the free space in a cell,
	/// negated: when the distance equals CellWidth - UnitSizeX the offset is 0, and each extra 0.2
	/// of distance moves it by -0.1.
	/// </summary>
	public float GetBattleOffset(BattleUnit enemyUnit)
	{
		return -0.5f * (ms_battleDistances[(int)Definition.ContactWeaponClass, (int)enemyUnit.Definition.ContactWeaponClass] - (m_battleField.CellWidth - UnitSizeX));
	}

	public void ActivateShadowRendering(bool activate)
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atoms[atomIndex].ActivateShadowRendering(activate);
		}
	}

	/// <summary>
	/// The slot's column (slot / 3) is mirrored for the right side and mapped to an enemy row:
	/// column 0 to the row below, 1 to the same row, 2 to the row above; rear slots give 3 or -1
	/// and return null.
	/// </summary>
	public BattleUnit GetEnemyBattleUnit(int slotIndex)
	{
		int wanted = slotIndex / 3;
		if (Side == global::Side.Right)
		{
			wanted = 2 - wanted;
		}

		foreach (Unit unit in Enemies)
		{
			switch (wanted)
			{
				case 0:
					if (unit.Cell.Y == Cell.Y - 1)
					{
						return unit as BattleUnit;
					}
					break;

				case 1:
					if (unit.Cell.Y == Cell.Y)
					{
						return unit as BattleUnit;
					}
					break;

				case 2:
					if (unit.Cell.Y == Cell.Y + 1)
					{
						return unit as BattleUnit;
					}
					break;
			}
		}

		return null;
	}

	/// <summary>
	/// Shrinking destroys atoms from the end of the array, whatever their health; growing destroys
	/// all atoms and spawns fresh ones into the enabled slots, never more than InitialAtomCount.
	/// </summary>
	public void SetAtomCount(int atomCount)
	{
		if (atomCount < AliveAtomCount)
		{
			for (int removeCount = AliveAtomCount - atomCount; removeCount > 0; --removeCount)
			{
				if (AtomCount > 0)
				{
					var atom = Atoms[AtomCount - 1];
					atom.Destroy();
					RemoveAtom(AtomCount - 1);
				}
			}
			UpdateEnabledAtomSlots(NonDeadAtomCount);
		}
		else if (atomCount > AliveAtomCount)
		{
			while (AtomCount > 0)
			{
				var atom = Atoms[AtomCount - 1];
				atom.Destroy();
				RemoveAtom(AtomCount - 1);
			}
			// With 2 alive, a request of 4 and an initial count of 4 outside battle, the slots
			// become 3, 5, 9 and 10 and four new atoms are created; the loop stops once addCount
			// reaches zero.
			int addCount = Mathf.Min(InitialAtomCount, atomCount);
			UpdateEnabledAtomSlots(atomCount);
			for (int index = 0; index < m_enabledAtomSlotCount; ++index)
			{
				AddAtom(m_enabledAtomSlots[index]);
				--addCount;
				if (addCount == 0)
					break;
			}
		}

		// Resetting Rotation to InitialRotation and then restoring the old value lowers each
		// atom's LocalRotation by (oldRotation - InitialRotation) and rotates its local position
		// by the negative of that; Static units keep InitialRotation.
		float oldRotation = Rotation;
		Rotation = InitialRotation;
		SetRotationWithoutMovingAtoms(oldRotation);
	}

	/// <summary>
	/// The local named killer is the atom's LastAtomKilled, and its unit is checked for having no
	/// Normal atoms left.
	/// </summary>
	public void OnAtomKill(Atom atom)
	{
		var killer = atom.LastAtomKilled;

		// Check for achievement Head_Hunter unlock
		if (!Level.TheLevel.Multiplayer && Side == global::Side.Left)
		{
			// Only single-player left-side samurai units count; each newly emptied enemy unit adds
			// 20, so five reach 100.
			if (Type == UnitType.Samurai || Type == UnitType.EliteSamurai)
			{
				if (killer.MyUnit.AliveAtomCount == 0)
				{
					if (killer.MyUnit != m_lastEnemyKilledUnit)
					{
						++m_enemyUnitsKilledCount;
						m_lastEnemyKilledUnit = killer.MyUnit;
						ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Head_Hunter, Mathf.Min(100, Mathf.RoundToInt(m_enemyUnitsKilledCount / 5.0f * 100.0f)));
					}
				}
			}
		}

		// Half of the kills schedule a cheer by a rear atom two seconds later.
		if (Level.GameStateRandom() < 0.5f)
			return;

		Level.TheLevel.AddDelayedCallback(AtomKilledEnemyCallback, atom, 2.0f);
	}

	/// <summary>
	/// Sounds play only with an audio player, and only when the unit plays animation sounds or
	/// sound tuning is running; the audio object is moved to the unit first.
	/// </summary>
	public void AnimationSoundEvent(AnimationEventType eventType)
	{
		if (m_audioPlayer == null)
		{
			return;
		}
		if (!PlayAnimationSoundEvents)
		{
			if (Level.SoundTuning == null)
			{
				return;
			}
		}
		m_audioPlayer.gameObject.transform.position = Position;

		if (Level.TheLevel.LevelStarted)
		{
			// Only cannonball and bullet sounds pick a distance variant, from the X distance to
			// the listener: at or beyond the far start it is Far, then Medium, else Near.
			var projectileType = Atoms[0] != null ? Atoms[0].ProjectileType : ProjectileType.None;
			var projectileRange = ProjectileRange.Near;
			if (projectileType == ProjectileType.Cannonball || projectileType == ProjectileType.Bullet)
			{
				var distanceX = Mathf.Abs(Level.TheLevel.AudioListener.transform.position.x - Position.x);
				var _3dSoundParameters = Level.SoundTuningValues3D;
				projectileRange =
					distanceX >= _3dSoundParameters.ProjectileFarDistanceStart ? ProjectileRange.Far :
					distanceX >= _3dSoundParameters.ProjectileMediumDistanceStart ? ProjectileRange.Medium : ProjectileRange.Near;
			}
			m_audioPlayer.TryPlayAudio(eventType, SurfaceType.Earth, projectileType, projectileRange);
		}
	}

	public static AtomSlot GetAtomSlot(int index)
	{
		return ms_atomSlots[index];
	}

	public bool IsBuffed(SkillType skillType, out bool buffingUnitHasFocusSkill)
	{
		buffingUnitHasFocusSkill = false;
		return Definition.CanBeBuffed
				   ? m_battleField.IsBuffed(this, skillType, out buffingUnitHasFocusSkill)
				   : false;
	}

	/// <summary>
	/// Units that cannot be buffed reject every buff; the defend-against-range buff only helps
	/// units with a deflect chance above zero.
	/// </summary>
	public bool CanUseBuff(SkillType buff)
	{
		if (!Definition.CanBeBuffed)
			return false;
		
		switch (buff)
		{
			case SkillType.ContactAttackBuff:
				return Definition.CanContactAttack;
			case SkillType.ContactDefendBuff:
				return true;
			case SkillType.Taiko:
				return Definition.CanContactAttack || Definition.CanRangeAttack;
			case SkillType.RangeAttackBuff:
				return Definition.CanRangeAttack;
			case SkillType.RangeDefendBuff:
				return Definition.TuningValues.RangeDefendDeflectChance > 0.0f;
		}

		return false;
	}

	/// <summary>
	/// An atom already fighting qualifies only for a two-atom fight on a middle slot (1, 4 or 7),
	/// allowing a 2 against 1; a free atom must be allowed to fight and be combat idle.
	/// </summary>
	public Atom GetFightCandidate(int slotIndex)
	{
		Atom atom = GetAliveAtom(slotIndex);
		if (atom == null)
			return null;

		if (atom.Fight != null)
		{
			return atom.Fight.AtomCount == 2 && Is2V1FightPosition(slotIndex) ? atom : null;
		}
		return atom.CanFight && atom.IsCombatIdle ? atom : null;
	}

	public void PauseAudio(bool paused)
	{
		if (m_audioPlayer != null)
		{
			m_audioPlayer.Pause(paused);
		}
	}

	/// <summary>
	/// Predicts the path without changing the unit: the first entry is the current cell, later
	/// entries follow NextCell with copies of the order flags, and once no next cell exists the
	/// rest stay null.
	/// </summary>
	public GridCell[] GetNextCells(int count)
	{
		var nextCells = new GridCell[count];
		GridCell currentCell = Cell;
		int destinationCellY = DestinationCellY;
		var allowBuildingAttack = m_allowBuildingAttack;
		var orderedUp = m_orderedToGoUp;
		var orderedDown = m_orderedToGoDown;
		var executingUp = m_executingUpOrder;
		var executingDown = m_executingDownOrder;
		for (int index = 0; index < count; ++index)
		{
			nextCells[index] = null;
			if (currentCell != null)
			{
				nextCells[index] = currentCell;
				bool unusedEmptyCharge, unusedWantsToMove, unusedMustUncloak;
				// forceMove keeps producing cells even at the destination, and friendly units
				// ahead do not end the preview.
				GridCell candidate = NextCell(currentCell, destinationCellY, allowBuildingAttack, true, executingUp, executingDown, false, out unusedEmptyCharge, out unusedWantsToMove, out unusedMustUncloak);

				// Same bookkeeping as UpdateWaitMove after a real step: executing flags last one
				// step and are only set again when the step matches a pending order.
				executingUp = false;
				executingDown = false;

				if (candidate != null)
				{
					GridCell lastCurrentCell = currentCell;
					currentCell = candidate;
					if (lastCurrentCell.Y != currentCell.Y)
					{
						if (orderedUp)
						{
							if (currentCell.Y > lastCurrentCell.Y)
							{
								orderedUp = false;
								executingUp = true;
								destinationCellY = currentCell.Y;
							}
						}
						else if (orderedDown)
						{
							if (currentCell.Y < lastCurrentCell.Y)
							{
								orderedDown = false;
								executingDown = true;
								destinationCellY = currentCell.Y;
							}
						}
						else
						{
							// A row change without an order moves the destination row to the new
							// row.
							destinationCellY = currentCell.Y;
						}
					}
					// Building attacks are allowed again after any step, as on entering a real
					// cell.
					allowBuildingAttack = true;
				}
				currentCell = candidate;
			}
		}

		return nextCells;
	}

	public Atom GetAtom(int atomID)
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atom atom = Atoms[atomIndex];
			if (atom.ID == atomID)
			{
				return atom;
			}
		}

		return null;
	}

	public void SetRearLineInvulnerable()
	{
		// Make the atoms in the last row are impervious to attack, as per specifications
		var rearAtom = GetAliveAtom(9);
		if (rearAtom != null)
		{
			rearAtom.IsInvulnerable = true;
		}
		rearAtom = GetAliveAtom(10);
		if (rearAtom != null)
		{
			rearAtom.IsInvulnerable = true;
		}
	}

	public void ResetAtomInvulnerability()
	{
		for (int atomIndex = 0; atomIndex < AtomCount; atomIndex++)
		{
			Atoms[atomIndex].IsInvulnerable = false;
		}
	}

	/// <summary>
	/// Only a last surviving atom facing two or three contact enemies gets a defence factor below
	/// 1.
	/// </summary>
	public float GetMutipleEnemyDefenseReductionFactor()
	{
		if (AtomCount == 1)
		{
			var enemyCount = Enemies.Count;
			if (enemyCount == 2)
				return Level.SkillTuningParameters.TwoContactEnemiesDebuff;
			if (enemyCount == 3)
				return Level.SkillTuningParameters.ThreeContactEnemiesDebuff;
		}
		return 1.0f;
	}

	public void EnableCharacterShadows(bool enable)
	{
		for (int atomIndex = 0; atomIndex < AtomCount; atomIndex++)
		{
			Atoms[atomIndex].EnableShadow(enable);
		}
	}

	/// <summary>
	/// Only the target row is reset; pending up/down order flags stay set.
	/// </summary>
	public void CancelPendingUpDown()
	{
		DestinationCellY = Cell.Y;
	}

	/// <summary>
	/// Writes one "state" line between start and end markers, then the base data.
	/// </summary>
	public override void SaveState(StreamWriter writer)
	{
		writer.WriteLine("battleunit start");
		writer.WriteLine(string.Format("{0} {1} {2} {3} {4} {5}", "state", AtomCount, DestinationCellX, DestinationCellY, m_canBeDisbanded, IsVisible));
		writer.WriteLine("battleUnit end");
		base.SaveState(writer);
	}

	public override void LoadState(TextReader reader)
	{
		// Skips the start marker, then reads lines until the first word is not "state"; that line,
		// the end marker, is consumed before the base reads its part.
		reader.ReadLine();
		bool done = false;
		while (!done)
		{
			string[] words = TextReaderExtensions.ReadWords(reader, ' ');
			switch (words[0])
			{
				case "state":
					SetAtomCount(int.Parse(words[1]));
					DestinationCellX = int.Parse(words[2]);
					DestinationCellY = int.Parse(words[3]);
					CanBeDisbanded = bool.Parse(words[4]);
					// A visible unit is uncloaked; false leaves the current cloak state unchanged.
					bool visible = bool.Parse(words[5]);
					if (visible)
					{
						Uncloak();
					}
					break;

				default:
					done = true;
					break;
			}
		}
		base.LoadState(reader);
	}

	protected virtual bool PlayAnimationSoundEvents { get { return true; } }

	private int ForwardAngle { get { return (Side == global::Side.Left) ? 0 : 180; } }

	/// <summary>
	/// Cavalry scale takes priority over the type; watchtowers are not scaled.
	/// </summary>
	protected Vector3 Scale
	{
		get
		{
			if (Definition.ContactWeaponClass == WeaponClass.Cavalry)
			{
				return Level.TheLevel.GameTuningValues.CavalryUnitScale;
			}
			switch (Type)
			{
				case UnitType.Watchtower:
					return Vector3.one;
				case UnitType.Warbanner:
					return Level.TheLevel.GameTuningValues.WarbannerUnitScale;
				default:
					return Level.TheLevel.GameTuningValues.BattleUnitScale;
			}
		}
	}

	/// <summary>
	/// Checks every stored atom, not only Normal ones, and is true when there are none.
	/// </summary>
	protected internal bool IsIdle
	{
		get
		{
			for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
			{
				if (!Atoms[atomIndex].IsIdle)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Set to the old Cell each time the unit steps into a new cell; UpdatePosition interpolates
	/// from it to Cell.
	/// </summary>
	protected GridCell PreviousCell { get; private set; }

	protected void Wait()
	{
		for (int index = 0; index < AtomCount; ++index)
		{
			Atoms[index].ExecuteOrders(Orders.Wait);
		}
	}

	protected virtual bool WillBeUncloaked(GridCell testCell)
	{
		return false;
	}

	/// <summary>
	/// Decides what a waiting or walking unit does, in priority order: contact battle, ranged shot
	/// at a unit, contact attack on a building, ranged shot at a building, then walking.
	/// </summary>
	protected virtual State UpdateWaitMove(float deltaTime)
	{
		// While atoms are busy with something other than walking, nothing is decided.
		if (!IsIdle && !IsMoving)
			return m_state;

		// A cloaked unit that wants to uncloak only does so when no visible unit shares its cell.
		if (MustUncloak || (WantsUncloak && Cell.VisibleBattleUnit == null))
			Uncloak();

		// First always check if there is an enemy to adjacent to fight
		if (HasSuitableAdjacentEnemyBattleUnits())
		{
			// A cloaked unit only starts a contact battle when no visible unit shares its cell,
			// and uncloaks first.
			if (IsVisible || Cell.VisibleBattleUnit == null)
			{
				if (!IsVisible)
					Uncloak();
				StartAttackState(null, true);
				return State.Battle;
			}
		}

		// Building targets are dropped while building attacks are cancelled, and targets the unit
		// does not want to fight are dropped.
		Unit rangeAttackTarget = null;
		if (RangeAttackEnabled)
		{
			rangeAttackTarget = GetRangeAttackTarget();
			if (!m_allowBuildingAttack && rangeAttackTarget is BuildingUnit)
				rangeAttackTarget = null;
			
			if (rangeAttackTarget != null && !WantsToFightThisEnemy(rangeAttackTarget, false))
				rangeAttackTarget = null;
		}

		if (rangeAttackTarget is BattleUnit)
		{
			if (!IsVisible)
				Uncloak();
			return StartAttackState(rangeAttackTarget, false);
		}

		// A cloaked unit sharing its cell with a visible unit does not start a building contact
		// attack.
		if (m_allowBuildingAttack && Definition.CanContactAttackBuildings)
		{
			BuildingUnit adjacentEnemyUnit = AdjacentEnemyBuildingUnit;
			if (adjacentEnemyUnit != null && !IsVisible && Cell.VisibleBattleUnit != null)
				adjacentEnemyUnit = null;
			if (adjacentEnemyUnit != null && WantsToFightThisEnemy(adjacentEnemyUnit, true))
			{
				if (!IsVisible)
					Uncloak();
				return StartAttackState(adjacentEnemyUnit, true);
			}
		}

		// A remaining target here is a building, shot only after the contact building attack was
		// ruled out.
		if (rangeAttackTarget != null)
		{
			return StartAttackState(rangeAttackTarget, false);
		}

		// A pending initial cheer keeps the unit in place.
		if (m_doInitialCheer)
			return m_state;

		bool emptyCharge, wantsToMove, mustUncloak;
		// Unlike UpdateNextCell, a unit standing in the next cell stops the move here.
		GridCell nextCell = NextCell(Cell, DestinationCellY, m_allowBuildingAttack, false,
									m_executingUpOrder, m_executingDownOrder, true,
									out emptyCharge, out wantsToMove, out mustUncloak);
		MustUncloak = mustUncloak;

		if (nextCell != null)
		{
			// A unit starting to walk only turns and starts walking here; it changes cell on a
			// later call, once UpdateMoveState has carried CellOffset to the full cell width.
			if (m_state != State.Move)
			{
				m_fromAngle = 0;
				if (nextCell.Y > Cell.Y)
					m_fromAngle = 60;
				else if (nextCell.Y < Cell.Y)
					m_fromAngle = -60;
				SetRotationWithoutMovingAtoms(Cell.GetAngleToAdjacentCell(nextCell));
				StartAtomPositionBlend();
				Walk();
				SetMovePace();
				return State.Move;
			}
			else
			{
				// A direct sideways step by a visible unit empties the up/down charge, unless
				// testing features are on.
				if (emptyCharge)
				{
					if (IsVisible && !Level.TheLevel.EnableTestingFeatures)
						m_upDownCharge = 0.0f;
				}
				// With an up order pending and a step to a higher row, the order becomes executing
				// and the destination row is fixed to the new row; the next step may keep going up
				// when blocked but never turns down.
				m_executingUpOrder = false;
				m_executingDownOrder = false;
				m_previousPreviousCell = PreviousCell;
				PreviousCell = Cell;
				Cell = nextCell;

				if (PreviousCell.Y != Cell.Y)
				{
					if (m_orderedToGoUp)
					{
						if (Cell.Y > PreviousCell.Y)
						{
							m_orderedToGoUp = false;
							m_executingUpOrder = true;
							DestinationCellY = Cell.Y;
						}
					}
					else if (m_orderedToGoDown)
					{
						if (Cell.Y < PreviousCell.Y)
						{
							m_orderedToGoDown = false;
							m_executingDownOrder = true;
							DestinationCellY = Cell.Y;
						}
					}
					else
					{
						// A detour without an order makes the new row the destination, so a unit
						// pushed from row 2 to row 3 stays on row 3.
						DestinationCellY = Cell.Y;
					}
				}

				m_allowBuildingAttack = true;
				// The unit is now registered in both cells; UpdateMoveState releases the previous
				// cell when the step completes.
				Cell.SetBattleUnit(this);
				// Progress restarts just above zero, below the full cell width at which
				// UpdateMoveState looks for the next cell again.
				CellOffset = 0.0001f;
				UpdatePosition();
				UpdateNextCell();
			}
		}
		else
		{
			// With no next cell, the move is cancelled only when NextCell reports the unit does
			// not want to move; a blocked unit keeps its destination and tries again next update.
			if (!Stopped)
			{
				if (!wantsToMove)
				{
					Stop();
				}
			}
			if (m_state != State.Wait)
			{
				Wait();
				return State.Wait;
			}
		}

		return m_state;
	}

	private void StartAtomPositionBlend()
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atoms[atomIndex].StartPositionBlend();
		}
	}

	private void StopAtomPositionBlend()
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atoms[atomIndex].StopPositionBlend();
		}
	}

	/// <summary>
	/// Friendly units ahead do not stop this lookup, so SetMovePace can see a friend in the next
	/// cell.
	/// </summary>
	private void UpdateNextCell()
	{
		bool emptyCharge, wantsToMove, mustUncloak;
		m_nextCell = NextCell(Cell, DestinationCellY, m_allowBuildingAttack, false,
							m_executingUpOrder, m_executingDownOrder, false,
							out emptyCharge, out wantsToMove, out mustUncloak);
	}

	/// <summary>
	/// Enemies and enabled slots are recomputed every update, so atoms reshuffle as enemies arrive,
	/// die or leave.
	/// </summary>
	protected virtual State UpdateBattleState()
	{
		Enemies = UpdateAdjacentEnemyBattleUnits();
		UpdateEnabledAtomSlots(NonDeadAtomCount);
		if (m_canBattle)
		{
			UpdateSlots();
		}
		// With no enemies the unit first sends offset atoms back to offset 0 and only switches to
		// Wait on a later update, once all offsets are zero, atoms are idle and no fights remain.
		if (Enemies.Count == 0)
		{
			if (IsIdle && !IsInFights)
			{
				if (HasNonZeroSlotOffsets)
				{
					for (int index = 0; index < AtomCount; ++index)
					{
						var atom = Atoms[index];
						if (atom.HealthState == Atom.Health.Normal)
							atom.JumpToSlot(atom.SlotIndex, 0.0f);
					}
				}
				else
				{
					// Without AllowMoveAfterBattle the unit stops where it fought.
					if (!Level.TheLevel.AllowMoveAfterBattle)
					{
						Stop();
					}
					Wait();
					return State.Wait;
				}
			}
		}
		else
		{
			// The target offset is the smallest over all enemies and never above 0; idle rear
			// atoms further forward than that are pulled back to it.
			float targetOffset = GetBattleOffset();
			Atom atom = GetAliveAtom(9);
			if (atom != null && atom.SlotOffset > targetOffset && atom.IsIdle)
			{
				atom.JumpToSlot(atom.SlotIndex, targetOffset);
			}
			atom = GetAliveAtom(10);
			if (atom != null && atom.SlotOffset > targetOffset && atom.IsIdle)
			{
				atom.JumpToSlot(atom.SlotIndex, targetOffset);
			}
		}

		return m_state;
	}

	/// <summary>
	/// Turns the unit while each atom keeps its world pose: local rotation is reduced by the change
	/// and the local position rotated back; Static units never rotate.
	/// </summary>
	private void SetRotationWithoutMovingAtoms(float newAngle)
	{
		if (Definition.Static)
		{
			return;
		}
		float deltaAngle = newAngle - Rotation;
		Rotation = newAngle;
		if (deltaAngle != 0)
		{
			for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
			{
				Atoms[atomIndex].LocalRotation -= deltaAngle;
				// Local rotations stay in (-180, 180]; a change of 60 turns -150 into -210 and
				// then 150.
				if (Atoms[atomIndex].LocalRotation <= -180)
				{
					Atoms[atomIndex].LocalRotation += 360;
				}
				else if (Atoms[atomIndex].LocalRotation > 180)
				{
					Atoms[atomIndex].LocalRotation -= 360;
				}
				Atoms[atomIndex].RotateLocalPosition(-deltaAngle);
			}
		}
	}

	/// <summary>
	/// The world delta is rotated into the unit's frame before being subtracted from each atom's
	/// local position, so atoms stay where they were in the world.
	/// </summary>
	private void SetPositionWithoutMovingAtoms(Vector3 newPosition)
	{
		if (Definition.Static)
		{
			return;
		}
		Vector3 deltaPosition = newPosition - m_position;
		deltaPosition = MathHelpers.Rotate(deltaPosition, -Rotation);
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atoms[atomIndex].LocalPosition -= deltaPosition;
		}
		m_position = newPosition;
	}

	protected internal void ResetLocalAtomPositions()
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atoms[atomIndex].ResetLocalPosition();
		}
	}

	protected override void UpdatePowerIndicator(bool show, float alpha)
	{
		if (m_powerIndicator != null)
		{
			m_powerIndicator.gameObject.active = show;
			if (show)
			{
				if (m_powerIndicator.renderer.material.HasProperty("_Color"))
				{
					m_powerIndicator.renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, alpha));
				}
			}
		}
		// The alpha is kept even when there is no indicator object.
		m_powerIndicatorAlpha = alpha;
	}

	protected override void CreatePowerIndicator(bool offensive)
	{
		if (offensive)
		{
			m_powerIndicator = (Transform)UnityEngine.Object.Instantiate(Level.TheLevel.UITuningValues.OffensivePowerIndicator);
		}
		else
		{
			m_powerIndicator = (Transform)UnityEngine.Object.Instantiate(Level.TheLevel.UITuningValues.DefensivePowerIndicator);
		}
		m_powerIndicator.renderer.material.renderQueue = 1909;
	}

	protected override void DestroyPowerIndicator()
	{
		if (m_powerIndicator != null)
		{
			m_powerIndicator.gameObject.active = false;
			UnityEngine.Object.Destroy(m_powerIndicator.gameObject);
			m_powerIndicator = null;
		}
	}

	/// <summary>
	/// Compared with the integer cell X in Stopped, IsInDestinationCell and NextCell.
	/// </summary>
	private float DestinationCellX { get; set; }

	/// <summary>
	/// Static units always face 0, whatever the side.
	/// </summary>
	private int InitialRotation { get { return (Side == global::Side.Left || Definition.Static) ? 0 : 180; } }

	/// <summary>
	/// True while the previous and current cells are on different rows; GetRangeAttackTarget skips
	/// such units.
	/// </summary>
	private bool MovingVertically { get { return PreviousCell.Y != Cell.Y; } }

	private bool Stopped { get { return DestinationCellX == Cell.X; } }

	/// <summary>
	/// Looks forward first and, when diagonal battles are allowed, down and up; at least one side
	/// must be able to contact attack, and this unit must want to fight the enemy.
	/// </summary>
	private bool HasSuitableAdjacentEnemyBattleUnits()
	{
		if (!m_canBattle) return false;

		// For every type except EliteCannon this is true, so moving enemies qualify; only an
		// EliteCannon skips enemies that are moving.
		bool enemyMustNotBeMoving = !(Type == UnitType.EliteCannon);
		BattleUnit adjacentEnemyUnit = GetAdjacentEnemyBattleUnitInDirection(ForwardDirection);

		if (adjacentEnemyUnit != null)
		{
			// Works for both sides though
			if (enemyMustNotBeMoving || !adjacentEnemyUnit.IsMoving)
			{
				if (Definition.CanContactAttack || adjacentEnemyUnit.Definition.CanContactAttack)
				{
					if (WantsToFightThisEnemy(adjacentEnemyUnit, true)) return true;
				}
			}
		}

		if (Level.TheLevel.AllowDiagonalBattles)
		{
			adjacentEnemyUnit = GetAdjacentEnemyBattleUnitInDirection(DownDirection);

			if (adjacentEnemyUnit != null)
			{
				// Works for both sides though
				if (enemyMustNotBeMoving || !adjacentEnemyUnit.IsMoving)
				{
					if (Definition.CanContactAttack || adjacentEnemyUnit.Definition.CanContactAttack)
					{
						if (WantsToFightThisEnemy(adjacentEnemyUnit, true)) return true;
					}
				}
			}

			adjacentEnemyUnit = GetAdjacentEnemyBattleUnitInDirection(UpDirection);

			if (adjacentEnemyUnit != null)
			{
				// Works for both sides though
				if (enemyMustNotBeMoving || !adjacentEnemyUnit.IsMoving)
				{
					if (Definition.CanContactAttack || adjacentEnemyUnit.Definition.CanContactAttack)
					{
						if (WantsToFightThisEnemy(adjacentEnemyUnit, true)) return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// By default only visible units want to fight.
	/// </summary>
	protected virtual bool WantsToFightThisEnemy(Unit enemyUnit, bool contactDistance) { return IsVisible; }

	/// <summary>
	/// Checks forward, down and up in that order for an alive enemy main building; diagonal battle
	/// settings do not apply here.
	/// </summary>
	private BuildingUnit AdjacentEnemyBuildingUnit
	{
		get
		{
			BuildingUnit adjacentEnemyUnit = GetAdjacentEnemyBuildingUnitInDirection(ForwardDirection);
			if (adjacentEnemyUnit == null)
			{
				adjacentEnemyUnit = GetAdjacentEnemyBuildingUnitInDirection(DownDirection);
			}
			if (adjacentEnemyUnit == null)
			{
				adjacentEnemyUnit = GetAdjacentEnemyBuildingUnitInDirection(UpDirection);
			}
			return adjacentEnemyUnit;
		}
	}

	private bool HasNonZeroSlotOffsets
	{
		get
		{
			for (int index = 0; index < AtomCount; ++index)
				if (Atoms[index].HealthState == Atom.Health.Normal && Atoms[index].SlotOffset != 0.0f)
					return true;
			return false;
		}
	}

	/// <summary>
	/// False as soon as one Normal atom is not walking.
	/// </summary>
	private bool IsWalking
	{
		get
		{
			for (int index = 0; index < AtomCount; ++index)
				if (Atoms[index].HealthState == Atom.Health.Normal && !Atoms[index].IsWalking)
					return false;
			return true;
		}
	}

	private bool IsWalkingSlow
	{
		get
		{
			for (int index = 0; index < AtomCount; ++index)
				if (Atoms[index].HealthState == Atom.Health.Normal && !Atoms[index].IsWalkingSlow)
					return false;

			return true;
		}
	}

	/// <summary>
	/// Atoms that are wounded or dying still count until they are Dead.
	/// </summary>
	private int NonDeadAtomCount
	{
		get
		{
			int count = 0;
			for (int index = 0; index < AtomCount; ++index)
				if (Atoms[index].HealthState != Atom.Health.Dead)
					count++;
			return count;
		}
	}

	public bool IsInFights
	{
		get
		{
			for (int index = 0; index < AtomCount; ++index)
				if (Atoms[index].HealthState == Atom.Health.Normal && Atoms[index].Fight != null)
					return true;
			return false;
		}
	}

	public bool IsInDestinationCell { get { return Cell.X == DestinationCellX && Cell.Y == DestinationCellY; } }

	/// <summary>
	/// Chooses the next cell on the way to (DestinationCellX, homeY) and reports through the out
	/// flags whether a sideways step spends the charge, whether the unit still wants to move, and
	/// whether it must uncloak; it reads unit state but writes nothing else.
	/// </summary>
	private GridCell NextCell(GridCell cell, int homeY, bool allowBuildingAttack, bool forceMove, bool executingUp, bool executingDown, bool stopOnBlockingTroop, out bool emptyCharge, out bool wantsToMove, out bool mustUncloak)
	{
		emptyCharge = false;
		wantsToMove = true;
		mustUncloak = false;
		// Immobile units, and units already at the destination unless forceMove is set, never
		// move.
		if (!Definition.CanMove)
		{
			wantsToMove = false;
			return null;
		}
		if (cell.X == DestinationCellX && cell.Y == homeY && !forceMove)
		{
			wantsToMove = false;
			return null;
		}

		// A row difference picks a direct sideways step toward homeY, which is the only case where
		// emptyCharge ends up true.
		GridCell.Direction direction = ForwardDirection;
		if (homeY < cell.Y)
		{
			direction = DownDirection;
			emptyCharge = true;
		}
		else if (homeY > cell.Y)
		{
			direction = UpDirection;
			emptyCharge = true;
		}

		GridCell candidateCell = cell.GetCell(direction);
		if (candidateCell == null)
		{
			return null;
		}

		// Main buildings are tested with the unit's side for visible units that may attack
		// buildings and with Side.None otherwise; a blocked first choice falls back through
		// forward, the executing order's direction, a path search and plain down or up, with
		// emptyCharge left false.
		if (candidateCell.ContainsMainBuilding(IsVisible && allowBuildingAttack ? Side : global::Side.None) ||
			candidateCell.Clutter != null)
		{
			candidateCell = null;
			emptyCharge = false;
			if (direction != ForwardDirection)
			{
				candidateCell = cell.GetCell(ForwardDirection);
				if (candidateCell != null)
				{
					if (candidateCell.ContainsMainBuilding(IsVisible && allowBuildingAttack ? Side : global::Side.None)
						||
						candidateCell.Clutter != null)
					{
						candidateCell = null;
					}
				}
			}
			// An executing up or down order keeps trying the same sideways direction.
			if (candidateCell == null)
			{
				if (executingDown || executingUp)
				{
					candidateCell = cell.GetCell(executingDown ? DownDirection : UpDirection);
					if (candidateCell != null)
					{
						if (candidateCell.ContainsMainBuilding(IsVisible && allowBuildingAttack ? Side : global::Side.None)
							||
							candidateCell.Clutter != null)
						{
							candidateCell = null;
						}
					}
				}
			}
			// FindPath looks for a route to homeY; without one the unit tries down, then up, if
			// accessible for its visibility.
			if (candidateCell == null && Definition.CanMoveUpDown)
			{
				candidateCell = FindPath(cell, homeY, !IsVisible || !allowBuildingAttack);
				if (candidateCell == null)
				{
					candidateCell = cell.GetCell(DownDirection);
					if (candidateCell == null || !candidateCell.IsAccessibleForBattleUnit(IsVisible))
					{
						candidateCell = cell.GetCell(UpDirection);
						if (candidateCell != null && !candidateCell.IsAccessibleForBattleUnit(IsVisible))
						{
							candidateCell = null;
						}
					}
				}
				// A fallback that would reverse an executing order is refused and reported as not
				// wanting to move, so the caller stops.
				if (candidateCell != null)
				{
					if (executingDown && candidateCell.Y > cell.Y ||
						executingUp && candidateCell.Y < cell.Y)
					{
						candidateCell = null;       // Don't reverse direction
						wantsToMove = false;
					}
				}
			}
		}

		// Cells claimed by something else are never entered.
		if (candidateCell != null && candidateCell.Claimed)
		{
			candidateCell = null;
		}

		// Cells of the enemy general's battle area are never entered, but the unit is told to
		// uncloak.
		if (candidateCell != null && m_battleField.IsGeneralBattleCell(candidateCell, EnemySide))
		{
			candidateCell = null;
			mustUncloak = true;	// HACK: Because these will stand at borders blocking pass trough by standing, toggling visible state
		}

		// With stopOnBlockingTroop set, any unit anchored in the candidate cell on this unit's own
		// visibility layer blocks it.
		if (candidateCell != null)
		{
			BattleUnit candidateBattleUnit = IsVisible ? candidateCell.VisibleBattleUnit : candidateCell.InvisibleBattleUnit;
			if (candidateBattleUnit != null && candidateBattleUnit.Cell == candidateCell && stopOnBlockingTroop)
			{
				candidateCell = null;
			}
		}

		// A cloaked unit refuses a cell where entering would uncloak it; when that cell holds an
		// enemy and no visible unit shares its own cell, it must uncloak.
		if (candidateCell != null && !IsVisible &&
			candidateCell.VisibleBattleUnit != null && candidateCell.VisibleBattleUnit.Cell == candidateCell &&
			WillBeUncloaked(candidateCell))
		{
			if (candidateCell.VisibleBattleUnit.Side != Side && Cell.VisibleBattleUnit == null)
				mustUncloak = true;
			candidateCell = null;
		}

		return candidateCell;
	}

	/// <summary>
	/// Builds the shared slot table once: slots 3-5 form the middle front column, 0-2 and 6-8 are
	/// copies rotated by -60 and +60 degrees, and 9 and 10 sit at the mirrored negative X behind.
	/// </summary>
	private static void InitializeAtomSlots()
	{
		if (ms_atomSlots != null)
			return;

		ms_atomSlots = new AtomSlot[AtomSlotCount];
		// Each SourceSlots list gives the order in which TryToFillEmptySlot looks for an atom to
		// pull into this slot, closest slots first.
		ms_atomSlots[3] = new AtomSlot
		{
			Position = new Vector3(0.362171f, 0.0f, -0.3f),
			Direction = Vector3.right,
			SourceSlots = new[] { 4, 2, 5, 1, 6, 0, 7, 8, 9, 10 }
		};
		ms_atomSlots[4] = new AtomSlot
		{
			Position = new Vector3(0.362171f, 0.0f, 0.0f),
			Direction = Vector3.right,
			SourceSlots = new[] { 3, 5, 2, 6, 1, 7, 0, 8, 9, 10 }
		};
		ms_atomSlots[5] = new AtomSlot
		{
			Position = new Vector3(0.362171f, 0.0f, 0.3f),
			Direction = Vector3.right,
			SourceSlots = new[] { 4, 6, 3, 7, 2, 8, 1, 0, 10, 9 }
		};
		// Copy does not carry SourceSlots, so each rotated slot gets its own list.
		ms_atomSlots[0] = ms_atomSlots[3].Copy(-60);
		ms_atomSlots[0].SourceSlots = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
		ms_atomSlots[1] = ms_atomSlots[4].Copy(-60);
		ms_atomSlots[1].SourceSlots = new[] { 0, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
		ms_atomSlots[2] = ms_atomSlots[5].Copy(-60);
		ms_atomSlots[2].SourceSlots = new[] { 1, 3, 0, 4, 5, 6, 7, 8, 9, 10 };
		ms_atomSlots[6] = ms_atomSlots[3].Copy(60);
		ms_atomSlots[6].SourceSlots = new[] { 7, 5, 8, 4, 3, 2, 1, 0, 10, 9 };
		ms_atomSlots[7] = ms_atomSlots[4].Copy(60);
		ms_atomSlots[7].SourceSlots = new[] { 6, 8, 5, 4, 3, 2, 1, 0, 10, 9 };
		ms_atomSlots[8] = ms_atomSlots[5].Copy(60);
		ms_atomSlots[8].SourceSlots = new[] { 7, 6, 5, 4, 3, 2, 1, 0, 10, 9 };
		// The rear slots list only front slots as sources.
		ms_atomSlots[9] = new AtomSlot
		{
			Position = new Vector3(-0.362171f, 0.0f, -0.3f),
			Direction = Vector3.right,
			SourceSlots = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }
		};
		ms_atomSlots[10] = new AtomSlot
		{
			Position = new Vector3(-0.362171f, 0.0f, 0.3f),
			Direction = Vector3.right,
			SourceSlots = new[] { 8, 7, 6, 5, 4, 3, 2, 1, 0 }
		};
	}

	/// <summary>
	/// Cavalry uses its own speed unless walking slow, cannon units theirs, everyone else the sword
	/// speed, all scaled by m_walkSpeedFactor; a factor of 1.7 on a speed of 1 gives 1.7.
	/// </summary>
	private float GetWalkSpeed()
	{
		var gameTuningValues = Level.TheLevel.GameTuningValues;
		float walkSpeed = gameTuningValues.SwordWalkSpeed;
		if (Definition.ContactWeaponClass == WeaponClass.Cavalry && !IsWalkingSlow)
		{
			walkSpeed = gameTuningValues.CavalryWalkSpeed;
		}
		else if (Definition.RangeWeaponClass == WeaponClass.Cannon)
		{
			walkSpeed = gameTuningValues.CannonWalkSpeed;
		}
		return walkSpeed * m_walkSpeedFactor;
	}

	private void CombatWait()
	{
		for (int index = 0; index < AtomCount; ++index)
		{
			Atoms[index].ExecuteOrders(Orders.CombatWait);
		}
	}

	private void Walk()
	{
		for (int index = 0; index < AtomCount; ++index)
		{
			Atoms[index].ExecuteOrders(Orders.Walk);
		}
	}

	private void WalkSlow()
	{
		for (int index = 0; index < AtomCount; ++index)
		{
			Atoms[index].ExecuteOrders(Orders.WalkSlow);
		}
	}

	/// <summary>
	/// One atom must stand in 3, 4, 5, 9 or 10; with more atoms, each must be in 3, 5, 9 or 10.
	/// </summary>
	private bool AtomsInValidWalkSlots()
	{
		if (AtomCount == 1)
		{
			int slotIndex = Atoms[0].SlotIndex;
			return slotIndex == 3 ||
				   slotIndex == 4 ||
				   slotIndex == 5 ||
				   slotIndex == 9 ||
				   slotIndex == 10;
		}
		else
		{
			for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
			{
				int slotIndex = Atoms[atomIndex].SlotIndex;
				if (slotIndex != 3 &&
					slotIndex != 5 &&
					slotIndex != 9 &&
					slotIndex != 10)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Forces adjacent cloaked enemies that can be uncloaked to show themselves once they are far
	/// enough ahead, and returns how many were flagged.
	/// </summary>
	private int UncloakAdjacentUnits()
	{
		int alertCount = 0;

		// Every direction from E to SE in enum order is checked.
		for (GridCell.Direction direction = GridCell.Direction.E; direction <= GridCell.Direction.SE; ++direction)
		{
			var adjacentCell = Cell.GetCell(direction);
			if (adjacentCell == null)
				continue;

			BattleUnit adjacentUnit = adjacentCell.InvisibleBattleUnit;
			if (adjacentUnit != null && adjacentUnit.Side != Side && adjacentUnit.Definition.CanBeUncloaked && adjacentUnit.Cell == adjacentCell)
			{
				// The X position of a front slot is the threshold unit.
				float atomOffset = ms_atomSlots[3].Position.x;
				// Measured along the direction (int)Side points: with a threshold of 0.36, an
				// enemy 0.8 ahead gives -0.8 + 0.72 = -0.08 and is revealed, one 0.5 ahead gives
				// 0.22 and is not.
				float distance = (Position.x - adjacentUnit.Position.x) * (int)Side + 2.0f * atomOffset;
				if (distance < 0.0f)
				{
					adjacentUnit.MustUncloak = true;
					++alertCount;
					if (!IsVisible && Definition.CanBeUncloaked)
					{
						MustUncloak = true;
					}
				}
			}
		}

		return alertCount;
	}

	/// <summary>
	/// Moves the last atom into the freed index and shortens the array by one; the caller must not
	/// advance its index after a removal.
	/// </summary>
	private void RemoveAtom(int atomIndex)
	{
		if (atomIndex < AtomCount - 1)
		{
			Atoms[atomIndex] = Atoms[AtomCount - 1];
		}
		Atoms[AtomCount - 1] = null;
		--AtomCount;
	}

	/// <summary>
	/// Starts from 0 and keeps the minimum, so the result is never positive and is 0 with no
	/// enemies.
	/// </summary>
	private float GetBattleOffset()
	{
		float maxBattleOffset = 0;
		foreach (Unit enemyUnit in Enemies)
		{
			maxBattleOffset = Math.Min(maxBattleOffset, GetBattleOffset(enemyUnit as BattleUnit));
		}
		return maxBattleOffset;
	}

	/// <summary>
	/// The cheer fires after the countdown; the unit is then lined up on its cell facing forward
	/// before the shared wait/move logic runs.
	/// </summary>
	private State UpdateWaitState(float deltaTime)
	{
		if (m_doInitialCheer)
		{
			--m_initialCheerDelayCount;
			if (m_initialCheerDelayCount <= 0)
			{
				m_doInitialCheer = false;
				Cheer();
			}
		}

		Lineup(Cell.WorldPosition, ForwardAngle, 0, true);

		return UpdateWaitMove(deltaTime);
	}

	/// <summary>
	/// Between cells the unit only advances; it looks for a new cell only when CellOffset has
	/// reached the full width.
	/// </summary>
	private State UpdateMoveState(float deltaTime)
	{
		if (MustUncloak || (WantsUncloak && Cell.VisibleBattleUnit == null))
			Uncloak();

		if (CellOffset == m_battleField.CellWidth)
		{
			State state = UpdateWaitMove(deltaTime);
			if (state != State.Move)
			{
				return state;
			}

			// We might have switched cells, so lineup the unit with the previous cell to avoid popping
			if (PreviousCell != null && m_previousPreviousCell != null)
			{
				if (m_previousPreviousCell.Y == Cell.Y && PreviousCell.Y != Cell.Y)
				{
					int rotationAngle = PreviousCell.GetAngleToAdjacentCell(Cell);
					Lineup(PreviousCell.WorldPosition, rotationAngle, PreviousCell.Y < Cell.Y ? 60 : -60, false);
				}
			}

		}

		// The pace is re-chosen every update, so a friend ahead slows the unit down at once.
		SetMovePace();

		if (IsWalking || IsWalkingSlow)
		{
			// With a cell width of 1, speed 2 and steps of 0.1 s a step takes five updates, the
			// last one clamped to exactly 1.
			CellOffset += GetWalkSpeed() * deltaTime;
			// At the end of a step the unit leaves the previous cell's registration and drops the
			// turn offset.
			if (CellOffset >= m_battleField.CellWidth)
			{
				CellOffset = m_battleField.CellWidth;
				PreviousCell.RemoveBattleUnit(this);
				m_fromAngle = 0;

				if (Type == UnitType.EliteCannon && !Level.TheLevel.Multiplayer && Side == global::Side.Left
					&& Level.TheLevel.BattleField.IsInCamp(Cell, global::Side.Right))
				{
					ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Enter_The_Tiger_Cave, 100);
				}
			}
			UpdatePosition();
		}

		return m_state;
	}

	/// <summary>
	/// Walks the visible objects ahead from nearest to farthest and returns the first enemy unit in
	/// range; the nearest enemy building in range is remembered and returned if no unit is found
	/// first or the search is cut off.
	/// </summary>
	public Unit GetRangeAttackTarget()
	{
		if (!RangeAttackEnabled)
		{
			return null;
		}

		BattleFieldObject bfObject = this;
		Unit buildingTarget = null;
		while ((bfObject = m_battleField.GetClosestVisibleObject(bfObject, ForwardDirection)) != null)
		{
			// Rocks, forests and prayer trees end the search for line-of-sight shooters; other
			// clutter is skipped.
			if (bfObject is Clutter)
			{
				var clutter = bfObject as Clutter;
				if (clutter.Type == ClutterType.Rock ||
					clutter.Type == ClutterType.Forest ||
					clutter.Type == ClutterType.PrayerTree)
				{
					if (Definition.CanOnlyLOSRangeAttack)
					{
						return buildingTarget;
					}
				}
				continue;
			}
			if (bfObject is Unit)
			{
				var u = bfObject as Unit;
				if (!u.IsAlive)
				{
					continue;
				}
			}
			if (bfObject is BattleUnit)
			{
				var bu = bfObject as BattleUnit;
				// Units changing rows cannot be targeted, nor can they block.
				if (bu.MovingVertically)
				{
					continue;
				}
				// Units that may only shoot at contact units stop at the first ranged unit.
				if (Definition.CanOnlyRangeAttackContactUnits && bu.Definition.CanRangeAttack)
				{
					return buildingTarget;
				}
			}
			// A neighbour that is not a battle unit blocks line-of-sight shooters, and neighbours
			// are skipped by units whose minimum range is above 1.
			float distance = Mathf.Abs(bfObject.Cell.X - Cell.X);
			if (distance == 1)
			{
				if (Definition.CanOnlyLOSRangeAttack && !(bfObject is BattleUnit))
				{
					return buildingTarget;
				}
				if (Definition.MinimumRangeAttackDistance > 1)
				{
					continue;
				}
			}
			// The upper limit can grow for fast targets through MaximumRangeAttackViewDistance.
			if (distance < Definition.MinimumRangeAttackDistance || distance > MaximumRangeAttackViewDistance(bfObject))
			{
				continue;
			}
			// A friendly unit in range blocks line-of-sight shooters.
			if (bfObject is BattleUnit)
			{
				var enemyUnit = bfObject as BattleUnit;
				if (enemyUnit.Side != Side)
					return enemyUnit;
				if (Definition.CanOnlyLOSRangeAttack)
					return buildingTarget;
			}
			else
			{
				// Only the first enemy building is kept, and only for units that may shoot at
				// buildings.
				var buildingUnit = bfObject as BuildingUnit;
				if (buildingUnit.Side != Side && Definition.CanRangeAttackBuildings && (buildingTarget == null))
					buildingTarget = buildingUnit;		// Return the enemy nearest building if no unit is found behind it
				if (Definition.CanOnlyLOSRangeAttack)
					return buildingTarget;
			}
		}
		return buildingTarget;
	}

	/// <summary>
	/// The target is recomputed every update; a contact opportunity or a cancelled building attack
	/// empties Enemies so the unit returns to Wait, where contact is checked first.
	/// </summary>
	private State UpdateRangeAttackState()
	{
		Unit oldRangeEnemyUnit = Enemies.Count == 1 ? Enemies[0] : null;

		Enemies.Clear();
		Unit enemyUnit = GetRangeAttackTarget();
		if (enemyUnit != null)
		{
			if (HasSuitableAdjacentEnemyBattleUnits() || (enemyUnit is BuildingUnit && AdjacentEnemyBuildingUnit != null && Definition.CanContactAttackBuildings))
			{
				Enemies.Clear();
			}
			else if (!m_allowBuildingAttack && enemyUnit is BuildingUnit)
			{
				Enemies.Clear();
			}
			else
			{
				if (RangeAttackEnabled)
				{
					Enemies.Add(enemyUnit);
					// A different target than last update tells every atom its target changed.
					if (oldRangeEnemyUnit != null && enemyUnit != oldRangeEnemyUnit)
					{
						for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
						{
							Atoms[atomIndex].RangeAttackTargetChanged();
						}
					}
					if (enemyUnit is BuildingUnit && IsPlayerControlled)
					{
						Stop();
					}
				}
			}
		}

		// The unit only leaves this state once its atoms are idle.
		if (Enemies.Count == 0 && IsIdle)
		{
			return State.Wait;
		}

		return m_state;
	}

	/// <summary>
	/// The attack ends when the building is destroyed, a suitable enemy unit is adjacent or
	/// building attacks were cancelled; once atoms are idle they face forward again and the unit
	/// waits.
	/// </summary>
	private State UpdateContactBuildingAttackState()
	{
		if (Enemies.Count > 0)
		{
			if (Enemies[0].Destroyed)
			{
				Enemies.Clear();
			}
			else if (HasSuitableAdjacentEnemyBattleUnits())
			{
				Enemies.Clear();
			}
			else if (!m_allowBuildingAttack)
			{
				Enemies.Clear();
			}
		}

		if (Enemies.Count == 0 && IsIdle)
		{
			SetAtomsWantedRotation(ForwardAngle);
			return State.Wait;
		}

		return m_state;
	}

	/// <summary>
	/// Rearranges atoms among the enabled slots during battle: a first pass counts alive atoms and
	/// sets CanFight per slot, a second fills empty enabled slots, most isolated first.
	/// </summary>
	private void UpdateSlots()
	{
		// m_enabledAtomSlotCount is not altered
		int atomCount = 0;
		// Atoms in enabled slots may fight; a fighting atom in a disabled slot is taken out of the
		// fight unless both its unit and its enemy's unit are down to one alive atom.
		for (int slotIndex = 0; slotIndex < ms_atomSlots.Length; ++slotIndex)
		{
			var atom = GetAliveAtom(slotIndex);
			if (atom != null)
			{
				++atomCount;
			}

			if (m_atomSlotEnabled[slotIndex])
			{
				if (atom != null && atom.Fight == null)
				{
					atom.CanFight = true;
				}
			}
			else if (atom != null && atom.Fight != null)
			{
				if (atom.MyUnit.AliveAtomCount > 1 || atom.Fight.GetEnemyAtom(atom).MyUnit.AliveAtomCount > 1)
				{
					atom.CanFight = false;
				}
			}
		}

		// Each filled or tried slot is marked so it is not picked again in the same pass.
		var ignoreSlots = new bool[ms_atomSlots.Length];
		for (int slotIndex = 0; slotIndex < ignoreSlots.Length; ++slotIndex)
		{
			ignoreSlots[slotIndex] = false;
		}
		// At most one fill per alive atom or per enabled slot, whichever is fewer.
		int loopCount = Mathf.Min(m_enabledAtomSlotCount, atomCount);
		for (int repeat = 0; repeat < loopCount; ++repeat)
		{
			bool hasFightCandidate;
			int isolatedSlotIndex = GetMostIsolatedEmptySlotIndex(ignoreSlots, out hasFightCandidate);
			if (isolatedSlotIndex < 0)
			{
				break;
			}
			ignoreSlots[isolatedSlotIndex] = true;
			TryToFillEmptySlot(isolatedSlotIndex, hasFightCandidate);
		}
	}

	/// <summary>
	/// Scores each empty enabled slot and returns the best, or -1 when every score is 0; ties keep
	/// the first slot in enabled order.
	/// </summary>
	private int GetMostIsolatedEmptySlotIndex(bool[] ignoreSlots, out bool hasFightCandidate)
	{
		int longestEmptyDistance = 0;
		int mostIsolatedSlotIndex = -1;
		for (int activeSlotCountIndex = 0; activeSlotCountIndex < m_enabledAtomSlotCount; ++activeSlotCountIndex)
		{
			int slotIndex = m_enabledAtomSlots[activeSlotCountIndex];
			if (ignoreSlots[slotIndex])
			{
				continue;
			}
			if (GetNonDeadAtom(slotIndex) == null)
			{
				// Each alive atom in a disabled or rear slot adds its index distance, or 1 when
				// the empty slot is itself a rear slot: an empty slot 1 with atoms in disabled 3
				// and rear 9 scores 2 + 8 = 10.
				int emptyDistance = 0;
				for (int otherSlotIndex = 0; otherSlotIndex < ms_atomSlots.Length; ++otherSlotIndex)
				{
					if (!m_atomSlotEnabled[otherSlotIndex] ||
						otherSlotIndex == 9 ||
						otherSlotIndex == 10)
					{
						if (GetAliveAtom(otherSlotIndex) != null)
						{
							emptyDistance += slotIndex == 9 || slotIndex == 10
												 ? 1 : Mathf.Abs(slotIndex - otherSlotIndex);
						}
					}
				}

				// Prefer fight over not fight, but less for monks.
				var enemy = GetEnemyBattleUnit(slotIndex);
				// An enemy that can fight this slot adds 100, and another 20 for a contact-only
				// enemy or 10 for a contact-only monk unit, so that slot 1 would score 130 against
				// a sword unit.
				if (enemy != null && Atom.GetFightCandidate(enemy, slotIndex) != null)
				{
					emptyDistance += 100;
					if(!enemy.Definition.CanRangeAttack)
						emptyDistance += IsMonkBattleUnit(enemy.Type) ? 10 : 20;
				}

				// A slot occupied by a dying atom is not empty, since GetNonDeadAtom is used.
				if (emptyDistance > longestEmptyDistance)
				{
					longestEmptyDistance = emptyDistance;
					mostIsolatedSlotIndex = slotIndex;
				}
			}
		}
		// Only the fight bonus can lift a score to 100, so this flags a slot facing a fight
		// candidate.
		hasFightCandidate = longestEmptyDistance >= 100;
		return mostIsolatedSlotIndex;
	}

	/// <summary>
	/// Walks the slot's SourceSlots closest first; only atoms from disabled or rear slots are
	/// taken, except that a slot facing a fight candidate may take an atom from any slot.
	/// </summary>
	private void TryToFillEmptySlot(int isolatedSlotIndex, bool hasFightCandidate)
	{
		int[] sourceSlots = ms_atomSlots[isolatedSlotIndex].SourceSlots;
		foreach (int searchSlot in sourceSlots)
		{
			if (!m_atomSlotEnabled[searchSlot] ||
				searchSlot == 9 ||
				searchSlot == 10 ||
				hasFightCandidate)
			{
				Atom atom = GetAliveAtom(searchSlot);
				// The atom must not have another atom next to the target slot.
				if (atom != null && AtomSlotHasEmptyNeighbours(isolatedSlotIndex, atom))
				{
					if (atom.Fight == null && atom.IsIdle)
					{
						// A front slot takes the offset for the enemy opposite it, or 0 without
						// one; a rear slot takes the unit-wide offset.
						float targetOffset = 0;
						if (IsFrontlineSlotIndex(isolatedSlotIndex))
						{
							BattleUnit enemyUnit = GetEnemyBattleUnit(isolatedSlotIndex);
							if (enemyUnit != null)
							{
								targetOffset = GetBattleOffset(enemyUnit);
							}
						}
						else
						{
							targetOffset = GetBattleOffset();
						}

						atom.JumpToSlot(isolatedSlotIndex, targetOffset);
						atom.CanFight = true;
						break;
					}
					else if (atom.Fight != null && !atom.CanFight)
					{
						// An atom held in a fight it may no longer take part in ends the search,
						// so no farther atom is pulled past it.
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Rear slots always qualify; a front slot needs its index neighbours free of other alive
	/// atoms, so slot 3 checks 2 and 4, slot 0 only 1 and slot 8 only 7.
	/// </summary>
	private bool AtomSlotHasEmptyNeighbours(int slotIndex, Atom atomToIgnore)
	{
		if (!IsFrontlineSlotIndex(slotIndex))
		{
			return true;
		}
		if (slotIndex > 0)
		{
			Atom otherAtom = GetAliveAtom(slotIndex - 1);
			if (otherAtom != null && otherAtom != atomToIgnore)
			{
				return false;
			}
		}
		if (slotIndex < (FrontLineSize + 1) * 3 - 1)
		{
			Atom otherAtom = GetAliveAtom(slotIndex + 1);
			if (otherAtom != null && otherAtom != atomToIgnore)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Outside battle the formation is 4, or 3 and 5; against one enemy it uses the column facing
	/// that enemy's row; against two or three it uses the middle slots 1, 4 and 7.
	/// </summary>
	private void UpdateEnabledAtomSlots(int atomCount)
	{
		for (int index = 0; index < m_atomSlotEnabled.Length; ++index)
		{
			m_atomSlotEnabled[index] = false;
		}

		// Outside Battle, or without enemies, the middle column is used, and any enemies in the
		// list are ignored.
		if (Enemies.Count == 0 || m_state != State.Battle)
		{
			if (atomCount == 1)
			{
				m_atomSlotEnabled[4] = true;
			}
			else
			{
				m_atomSlotEnabled[3] = true;
				m_atomSlotEnabled[5] = true;
			}
		}
		else if (Enemies.Count == 1)
		{
			// For a left unit an enemy on a higher row selects the column starting at 6, giving
			// slots 6 and 8, or 7 alone for a single atom; the right side is mirrored.
			int index = 3;
			if (Enemies[0].Cell.Y > Cell.Y)
			{
				index = Side == global::Side.Left ? 6 : 0;
			}
			else if (Enemies[0].Cell.Y < Cell.Y)
			{
				index = Side == global::Side.Left ? 0 : 6;
			}

			if (atomCount == 1)
			{
				m_atomSlotEnabled[index + 1] = true;
			}
			else
			{
				m_atomSlotEnabled[index] = true;
				m_atomSlotEnabled[index + 2] = true;
			}
		}
		else
		{
			m_atomSlotEnabled[1] = true;
			m_atomSlotEnabled[4] = true;
			m_atomSlotEnabled[7] = true;
			// With two enemies one middle slot is dropped: both at or above the unit's row drops 1
			// for a left unit, both at or below drops 7, and one above plus one below drops 4.
			if (Enemies.Count == 2)
			{
				int slotIndex = 4;
				if (Enemies[0].Cell.Y >= Cell.Y && Enemies[1].Cell.Y >= Cell.Y)
				{
					slotIndex = Side == global::Side.Left ? 1 : 7;
				}
				else if (Enemies[0].Cell.Y <= Cell.Y && Enemies[1].Cell.Y <= Cell.Y)
				{
					slotIndex = Side == global::Side.Left ? 7 : 1;
				}
				m_atomSlotEnabled[slotIndex] = false;
			}
		}

		// Slot 9 is always enabled and slot 10 while there are fewer than three enemies.
		m_atomSlotEnabled[9] = true;
		if (Enemies.Count < FrontLineSize + 1)
		{
			m_atomSlotEnabled[10] = true;
		}

		// The compact list is rebuilt in ascending slot order.
		m_enabledAtomSlotCount = 0;

		for (int index = 0; index < ms_atomSlots.Length; ++index)
		{
			if (m_atomSlotEnabled[index])
			{
				m_enabledAtomSlots[m_enabledAtomSlotCount++] = index;
			}
		}
	}

	/// <summary>
	/// The first enemy is replaced every update by the opposite sound tuning unit.
	/// </summary>
	private State UpdateSoundTuningState()
	{
		UpdateSlots();

		if (Enemies.Count > 0)
		{
			Enemies[0] = Side == global::Side.Left ? Level.TheLevel.SoundTuningRightBattleUnit : Level.TheLevel.SoundTuningLeftBattleUnit;
		}

		return m_state;
	}

	/// <summary>
	/// Runs once: adjacent tuning cells start a contact battle, otherwise ranged units take the
	/// tuning unit as target; the state always becomes SoundTuning, whatever StartAttackState
	/// returns.
	/// </summary>
	private State UpdateSoundTuningStartState()
	{
		var enemyUnit = Side == global::Side.Left ? Level.TheLevel.SoundTuningRightBattleUnit : Level.TheLevel.SoundTuningLeftBattleUnit;
		int cellDistance = Level.SoundTuning.SoundTuningRightCell - Level.SoundTuning.SoundTuningLeftCell;
		if (enemyUnit != null)
		{
			if (cellDistance == 1)
			{
				StartAttackState(enemyUnit, true);
			}
			else
			{
				if (Definition.CanRangeAttack)
					Enemies.Add(enemyUnit);
				for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
				{
					Atoms[atomIndex].FirstRangeAttackFire = true;
				}
			}
		}

		return State.SoundTuning;
	}

	private GridCell FindPath(GridCell cell, int homeY, bool moveAroundEnemyBuildings)
	{
		// Scans homeY one column at a time in the (int)Side direction, starting next to the unit,
		// for up to 100 columns, and asks the battlefield for a path to the first enterable cell;
		// the grid edge ends the search with null.
		int gridX = cell.X + (int)Side;

		// HACK: 'Nuff to reach any building, at least logically.
		for(int loop = 0;loop < 100 ;loop++)
		{
			GridCell otherCell = m_battleField.GetGridCell(gridX, homeY);
			if (otherCell == null)
			{
				return null;
			}
			// Same building rule as CanGo: cloaked units cannot aim at building cells.
			if (otherCell.Clutter == null && (otherCell.MainBuilding == null || (IsVisible && otherCell.MainBuilding.Side != Side)))
			{
				GridCell path = m_battleField.FindPath(Side, cell.X, cell.Y, otherCell.X, otherCell.Y, false, moveAroundEnemyBuildings);
				if (path != null)
				{
					return path;
				}
			}
			gridX += (int)Side;
		}
		return null;
	}

	/// <summary>
	/// Units that can walk slow use the slow pace while a friend stands within 1.1 cell widths in
	/// the next cell, and for 3 seconds after.
	/// </summary>
	private void SetMovePace()
    {
		bool limittingToWalkFast = m_delayToWalkFast > 0;
		if (Definition.CanMoveSlow && m_nextCell != null && m_nextCell.VisibleBattleUnit != null && m_nextCell.VisibleBattleUnit.Side == Side)
		{
			float distance = (m_nextCell.VisibleBattleUnit.Position - Position).magnitude;
			if (distance < 1.1f * BattleField.CellWidth)
			{
				limittingToWalkFast = true;
				m_delayToWalkFast = 3.0f;
			}
			// A friend ahead that walks at full pace cancels the slow pace and its timer at once.
			if (m_nextCell.VisibleBattleUnit.IsWalking && !m_nextCell.VisibleBattleUnit.IsWalkingSlow)
			{
				limittingToWalkFast = false;
				m_delayToWalkFast = 0.0f;
			}
		}

		if (limittingToWalkFast)
		{
			if (!IsWalkingSlow)
			{
				WalkSlow();
			}
		}
		else
		{
			if (!IsWalking)
			{
				Walk();
			}
		}
	}

	/// <summary>
	/// Picks the side's prefab when a right prefab exists, parents it under the unit and scales it;
	/// without any prefab the atom gets a null transform.
	/// </summary>
	private void AddAtom(int slotIndex)
	{
		Transform prefab = Definition.PrefabLeft;
		if (Definition.PrefabRight != null)
		{
			prefab = (Side == global::Side.Left) ? Definition.PrefabLeft : Definition.PrefabRight;
		}

		Transform transform = null;
		if (prefab != null)
		{
			// Prefabs are turned 90 degrees about Y unless the definition keeps their own
			// rotation.
			Quaternion rotation = Definition.KeepPrefabRotation ? prefab.localRotation : Quaternion.Euler(0, 90, 0);
			transform = (Transform)UnityEngine.Object.Instantiate(prefab, Vector3.zero, rotation);
			transform.parent = m_parent;
			transform.localScale = Scale;
		}
		Atom atom = CreateAtom(this, ms_nextUniqueAtomID++);
		atom.Initialize(Level.AnimationClipManager.AnimationClipInfos, slotIndex, transform);
		Atoms[AtomCount++] = atom;
	}

	/// <summary>
	/// Like GetAliveAtom but also returns wounded or dying atoms, so their slots count as occupied.
	/// </summary>
	private Atom GetNonDeadAtom(int slotIndex)
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atom atom = Atoms[atomIndex];
			if (atom.HealthState != Atom.Health.Dead && atom.SlotIndex == slotIndex)
			{
				return atom;
			}
		}

		return null;
	}

	/// <summary>
	/// In a turn, atoms on one flank run at 0.8 and on the other at 1.2, and a right turn uses the
	/// inverses (1.25 and about 0.83); slot 4 stays at 1 in any turn.
	/// </summary>
	private void SetWalkSpeedFactor(float speedFactor, BattleUnit.WalkDirection walkDirection)
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atom atom = Atoms[atomIndex];
			float directionFactor = 1.0f;
			if (walkDirection != BattleUnit.WalkDirection.Straight)
			{
				if (IsLeftSlotIndex(atom.SlotIndex))
				{
					directionFactor = 0.8f;
				}
				else if (IsRightSlotIndex(atom.SlotIndex))
				{
					directionFactor = 1.2f;
				}
				if (walkDirection == BattleUnit.WalkDirection.RightTurn)
				{
					directionFactor = 1.0f / directionFactor;
				}
			}
			Atoms[atomIndex].SetWalkAnimationSpeedFactor(speedFactor * directionFactor);
		}
		m_walkSpeedFactor = speedFactor;
	}

	/// <summary>
	/// Slots 0-3 and rear slot 9 are on one flank, 5-8 and 10 on the other (IsLeftSlotIndex); slot
	/// 4 is on neither.
	/// </summary>
	private static bool IsRightSlotIndex(int slotIndex)
	{
		switch (slotIndex)
		{
			case 0:
			case 1:
			case 2:
			case 3:
			case 9:
				return true;
		}
		return false;
	}

	private static bool IsLeftSlotIndex(int slotIndex)
	{
		switch (slotIndex)
		{
			case 5:
			case 6:
			case 7:
			case 8:
			case 10:
				return true;
		}
		return false;
	}

	/// <summary>
	/// Units with a view boost see further against a walking target moving more than twice as fast:
	/// at own speed 1 and target speed 2.5 the range grows by ceil(2.5) = 3.
	/// </summary>
	private float MaximumRangeAttackViewDistance(BattleFieldObject target)
	{
		int boost = 0;
		if (Definition.CanBoostViewRange && target is BattleUnit)
		{
			var unit = target as BattleUnit;
			if (unit.IsWalking)
			{
				float walkSpeed = GetWalkSpeed();
				float targetWalkSpeed = unit.GetWalkSpeed();
				if (walkSpeed < 0.5f * targetWalkSpeed)
				{
					boost += (int)Mathf.Ceil(unit.GetWalkSpeed() / GetWalkSpeed());
				}
			}
		}
		int distance = MaximumRangeAttackDistance + boost;
		return distance;
	}

	/// <summary>
	/// Enters a ranged or contact attack state: atoms get the matching order, the unit lines up
	/// facing forward, and the enemy, if given, joins Enemies.
	/// </summary>
	private BattleUnit.State StartAttackState(Unit enemyUnit, bool contactDistance)
	{
		// Contact attacks put atoms in combat wait; ranged attacks switch them to wait unless the
		// unit already waits.
		if (contactDistance)
		{
			CombatWait();
		}
		else if (m_state != State.Wait)
		{
			Wait();
		}

		Lineup(Cell.WorldPosition, ForwardAngle, 0, true);

		if (enemyUnit != null)
		{
			Enemies.Add(enemyUnit);
			if (enemyUnit is BuildingUnit)
			{
				if (IsPlayerControlled)
				{
					Stop();
				}
			}
		}

		// For contact attacks on a building every atom turns toward it; on units the enemy list is
		// rebuilt from adjacent units, replacing what was added above.
		if (contactDistance)
		{
			if (enemyUnit is BuildingUnit)
			{
				Level.TheLevel.BuildingContactAttackStarted(enemyUnit as BuildingUnit);
				
				// This will turn all atoms the same way, if other than building will allow move simultaneously too it will be wrong.
				SetAtomsWantedRotation(Cell.GetAngleToAdjacentCell(enemyUnit.Cell) - Rotation + ForwardAngle);

				return State.ContactBuildingAttack;
			}
			else
			{
				CombatWait();
				Enemies = UpdateAdjacentEnemyBattleUnits();
				return State.Battle;
			}
		}
		else
		{
			// Ranged attacks mark every atom's next shot as the first one.
			for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
			{
				Atoms[atomIndex].FirstRangeAttackFire = true;
			}
			return State.RangedAttack;
		}
	}

	public BuildingUnit AttackingBuilding()
	{
		foreach (var enemy in Enemies)
		{
			if (enemy is BuildingUnit)
			{
				return (BuildingUnit)enemy;
			}
		}
		return null;
	}

	// Lineup is used to set the rotation (angle) of an unit, hence the collective name.
	// It should not be used to pick out where the units are to stand in a battle,
	// that is what the spot re positions are used for via GetBattleOffset.
	// To be able to diagonal battle it points the cell we are coming from, so
	// the diagonal can engage without need to allow diagonal walk (would be error prone)
	private void Lineup(Vector3 position, int angle, int fromAngle, bool updatePreviousCell)
	{
		// Does nothing when the unit already walks straight at that angle, even if its position
		// differs from the one given.
		if (m_walkDirection != WalkDirection.Straight || Rotation != angle)
		{
			if (updatePreviousCell)
			{
				PreviousCell = Cell;
			}
			m_previousPreviousCell = PreviousCell;
			m_walkDirection = WalkDirection.Straight;
			m_fromAngle = fromAngle;
			UpdateNextCell();
			SetRotationWithoutMovingAtoms(angle);
			SetPositionWithoutMovingAtoms(position);
			// Atoms are told the unit teleported, since the unit's frame moved under them.
			for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
			{
				Atoms[atomIndex].UnitPositionTeleported();
			}
		}
	}

	private void SetAtomsWantedRotation(float localAngle)
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
			Atoms[atomIndex].WantedRotation = localAngle;
	}

	/// <summary>
	/// Collects up to three adjacent enemies in the order down, forward, up; the diagonals only
	/// when diagonal battles are allowed.
	/// </summary>
	private List<Unit> UpdateAdjacentEnemyBattleUnits()
	{
		var enemyBattleUnits = new List<Unit>();

		if (Level.TheLevel.AllowDiagonalBattles)
		{
			BattleUnit enemyBattleUnit = GetAdjacentEnemyBattleUnitInDirection(DownDirection);
			if (enemyBattleUnit != null)
			{
				enemyBattleUnits.Add(enemyBattleUnit);
			}
		}
		BattleUnit enemyBattleUnitStraightAhead = GetAdjacentEnemyBattleUnitInDirection(ForwardDirection);
		if (enemyBattleUnitStraightAhead != null)
		{
			enemyBattleUnits.Add(enemyBattleUnitStraightAhead);
		}
		if (Level.TheLevel.AllowDiagonalBattles)
		{
			var enemyBattleUnit = GetAdjacentEnemyBattleUnitInDirection(UpDirection);
			if (enemyBattleUnit != null)
			{
				enemyBattleUnits.Add(enemyBattleUnit);
			}
		}

		return enemyBattleUnits;
	}

	private BuildingUnit GetAdjacentEnemyBuildingUnitInDirection(GridCell.Direction direction)
	{
		var cell = Cell.GetCell(direction);
		BuildingUnit enemyBuildingBuilding = (cell != null && cell.MainBuilding != null && cell.MainBuilding.Side != Side && cell.MainBuilding.IsAlive) ? cell.MainBuilding : null;
		return enemyBuildingBuilding;
	}

	/// <summary>
	/// Returns a visible alive enemy first; otherwise units with Alert can see a cloaked one that
	/// can be uncloaked.
	/// </summary>
	private BattleUnit GetAdjacentEnemyBattleUnitInDirection(GridCell.Direction direction)
	{
		GridCell cell = Cell.GetCell(direction);
		if (cell == null)
		{
			return null;
		}

		if (cell.VisibleBattleUnit != null && cell.VisibleBattleUnit.Side != Side && cell.VisibleBattleUnit.IsAlive)
		{
			return cell.VisibleBattleUnit;
		}
		if (HasSkill(SkillType.Alert) && cell.InvisibleBattleUnit != null && cell.InvisibleBattleUnit.Side != Side && cell.InvisibleBattleUnit.IsAlive &&
			cell.InvisibleBattleUnit.Definition.CanBeUncloaked)
		{
			return cell.InvisibleBattleUnit;
		}
		// A cloaked enemy anchored there that wants to fight this unit, with no visible unit in
		// its cell, is forced to uncloak and returned.
		if (cell.InvisibleBattleUnit != null && cell.InvisibleBattleUnit.Cell == cell && cell.InvisibleBattleUnit.Side != Side && cell.InvisibleBattleUnit.IsAlive &&
			cell.InvisibleBattleUnit.WantsToFightThisEnemy(this, true) && cell.VisibleBattleUnit == null)
		{
			cell.InvisibleBattleUnit.MustUncloak = true;
			return cell.InvisibleBattleUnit;
		}

		return null;
	}

	/// <summary>
	/// Only the first idle rear atom cheers.
	/// </summary>
	private void AtomKilledEnemyCallback(object parameter)
	{
		for (int atomIndex = 0; atomIndex < AtomCount; ++atomIndex)
		{
			Atom atom = Atoms[atomIndex];
			if (atom.IsIdle && !IsFrontlineSlotIndex(atom.SlotIndex))
			{
				atom.ExecuteOrders(Orders.Cheer);
				break;
			}
		}
	}

	private static void InitializeBattleDistances()
	{
		var gameTuningValues = Level.TheLevel.GameTuningValues;
		// Distances are multiples of the unit scale's X value; every pair starts at the
		// sword-sword distance.
		var cellWidth = gameTuningValues.BattleUnitScale.x;
		var weaponClassEnumLength = Enum.GetValues(typeof(WeaponClass)).Length;
		ms_battleDistances = new float[weaponClassEnumLength, weaponClassEnumLength];

		for (int row = 0; row < weaponClassEnumLength; ++row)
		{
			for (int col = 0; col < weaponClassEnumLength; ++col)
			{
				ms_battleDistances[col, row] = gameTuningValues.SwordSwordFightingDistance * cellWidth;
			}
		}

		// Each listed pair overrides the default in both orders.
		AddBattleDistance(WeaponClass.Cavalry, WeaponClass.Cavalry, gameTuningValues.CavalryCavalryFightingDistance * cellWidth);
		AddBattleDistance(WeaponClass.DualKatana, WeaponClass.Cavalry, gameTuningValues.SwordCavalryFightingDistance * cellWidth);
		AddBattleDistance(WeaponClass.DualKatana, WeaponClass.Yari, gameTuningValues.DualSwordSpearFightingDistance * cellWidth);
		AddBattleDistance(WeaponClass.Katana, WeaponClass.Cavalry, gameTuningValues.SwordCavalryFightingDistance * cellWidth);
		AddBattleDistance(WeaponClass.Katana, WeaponClass.Yari, gameTuningValues.SwordSpearFightingDistance * cellWidth);
		AddBattleDistance(WeaponClass.Yari, WeaponClass.Cavalry, gameTuningValues.SpearCavalryFightingDistance * cellWidth);
		AddBattleDistance(WeaponClass.Yari, WeaponClass.Yari, gameTuningValues.SpearSpearFightingDistance * cellWidth);
	}

	private static void AddBattleDistance(WeaponClass left, WeaponClass right, float distance)
	{
		ms_battleDistances[(int)left, (int)right] = distance;
		ms_battleDistances[(int)right, (int)left] = distance;
	}

	/// <summary>
	/// The middle slot of each front column.
	/// </summary>
	private static bool Is2V1FightPosition(int slotIndex)
	{
		return slotIndex == 1 || slotIndex == 4 || slotIndex == 7;
	}

	/// <summary>
	/// Places the unit along its step and sets the heading: the first half of CellOffset bends
	/// around PreviousCell, the second half around Cell toward m_nextCell.
	/// </summary>
	private void UpdatePosition()
	{
		// After the shift below, percentage runs from 0 to 1 over the half-step on each side of
		// toCell, so an offset of 0.25 cell widths gives 0.75 in the first half.
		float percentage = CellOffset / m_battleField.CellWidth;
		GridCell fromCell = (percentage < 0.5f) ? m_previousPreviousCell : PreviousCell;
		GridCell toCell = (percentage < 0.5f) ? PreviousCell : Cell;
		GridCell nextCell = (percentage < 0.5f) ? Cell : m_nextCell;
		int fromAngle = m_fromAngle;
		int toAngle = 0;
		// A row change into toCell starts at +60 or -60; otherwise the stored heading offset is
		// used.
		if (fromCell != toCell && fromCell.Y != toCell.Y)
		{
			fromAngle = fromCell.Y < toCell.Y ? 60 : -60;
		}
		if (nextCell != null && nextCell != toCell && nextCell.Y != toCell.Y)
		{
			toAngle = nextCell.Y < toCell.Y ? -60 : 60;
		}
		percentage += percentage < 0.5f ? 0.5f : -0.5f;
		WalkDirection walkDirection = m_walkDirection;
		int angleDifference = toAngle - fromAngle;
		// No turn, or a full reversal of 120 degrees, moves in a straight line from PreviousCell
		// to Cell and keeps the rotation.
		if (angleDifference == 0 || Mathf.Abs(angleDifference) == 120)
		{
			m_position = PreviousCell.WorldPosition +
						CellOffset / m_battleField.CellWidth * (Cell.WorldPosition - PreviousCell.WorldPosition);
			walkDirection = WalkDirection.Straight;
		}
		else
		{
			// A 60-degree change follows an arc of radius CellRadius, from 0 to pi/3 radians (60
			// degrees) over the half-step, mirrored in X for the right side.
			if (Mathf.Abs(angleDifference) == 60)
			{
				float currentAngle = 1.0471976f * (fromAngle == 0 ? percentage : 1.0f - percentage);
				float sign = Mathf.Sign(angleDifference);
				float r = m_battleField.CellRadius;
				m_position.x = toCell.WorldPosition.x + ((fromAngle == 0 ? 1 : -1) * (r * Mathf.Sin(currentAngle) - 0.5f * m_battleField.CellWidth))
							 * (int)Side;
				m_position.z = toCell.WorldPosition.z + sign * r * (1.0f - Mathf.Cos(currentAngle));
				// The rotation is interpolated from the starting heading to the new one, mirrored
				// and turned by 180 for the right side.
				Rotation = (fromAngle + percentage * angleDifference) * (int)Side +
						   (Side == global::Side.Right ? 180 : 0);
				// The turn direction sets per-flank walk animation speeds through
				// SetWalkSpeedFactor.
				walkDirection = angleDifference * (int)Side > 0 ? WalkDirection.LeftTurn : WalkDirection.RightTurn;
			}
		}
		if (walkDirection != m_walkDirection)
		{
			SetWalkSpeedFactor(m_walkSpeedFactor, walkDirection);
			m_walkDirection = walkDirection;
		}
	}

	/// <summary>
	/// Right-side units head to column 0, left-side units to the last column.
	/// </summary>
	private void SetEndOfGridDestinationX()
	{
		DestinationCellX = (Side == global::Side.Right ? 0 : BattleField.CellCountX - 1);
	}

	private void Cheer()
	{
		for (int index = 0; index < AtomCount; ++index)
		{
			Atoms[index].ExecuteOrders(Orders.Cheer);
		}
	}

	/// <summary>
	/// Clones secondary states (Ranged attack enabled etc) that require units already being created
	/// </summary>
	/// <param name="veteranType"></param>
	/// <param name="aliveAtomCount"></param>
	/// <param name="asPromotion"></param>
	public void Clone(UnitType veteranType, int aliveAtomCount, bool asPromotion)
	{
		// Places a unit of the veteran type in the same cell with the same ID and build cost, then
		// copies this unit's movement, order, slot and battle state onto it.
		var battleUnitToClone = Level.TheLevel.TryPlaceBattleUnit(veteranType, ID, Cell, Side, BuildCost, false, false, false, true);
		battleUnitToClone.SetAtomCount(aliveAtomCount);
		battleUnitToClone.RangeAttackEnabled = RangeAttackEnabled;
		battleUnitToClone.CellOffset = CellOffset;
		battleUnitToClone.WantsUncloak = WantsUncloak;
		battleUnitToClone.MustUncloak = MustUncloak;
		battleUnitToClone.Rotation = Rotation;
		battleUnitToClone.DestinationCellY = DestinationCellY;
		battleUnitToClone.ForcedBattleAction = ForcedBattleAction;
		battleUnitToClone.m_upDownCharge = m_upDownCharge;
		battleUnitToClone.m_switchModeCharge = m_switchModeCharge;
		battleUnitToClone.m_switchModeRechargeSpeed = m_switchModeRechargeSpeed;
		battleUnitToClone.m_canBattle = m_canBattle;
		battleUnitToClone.PreviousCell = PreviousCell;
		battleUnitToClone.m_previousPreviousCell = m_previousPreviousCell;
		battleUnitToClone.m_fromAngle = m_fromAngle;

		for (int index = 0; index < m_atomSlotEnabled.Length; ++index)
			battleUnitToClone.m_atomSlotEnabled[index] = m_atomSlotEnabled[index];

		for (int index = 0; index < m_enabledAtomSlots.Length; ++index)
			battleUnitToClone.m_enabledAtomSlots[index] = m_enabledAtomSlots[index];

		battleUnitToClone.m_enabledAtomSlotCount = m_enabledAtomSlotCount;
		battleUnitToClone.m_state = m_state;
		battleUnitToClone.m_stateChangeTime = m_stateChangeTime;
		battleUnitToClone.m_position = m_position;
		battleUnitToClone.m_canBeDisbanded = m_canBeDisbanded;
		battleUnitToClone.m_previousDirection = m_previousDirection;
		battleUnitToClone.m_allowBuildingAttack = m_allowBuildingAttack;
		battleUnitToClone.m_orderedToGoUp = m_orderedToGoUp;
		battleUnitToClone.m_orderedToGoDown = m_orderedToGoDown;
		battleUnitToClone.m_executingUpOrder = m_executingUpOrder;
		battleUnitToClone.m_executingDownOrder = m_executingDownOrder;
		battleUnitToClone.DestinationCellX = DestinationCellX;
		battleUnitToClone.HasBeenPromoted = asPromotion;
		battleUnitToClone.m_enemyUnitsKilledCount = m_enemyUnitsKilledCount;
		battleUnitToClone.m_lastEnemyKilledUnit = m_lastEnemyKilledUnit;
		// Atoms are paired by array index over the first AliveAtomCount entries, the count given
		// to the new unit above.
		for (int aliveAtomIndex = 0; aliveAtomIndex < AliveAtomCount; ++aliveAtomIndex)
			battleUnitToClone.Atoms[aliveAtomIndex].Clone(Atoms[aliveAtomIndex]);
	}

	/// <summary>
	/// Checks forward, up and down whatever the diagonal battle setting.
	/// </summary>
	public bool HasAdjacentEnemyUnit()
	{
		return HasAdjacentEnemyUnit(ForwardDirection)
			|| HasAdjacentEnemyUnit(UpDirection)
			|| HasAdjacentEnemyUnit(DownDirection);
	}

	/// <summary>
	/// An alive enemy main building or visible battle unit in that cell counts; cloaked units do
	/// not.
	/// </summary>
	private bool HasAdjacentEnemyUnit(GridCell.Direction direction)
	{
		GridCell adjacentCell = Cell.GetCell(direction);
		if (adjacentCell == null)
			return false;
		
		BuildingUnit enemyBuildingUnit = adjacentCell.MainBuilding;
		BattleUnit enemyBattleUnit = adjacentCell.VisibleBattleUnit;
		return (enemyBuildingUnit != null && enemyBuildingUnit.Side != Side && enemyBuildingUnit.IsAlive) ||
				(enemyBattleUnit != null && enemyBattleUnit.Side != Side && enemyBattleUnit.IsAlive);
	}

	public enum State
	{
		Wait,
		Move,
		Battle,
		RangedAttack,
		ContactBuildingAttack,
		SoundTuningStart,
		SoundTuning,
		/// <summary>
		/// These names share Wait's value, so a switch over State treats them as Wait.
		/// </summary>
		WaitMove = Wait,
		Walking = Wait,
		Ready = Wait,
	}

	private enum WalkDirection
	{
		Straight,
		LeftTurn,
		RightTurn,
	}

	/// <summary>
	/// Slot placement relative to the unit, plus the order in which other slots are searched for an
	/// atom to fill it.
	/// </summary>
	public class AtomSlot
	{
		public Vector3 Position;
		public Vector3 Direction;
		public float Angle;
		public int[] SourceSlots;

		/// <summary>
		/// Rotates position and direction and adds the angle; SourceSlots is left null for the
		/// caller to set.
		/// </summary>
		public AtomSlot Copy(int rotationAngle)
		{
			return new AtomSlot
			{
				Position = MathHelpers.Rotate(Position, rotationAngle),
				Direction = MathHelpers.Rotate(Direction, rotationAngle),
				Angle = Angle + rotationAngle,
			};
		}
	}
}
