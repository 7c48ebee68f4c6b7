/// <summary>
/// Removes the cell indicators and lets units be placed anywhere again.
/// </summary>
public class ClearIndicatedGridCellsCommand : Command
{
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        gameFlowController.ResetIndicatedGridCells(true);
        return true;
    }
}
