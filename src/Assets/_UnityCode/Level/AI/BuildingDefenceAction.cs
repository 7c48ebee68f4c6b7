using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Defends what stands in a cell of the AI's side (a building, or the general's bodyguard and the units
/// beside the general) against the units attacking it, by sending defenders at the attackers.
/// </summary>
public class BuildingDefenceAction : AIAction
{
	public BuildingDefenceAction(AIDirector director, AITuningValues aitv, GridCell targetCell)
		: base(director, aitv, AIActionType.BuildingDefence)
	{
		TargetCell = targetCell;
	}

	#region Accessors

	public GridCell TargetCell
	{
		get;
		private set;
	}

	/// <summary>
	/// The other building defences, best score first, set by the director when it chooses this one:
	/// a defence that cannot help its own cell passes the turn on to them.
	/// </summary>
	public BuildingDefenceAction[] ActionSpread
	{
		get;
		set;
	}

	/// <summary>
	/// The unit of the AI's side standing in the target cell, if any.
	/// </summary>
	private Unit Target
	{
		get
		{
			if (TargetCell.BuildingUnit != null && TargetCell.BuildingUnit.Side == m_director.Side)
			{
				return TargetCell.BuildingUnit;
			}
			BattleUnit battleUnit = TargetCell.VisibleBattleUnit;
			if (battleUnit != null && battleUnit.Side == m_director.Side)
			{
				return battleUnit;
			}
			return null;
		}
	}

	#endregion

	#region public methods

	/// <summary>
	/// Worth the score for each unit attacking the target.
	/// </summary>
	public override float CalculateScore()
	{
		Unit target = Target;
		if (target == null || !target.IsAlive)
		{
			return 0.0f;
		}
		return m_aitv.BuildingDefenceScore * Attackers(target).Count;
	}

	public override Status ExecuteAction()
	{
		return ExecuteAction(true);
	}

	/// <summary>
	/// Sends a pattern at the target's attackers. The first of the defences chosen together may take an
	/// attacking pattern when the bar holds no defensive one, and passes on to its spread when its own
	/// target needs no help.
	/// </summary>
	public Status ExecuteAction(bool isPrimaryDefence)
	{
		Unit target = Target;
		List<BattleUnit> attackers = target == null ? new List<BattleUnit>() : Attackers(target);
		if (attackers.Count == 0)
		{
			if (isPrimaryDefence && ActionSpread != null)
			{
				BuildingDefenceAction[] spread = ActionSpread;
				ActionSpread = null;
				foreach (BuildingDefenceAction spreadAction in spread)
				{
					if (spreadAction.CalculateScore() > 0.0f)
					{
						Status status = spreadAction.ExecuteAction(true);
						if (status == Status.Success)
						{
							spreadAction.LastDecisionTime = m_director.CurrentDecisionTime;
						}
						return status;
					}
				}
			}
			return Status.Failed;
		}

		// Meet the attacker closest to the target
		BattleUnit attacker = attackers[0];
		foreach (BattleUnit candidate in attackers)
		{
			if (Mathf.Abs(candidate.Cell.X - TargetCell.X) < Mathf.Abs(attacker.Cell.X - TargetCell.X))
			{
				attacker = candidate;
			}
		}
		return DefendCell(attacker.Cell, false, isPrimaryDefence);
	}

	public override AIActionType NextActionType(Status status, out bool needsImmediateReevaluation)
	{
		return ActionForShortage(status, AIActionType.CreateDefensivePattern, out needsImmediateReevaluation);
	}

	#endregion

	#region private methods

	private List<BattleUnit> Attackers(Unit target)
	{
		List<BattleUnit> attackers = new List<BattleUnit>();
		foreach (BattleUnit battleUnit in m_director.GetAttackers(target))
		{
			if (battleUnit.Side != m_director.Side && battleUnit.Cell != null)
			{
				attackers.Add(battleUnit);
			}
		}
		return attackers;
	}

	#endregion
}
