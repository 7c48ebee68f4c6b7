/// <summary>
/// Holds the flow until a unit of the given type has finished building in the player's units bar.
/// </summary>
public class WaitUntilUnitBuiltCommand : Command
{
    private readonly UnitType m_unitType;

    public WaitUntilUnitBuiltCommand(UnitType unitType)
    {
        m_unitType = unitType;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        return Level.TheLevel.UnitsBarContainsUnitType(m_unitType, true);
    }
}
