/// <summary>
/// Removes the text, bitmaps and indicators that the previous UI commands put on screen.
/// </summary>
public class ClearUICommand : Command
{
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        gameFlowController.ClearUIElements();
        return true;
    }
}
