/*
 * Counts the side's living battle units of a type deployed while the condition is enabled,
 * listening to the level's deploy and destroy events from construction until Destroy unsubscribes.
 * Progress and message both come from that living count against the target.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Won when the side commands a number of troops of a type (any troops for UnitType.None) on the battle field.
/// A veteran counts as a troop of its base type.
/// </summary>
public class CommandTroopsVictoryCondition : VictoryCondition
{
    private readonly Level m_level;
    private readonly UnitType m_unitType;
    private readonly int m_troopCountToCommand;
    private readonly List<Unit> m_troops = new List<Unit>();

    public CommandTroopsVictoryCondition(Side side, UnitType unitType, int troopCount, Level level, UILabel backgroundLabel)
        : base(side, backgroundLabel, 0)
    {
        m_unitType = unitType;
        m_troopCountToCommand = troopCount;
        m_level = level;
        CreateIconLabel(unitType, side);

        level.OnUnitDeployed += OnUnitDeployed;
        level.OnUnitDestroyed += OnUnitDestroyed;
    }

    public override float FractionComplete
    {
        // For example 3 living troops of a target of 5 give 0.6, and 7 of 5 are capped at 1.
        get { return Mathf.Min(1.0f, NumberCommanded / (float)m_troopCountToCommand); }
    }

    public override string ProgressMessage
    {
        // How many troops are still missing: 2 of 5 shows "3", and more than enough shows "0"
        // rather than a negative number.
        get { return Mathf.Max(0, m_troopCountToCommand - NumberCommanded).ToString(); }
    }

    public override Vector3 FocalPoint
    {
        // The most recently deployed troop still in the list, or the origin when there is none.
        get { return m_troops.Count > 0 ? m_troops[m_troops.Count - 1].Position : Vector3.zero; }
    }

    public override void Destroy()
    {
        m_level.OnUnitDeployed -= OnUnitDeployed;
        m_level.OnUnitDestroyed -= OnUnitDestroyed;
        base.Destroy();
    }

    private int NumberCommanded
    {
        get
        {
            int count = 0;
            foreach (Unit troop in m_troops)
            {
                // A troop stays in the list until its destroy event arrives, so only the living
                // ones count here.
                if (troop.IsAlive) ++count;
            }
            return count;
        }
    }

    private bool IsTroopToCommand(Unit unit)
    {
        if (unit.Side != m_side || !Unit.IsBattleUnit(unit.Type))
        {
            return false;
        }
        return m_unitType == UnitType.None || Unit.GetBaseType(unit.Type) == m_unitType;
    }

    private bool OnUnitDeployed(Unit unit)
    {
        // A troop deployed while the condition is disabled is never added, even after the
        // condition is enabled.
        if (Enabled && IsTroopToCommand(unit))
        {
            m_troops.Add(unit);
        }
        return true;
    }

    private bool OnUnitDestroyed(Unit unit)
    {
        m_troops.Remove(unit);
        return true;
    }
}
