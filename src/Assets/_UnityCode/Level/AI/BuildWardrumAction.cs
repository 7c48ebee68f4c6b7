/// <summary>
/// Deploys a wardrum at the front of the camp, on the line where most of the AI's units are, to buff them.
/// </summary>
public class BuildWardrumAction : AIAction
{
	public BuildWardrumAction(AIDirector director, AITuningValues aitv)
		: base(director, aitv, AIActionType.BuildWardrum)
	{
	}

	/// <summary>
	/// Worth the score while the AI has no wardrum, can produce one and has units on the field for it to buff.
	/// </summary>
	public override float CalculateScore()
	{
		if (m_director.HasWardrum || !CanProduceWardrum || BusiestLine() < 0)
		{
			return 0.0f;
		}
		return m_aitv.BuildWardrumScore;
	}

	public override Status ExecuteAction()
	{
		int line = BusiestLine();
		if (m_director.HasWardrum || !CanProduceWardrum || line < 0)
		{
			return Status.Failed;
		}
		if (!BattleUnit.HasSkill(UnitType.Wardrum, SkillType.NoCommand) && CommandPowerAvailableSoon <= 0)
		{
			return Status.InsufficientCommandPower;
		}

		foreach (GridCell cell in m_director.GetSpawnRangeForLine(line, m_aitv.SpawnSearchDepth, false, false, false) ?? new GridCell[0])
		{
			if (m_director.TryDeployBattleUnit(UnitType.Wardrum, cell) != null)
			{
				m_director.HasWardrum = true;
				return Status.Success;
			}
		}
		return Status.NoSpawnLocation;
	}

	private bool CanProduceWardrum
	{
		get { return !m_director.BuildingsRestrictAvailableUnits || m_director.GetBuildingWhichProducesUnit(UnitType.Wardrum) != null; }
	}

	/// <summary>
	/// The line with most of the AI's visible units heading along it; -1 if there are none.
	/// </summary>
	private int BusiestLine()
	{
		int busiestLine = -1;
		int mostUnits = 0;
		for (int line = 0; line < LineCount; line++)
		{
			int units = 0;
			foreach (BattleUnit battleUnit in m_director.GetVisibleUnitsAtHomeInLine(m_director.Side, line))
			{
				units++;
			}
			if (units > mostUnits)
			{
				mostUnits = units;
				busiestLine = line;
			}
		}
		return busiestLine;
	}
}
