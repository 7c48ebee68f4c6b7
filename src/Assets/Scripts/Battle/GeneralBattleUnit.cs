/*
 * Moves the general, a single-atom unit, between two cells. It rests in a rear MeditateCell and
 * steps into the BattleCell one column ahead when an enemy is next to that cell or the general is
 * targeted. UpdateWaitMove chooses each step: keep jumping, wait in the meditate cell, swap with a
 * unit that has taken the meditate cell, or count down back to meditating. StartJumping and
 * UpdateJumping share the jump fields. They move the general and any swap partner by two half-cell
 * jumps, then fix the grid cells and the CanPlaceUnit flags.
 */
using UnityEngine;
public class GeneralBattleUnit : BattleUnit
{
	private const float DelayBeforeMeditating = 2f;
	private readonly Transform m_stoolModel;
	private readonly GridCell[] m_enemyCells = new GridCell[3];
	private bool m_occupyingFightCell;
	private bool m_jumping;
	private bool m_jumpingForwards;
	private int m_jumpsRemaining;
	private BattleUnit m_unitToSwapWith;
	private bool m_sitting;
	private bool m_rangeAttackEnabledOnUnitToSwapWith;
	/// <summary>
	/// Countdown before the general leaves the battle cell alone. It is reset to 2 whenever enemies
	/// wait or the general is targeted. With deltaTime 0.5 and no threat, the fourth step brings it
	/// to 0 and starts the jump back.
	/// </summary>
	private float m_timeToStartMeditating = 2f;
	public bool WaitingInMeditateCell
	{
		get
		{
			return IsAlive && Cell == MeditateCell && Atoms[0].IsIdle;
		}
	}
	public GridCell BattleCell
	{
		get;
		private set;
	}
	public GridCell MeditateCell
	{
		get;
		private set;
	}
	public override bool IsSelectable
	{
		get
		{
			return false;
		}
	}
	protected override bool CanApplyPowerNow
	{
		get
		{
			return false;
		}
	}
	public GeneralBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost, Transform stoolModel)
		: base(id, definition, battleField, side, buildCost)
	{
		m_stoolModel = stoolModel;
	}
	public override void Initialize(GridCell cell, Transform parent, bool cheer)
	{
		base.Initialize(cell, parent, cheer);
		MeditateCell = cell;
		MeditateCell.CanPlaceUnit = false;
		// The battle cell is the next column over, offset by the integer value of Side, so it lies
		// toward the enemy.
		BattleCell = m_battleField.GetGridCell(cell.X + (int)base.Side, cell.Y);
		BattleCell.Claimed = false;
		// Enemy cells are the neighbours forward, down and up of the battle cell. At a grid edge
		// an entry can be null, which WaitingEnemies skips.
		m_enemyCells[0] = BattleCell.GetCell(ForwardDirection);
		m_enemyCells[1] = BattleCell.GetCell(DownDirection);
		m_enemyCells[2] = BattleCell.GetCell(UpDirection);
		// With a stool model, the general starts seated: the stool is placed at the atom and
		// scaled to match, and the atom runs its Special order.
		if (m_stoolModel != null)
		{
			m_stoolModel.localScale = Scale;
			m_stoolModel.position = Atoms[0].Position;
			Atoms[0].ExecuteOrders(Orders.Special);
			m_sitting = true;
		}
		ApplyPower(PowerType.GeneralSustain, false, -1f);
	}
	public override UpdateResult TimeStepUpdate(float deltaTime)
	{
		UpdateResult updateResult = base.TimeStepUpdate(deltaTime);
		// Only in single player, while the atom is alive and fighting, and only if the sustain
		// power is not already fully shown.
		if (!Level.TheLevel.Multiplayer && updateResult == UpdateResult.Continue && Atoms[0].HealthState == Atom.Health.Alive && Atoms[0].Fight != null && (ActivePower != PowerType.GeneralSustain || m_powerIndicatorAlpha != 1f))
		{
			Atom enemyAtom = Atoms[0].Fight.GetEnemyAtom(Atoms[0]);
			// An enemy using SlayThemAll or ButcherThemAll makes the general reapply
			// GeneralSustain.
			if (enemyAtom.MyUnit.ActivePower == PowerType.SlayThemAll || enemyAtom.MyUnit.ActivePower == PowerType.ButcherThemAll)
			{
				ApplyPower(PowerType.GeneralSustain, true, 1f);
			}
		}
		return updateResult;
	}
	protected override bool ShowPowerIndicator
	{
		get
		{
			return Cell == BattleCell && !m_jumping;
		}
	}
	protected override Atom CreateAtom(BattleUnit battleUnit, int id)
	{
		return new GeneralAtom(battleUnit, id);
	}
	protected override State UpdateWaitMove(float deltaTime)
	{
		if (IsAlive)
		{
			if (m_jumping)
			{
				UpdateJumping();
			}
			else if (WaitingInMeditateCell)
			{
				UpdateWaitingInMeditateCell();
			}
			else if (MeditateCell.VisibleBattleUnit != null || MeditateCell.InvisibleBattleUnit != null)
			{
				if (IsIdle)
				{
					// Before swapping back, the atom first moves to slot 4. The swap starts on a
					// later idle step, with whichever unit holds the meditate cell.
					if (Atoms[0].SlotIndex != 4)
					{
						Atoms[0].JumpToSlot(4, 0f);
					}
					else
					{
						StartJumping(false, MeditateCell.VisibleBattleUnit ?? MeditateCell.InvisibleBattleUnit);
					}
				}
			}
			else if (WaitingEnemies() || m_battleField.IsTarget(this))
			{
				m_timeToStartMeditating = 2f;
			}
			else
			{
				m_timeToStartMeditating -= deltaTime;
				if (m_timeToStartMeditating <= 0f)
				{
					// The meditate cell is blocked before the jump so no unit is placed there
					// while the general returns.
					MeditateCell.CanPlaceUnit = false;
					StartJumping(false, null);
				}
			}
		}
		return base.UpdateWaitMove(deltaTime);
	}
	protected override State UpdateBattleState()
	{
		State state = base.UpdateBattleState();
		// Someone has occupied the meditate cell while the general fights. Fighting is switched
		// off, and once idle the unit drops its enemies and returns to Wait so UpdateWaitMove can
		// start the swap.
		if (state == State.Battle && Cell != MeditateCell && (MeditateCell.VisibleBattleUnit != null || MeditateCell.InvisibleBattleUnit != null))
		{
			Atoms[0].CanFight = false;
			m_canBattle = false;
			if (IsIdle)
			{
				Enemies.Clear();
				return State.Wait;
			}
		}
		return state;
	}
	private void UpdateJumping()
	{
		// A jump step runs only when the general, and any swap partner, has finished its previous
		// jump.
		if (!IsIdle || (m_unitToSwapWith != null && !m_unitToSwapWith.IsIdle))
		{
			return;
		}
		if (m_jumpsRemaining <= 0)
		{
			m_jumping = false;
			if (m_unitToSwapWith != null)
			{
				SwapWithUnit(m_unitToSwapWith);
				// The range-attack setting saved by StartJumping is restored after SwapWithUnit,
				// so it overrides the true that SwapWithUnit may set.
				m_unitToSwapWith.RangeAttackEnabled = m_rangeAttackEnabledOnUnitToSwapWith;
			}
			else
			{
				RemoveFromGrid();
				// WaitingInMeditateCell is read before SetCell, so a general starting in the
				// meditate cell goes to the battle cell and any other goes to the meditate cell.
				SetCell(WaitingInMeditateCell ? BattleCell : MeditateCell);
				ResetLocalAtomPositions();
			}
			// Placement follows where the general now stands: the free cell of the pair takes new
			// units and the occupied one does not.
			if (WaitingInMeditateCell)
			{
				BattleCell.CanPlaceUnit = true;
				MeditateCell.CanPlaceUnit = false;
			}
			else
			{
				BattleCell.CanPlaceUnit = false;
				MeditateCell.CanPlaceUnit = true;
			}
			m_timeToStartMeditating = 2f;
			return;
		}
		// Each step moves half a cell width, and the partner moves the opposite way. StartJumping
		// sets two steps, so the pair trades one whole cell.
		Vector3 position = new Vector3(0.5f * m_battleField.CellWidth * (float)(m_jumpingForwards ? 1 : -1), 0f, 0f);
		VariableJump(position);
		if (m_unitToSwapWith != null)
		{
			m_unitToSwapWith.VariableJump(-position);
		}
		m_jumpsRemaining--;
	}
	private void UpdateWaitingInMeditateCell()
	{
		// The claim on the battle cell is cleared on every waiting step and set again only when
		// the general commits to stepping forward.
		BattleCell.Claimed = false;
		if (BattleCell.VisibleBattleUnit != null || BattleCell.InvisibleBattleUnit != null)
		{
			// A cloaked friendly unit in the battle cell is told to uncloak when a threat appears.
			if (BattleCell.InvisibleBattleUnit != null && (WaitingEnemies() || m_battleField.IsTarget(this)))
			{
				BattleCell.InvisibleBattleUnit.MustUncloak = true;
			}
		}
		else if (Level.TheLevel.GeneralCanFight && (WaitingEnemies() || m_battleField.IsTarget(this)))
		{
			Atoms[0].CanFight = true;
			m_canBattle = true;
			BattleCell.CanPlaceUnit = false;
			BattleCell.Claimed = true;
			StartJumping(true, null);
			if (m_sitting)
			{
				m_sitting = false;
				// The stool model plays its stand-up animation the first time the general leaves
				// it.
				m_stoolModel.animation.Play("sto_stand_001_copy");
			}
		}
	}
	private void StartJumping(bool forwards, BattleUnit unitToSwapWith)
	{
		m_jumping = true;
		m_jumpingForwards = forwards;
		m_jumpsRemaining = 2;
		m_unitToSwapWith = unitToSwapWith;
		if (m_unitToSwapWith != null)
		{
			m_unitToSwapWith.Uncloak();
			// The partner's ranged attack is switched off for the jump; its earlier setting is
			// kept for UpdateJumping to restore.
			m_rangeAttackEnabledOnUnitToSwapWith = m_unitToSwapWith.RangeAttackEnabled;
			m_unitToSwapWith.RangeAttackEnabled = false;
		}
		// GeneralSustain is applied with 0 when jumping forwards and -1 when jumping back.
		ApplyPower(PowerType.GeneralSustain, true, (float)(forwards ? 0 : (-1)));
	}
	private void SwapWithUnit(BattleUnit unit)
	{
		// Both units leave the grid before either SetCell, so neither new cell is still registered
		// to the other unit.
		RemoveFromGrid();
		unit.RemoveFromGrid();
		ResetLocalAtomPositions();
		unit.ResetLocalAtomPositions();
		SetCell(MeditateCell);
		unit.SetCell(BattleCell);
		unit.Stop();
		if (unit.Definition.CanRangeAttack)
		{
			unit.RangeAttackEnabled = true;
		}
	}
	private bool WaitingEnemies()
	{
		for (int i = 0; i < 3; i++)
		{
			// Only a visible unit of the other side in one of the three neighbour cells counts. In
			// multiplayer, units still moving are ignored.
			if (m_enemyCells[i] != null && m_enemyCells[i].VisibleBattleUnit != null && m_enemyCells[i].VisibleBattleUnit.Side != base.Side && (!Level.TheLevel.Multiplayer || !m_enemyCells[i].VisibleBattleUnit.IsMoving))
			{
				return true;
			}
		}
		return false;
	}
}
