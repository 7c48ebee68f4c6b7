/*
 * Runs a spawn-feeding mode in which each side's units bar is given units and powers, drawn at
 * random from configured pools, at timed intervals. Each Update first recomputes the unit and
 * power delays from the gameplay timer. It then counts each countdown down by frame time. When a
 * countdown runs out, the previous batch's buttons are marked complete and a new batch is added to
 * both sides. Each side draws from its own working copy of a pool without replacement, so it sees
 * each pool entry once before the copy is refilled. MultiplayerModeStart seeds those copies, and
 * the spawn methods create them if they are still missing.
 */
using System;
using System.Collections.Generic;

public class MultiplayerGameMode1 : MultiplayerGameMode
{
    public int UnitSpawnSize;
    public int PowerSpawnSize;
    public float UnitSpawnFrequencyStart;
    public float UnitSpawnFrequencyEnd;
    public float UnitSpawnFrequencyPeriod;
    public float PowerSpawnFrequencyStart;
    public float PowerSpawnFrequencyEnd;
    public float PowerSpawnFrequencyPeriod;
    public float GeneralSustainTime;
    public List<UnitType> InitialUnitsInUnitsBar;
    public List<PowerType> InitialPowersInUnitsBar;
    public List<UnitType> UnitSpawnPool;
    public List<PowerType> PowerSpawnPool;

    /// <summary>
    /// Current interval between unit batches in seconds, recomputed on every update by
    /// UpdateSpawnFrequency; the unit countdown is reset to it on each draw.
    /// </summary>
    private float m_unitSpawnDelay;
    private float m_powerSpawnDelay;
    /// <summary>
    /// Countdowns to the next batch. They start at 0, so the first update spawns a batch at once,
    /// and MultiplayerModeStart does not reset them.
    /// </summary>
    private float m_currentPowerSpawnDelay;
    private float m_currentUnitSpawnDelay;

    /// <summary>
    /// Buttons from the latest batch, tagged with their side. Their progress indicators fill while
    /// the next countdown runs, and the lists are cleared when it ends.
    /// </summary>
    private readonly List<KeyValuePair<Side, UnitPowerButton>> m_spawnedUnits;
    private readonly List<KeyValuePair<Side, UnitPowerButton>> m_spawnedPowers;
    /// <summary>
    /// Per-player working copies of the pools, sized by the PlayerID count; the spawn methods index
    /// them 0 for the left side and 1 for the right.
    /// </summary>
    private readonly List<UnitType>[] m_workingUnitSpawnPools;
    private readonly List<PowerType>[] m_workingPowerSpawnPools;

    /// <summary>
    /// Sets tuning defaults. Both frequency periods stay 0, which makes UpdateSpawnFrequency use
    /// the End values directly.
    /// </summary>
    public MultiplayerGameMode1()
    {
        // Defaults
        UnitSpawnSize = 1;
        PowerSpawnSize = 1;
        UnitSpawnFrequencyStart = 20.0f;
        UnitSpawnFrequencyEnd = 20f;
        PowerSpawnFrequencyStart = 15f;
        PowerSpawnFrequencyEnd = 15f;
        GeneralSustainTime = 10f;

        List<UnitType> unitsToStart = new List<UnitType>();
        unitsToStart.Add(UnitType.Archer);
        unitsToStart.Add(UnitType.Samurai);
        InitialUnitsInUnitsBar = unitsToStart;

        List<PowerType> powersToStart = new List<PowerType>();
        powersToStart.Add(PowerType.RainOfSteel);
        powersToStart.Add(PowerType.Reinforce);
        InitialPowersInUnitsBar = powersToStart;

        unitsToStart = new List<UnitType>();
        unitsToStart.Add(UnitType.Archer);
        unitsToStart.Add(UnitType.Samurai);
        unitsToStart.Add(UnitType.Yari);
        unitsToStart.Add(UnitType.Cavalry);
        UnitSpawnPool = unitsToStart;

        powersToStart = new List<PowerType>();
        powersToStart.Add(PowerType.RainOfSteel);
        powersToStart.Add(PowerType.Reinforce);
        powersToStart.Add(PowerType.SlayThemAll);
        powersToStart.Add(PowerType.Sustain);
        PowerSpawnPool = powersToStart;

        m_spawnedUnits = new List<KeyValuePair<Side, UnitPowerButton>>();
        m_spawnedPowers = new List<KeyValuePair<Side, UnitPowerButton>>();
        m_workingUnitSpawnPools = new List<UnitType>[Enum.GetValues(typeof(PlayerID)).Length];
        m_workingPowerSpawnPools = new List<PowerType>[Enum.GetValues(typeof(PlayerID)).Length];
    }

    /// <summary>
    /// Copies the configured pools, so draws shrink the copies and not the configured lists; the
    /// delays zeroed here are overwritten by the next UpdateSpawnFrequency.
    /// </summary>
    public override void MultiplayerModeStart()
    {
        // Set up the spawn pools for the units and powers
        m_unitSpawnDelay = 0f;
        m_powerSpawnDelay = 0f;
        m_workingUnitSpawnPools[(int)PlayerID.PlayerOne] = new List<UnitType>(UnitSpawnPool);
        m_workingUnitSpawnPools[(int)PlayerID.PlayerTwo] = new List<UnitType>(UnitSpawnPool);
        m_workingPowerSpawnPools[(int)PlayerID.PlayerOne] = new List<PowerType>(PowerSpawnPool);
        m_workingPowerSpawnPools[(int)PlayerID.PlayerTwo] = new List<PowerType>(PowerSpawnPool);
    }

    public override void MultiplayerModeUpdate()
    {
        // Delays are recomputed first, so a spawn in this frame resets its countdown to the
        // current interval.
        UpdateSpawnFrequency();
        UpdateUnits();
        UpdatePowers();
    }

    private void UpdateSpawnFrequency()
    {
        // Interpolates from Start to End over the first Period seconds of gameplay, then holds
        // End. For example, Start 20, End 10 and Period 60 at timer 30 give timeRemaining 30, t =
        // 1 - 30/60 = 0.5 and a delay of 15. A Period of 0 or less skips the division and uses
        // End; the power delay below follows the same rule.
        float timeRemaining = Math.Max(0f, UnitSpawnFrequencyPeriod - Level.TheLevel.GameplayTimer);
        m_unitSpawnDelay = UnitSpawnFrequencyPeriod > 0.0f ? UnityEngine.Mathf.Lerp(UnitSpawnFrequencyStart, UnitSpawnFrequencyEnd, 1.0f - timeRemaining / UnitSpawnFrequencyPeriod) : UnitSpawnFrequencyEnd;

        timeRemaining = Math.Max(0f, PowerSpawnFrequencyPeriod - Level.TheLevel.GameplayTimer);
        m_powerSpawnDelay = PowerSpawnFrequencyPeriod > 0.0f ? UnityEngine.Mathf.Lerp(PowerSpawnFrequencyStart, PowerSpawnFrequencyEnd, 1.0f - timeRemaining / PowerSpawnFrequencyPeriod) : PowerSpawnFrequencyEnd;
    }

    public override float MultiplayerGeneralSustainTime
    {
        get { return GeneralSustainTime; }
    }

    public override List<UnitType> MultiplayerInitialUnitsInUnitsBar()
    {
        return InitialUnitsInUnitsBar;
    }

    public override List<PowerType> MultiplayerInitialPowersInUnitsBar()
    {
        return InitialPowersInUnitsBar;
    }

    private void UpdateUnits()
    {
        // The countdown is clamped to 0 before spawning. If no unit is drawn, it stays 0 and
        // spawning is tried again next frame.
        m_currentUnitSpawnDelay -= UnityEngine.Time.deltaTime;
        if (m_currentUnitSpawnDelay <= 0)
        {
            m_currentUnitSpawnDelay = 0;

            // Finishes the previous batch's indicators at 1, even if its bar was disabled while
            // they filled, and then forgets those buttons.
            foreach (KeyValuePair<Side, UnitPowerButton> pair in m_spawnedUnits)
            {
                pair.Value.FractionComplete = 1f;
                pair.Value.RefreshProgressIndicator();
            }
            m_spawnedUnits.Clear();

            // Spawns UnitSpawnSize units per side, alternating left and right; each draw resets
            // the countdown to the same delay.
            for (int spawnCount = 0; spawnCount < UnitSpawnSize; spawnCount++)
            {
                SpawnNextUnit(Side.Left);
                SpawnNextUnit(Side.Right);
            }
        }

        // Progress of the current batch: a delay of 20 with 5 seconds left gives 1 - 5/20 = 0.75,
        // and right after a spawn it is 0.
        float fractionComplete = 1.0f - (m_currentUnitSpawnDelay / m_unitSpawnDelay);
        foreach (KeyValuePair<Side, UnitPowerButton> pair in m_spawnedUnits)
        {
            // Progress is pushed only to buttons whose side's units bar is enabled.
            if (Level.TheLevel.UnitsMenuBarForSide(pair.Key).Enabled)
            {
                pair.Value.FractionComplete = fractionComplete;
                pair.Value.RefreshProgressIndicator();
            }
        }
    }

    /// <summary>
    /// Same countdown, batch and progress cycle as UpdateUnits, using the power fields and
    /// SpawnNextPower.
    /// </summary>
    private void UpdatePowers()
    {
        m_currentPowerSpawnDelay -= UnityEngine.Time.deltaTime;
        if (m_currentPowerSpawnDelay <= 0)
        {
            m_currentPowerSpawnDelay = 0;

            foreach (KeyValuePair<Side, UnitPowerButton> pair in m_spawnedPowers)
            {
                pair.Value.FractionComplete = 1f;
                pair.Value.RefreshProgressIndicator();
            }
            m_spawnedPowers.Clear();

            for (int spawnCount = 0; spawnCount < PowerSpawnSize; spawnCount++)
            {
                SpawnNextPower(Side.Left);
                SpawnNextPower(Side.Right);
            }
        }

        float fractionComplete = 1.0f - (m_currentPowerSpawnDelay / m_powerSpawnDelay);
        foreach (KeyValuePair<Side, UnitPowerButton> pair in m_spawnedPowers)
        {
            if (Level.TheLevel.UnitsMenuBarForSide(pair.Key).Enabled)
            {
                pair.Value.FractionComplete = fractionComplete;
                pair.Value.RefreshProgressIndicator();
            }
        }
    }

    private void SpawnNextUnit(Side side)
    {
        // Left uses working pool 0 and any other side uses pool 1.
        int poolIndex = side == Side.Left ? 0 : 1;
        List<UnitType> workSpawnPool = m_workingUnitSpawnPools[poolIndex];
        // Top up the spawning pool
        if (workSpawnPool == null || workSpawnPool.Count == 0)
        {
            // Refills from the configured pool when this side's copy is missing or used up; if the
            // configured pool is empty too, nothing is drawn.
            workSpawnPool = new List<UnitType>(UnitSpawnPool);
            m_workingUnitSpawnPools[poolIndex] = workSpawnPool;
        }
        // Pick from remaining if still not empty
        if (workSpawnPool.Count > 0)
        {
            // Draws an index with Level.GameStateRandom over the count of remaining entries.
            int randomIndex = Level.GameStateRandom(0, workSpawnPool.Count);
            UnitType addedUnitType = workSpawnPool[ randomIndex ];
            UnitPowerButton addedButton = Level.TheLevel.UnitsMenuBarForSide(side).AddUnit(addedUnitType, 0.0f, 1.0f, BuildingUnit.GetBuildCost(addedUnitType), false, -1);
            // Only buttons the bar actually returned are tracked for progress updates.
            if (addedButton != null)
            {
                m_spawnedUnits.Add(new KeyValuePair<Side, UnitPowerButton>(side, addedButton));
            }
            // The drawn type leaves the copy whether or not the bar returned a button, so a
            // rejected draw still uses up that entry. With duplicates, Remove takes the first
            // equal value, which is the same type.
            workSpawnPool.Remove(addedUnitType);

            m_currentUnitSpawnDelay = m_unitSpawnDelay;
        }
    }

    /// <summary>
    /// Power counterpart of SpawnNextUnit, with the same refill, draw and countdown-reset rules.
    /// </summary>
    private void SpawnNextPower(Side side)
    {
        int poolIndex = side == Side.Left ? 0 : 1;
        List<PowerType> workingSpawnPool = m_workingPowerSpawnPools[poolIndex];
        // Top up the spawning pool
        if (workingSpawnPool == null || workingSpawnPool.Count == 0)
        {
            workingSpawnPool = new List<PowerType>(PowerSpawnPool);
            m_workingPowerSpawnPools[poolIndex] = workingSpawnPool;
        }
        // Pick from remaining if still not empty
        if (workingSpawnPool.Count > 0)
        {
            int randomIndex = Level.GameStateRandom(0, workingSpawnPool.Count);
            PowerType addedPowerType = workingSpawnPool[ randomIndex ];
            UnitPowerButton addedButton = Level.TheLevel.UnitsMenuBarForSide(side).AddPower(addedPowerType, 0.0f);
            if (addedButton != null)
            {
                m_spawnedPowers.Add(new KeyValuePair<Side, UnitPowerButton>(side, addedButton));
            }
            workingSpawnPool.Remove(addedPowerType);

            m_currentPowerSpawnDelay = m_powerSpawnDelay;
        }
    }
}
