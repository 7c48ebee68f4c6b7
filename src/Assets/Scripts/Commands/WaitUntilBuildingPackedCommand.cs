using System.Collections.Generic;

/// <summary>
/// Holds the flow until the player has packed up one of their buildings (it has been taken off the battle field).
/// </summary>
public class WaitUntilBuildingPackedCommand : Command
{
    private readonly List<BuildingUnit> m_buildingsBeingPacked = new List<BuildingUnit>();

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        foreach (BuildingUnit building in m_buildingsBeingPacked)
        {
            if (building.Destroyed)
            {
                m_buildingsBeingPacked.Clear();
                return true;
            }
        }

        foreach (BuildingUnit building in gameFlowController.BattleField.BuildingUnits)
        {
            if ((building.Side == Side.Left) && building.IsBeingPackedUp && !m_buildingsBeingPacked.Contains(building))
            {
                m_buildingsBeingPacked.Add(building);
            }
        }
        return false;
    }
}
