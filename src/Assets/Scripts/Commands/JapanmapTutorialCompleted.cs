/// <summary>
/// Records in the player's profile that the campaign map tutorial is done, so it is not shown again.
/// </summary>
public class JapanmapTutorialCompleted : Command
{
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        ProfileManager.JapanMapTutorialCompleted();
        return true;
    }
}
