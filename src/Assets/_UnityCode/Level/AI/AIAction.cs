using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An action the AIDirector scores on each of its turns and executes when chosen.
/// An action that could not finish names another action that would let it (NextActionType).
/// </summary>
public abstract class AIAction
{
	public enum Status
	{
		Success,
		Failed,
		NoPatternAvailable,
		InsufficientCommandPower,
		NoSpawnLocation
	}

	protected const int LineCount = 5;  // the lines of the battlefield

	protected readonly AIDirector m_director;
	protected readonly AITuningValues m_aitv;

	private int m_lastDecisionTime;

	protected AIAction(AIDirector director, AITuningValues aitv, AIActionType type)
	{
		m_director = director;
		m_aitv = aitv;
		Type = type;
	}

	#region Accessors

	public AIActionType Type
	{
		get;
		private set;
	}

	/// <summary>
	/// True once the action has succeeded at least once.
	/// </summary>
	public bool Executed
	{
		get;
		private set;
	}

	/// <summary>
	/// The director's decision count when the action last succeeded.
	/// </summary>
	public int LastDecisionTime
	{
		get { return m_lastDecisionTime; }
		set
		{
			m_lastDecisionTime = value;
			Executed = true;
		}
	}

	protected float SecondsSinceExecuted
	{
		get { return Executed ? (m_director.CurrentDecisionTime - LastDecisionTime) * m_director.TurnTime : float.MaxValue; }
	}

	#endregion

	#region public methods

	public abstract float CalculateScore();

	public abstract Status ExecuteAction();

	/// <summary>
	/// The action to run after this one returned the given status; None if there is nothing to do.
	/// </summary>
	/// <param name="needsImmediateReevaluation">Set if this action should be executed again once the other succeeded.</param>
	public virtual AIActionType NextActionType(Status status, out bool needsImmediateReevaluation)
	{
		needsImmediateReevaluation = false;
		return AIActionType.None;
	}

	#endregion

	#region protected methods

	/// <summary>
	/// The command power the units of the patterns use.
	/// </summary>
	protected static int CommandPowerNeeded(IEnumerable<Pattern> patterns)
	{
		int needed = 0;
		foreach (Pattern pattern in patterns)
		{
			foreach (UnitType unitType in pattern.Units)
			{
				if (!BattleUnit.HasSkill(unitType, SkillType.NoCommand))
				{
					needed++;
				}
			}
		}
		return needed;
	}

	/// <summary>
	/// The command power available now plus the power held by units already leaving the field.
	/// </summary>
	protected int CommandPowerAvailableSoon
	{
		get
		{
			int available = m_director.CommandPowerAvailable;
			foreach (BattleUnit battleUnit in m_director.UnitsOnField)
			{
				if (battleUnit.IsDisbanding && !battleUnit.HasSkill(SkillType.NoCommand))
				{
					available++;
				}
			}
			return available;
		}
	}

	/// <summary>
	/// Deploys the units of the pattern in its order, each in the first of the cells that takes it.
	/// </summary>
	/// <returns>The number of units deployed.</returns>
	/// <param name="hold">Keep the units where they are deployed instead of marching.</param>
	protected int DeployPattern(Pattern pattern, IEnumerable<GridCell> cells, bool hold)
	{
		int deployed = 0;
		if (cells == null)
		{
			return deployed;
		}

		IEnumerator<GridCell> cell = cells.GetEnumerator();
		foreach (UnitType unitType in pattern.Units)
		{
			while (cell.MoveNext())
			{
				BattleUnit battleUnit = m_director.TryDeployBattleUnit(unitType, cell.Current);
				if (battleUnit != null)
				{
					if (hold)
					{
						battleUnit.Stop();
					}
					deployed++;
					break;
				}
			}
		}
		return deployed;
	}

	/// <summary>
	/// The number of own units holding the ground around the cell.
	/// </summary>
	protected int CountDefenders(GridCell cell, int radius)
	{
		int defenders = 0;
		foreach (BattleUnit battleUnit in m_director.UnitsOnField)
		{
			if (battleUnit.IsAlive && !battleUnit.IsDisbanding && battleUnit.Cell != null
				&& Mathf.Abs(battleUnit.Cell.Y - cell.Y) <= 1 && Mathf.Abs(battleUnit.Cell.X - cell.X) <= radius)
			{
				defenders++;
			}
		}
		return defenders;
	}

	/// <summary>
	/// Deploys the next defending pattern of the bar on and behind the target cell and its adjacent lines.
	/// </summary>
	/// <param name="hold">Keep the defenders there instead of marching.</param>
	/// <param name="allowAttackingPattern">Use an attacking pattern when the bar holds no defensive one.</param>
	protected Status DefendCell(GridCell targetCell, bool hold, bool allowAttackingPattern)
	{
		Pattern[] defensivePatterns = m_director.AvailableDefensivePatterns;
		Pattern[] attackingPatterns = m_director.AvailableAttackingPatterns;
		Pattern pattern = defensivePatterns.Length != 0 ? defensivePatterns[0]
			: allowAttackingPattern && attackingPatterns.Length != 0 ? attackingPatterns[0] : null;
		if (pattern == null)
		{
			return Status.NoPatternAvailable;
		}
		if (CommandPowerNeeded(new Pattern[] { pattern }) > CommandPowerAvailableSoon)
		{
			return Status.InsufficientCommandPower;
		}

		GridCell[] spawnCells = m_director.GetSpawnLocationsForTarget(targetCell, m_aitv.SpawnSearchDepth, true, true, true, false);
		if (DeployPattern(pattern, spawnCells, hold) == 0)
		{
			return Status.NoSpawnLocation;
		}
		if (pattern.AttackingType != AttackingPatternType.None)
		{
			m_director.RemoveAttackingPattern(pattern);
		}
		else
		{
			m_director.RemoveDefensivePattern(pattern);
		}
		return Status.Success;
	}

	/// <summary>
	/// The action that makes up for what an action lacked: a pattern (made by the given action), or command power.
	/// The action that lacked it is worth executing again once it is there.
	/// </summary>
	protected static AIActionType ActionForShortage(Status status, AIActionType createPatternAction, out bool needsImmediateReevaluation)
	{
		AIActionType nextActionType = status == Status.NoPatternAvailable ? createPatternAction
			: status == Status.InsufficientCommandPower ? AIActionType.DisbandUnit : AIActionType.None;
		needsImmediateReevaluation = nextActionType != AIActionType.None;
		return nextActionType;
	}

	/// <summary>
	/// The share of a bar of the given size still free, from 0 to 1.
	/// </summary>
	protected static float FreeShare(int used, int size)
	{
		return size <= 0 ? 0.0f : Mathf.Clamp01((float)(size - used) / size);
	}

	#endregion
}
