/// <summary>
/// Builds the building of the AI's next free building slot, in the slots' priority order.
/// </summary>
public class SpawnBuildingAction : AIAction
{
	private int m_failedAttempts;  // since the last building went up

	public SpawnBuildingAction(AIDirector director, AITuningValues aitv)
		: base(director, aitv, AIActionType.SpawnBuilding)
	{
	}

	/// <summary>
	/// Worth the score while a slot is free and a headquarters stands to build from; a slot that could not be
	/// built (something stands on it) is tried the less eagerly the more often it failed.
	/// </summary>
	public override float CalculateScore()
	{
		if (!m_director.HasPendingBuilds || m_director.HeadQuarters == null || m_director.GetNextPendingBuildingSlot() == null)
		{
			return 0.0f;
		}
		return m_aitv.SpawnBuildingScore / (1 + m_failedAttempts);
	}

	public override Status ExecuteAction()
	{
		AIBuildingSlot buildingSlot = m_director.GetNextPendingBuildingSlot();
		if (buildingSlot == null || !m_director.TryDeployBuilding(buildingSlot))
		{
			m_failedAttempts++;
			return Status.Failed;
		}
		m_failedAttempts = 0;
		return Status.Success;
	}
}
