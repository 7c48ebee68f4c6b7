using System.Collections.Generic;

/// <summary>
/// Plants a warbanner beside one of the AI's resource buildings whenever it has none and can produce one.
/// </summary>
public class DeployWarbannerAction : AICosmeticAction
{
	private const float RetryDelay = 1.0f;  // counted down by the director's cosmetic updates

	public DeployWarbannerAction(AIDirector director)
		: base(director)
	{
	}

	public override void ExecuteAction()
	{
		TimeToNextExecution = RetryDelay;
		if (m_director.HasWarbanner
			|| m_director.BuildingsRestrictAvailableUnits && m_director.GetBuildingWhichProducesUnit(UnitType.Warbanner) == null
			|| !BattleUnit.HasSkill(UnitType.Warbanner, SkillType.NoCommand) && m_director.CommandPowerAvailable <= 0)
		{
			return;
		}

		List<BuildingUnit> resourceBuildings = new List<BuildingUnit>();
		foreach (BuildingUnit buildingUnit in m_director.BuildingsDeployed)
		{
			if (buildingUnit.ResourceProduced != ResourceType.None && buildingUnit.IsAlive)
			{
				resourceBuildings.Add(buildingUnit);
			}
		}
		if (resourceBuildings.Count == 0)
		{
			return;
		}

		BuildingUnit flagBuilding = resourceBuildings[Level.GameStateRandom(0, resourceBuildings.Count)];
		foreach (GridCell cell in flagBuilding.Cell.GetAdjacentCells())
		{
			if (cell != null && m_director.TryDeployBattleUnit(UnitType.Warbanner, cell) != null)
			{
				return;
			}
		}
	}
}
