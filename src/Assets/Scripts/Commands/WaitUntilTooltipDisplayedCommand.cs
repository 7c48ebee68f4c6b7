/// <summary>
/// Holds the flow until the tooltip is open (the controller runs this command even while the game is paused).
/// </summary>
public class WaitUntilTooltipDisplayedCommand : Command
{
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        return Level.TheLevel.Tooltip.Enabled;
    }
}
