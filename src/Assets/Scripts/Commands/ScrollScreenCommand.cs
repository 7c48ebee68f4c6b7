/// <summary>
/// Scrolls the camera to the given x position over the given time (the flow goes on meanwhile).
/// </summary>
public class ScrollScreenCommand : Command
{
    private readonly float m_targetPositionX;
    private readonly float m_duration;

    public ScrollScreenCommand(float targetPositionX, float duration)
    {
        m_targetPositionX = targetPositionX;
        m_duration = duration;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        LevelBase.TheLevelBase.StartForcedScrollAction(m_targetPositionX, m_duration);
        return true;
    }
}
