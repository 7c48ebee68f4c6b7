using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sends an attack wave: deploys the attacking patterns waiting on the bar, each from an attack point
/// (or the front of the camp on a line of its own), and marches them on the enemy.
/// </summary>
public class AttackAction : AIAction
{
	public AttackAction(AIDirector director, AITuningValues aitv)
		: base(director, aitv, AIActionType.Attack)
	{
	}

	#region Accessors

	/// <summary>
	/// The command power missing for the last wave that could not be sent.
	/// </summary>
	public int NumUnitsNeedingDisband
	{
		get;
		private set;
	}

	/// <summary>
	/// The number of patterns in the next wave; never more than the bar holds.
	/// </summary>
	private int WaveSize
	{
		get { return Mathf.Min(m_director.CurrentAttackWaveCount, m_director.MaxAttackingPatterns); }
	}

	#endregion

	#region public methods

	/// <summary>
	/// Worth the full score once the bar holds a whole wave and the command power to deploy it is free or held by
	/// units that may be disbanded, a part of it for a part of either; held back for a while after a reactive defence.
	/// </summary>
	public override float CalculateScore()
	{
		List<Pattern> wave = NextWave();
		if (wave.Count == 0)
		{
			return 0.0f;
		}
		int commandPowerNeeded = CommandPowerNeeded(wave);
		float readiness = (float)wave.Count / WaveSize;
		float affordability = commandPowerNeeded == 0 ? 1.0f : Mathf.Clamp01((float)(CommandPowerAvailableSoon + m_director.GetNumDisbandableUnits()) / commandPowerNeeded);
		float score = m_aitv.AttackScore * readiness * affordability;
		if (m_director.RecentlyDefended)
		{
			score *= m_aitv.AttackRecentlyDefendedFactor;
		}
		return score;
	}

	public override Status ExecuteAction()
	{
		List<Pattern> wave = NextWave();
		if (wave.Count == 0 || wave.Count < WaveSize)
		{
			return Status.NoPatternAvailable;
		}

		int commandPowerNeeded = CommandPowerNeeded(wave);
		int commandPowerAvailable = CommandPowerAvailableSoon;
		if (commandPowerNeeded > commandPowerAvailable)
		{
			NumUnitsNeedingDisband = commandPowerNeeded - commandPowerAvailable;
			return Status.InsufficientCommandPower;
		}
		NumUnitsNeedingDisband = 0;

		bool deployed = false;
		List<GridCell> usedPoints = new List<GridCell>();
		foreach (Pattern pattern in wave)
		{
			GridCell attackPoint = ChooseAttackPoint(usedPoints);
			IEnumerable<GridCell> spawnCells;
			if (attackPoint != null)
			{
				usedPoints.Add(attackPoint);
				spawnCells = m_director.GetSpawnLocationsForTarget(attackPoint, m_aitv.SpawnSearchDepth, true, true, false, false);
			}
			else
			{
				spawnCells = m_director.GetSpawnRangeForLine(Level.GameStateRandom(0, LineCount), m_aitv.SpawnSearchDepth, true, false, false);
			}

			if (DeployPattern(pattern, spawnCells, false) != 0)
			{
				m_director.RemoveAttackingPattern(pattern);
				deployed = true;
			}
		}
		return deployed ? Status.Success : Status.NoSpawnLocation;
	}

	/// <summary>
	/// A wave short of patterns makes one first; a wave short of command power frees it by disbanding, if there are
	/// units enough to disband: else nothing, and the director picks the size of another wave.
	/// </summary>
	public override AIActionType NextActionType(Status status, out bool needsImmediateReevaluation)
	{
		if (status == Status.InsufficientCommandPower && m_director.GetNumDisbandableUnits() < NumUnitsNeedingDisband)
		{
			needsImmediateReevaluation = false;
			return AIActionType.None;
		}
		return ActionForShortage(status, AIActionType.CreateAttackingPattern, out needsImmediateReevaluation);
	}

	#endregion

	#region private methods

	/// <summary>
	/// The patterns of the next wave: the oldest on the bar, as many as the wave takes and the bar holds.
	/// </summary>
	private List<Pattern> NextWave()
	{
		Pattern[] patterns = m_director.AvailableAttackingPatterns;
		List<Pattern> wave = new List<Pattern>();
		for (int index = 0; index < WaveSize && index < patterns.Length; index++)
		{
			wave.Add(patterns[index]);
		}
		return wave;
	}

	/// <summary>
	/// Picks an attack point at random by the points' weights, preferring one not used by this wave yet.
	/// </summary>
	private GridCell ChooseAttackPoint(List<GridCell> usedPoints)
	{
		List<GridCell> attackPoints = m_director.AttackPoints;
		if (attackPoints.Count == 0)
		{
			return null;
		}

		List<GridCell> candidates = new List<GridCell>();
		foreach (GridCell point in attackPoints)
		{
			if (!usedPoints.Contains(point))
			{
				candidates.Add(point);
			}
		}
		if (candidates.Count == 0)
		{
			candidates.AddRange(attackPoints);
		}

		int totalWeight = 0;
		foreach (GridCell point in candidates)
		{
			totalWeight += 1 + Mathf.Max(0, point.AttackWeight);
		}
		int roll = Level.GameStateRandom(0, totalWeight);
		foreach (GridCell point in candidates)
		{
			roll -= 1 + Mathf.Max(0, point.AttackWeight);
			if (roll < 0)
			{
				return point;
			}
		}
		return candidates[candidates.Count - 1];
	}

	#endregion
}
