using System.Collections.Generic;

/// <summary>
/// Holds the flow until the player deploys a new unit or building of the given type.
/// </summary>
public class WaitUntilUnitDeployedCommand : Command
{
    private readonly UnitType m_unitType;
    private List<Unit> m_unitsDeployedBefore;

    public WaitUntilUnitDeployedCommand(UnitType unitType)
    {
        m_unitType = unitType;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        if (m_unitsDeployedBefore == null)
        {
            m_unitsDeployedBefore = DeployedUnits();
            return false;
        }

        foreach (Unit unit in DeployedUnits())
        {
            if (!m_unitsDeployedBefore.Contains(unit))
            {
                m_unitsDeployedBefore = null;
                return true;
            }
        }
        return false;
    }

    private List<Unit> DeployedUnits()
    {
        List<Unit> units = new List<Unit>();
        foreach (Unit unit in Level.TheLevel.PlayerDeployedUnits)
        {
            if (unit.Type == m_unitType)
            {
                units.Add(unit);
            }
        }
        return units;
    }
}
