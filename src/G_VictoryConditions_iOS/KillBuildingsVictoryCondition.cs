/*
 * Tracks a goal of destroying a set number of enemy buildings by counting them down from the
 * level's unit-killed event. The progress fraction and message come from that count. Destroy
 * unsubscribes the handler before the base cleanup.
 */
using UnityEngine;

public class KillBuildingsVictoryCondition : VictoryCondition
{
    readonly Level m_level;

	readonly int m_buildingCountToKillTotal;
    int m_buildingCountToKillRemaining;

    public KillBuildingsVictoryCondition(Side side, int buildingCount, Level level, UILabel backgroundLabel)
        : base(side, backgroundLabel, 0)
    {
        m_buildingCountToKillTotal = buildingCount;
        m_buildingCountToKillRemaining = buildingCount;

        m_level = level;
        CreateIconLabel(ManagedTextureID.objective_right_AnyBuilding);

        level.OnUnitKilled += OnUnitKilled;
    }

    public override float FractionComplete
	{
        // With 4 buildings in total and 1 remaining, the result is 1 - 1/4 = 0.75.
        get { return 1.0f - (float)m_buildingCountToKillRemaining / (float)m_buildingCountToKillTotal; }
    }

    public override string ProgressMessage
    {
        get { return m_buildingCountToKillRemaining.ToString(); }
    }

	/// <summary>
	/// Uses the last building in the player's kill list, and only once no buildings remain.
	/// Otherwise it returns Vector3.zero.
	/// </summary>
	public override Vector3 FocalPoint
	{
		get
		{
			Unit focalUnit = null;
			foreach(Unit unit in m_level.UnitsKilledByPlayer)
			{
				if(unit is BuildingUnit)
				{
					focalUnit = unit;
				}
			}
			return m_buildingCountToKillRemaining == 0 && focalUnit != null ? focalUnit.Position : Vector3.zero;
		}
	}

	public override void Destroy()
    {
        m_level.OnUnitKilled -= OnUnitKilled;
        base.Destroy();
    }

	/// <summary>
	/// Only enemy buildings count, and only while the condition is enabled. The count stops at
	/// zero, and the handler returns true in every case.
	/// </summary>
	bool OnUnitKilled(UnitType unitType, Side side)
	{
        if (!Enabled)
        {
            return true;
        }

        if (m_side != side && m_buildingCountToKillRemaining > 0 && Unit.IsBuildingUnit(unitType))
        {
            m_buildingCountToKillRemaining--;
        }

        return true;
    }
}
