/// <summary>
/// An action of the AI that changes nothing in its play, run by the director whenever its time has come.
/// </summary>
public abstract class AICosmeticAction
{
	protected readonly AIDirector m_director;

	protected AICosmeticAction(AIDirector director)
	{
		m_director = director;
	}

	/// <summary>
	/// Counted down by the director; the action runs once it reaches zero.
	/// </summary>
	public float TimeToNextExecution
	{
		get;
		set;
	}

	public abstract void ExecuteAction();
}
