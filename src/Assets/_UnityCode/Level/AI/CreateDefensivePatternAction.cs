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
		return m_aitv.CreateDefensivePatternScore * FreeShare(m_director.AvailableDefensivePatterns.Length, m_director.MaxDefensivePatterns);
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
