using System.Collections.Generic;

/// <summary>
/// Holds the flow until the player has applied a power of the given type to one of their units.
/// </summary>
public class WaitUntilPowerDeployedCommand : Command
{
    private readonly PowerType m_powerType;
    private List<Unit> m_unitsWithPowerBefore;

    public WaitUntilPowerDeployedCommand(PowerType powerType)
    {
        m_powerType = powerType;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        List<Unit> unitsWithPower = new List<Unit>();
        foreach (Unit unit in gameFlowController.BattleField.Units)
        {
            if ((unit.Side == Side.Left) && (unit.ActivePower == m_powerType))
            {
                unitsWithPower.Add(unit);
            }
        }

        if (m_unitsWithPowerBefore == null)
        {
            m_unitsWithPowerBefore = unitsWithPower;
            return false;
        }

        foreach (Unit unit in unitsWithPower)
        {
            if (!m_unitsWithPowerBefore.Contains(unit))
            {
                m_unitsWithPowerBefore = null;
                return true;
            }
        }
        m_unitsWithPowerBefore = unitsWithPower;
        return false;
    }
}
