/*
 * A victory condition met by owning a number of buildings of one type for one side. The
 * constructor subscribes to the level's deploy and destroy events, whose handlers add or remove
 * matching units in m_buildings, and Destroy unsubscribes them. Progress counts only tracked
 * buildings that are not orphaned.
 */
using System.Collections.Generic;
using UnityEngine;

public class HaveBuildingsVictoryCondition : VictoryCondition
{
    private readonly Level m_level;
    private readonly UnitType m_buildingTypeToHave;
    private readonly int m_buildingCountToHave;
    /// <summary>
    /// Filled only while Enabled, so buildings deployed while the condition is disabled are never
    /// added.
    /// </summary>
    private readonly List<BuildingUnit> m_buildings = new List<BuildingUnit>();

    public HaveBuildingsVictoryCondition(Side side, UnitType buildingType, int buildingCount, Level level, UILabel backgroundLabel) : base(side, backgroundLabel, 0)
    {
        m_buildingTypeToHave = buildingType;
        m_buildingCountToHave = buildingCount;
        m_level = level;
        CreateIconLabel(buildingType, side);

        level.OnUnitDeployed += OnUnitDeployed;
        level.OnUnitDestroyed += OnUnitDestroyed;
    }

    public override float FractionComplete
    {
        // Example: 2 counted buildings out of 4 required give 0.5; the value is not clamped.
        get { return NumberComplete / (float)m_buildingCountToHave; }
    }

    public override string ProgressMessage
    {
        // Remaining count as text, for example "2" when 2 of 4 are counted.
        get { return (m_buildingCountToHave - NumberComplete).ToString(); }
    }

    public override Vector3 FocalPoint
    {
        // Gives the position of the last unit of the wanted type in PlayerDeployedUnits, without
        // filtering by side, or Vector3.zero when there is none.
        get
        {
            Unit focalUnit = null;
            foreach (var unit in m_level.PlayerDeployedUnits)
            {
                if (unit.Type == m_buildingTypeToHave)
                {
                    focalUnit = unit;
                }
            }
            return focalUnit != null ? focalUnit.Position : Vector3.zero;
        }
    }

    /// <summary>
    /// Needs to be called to detach the handlers; otherwise the level keeps invoking them on this
    /// object.
    /// </summary>
    public override void Destroy()
    {
        // Remove handlers.
        m_level.OnUnitDeployed -= OnUnitDeployed;
        m_level.OnUnitDestroyed -= OnUnitDestroyed;

        base.Destroy();
    }

    private int NumberComplete
    {
        get {
            var i = 0;
            foreach (var building in m_buildings)
            {
                if (!building.IsOrphaned) ++i;
            }
            return i;
        }
    }

    private bool OnUnitDeployed(Unit unit)
    {
        if (!Enabled)
        {
            return true;
        }

        if (unit.Type == m_buildingTypeToHave && unit.Side == m_side)
        {
            m_buildings.Add(unit as BuildingUnit);
        }
        return true;
    }

    private bool OnUnitDestroyed(Unit unit)
    {
        if (!Enabled)
        {
            return true;
        }

        if (unit.Type == m_buildingTypeToHave && unit.Side == m_side)
        {
            m_buildings.Remove(unit as BuildingUnit);
        }
        return true;
    }
}
