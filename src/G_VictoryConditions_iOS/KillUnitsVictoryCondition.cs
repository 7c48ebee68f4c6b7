/*
 * Tracks a goal of killing a set number of enemy units of one exact UnitType by counting them down
 * from the level's unit-killed event. The progress fraction and message derive from that count.
 * Destroy unsubscribes the handler before the base cleanup.
 */
using UnityEngine;

public class KillUnitsVictoryCondition : VictoryCondition
{
    readonly Level m_level;

	readonly UnitType m_unitTypeToKill;

    readonly int m_unitCountToKillTotal;
    int m_unitsToKillRemaining;

    public KillUnitsVictoryCondition(Side side, UnitType unitType, int unitCount, Level level, UILabel backgroundLabel)
        : base(side, backgroundLabel, 0)
    {
        // The icon is drawn for the opposing side: for a Left condition it shows the Right side's
        // unit, and the reverse.
        CreateIconLabel(unitType, (side == Side.Left) ? Side.Right : Side.Left);

		m_unitTypeToKill = unitType;

        m_unitCountToKillTotal = unitCount;
        m_unitsToKillRemaining = unitCount;

        m_level = level;

        level.OnUnitKilled += OnUnitKilled;
	}

    public override float FractionComplete
    {
        // With 10 units in total and 3 remaining, the result is 1 - 3/10 = 0.7.
        get { return 1.0f - (float)m_unitsToKillRemaining / (float)m_unitCountToKillTotal; }
    }

    public override string ProgressMessage
    {
        get { return m_unitsToKillRemaining.ToString(); }
    }

	/// <summary>
	/// Matches the exact unit type among the player's kills and keeps the last match. It returns
	/// Vector3.zero until the count reaches zero.
	/// </summary>
	public override Vector3 FocalPoint
	{
		get
		{
			Unit focalUnit = null;
			foreach(Unit unit in m_level.UnitsKilledByPlayer)
			{
				if(unit.Type == m_unitTypeToKill)
				{
					focalUnit = unit;
				}
			}
			return m_unitsToKillRemaining == 0 && focalUnit != null ? focalUnit.Position : Vector3.zero;
        }
    }

    public override void Destroy()
    {
        m_level.OnUnitKilled -= OnUnitKilled;
        base.Destroy();
    }

	bool OnUnitKilled(UnitType unitType, Side side)
	{
        if (!Enabled)
        {
            return true;
        }

        // Counts only the exact type on the other side, only while enabled, and never below zero.
        if (unitType == m_unitTypeToKill && side != m_side && m_unitsToKillRemaining > 0)
        {
            m_unitsToKillRemaining--;
        }

        return true;
    }
}
