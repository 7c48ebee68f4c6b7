/*
 * Tracks a goal of killing a set number of enemy battle units by subscribing to the level's
 * unit-killed event. That handler counts down the remaining total, and the progress fraction and
 * message are derived from the count. Destroy unsubscribes the handler before the base cleanup.
 */
using UnityEngine;

public class KillBattleUnitsVictoryCondition : VictoryCondition
{
    readonly Level m_level;

    readonly int m_battleUnitCountToKillTotal;
    int m_battleUnitCountToKillRemaining;

    public KillBattleUnitsVictoryCondition(Side side, int battleUnitCount, Level level, UILabel backgroundLabel)
        : base(side, backgroundLabel, 0)
    {
        m_battleUnitCountToKillTotal = battleUnitCount;
        m_battleUnitCountToKillRemaining = battleUnitCount;

        m_level = level;
        CreateIconLabel(ManagedTextureID.objective_right_AnyUnit);

        level.OnUnitKilled += OnUnitKilled;
    }

    public override float FractionComplete
    {
        // With a total of 5 and 2 remaining, the result is 1 - 2/5 = 0.6.
        get { return 1.0f - (float)m_battleUnitCountToKillRemaining / (float)m_battleUnitCountToKillTotal; }
    }

    public override string ProgressMessage
    {
        get { return m_battleUnitCountToKillRemaining.ToString(); }
    }

	/// <summary>
	/// Once the count reaches zero, returns the position of the last battle unit in the player's
	/// kill list. Until then it returns Vector3.zero.
	/// </summary>
	public override Vector3 FocalPoint
	{
		get
		{
			Unit focalUnit = null;
			foreach(Unit unit in m_level.UnitsKilledByPlayer)
			{
				if(unit is BattleUnit)
				{
					focalUnit = unit;
				}
			}
			Vector3 result = m_battleUnitCountToKillRemaining == 0 && focalUnit != null ? focalUnit.Position : Vector3.zero;
            Debug.Log("KillBattleUnitsVictoryCondition::FocalPoint = " + result);
			return result;
        }
    }

    public override void Destroy()
    {
        m_level.OnUnitKilled -= OnUnitKilled;
        base.Destroy();
    }

    /// <summary>
    /// Kills are ignored while the condition is disabled and when the dead unit is on this
    /// condition's own side. The count never drops below zero, and the handler returns true in
    /// every case.
    /// </summary>
    bool OnUnitKilled(UnitType unitType, Side side)
    {
        if (!Enabled)
        {
            return true;
        }

        if (m_side != side && m_battleUnitCountToKillRemaining > 0 && Unit.IsBattleUnit(unitType))
        {
            m_battleUnitCountToKillRemaining--;
        }

        return true;
    }
}
