/// <summary>
/// Holds the flow until the level's victory conditions have been met.
/// </summary>
public class WaitUntilObjectivesCompleteCommand : Command
{
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        bool victory;
        return Level.TheLevel.LevelEnded(out victory) && victory;
    }
}
