/// <summary>
/// Orders a unit, by id, to move forward.
/// </summary>
public class UnitMoveCommand : Command
{
    private readonly int m_unitID;

    public UnitMoveCommand(int unitID)
    {
        m_unitID = unitID;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        BattleUnit battleUnit = GetBattleUnit(gameFlowController, m_unitID);
        // Dead units and units whose definition cannot move are left alone, as is a missing unit.
        if ((battleUnit != null) && battleUnit.IsAlive && battleUnit.Definition.CanMove)
        {
            battleUnit.Go();
        }
        // Returns true in every case, so the flow never waits on this command.
        return true;
    }
}
