using UnityEngine;

/// <summary>
/// Puts a new battle unit on the battle field, in the cell of a spawn point or hex tag. The flow waits until the
/// unit could be placed: until the unit to follow (if any) has left the spawn cell and the cell is free.
/// </summary>
public class SpawnBattleUnitCommand : Command
{
    private readonly UnitType m_unitType;
    private readonly Side m_side;
    private readonly int m_unitID;
    private readonly string m_spawnPointName;
    private readonly bool m_startMoving;
    private readonly int m_atomCount;
    private readonly int m_followUnitID;
    private readonly bool m_cheer;

    public SpawnBattleUnitCommand(UnitType unitType, Side side, int unitID, string spawnPointName)
        : this(unitType, side, unitID, spawnPointName, false, 0, -1)
    {
    }

    public SpawnBattleUnitCommand(UnitType unitType, Side side, int unitID, string spawnPointName, bool startMoving)
        : this(unitType, side, unitID, spawnPointName, startMoving, 0, -1)
    {
    }

    public SpawnBattleUnitCommand(UnitType unitType, Side side, int unitID, string spawnPointName, bool startMoving, int atomCount)
        : this(unitType, side, unitID, spawnPointName, startMoving, atomCount, -1)
    {
    }

    public SpawnBattleUnitCommand(UnitType unitType, Side side, int unitID, string spawnPointName, bool startMoving, bool cheer)
        : this(unitType, side, unitID, spawnPointName, startMoving, 0, -1)
    {
        m_cheer = cheer;
    }

    /// <summary>
    /// unitID: id of the new unit (-1 for the next free id); atomCount: 0 for the unit's full strength;
    /// followUnitID: the unit that must have moved out of the spawn cell before this one is placed there.
    /// </summary>
    public SpawnBattleUnitCommand(UnitType unitType, Side side, int unitID, string spawnPointName, bool startMoving, int atomCount, int followUnitID)
    {
        m_unitType = unitType;
        m_side = side;
        m_unitID = unitID;
        m_spawnPointName = spawnPointName;
        m_startMoving = startMoving;
        m_atomCount = atomCount;
        m_followUnitID = followUnitID;
        m_cheer = true;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        BattleField battleField = gameFlowController.BattleField;
        GridCell cell = battleField.GetGridCell(m_spawnPointName);
        if (cell == null)
        {
            Debug.LogError("SpawnBattleUnitCommand: no spawn point or hex tag named '" + m_spawnPointName + "'");
            return true;
        }

        if (m_followUnitID != m_unitID)
        {
            Unit unitToFollow = battleField.GetUnit(m_followUnitID);
            if ((unitToFollow != null) && unitToFollow.IsAlive && (unitToFollow.Cell == cell))
            {
                return false;
            }
        }

        if (!CellIsFree(cell, m_side, battleField.CellWidth))
        {
            return false; // Cell still taken: try again next update
        }

        // The flow places its units wherever it says, whatever the player may place
        BattleUnit battleUnit = battleField.TryPlaceBattleUnit(m_unitType, m_unitID, cell, m_side, UnitCost.Zero, false, false, m_cheer);
        if (battleUnit == null)
        {
            return true;
        }

        if (m_atomCount > 0)
        {
            battleUnit.SetAtomCount(m_atomCount);
        }
        if (m_startMoving && battleUnit.Definition.CanMove)
        {
            battleUnit.Go();
        }
        else
        {
            battleUnit.Stop();
        }
        return true;
    }

    // A cell is free when no unit of the battle field stands in it, nor has half entered it
    private static bool CellIsFree(GridCell cell, Side side, float cellWidth)
    {
        BattleUnit visibleUnit = cell.VisibleBattleUnit;
        if ((visibleUnit != null) && ((visibleUnit.Cell == cell) || (visibleUnit.CellOffset < 0.5f * cellWidth)))
        {
            return false;
        }
        BattleUnit invisibleUnit = cell.InvisibleBattleUnit;
        return (invisibleUnit == null) || (invisibleUnit.Side != side) || ((invisibleUnit.Cell != cell) && (invisibleUnit.CellOffset >= 0.5f * cellWidth));
    }
}
