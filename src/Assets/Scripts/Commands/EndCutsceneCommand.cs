/// <summary>
/// Ends the current cutscene (also the command a skipped cutscene jumps to).
/// </summary>
public class EndCutsceneCommand : Command
{
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        if (gameFlowController.InCutscene)
        {
            gameFlowController.EndCutscene();
        }
        return true;
    }
}
