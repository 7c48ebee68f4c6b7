/// <summary>
/// Puts the next attacking pattern on the AI's bar, ready for an attack.
/// </summary>
public class CreateAttackingPatternAction : AIAction
{
	public CreateAttackingPatternAction(AIDirector director, AITuningValues aitv)
		: base(director, aitv, AIActionType.CreateAttackingPattern)
	{
	}

	/// <summary>
	/// Worth most with an empty bar, nothing once the bar is full.
	/// </summary>
	public override float CalculateScore()
	{
		if (m_director.MaxAttackingPatterns <= 0)
		{
			return 0.0f;
		}
		int free = m_director.MaxAttackingPatterns - m_director.AvailableAttackingPatterns.Length;
		return free <= 0 ? 0.0f : m_aitv.CreateAttackingPatternScore * free / m_director.MaxAttackingPatterns;
	}

	public override Status ExecuteAction()
	{
		Pattern pattern = m_director.GetNextAttackingPattern();
		if (pattern == null)
		{
			return Status.Failed;
		}
		m_director.ProduceAttackingPattern(pattern);
		return Status.Success;
	}
}
