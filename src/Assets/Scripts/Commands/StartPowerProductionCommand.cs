/// <summary>
/// Adds a power to the player's units bar that builds itself in the given time.
/// </summary>
public class StartPowerProductionCommand : Command
{
    private readonly PowerType m_powerType;
    private readonly float m_productionTime;

    public StartPowerProductionCommand(PowerType powerType, float productionTime)
    {
        m_powerType = powerType;
        m_productionTime = productionTime;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        Level.TheLevel.StartPowerProduction(m_powerType, 0.0f, true, m_productionTime);
        return true;
    }
}
