/// <summary>
/// Holds the flow until the player loses another unit.
/// </summary>
public class WaitUntilAttritionIncreaseCommand : Command
{
    private int m_lossesBefore = -1;

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        int losses = Level.TheLevel.UnitLossesCountPlayer1;
        if (m_lossesBefore < 0)
        {
            m_lossesBefore = losses;
            return false;
        }
        if (losses > m_lossesBefore)
        {
            m_lossesBefore = -1;
            return true;
        }
        return false;
    }
}
