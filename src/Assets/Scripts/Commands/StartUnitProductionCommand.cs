/// <summary>
/// Adds a unit to the player's units bar that builds itself, free, in the given time.
/// </summary>
public class StartUnitProductionCommand : Command
{
    private readonly UnitType m_unitType;
    private readonly float m_productionTime;

    public StartUnitProductionCommand(UnitType unitType, float productionTime)
    {
        m_unitType = unitType;
        m_productionTime = productionTime;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        Level.TheLevel.StartUnitProduction(m_unitType, 0.0f, UnitCost.Zero, true, m_productionTime);
        return true;
    }
}
