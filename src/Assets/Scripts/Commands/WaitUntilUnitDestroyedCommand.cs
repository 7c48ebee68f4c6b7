/// <summary>
/// Holds the flow until the unit with the given id is dead or gone from the battle field.
/// </summary>
public class WaitUntilUnitDestroyedCommand : Command
{
    private readonly int m_unitID;

    public WaitUntilUnitDestroyedCommand(int unitID)
    {
        m_unitID = unitID;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        Unit unit = gameFlowController.GetUnit(m_unitID);
        return (unit == null) || unit.Destroyed || !unit.IsAlive;
    }
}
