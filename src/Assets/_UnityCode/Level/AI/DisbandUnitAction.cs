using System.Collections.Generic;

/// <summary>
/// Frees command power for another action: disbands the units the director may disband, the weakest first.
/// Only run when another action asks for it, so it never scores by itself.
/// </summary>
public class DisbandUnitAction : AIAction
{
	public DisbandUnitAction(AIDirector director, AITuningValues aitv)
		: base(director, aitv, AIActionType.DisbandUnit)
	{
	}

	public override float CalculateScore()
	{
		return 0.0f;
	}

	public override Status ExecuteAction()
	{
		return ExecuteAction(1);
	}

	/// <summary>
	/// Disbands the given number of units, or none if there are not that many to disband.
	/// </summary>
	public Status ExecuteAction(int numUnits)
	{
		List<BattleUnit> candidates = new List<BattleUnit>();
		foreach (BattleUnit battleUnit in m_director.UnitsOnField)
		{
			if (!battleUnit.IsDisbanding && !battleUnit.HasSkill(SkillType.NoCommand) && m_director.CanDisband(battleUnit))
			{
				candidates.Add(battleUnit);
			}
		}
		if (numUnits <= 0 || candidates.Count < numUnits)
		{
			return Status.Failed;
		}

		candidates.Sort(CompareStrength);
		for (int index = 0; index < numUnits; index++)
		{
			m_director.DisbandUnit(candidates[index]);
		}
		return Status.Success;
	}

	private static int CompareStrength(BattleUnit first, BattleUnit second)
	{
		return ((float)first.AliveAtomCount / first.InitialAtomCount).CompareTo((float)second.AliveAtomCount / second.InitialAtomCount);
	}
}
