/*
 * Reports the condition won while a living battle unit of the side stands in the named cell,
 * looking the cell up by name on every query rather than following events. Progress is all or
 * nothing.
 */
using UnityEngine;

/// <summary>
/// Won while a battle unit of the side stands in a named cell of the battle field (a hex tag or a spawn point).
/// </summary>
public class OccupyCellVictoryCondition : VictoryCondition
{
    private readonly Level m_level;
    private readonly string m_cellName;

    public OccupyCellVictoryCondition(Side side, string cellName, Level level, UILabel backgroundLabel)
        : base(side, backgroundLabel, 0)
    {
        m_cellName = cellName;
        m_level = level;
    }

    public override float FractionComplete
    {
        get { return IsOccupied ? 1.0f : 0.0f; }
    }

    public override string ProgressMessage
    {
        // One cell to hold: "0" still needed once it is occupied, "1" otherwise.
        get { return IsOccupied ? "0" : "1"; }
    }

    public override Vector3 FocalPoint
    {
        get
        {
            GridCell cell = Cell;
            return cell != null ? cell.WorldPosition : Vector3.zero;
        }
    }

    private GridCell Cell
    {
        get { return m_level.BattleField.GetGridCell(m_cellName); }
    }

    private bool IsOccupied
    {
        get
        {
            GridCell cell = Cell;
            // A disabled condition, or a name that finds no cell, never counts as occupied.
            if (!Enabled || cell == null)
            {
                return false;
            }
            // Either occupant slot counts, but only if that unit's own cell is this one.
            return IsOccupier(cell.VisibleBattleUnit, cell) || IsOccupier(cell.InvisibleBattleUnit, cell);
        }
    }

    private bool IsOccupier(BattleUnit battleUnit, GridCell cell)
    {
        return battleUnit != null && battleUnit.Side == m_side && battleUnit.Cell == cell && battleUnit.IsAlive;
    }
}
