/// <summary>
/// Starts a cutscene: the game UI is hidden and, if the player has watched it before, a skip button lets them
/// jump to the matching EndCutsceneCommand.
/// </summary>
public class StartCutsceneCommand : Command
{
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        gameFlowController.StartCutscene();
        return true;
    }
}
