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
		return m_aitv.CreateAttackingPatternScore * FreeShare(m_director.AvailableAttackingPatterns.Length, m_director.MaxAttackingPatterns);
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
