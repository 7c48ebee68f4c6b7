/*
 * Gives a ninja unit a cloak it can switch on and off. Cloak plays the Special order, registers
 * the unit as invisible in its cell, then spreads the effect and the atom cloak over timed delays
 * handled in TimeStepUpdate. Uncloak reverses this, or sells the unit if its cell already holds a
 * visible unit. UpdateWaitMove recloaks automatically when it can. WantsToFightThisEnemy and
 * WillBeUncloaked limit what a hidden ninja engages and where it can hide.
 */
using System;
using UnityEngine;
public class NinjaBattleUnit : BattleUnit
{
	private const float MinimumUncloakToCloakDelay = 1f;
	private bool m_visible;
	private bool m_cloaking;
	/// <summary>
	/// Game time of the last uncloak; recloaking needs more than 1 second after it.
	/// </summary>
	private float m_uncloakTime;
	private float m_delayToAtomCloak;
	private float m_delayToCloakEffect;
	private BattleUnit m_passingThroughUnit;
	public override bool IsVisible
	{
		get
		{
			return m_visible;
		}
	}
	protected override bool CanApplyPowerNow
	{
		get
		{
			return false;
		}
	}
	public override bool RangeAttackEnabled
	{
		get
		{
			// Ranged attack is also on whenever the unit stands inside its own side's camp,
			// whatever the base setting.
			return base.RangeAttackEnabled || m_battleField.IsInCamp(Cell, base.Side);
		}
	}
	public NinjaBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost, bool visible)
		: base(id, definition, battleField, side, buildCost)
	{
		m_visible = visible;
	}
	public override UpdateResult TimeStepUpdate(float deltaTime)
	{
		if (m_cloaking)
		{
			// After Cloak, the particle effect fires after 0.4 seconds and the atoms cloak after
			// 0.65 seconds.
			if (m_delayToCloakEffect > 0f)
			{
				m_delayToCloakEffect -= deltaTime;
				if (m_delayToCloakEffect <= 0f)
				{
					// The effect sits 0.3 along x, signed by Side, and 0.2 back in z from each
					// living atom.
					Vector3 position = new Vector3(0.3f * (float)base.Side, 0f, -0.2f);
					for (int i = 0; i < AtomCount; i++)
					{
						if (Atoms[i].HealthState == Atom.Health.Alive)
						{
							m_battleField.CreateOneShotParticleEffect(Side.Left, Atoms[i].Position + position, Level.TroopTuningValues.NinjaCloakEffectPrefab, 5f, true);
						}
					}
				}
			}
			if (m_delayToAtomCloak > 0f)
			{
				m_delayToAtomCloak -= deltaTime;
				if (m_delayToAtomCloak <= 0f)
				{
					for (int j = 0; j < AtomCount; j++)
					{
						if (Atoms[j].HealthState == Atom.Health.Alive)
						{
							((NinjaAtom)Atoms[j]).Cloak();
						}
					}
					// The cloak finishes by setting the up-down charge to full and switching off
					// ranged attack.
					m_upDownCharge = 1f;
					RangeAttackEnabled = false;
					m_cloaking = false;
				}
			}
		}
		// Single player, Left side, hidden only: the unit remembers an enemy standing in its cell,
		// and once that enemy leaves or changes, the achievement is updated with 100.
		if (!Level.TheLevel.Multiplayer && base.Side == Side.Left && !IsVisible)
		{
			if (this.m_passingThroughUnit != null)
			{
				if (Cell.VisibleBattleUnit == null || Cell.VisibleBattleUnit.Cell != Cell || Cell.VisibleBattleUnit != this.m_passingThroughUnit)
				{
					this.m_passingThroughUnit = null;
					ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Agent_Of_The_Stealthy_Blade, 100);
				}
			}
			else if (Cell.VisibleBattleUnit != null && Cell.VisibleBattleUnit.Cell == Cell && Cell.VisibleBattleUnit.Side != base.Side)
			{
				this.m_passingThroughUnit = Cell.VisibleBattleUnit;
			}
		}
		return base.TimeStepUpdate(deltaTime);
	}
	public override void Uncloak()
	{
		if (!m_visible)
		{
			// Uncloak is possible only when no visible unit holds the cell. The unit is removed
			// from its cell, and from PreviousCell if different, so it can be registered again as
			// visible.
			if (Cell.VisibleBattleUnit == null)
			{
				Cell.RemoveBattleUnit(this);
				if (PreviousCell != Cell)
				{
					PreviousCell.RemoveBattleUnit(this);
				}
				m_visible = true;
				Cell.SetBattleUnit(this);
				for (int i = 0; i < AtomCount; i++)
				{
					((NinjaAtom)Atoms[i]).Uncloak();
				}
				m_uncloakTime = Level.TheLevel.GameTime;
			}
			else
			{
				// If a visible unit already holds the cell, the ninja is sold instead of being
				// made visible.
				Level.TheLevel.SellUnit(this);
			}
		}
		base.Uncloak();
	}
	protected override bool PlayAnimationSoundEvents
	{
		get
		{
			return IsVisible || m_cloaking;
		}
	}
	protected override Atom CreateAtom(BattleUnit battleUnit, int id)
	{
		return new NinjaAtom(battleUnit, id);
	}
	protected override State UpdateWaitMove(float deltaTime)
	{
		State state = base.UpdateWaitMove(deltaTime);
		// Auto-cloak needs a visible, living unit in Wait or Move, no cloaked unit in its cell,
		// the FlashGrenade skill, over 1 second since uncloaking, no one targeting it, and a cell
		// no enemy watcher would reveal.
		if (m_visible && IsAlive && (state == State.Wait || state == State.Move) && Cell.InvisibleBattleUnit == null && HasSkill(SkillType.FlashGrenade) && Level.TheLevel.GameTime - m_uncloakTime > 1f && !m_battleField.IsTarget(this) && !WillBeUncloaked(Cell))
		{
			Cloak();
		}
		return state;
	}
	protected override bool WantsToFightThisEnemy(Unit enemyUnit, bool contactDistance)
	{
		if (IsPlayerControlled || IsVisible)
		{
			return base.WantsToFightThisEnemy(enemyUnit, contactDistance);
		}
		// A hidden ninja in its own camp always fights at contact. At range it engages only a
		// battle unit that is fighting or attacking a building and cannot range attack.
		if (m_battleField.IsInCamp(Cell, base.Side))
		{
			if (!contactDistance && enemyUnit is BattleUnit)
			{
				BattleUnit battleUnit = enemyUnit as BattleUnit;
				return (battleUnit.CurrentState == State.Battle || battleUnit.CurrentState == State.ContactBuildingAttack) && !battleUnit.Definition.CanRangeAttack;
			}
			return true;
		}
		if (!contactDistance)
		{
			return false;
		}
		// Outside its camp, a hidden ninja attacks buildings only when a random roll is under
		// StealthBuildingAttackChance. Among units, it attacks only the ranged and support types
		// listed.
		if (Unit.IsBuildingUnit(enemyUnit.Type))
		{
			return Level.GameStateRandom() < Level.SkillTuningParameters.StealthBuildingAttackChance;
		}
		switch (enemyUnit.Type)
		{
		case UnitType.EliteArcher:
		case UnitType.EliteMatchlock:
		case UnitType.EliteCannon:
		case UnitType.Matchlock:
		case UnitType.Cannon:
		case UnitType.Warbanner:
		case UnitType.Wardrum:
		case UnitType.Archer:
			return true;
		default:
			return false;
		}
	}
	protected override bool WillBeUncloaked(GridCell testCell)
	{
		for (int i = 0; i < 3; i++)
		{
			// The loop checks forward when i is 0, up when i is 1 and down when i is 2.
			GridCell.Direction direction = ((i == 0) ? ForwardDirection : ((i != 1) ? DownDirection : UpDirection));
			GridCell cell = testCell.GetCell(direction);
			// The cell reveals the ninja if an enemy with Alert stands in a neighbouring cell,
			// visible or not and settled in that cell, or if a neighbour is the enemy general's
			// battle cell.
			if (cell != null && ((cell.VisibleBattleUnit != null && cell.VisibleBattleUnit.Side != base.Side && cell.VisibleBattleUnit.Cell == cell && cell.VisibleBattleUnit.HasSkill(SkillType.Alert)) || (cell.InvisibleBattleUnit != null && cell.InvisibleBattleUnit.Side != base.Side && cell.InvisibleBattleUnit.Cell == cell && cell.InvisibleBattleUnit.HasSkill(SkillType.Alert)) || m_battleField.IsGeneralBattleCell(cell, EnemySide)))
			{
				return true;
			}
		}
		return false;
	}
	private void Cloak()
	{
		for (int i = 0; i < AtomCount; i++)
		{
			Atoms[i].ExecuteOrders(Orders.Special);
		}
		// Removing the unit and adding it back after the visibility change files it under the
		// cell's invisible slot.
		Cell.RemoveBattleUnit(this);
		m_visible = false;
		Cell.SetBattleUnit(this);
		m_delayToCloakEffect = 0.4f;
		m_delayToAtomCloak = m_delayToCloakEffect + 0.25f;
		m_cloaking = true;
	}
}
