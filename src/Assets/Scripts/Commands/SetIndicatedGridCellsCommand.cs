using UnityEngine;

/// <summary>
/// Marks the cells of the given hex tags (or spawn points) with the tutorial cell indicator. By default units can
/// then only be placed in the indicated cells; with restrictUnitPlacement false the cells are only shown.
/// </summary>
public class SetIndicatedGridCellsCommand : Command
{
    private readonly bool m_restrictUnitPlacement;
    private readonly string[] m_tagNames;

    public SetIndicatedGridCellsCommand(string[] tagNames)
        : this(true, tagNames)
    {
    }

    public SetIndicatedGridCellsCommand(bool restrictUnitPlacement, string[] tagNames)
    {
        m_restrictUnitPlacement = restrictUnitPlacement;
        m_tagNames = tagNames;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        gameFlowController.ResetIndicatedGridCells(!m_restrictUnitPlacement);
        foreach (string tagName in m_tagNames)
        {
            GridCell cell = gameFlowController.BattleField.GetGridCell(tagName);
            if (cell == null)
            {
                Debug.LogError("SetIndicatedGridCellsCommand: no hex tag named '" + tagName + "'");
                continue;
            }
            gameFlowController.BattleField.IndicateGridCell(cell);
            if (m_restrictUnitPlacement)
            {
                cell.CanPlaceUnit = true;
            }
        }
        return true;
    }
}
