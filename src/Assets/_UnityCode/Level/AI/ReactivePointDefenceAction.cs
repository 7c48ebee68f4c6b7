using UnityEngine;

/// <summary>
/// Answers enemies closing on one of the AI's defence points by putting defenders in their way.
/// </summary>
public class ReactivePointDefenceAction : AIAction
{
	private readonly GridCell m_point;

	public ReactivePointDefenceAction(AIDirector director, AITuningValues aitv, GridCell point)
		: base(director, aitv, AIActionType.ReactivePointDefence)
	{
		m_point = point;
	}

	/// <summary>
	/// Worth the more the more enemies close on the point (the closer, the more) and the fewer defend it,
	/// times the point's weight.
	/// </summary>
	public override float CalculateScore()
	{
		float threat = Threat - CountDefenders(m_point, m_aitv.DefencePointRadius);
		return threat <= 0.0f ? 0.0f : m_aitv.ReactiveDefenceScore * threat * (1 + Mathf.Max(0, m_point.DefenceWeight));
	}

	public override Status ExecuteAction()
	{
		return ExecuteAction(true);
	}

	/// <summary>
	/// Holds the point with a defensive pattern; the first of the defences chosen together may take an
	/// attacking pattern when the bar holds no defensive one.
	/// </summary>
	public Status ExecuteAction(bool isPrimaryDefence)
	{
		return DefendCell(m_point, true, isPrimaryDefence);
	}

	public override AIActionType NextActionType(Status status, out bool needsImmediateReevaluation)
	{
		return ActionForShortage(status, AIActionType.CreateDefensivePattern, out needsImmediateReevaluation);
	}

	/// <summary>
	/// Each enemy on the point's line or the lines beside it, between the point and the given range in front
	/// of it, counts from 1 (at the point) down towards 0 (at the range).
	/// </summary>
	private float Threat
	{
		get
		{
			int range = Mathf.Max(1, m_aitv.ReactiveDefenceRange);
			float threat = 0.0f;
			foreach (Unit unit in Level.TheLevel.BattleField.Units)
			{
				BattleUnit enemy = unit as BattleUnit;
				if (enemy == null || enemy.Side == m_director.Side || !enemy.IsAlive || !enemy.IsVisible || enemy.Cell == null || Mathf.Abs(enemy.Cell.Y - m_point.Y) > 1)
				{
					continue;
				}
				int distance = m_director.Side == Side.Right ? m_point.X - enemy.Cell.X : enemy.Cell.X - m_point.X;
				if (distance >= -1 && distance <= range)
				{
					threat += (float)(range + 1 - Mathf.Max(0, distance)) / (range + 1);
				}
			}
			return threat;
		}
	}
}
