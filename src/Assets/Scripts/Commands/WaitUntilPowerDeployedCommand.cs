using System.Collections.Generic;

/// <summary>
/// Holds the flow until the player has applied a power of the given type to one of their units.
/// </summary>
public class WaitUntilPowerDeployedCommand : WaitUntilNewUnitCommand
{
    private readonly PowerType m_powerType;

    public WaitUntilPowerDeployedCommand(PowerType powerType)
    {
        m_powerType = powerType;
    }

    protected override List<Unit> Units(GameFlowController gameFlowController)
    {
        List<Unit> unitsWithPower = new List<Unit>();
        foreach (Unit unit in gameFlowController.BattleField.Units)
        {
            if ((unit.Side == Side.Left) && (unit.ActivePower == m_powerType))
            {
                unitsWithPower.Add(unit);
            }
        }
        return unitsWithPower;
    }
}
