/// <summary>
/// Base class for the commands listed by a GameFlowDescription and run in order by the GameFlowController.
/// </summary>
public abstract class Command
{
    /// <summary>
    /// Executes the command. Called every update while the command is the current one, with the game time
    /// (in seconds) elapsed since the last update. Returns true when the command is done and the controller can
    /// move on to the next one.
    /// </summary>
    public abstract bool Execute(GameFlowController gameFlowController, float deltaTime);

    /// <summary>
    /// The battle unit with the given id (or GameFlowController.LastCreatedUnitIndicator), or null if there is
    /// no such unit or it is not a battle unit.
    /// </summary>
    protected static BattleUnit GetBattleUnit(GameFlowController gameFlowController, int unitID)
    {
        return gameFlowController.GetUnit(unitID) as BattleUnit;
    }
}
