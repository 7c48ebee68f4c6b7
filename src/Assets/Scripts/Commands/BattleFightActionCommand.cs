/// <summary>
/// Forces the outcome of the fights of a battle unit, by id (e.g. it kills whoever it fights).
/// </summary>
public class BattleFightActionCommand : Command
{
    private readonly int m_unitID;
    private readonly BattleAction m_battleAction;

    public BattleFightActionCommand(int unitID, BattleAction battleAction)
    {
        m_unitID = unitID;
        m_battleAction = battleAction;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        BattleUnit battleUnit = GetBattleUnit(gameFlowController, m_unitID);
        if (battleUnit != null)
        {
            battleUnit.ForcedBattleAction = m_battleAction;
        }
        return true;
    }
}
