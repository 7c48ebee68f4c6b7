/// <summary>
/// Applies a power to a unit, by id, for the power's normal duration; PowerType.None ends its active power.
/// </summary>
public class ApplyPowerCommand : Command
{
    private readonly int m_unitID;
    private readonly PowerType m_powerType;

    public ApplyPowerCommand(int unitID, PowerType powerType)
    {
        m_unitID = unitID;
        m_powerType = powerType;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        Unit unit = gameFlowController.GetUnit(m_unitID);
        if (unit != null)
        {
            unit.ApplyPower(m_powerType, true, 0);
        }
        return true;
    }
}
