/// <summary>
/// Holds the flow until no unit of the given type is left, neither on the battle field nor (built or being
/// built) in the player's units bar.
/// </summary>
public class WaitUntilUnitDisappearedCommand : Command
{
    private readonly UnitType m_unitType;

    public WaitUntilUnitDisappearedCommand(UnitType unitType)
    {
        m_unitType = unitType;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        return !gameFlowController.BattleField.ContainsUnit(m_unitType) && !Level.TheLevel.UnitsBarContainsUnitType(m_unitType, false);
    }
}
