/// <summary>
/// Holds the flow until the tooltip has been closed.
/// </summary>
public class WaitUntilTooltipClearedCommand : Command
{
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        return !Level.TheLevel.Tooltip.Enabled;
    }
}
