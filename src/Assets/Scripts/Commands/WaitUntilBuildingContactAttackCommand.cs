/// <summary>
/// Holds the flow until a battle unit of the given side is attacking a building in close combat.
/// </summary>
public class WaitUntilBuildingContactAttackCommand : Command
{
    private readonly Side m_side;

    public WaitUntilBuildingContactAttackCommand(Side side)
    {
        m_side = side;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        foreach (Unit unit in gameFlowController.BattleField.Units)
        {
            BattleUnit battleUnit = unit as BattleUnit;
            if ((battleUnit != null) && (battleUnit.Side == m_side) && (battleUnit.CurrentState == BattleUnit.State.ContactBuildingAttack))
            {
                return true;
            }
        }
        return false;
    }
}
