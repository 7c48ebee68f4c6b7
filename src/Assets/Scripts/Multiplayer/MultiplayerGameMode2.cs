/*
 * Gives both sides new unit and power buttons in repeating cycles, and shows each cycle's progress
 * on the buttons it added. Each update first works out the current cycle length from the gameplay
 * timer. Then the unit countdown and the power countdown each tick down by the frame time. When a
 * countdown runs out, the buttons from the last cycle are set to full and a new batch is drawn for
 * each side. Draws come from per-side copies of the spawn pools and are not replaced, so every
 * configured type appears once before any repeats. MultiplayerModeStart resets the countdowns and
 * pools so that the first update spawns at once.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#endregion

/// <summary>
/// Units and powers spawn on a regular interval, the spawn delay moves from its start to its end value over the course of the level.
/// </summary>
public class MultiplayerGameMode2 : MultiplayerGameMode
{
	#region Public

	/// <summary>
	/// Units drawn for each side each time the unit countdown runs out; with 2, each side gets two
	/// unit buttons per cycle.
	/// </summary>
	public int UnitSpawnSize;
	public int PowerSpawnSize;
	public float UnitSpawnFrequencyStart;
	public float UnitSpawnFrequencyEnd;
	/// <summary>
	/// Gameplay seconds over which the unit delay moves from its start value to its end value; zero
	/// or less means the end value is used from the start.
	/// </summary>
	public float UnitSpawnFrequencyPeriod;
	public float PowerSpawnFrequencyStart;
	public float PowerSpawnFrequencyEnd;
	public float PowerSpawnFrequencyPeriod;
	public float GeneralSustainTime;
	public List<UnitType> InitialUnitsInUnitsBar;
	public List<PowerType> InitialPowersInUnitsBar;
	public List<UnitType> UnitSpawnPool;
	public List<PowerType> PowerSpawnPool;

	#endregion

	#region Private

	/// <summary>
	/// Full length of the current unit cycle, recomputed every update; the countdown below is reset
	/// to it and divided by it for progress.
	/// </summary>
	private float m_unitSpawnDelay;
	private float m_powerSpawnDelay;
	private float m_currentPowerSpawnDelay;
	private float m_currentUnitSpawnDelay;
	/// <summary>
	/// Buttons added in the current cycle, each paired with its side, so their progress can be
	/// driven until the next cycle begins.
	/// </summary>
	private readonly List<KeyValuePair<Side, UnitPowerButton>> m_spawnedUnits;
	private readonly List<KeyValuePair<Side, UnitPowerButton>> m_spawnedPowers;
	/// <summary>
	/// Remaining draws for each side; index 0 is the left side and index 1 the right.
	/// </summary>
	private readonly List<UnitType>[] m_workingUnitSpawnPools;
	private readonly List<PowerType>[] m_workingPowerSpawnPools;

	#endregion

	#region Constructors

	/// <summary>
	/// Start and end values are equal and the periods are left at zero, so by default the delays
	/// stay fixed at 20 s for units and 15 s for powers.
	/// </summary>
	public MultiplayerGameMode2()
	{
		UnitSpawnSize = 1;
		PowerSpawnSize = 1;
		UnitSpawnFrequencyStart = 20;
		UnitSpawnFrequencyEnd = 20;
		PowerSpawnFrequencyStart = 15;
		PowerSpawnFrequencyEnd = 15;
		GeneralSustainTime = 10;

		InitialUnitsInUnitsBar = new List<UnitType> { UnitType.Archer, UnitType.Samurai };
		InitialPowersInUnitsBar = new List<PowerType> { PowerType.RainOfSteel, PowerType.Reinforce };
		UnitSpawnPool = new List<UnitType> { UnitType.Archer, UnitType.Samurai, UnitType.Yari, UnitType.Cavalry };
		PowerSpawnPool = new List<PowerType> { PowerType.RainOfSteel, PowerType.Reinforce, PowerType.SlayThemAll, PowerType.Sustain };

		m_spawnedUnits = new List<KeyValuePair<Side, UnitPowerButton>>();
		m_spawnedPowers = new List<KeyValuePair<Side, UnitPowerButton>>();
		m_workingUnitSpawnPools = new List<UnitType>[Enum.GetValues(typeof(PlayerID)).Length];
		m_workingPowerSpawnPools = new List<PowerType>[Enum.GetValues(typeof(PlayerID)).Length];
	}

	#endregion

	#region MultiplayerGameMode implementation

	/// <summary>
	/// Copies the pools so removing drawn types never changes the configured lists; zeroed
	/// countdowns make the first update spawn for both sides.
	/// </summary>
	public override void MultiplayerModeStart()
	{
		m_currentUnitSpawnDelay = 0;
		m_currentPowerSpawnDelay = 0;
		m_workingUnitSpawnPools[0] = new List<UnitType>(UnitSpawnPool);
		m_workingUnitSpawnPools[1] = new List<UnitType>(UnitSpawnPool);
		m_workingPowerSpawnPools[0] = new List<PowerType>(PowerSpawnPool);
		m_workingPowerSpawnPools[1] = new List<PowerType>(PowerSpawnPool);
	}

	public override void MultiplayerModeUpdate()
	{
		// Runs first so any spawn this frame resets its countdown to the delay for the current
		// timer.
		UpdateSpawnFrequency();
		UpdateUnits();
		UpdatePowers();
	}

	private void UpdateSpawnFrequency()
	{
		float currentUnitPeriod = Mathf.Max(0, UnitSpawnFrequencyPeriod - Level.TheLevel.GameplayTimer);
		// Example: start 20, end 10, period 100, timer 25 gives a remaining period of 75, t = 0.25
		// and a delay of 17.5; from timer 100 on, t is 1 and the delay is 10.
		m_unitSpawnDelay = UnitSpawnFrequencyPeriod > 0 ? Mathf.Lerp(UnitSpawnFrequencyStart, UnitSpawnFrequencyEnd, 1 - currentUnitPeriod / UnitSpawnFrequencyPeriod) : UnitSpawnFrequencyEnd;
		float currentPowerPeriod = Mathf.Max(0, PowerSpawnFrequencyPeriod - Level.TheLevel.GameplayTimer);
		m_powerSpawnDelay = PowerSpawnFrequencyPeriod > 0 ? Mathf.Lerp(PowerSpawnFrequencyStart, PowerSpawnFrequencyEnd, 1 - currentPowerPeriod / PowerSpawnFrequencyPeriod) : PowerSpawnFrequencyEnd;
	}

	public override float MultiplayerGeneralSustainTime { get { return GeneralSustainTime; } }

	public override List<UnitType> MultiplayerInitialUnitsInUnitsBar()
	{
		// Returns the field's own list, so a caller that edits it changes this mode's setting.
		return InitialUnitsInUnitsBar;
	}

	public override List<PowerType> MultiplayerInitialPowersInUnitsBar()
	{
		return InitialPowersInUnitsBar;
	}

	private void UpdateUnits()
	{
		m_currentUnitSpawnDelay -= Time.deltaTime;
		if (m_currentUnitSpawnDelay <= 0)
		{
			m_currentUnitSpawnDelay = 0;
			// Buttons from the cycle that just ended are shown as complete before they stop being
			// tracked.
			foreach (var unit in m_spawnedUnits)
			{
				unit.Value.FractionComplete = 1;
				unit.Value.RefreshProgressIndicator();
			}
			m_spawnedUnits.Clear();

			// Left and right alternate, so with a spawn size of 2 the draw order is left, right,
			// left, right.
			for (int i = 0; i < UnitSpawnSize; ++i)
			{
				SpawnNextUnit(Side.Left);
				SpawnNextUnit(Side.Right);
			}
		}

		// Example: delay 20 with 5 s left gives 0.75; straight after a spawn it is 0.
		float elapsedPortion = 1 - m_currentUnitSpawnDelay / m_unitSpawnDelay;
		foreach (var unit in m_spawnedUnits)
		{
			// While a side's bar is disabled its buttons keep their last progress value until that
			// bar is enabled again or the cycle ends.
			if (Level.TheLevel.UnitsMenuBarForSide(unit.Key).Enabled)
			{
				unit.Value.FractionComplete = elapsedPortion;
				unit.Value.RefreshProgressIndicator();
			}
		}
	}

	private void UpdatePowers()
	{
		m_currentPowerSpawnDelay -= Time.deltaTime;
		// Works like the unit cycle, but uses the power delay, power pools and PowerSpawnSize.
		if (m_currentPowerSpawnDelay <= 0)
		{
			m_currentPowerSpawnDelay = 0;
			foreach (var power in m_spawnedPowers)
			{
				power.Value.FractionComplete = 1;
				power.Value.RefreshProgressIndicator();
			}
			m_spawnedPowers.Clear();

			for (int i = 0; i < PowerSpawnSize; i++)
			{
				SpawnNextPower(Side.Left);
				SpawnNextPower(Side.Right);
			}
		}

		float elapsedPortion = 1 - m_currentPowerSpawnDelay / m_powerSpawnDelay;
		foreach (var power in m_spawnedPowers)
		{
			if (Level.TheLevel.UnitsMenuBarForSide(power.Key).Enabled)
			{
				power.Value.FractionComplete = elapsedPortion;
				power.Value.RefreshProgressIndicator();
			}
		}
	}

	private void SpawnNextUnit(Side side)
	{
		// Any side other than Left uses the right-hand slot.
		var workingPool = m_workingUnitSpawnPools[side == Side.Left ? 0 : 1];
		// A missing or used-up pool is refilled from the full list, which starts a new round of
		// draws for that side.
		if (workingPool == null || workingPool.Count == 0)
		{
			workingPool = new List<UnitType>(UnitSpawnPool);
			m_workingUnitSpawnPools[side == Side.Left ? 0 : 1] = workingPool;
		}
		if (workingPool.Count > 0)
		{
			var unitType = workingPool[Level.GameStateRandom(0, workingPool.Count)];
			// The unit button is added with a progress of 0 and the unit type's build cost.
			var unit = Level.TheLevel.UnitsMenuBarForSide(side).AddUnit(unitType, 0, 1, BuildingUnit.GetBuildCost(unitType), false);
			if (unit != null)
			{
				// A null button is not tracked, but the type is still removed from the pool below.
				m_spawnedUnits.Add(new KeyValuePair<Side, UnitPowerButton>(side, unit));
			}
			// Removes one matching entry only, so a type listed twice in the pool can be drawn
			// twice in a round.
			workingPool.Remove(unitType);
			// Restarts the countdown once per draw; if the configured pool is empty, nothing is
			// drawn, the countdown stays at zero and the spawn check runs again on the next frame.
			m_currentUnitSpawnDelay = m_unitSpawnDelay;
		}
	}

	private void SpawnNextPower(Side side)
	{
		var workingPool = m_workingPowerSpawnPools[side == Side.Left ? 0 : 1];
		if (workingPool == null || workingPool.Count == 0)
		{
			workingPool = new List<PowerType>(PowerSpawnPool);
			m_workingPowerSpawnPools[side == Side.Left ? 0 : 1] = workingPool;
		}
		if (workingPool.Count > 0)
		{
			var powerType = workingPool[Level.GameStateRandom(0, workingPool.Count)];
			var unit = Level.TheLevel.UnitsMenuBarForSide(side).AddPower(powerType, 0);
			if (unit != null)
			{
				m_spawnedPowers.Add(new KeyValuePair<Side, UnitPowerButton>(side, unit));
			}
			workingPool.Remove(powerType);
			m_currentPowerSpawnDelay = m_powerSpawnDelay;
		}
	}

	#endregion
}
