/// <summary>
/// Holds the flow until the player has collected one more of the pickups a SpawnPopupCommand put down.
/// </summary>
public class WaitUntilPopupCollectedCommand : Command
{
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        SpawnPopupCommand.UpdatePopups();
        return SpawnPopupCommand.TakeCollectedPopup();
    }
}
