/// <summary>
/// Casts one of the level's allowed powers on the unit of the AI's side that it helps most.
/// </summary>
public class CastPowerAction : AIAction
{
	public CastPowerAction(AIDirector director, AITuningValues aitv)
		: base(director, aitv, AIActionType.CastPower)
	{
	}

	/// <summary>
	/// Worth the score for each unit lost recently, more with the general under attack; nothing while the
	/// last power is too recent or no power has a target.
	/// </summary>
	public override float CalculateScore()
	{
		if (SecondsSinceExecuted < m_aitv.CastPowerMinimumTime)
		{
			return 0.0f;
		}

		PowerType powerType;
		Unit target;
		if (!ChooseCast(out powerType, out target))
		{
			return 0.0f;
		}
		return m_aitv.CastPowerScore * m_director.UnitsLostRecently + (m_director.GeneralUnderAttack ? m_aitv.CastPowerGeneralUnderAttackScore : 0.0f);
	}

	public override Status ExecuteAction()
	{
		PowerType powerType;
		Unit target;
		if (!ChooseCast(out powerType, out target))
		{
			return Status.Failed;
		}
		m_director.CastPower(powerType, target);
		return Status.Success;
	}

	/// <summary>
	/// Finds the allowed power and own unit with the largest benefit:
	/// reinforce the unit that lost most men, sustain or rain arrows around the unit with most attackers,
	/// let the fighting unit with most men slay, make veterans of a fighting unit.
	/// </summary>
	private bool ChooseCast(out PowerType bestPower, out Unit bestTarget)
	{
		bestPower = PowerType.None;
		bestTarget = null;
		float bestBenefit = 0.0f;
		foreach (PowerType powerType in m_director.PowersAvailable)
		{
			foreach (BattleUnit battleUnit in m_director.UnitsOnField)
			{
				if (battleUnit.IsDisbanding || !battleUnit.CanApplyPower(powerType))
				{
					continue;
				}

				float benefit = Benefit(powerType, battleUnit);
				if (benefit > bestBenefit)
				{
					bestBenefit = benefit;
					bestPower = powerType;
					bestTarget = battleUnit;
				}
			}
		}
		return bestTarget != null;
	}

	private float Benefit(PowerType powerType, BattleUnit battleUnit)
	{
		bool fighting = battleUnit.CurrentState == BattleUnit.State.Battle;
		switch (powerType)
		{
			case PowerType.Reinforce:
				return battleUnit.InitialAtomCount - battleUnit.AliveAtomCount;
			case PowerType.Sustain:
			case PowerType.LegendarySustain:
			case PowerType.RainOfSteel:
			case PowerType.RainOfFire:
				return AttackerCount(battleUnit);
			case PowerType.SlayThemAll:
			case PowerType.ButcherThemAll:
			case PowerType.Veterans:
				return fighting ? battleUnit.AliveAtomCount : 0.0f;
			default:
				return 0.0f;
		}
	}

	private int AttackerCount(BattleUnit battleUnit)
	{
		int count = 0;
		foreach (BattleUnit attacker in m_director.GetAttackers(battleUnit))
		{
			count++;
		}
		return count;
	}
}
