using UnityEngine;

/// <summary>
/// Builds up the defence of the AI's defence points over time, with spare command power: holds a defensive
/// pattern at the point that lacks defenders the most, weighted by the point's importance.
/// </summary>
public class DefendOverTimeAction : AIAction
{
	public DefendOverTimeAction(AIDirector director, AITuningValues aitv)
		: base(director, aitv, AIActionType.DefendOverTime)
	{
	}

	public override float CalculateScore()
	{
		float need;
		return CommandPowerAvailableSoon <= 0 || MostNeedyPoint(out need) == null ? 0.0f : m_aitv.DefendOverTimeScore * need;
	}

	public override Status ExecuteAction()
	{
		float need;
		GridCell point = MostNeedyPoint(out need);
		if (point == null)
		{
			return Status.Failed;
		}
		return DefendCell(point, true, false);
	}

	public override AIActionType NextActionType(Status status, out bool needsImmediateReevaluation)
	{
		return ActionForShortage(status, AIActionType.CreateDefensivePattern, out needsImmediateReevaluation);
	}

	/// <summary>
	/// The defence point with the largest share of missing defenders; need is that share, from 0 to 1.
	/// </summary>
	private GridCell MostNeedyPoint(out float need)
	{
		GridCell needyPoint = null;
		need = 0.0f;
		if (m_aitv.DefendersWantedPerPoint <= 0)
		{
			return null;
		}
		float bestPriority = 0.0f;
		foreach (GridCell point in m_director.DefencePoints)
		{
			int missing = m_aitv.DefendersWantedPerPoint - CountDefenders(point, m_aitv.DefencePointRadius);
			if (missing > 0)
			{
				float pointNeed = (float)missing / m_aitv.DefendersWantedPerPoint;
				float priority = pointNeed * (1 + Mathf.Max(0, point.DefenceWeight));
				if (priority > bestPriority)
				{
					bestPriority = priority;
					needyPoint = point;
					need = pointNeed;
				}
			}
		}
		return needyPoint;
	}
}
