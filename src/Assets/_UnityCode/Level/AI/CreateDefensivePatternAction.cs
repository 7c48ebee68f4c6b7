/// <summary>
/// Puts the next defensive pattern on the AI's bar, ready for a defence.
/// </summary>
public class CreateDefensivePatternAction : AIAction
{
	public CreateDefensivePatternAction(AIDirector director, AITuningValues aitv)
		: base(director, aitv, AIActionType.CreateDefensivePattern)
	{
	}

	/// <summary>
	/// Worth most with an empty bar, nothing once the bar is full.
	/// </summary>
	public override float CalculateScore()
	{
		if (m_director.MaxDefensivePatterns <= 0)
		{
			return 0.0f;
		}
		int free = m_director.MaxDefensivePatterns - m_director.AvailableDefensivePatterns.Length;
		return free <= 0 ? 0.0f : m_aitv.CreateDefensivePatternScore * free / m_director.MaxDefensivePatterns;
	}

	public override Status ExecuteAction()
	{
		Pattern pattern = m_director.GetNextDefensivePattern();
		if (pattern == null)
		{
			return Status.Failed;
		}
		m_director.ProduceDefensivePattern(pattern);
		return Status.Success;
	}
}
