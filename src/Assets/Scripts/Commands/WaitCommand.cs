/// <summary>
/// Waits the given amount of game time before the next command is executed.
/// </summary>
public class WaitCommand : Command
{
    private readonly float m_delay;

    public WaitCommand(float delay)
    {
        m_delay = delay;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        gameFlowController.Wait(m_delay);
        return true;
    }
}
