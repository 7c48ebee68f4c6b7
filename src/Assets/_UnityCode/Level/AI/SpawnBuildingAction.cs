/// <summary>
/// Builds the building of the AI's next free building slot, in the slots' priority order.
/// </summary>
public class SpawnBuildingAction : AIAction
{
	public SpawnBuildingAction(AIDirector director, AITuningValues aitv)
		: base(director, aitv, AIActionType.SpawnBuilding)
	{
	}

	/// <summary>
	/// Worth the more the more slots are empty; nothing without a headquarters to build from.
	/// </summary>
	public override float CalculateScore()
	{
		if (!m_director.HasPendingBuilds || m_director.HeadQuarters == null || m_director.GetNextPendingBuildingSlot() == null)
		{
			return 0.0f;
		}
		return m_aitv.SpawnBuildingScore * (m_director.MaxBuildings - m_director.BuildingsDeployed.Count) / m_director.MaxBuildings;
	}

	public override Status ExecuteAction()
	{
		AIBuildingSlot buildingSlot = m_director.GetNextPendingBuildingSlot();
		if (buildingSlot == null || !m_director.TryDeployBuilding(buildingSlot))
		{
			return Status.Failed;
		}
		return Status.Success;
	}
}
