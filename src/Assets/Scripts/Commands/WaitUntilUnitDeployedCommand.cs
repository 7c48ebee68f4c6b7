using System.Collections.Generic;

/// <summary>
/// Holds the flow until the player deploys a new unit or building of the given type.
/// </summary>
public class WaitUntilUnitDeployedCommand : WaitUntilNewUnitCommand
{
    private readonly UnitType m_unitType;

    public WaitUntilUnitDeployedCommand(UnitType unitType)
    {
        m_unitType = unitType;
    }

    protected override List<Unit> Units(GameFlowController gameFlowController)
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
