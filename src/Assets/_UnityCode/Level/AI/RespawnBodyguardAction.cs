/// <summary>
/// Puts a new bodyguard in front of the AI's general once the one it had has fallen.
/// </summary>
public class RespawnBodyguardAction : AIAction
{
	/// <summary>
	/// Gets the fallen bodyguard replaced: scoring is positive only once the general's cell is
	/// empty and an own-side bodyguard was seen there on an earlier scoring. ExecuteAction then
	/// deploys a new one into that cell if command power allows. The flag below is set only by
	/// CalculateScore and never cleared, so scoring must run while the first bodyguard stands.
	/// </summary>
	private bool m_hadBodyguard;

	public RespawnBodyguardAction(AIDirector director, AITuningValues aitv)
		: base(director, aitv, AIActionType.RespawnBodyguard)
	{
	}

	public override float CalculateScore()
	{
		GeneralBattleUnit general = m_director.General;
		if (general == null || !general.IsAlive || general.BattleCell == null)
		{
			return 0.0f;
		}

		BattleUnit guard = general.BattleCell.VisibleBattleUnit;
		if (guard != null && guard.Type == UnitType.SamuraiBodyguard && guard.Side == m_director.Side)
		{
			// Only a general that had a bodyguard gets one back
			m_hadBodyguard = true;
			return 0.0f;
		}
		// A cell held by any other unit, of either side, also scores nothing.
		if (!m_hadBodyguard || guard != null)
		{
			return 0.0f;
		}
		return m_aitv.RespawnBodyguardScore * (m_director.GeneralUnderAttack ? m_aitv.RespawnBodyguardGeneralUnderAttackFactor : 1.0f);
	}

	public override Status ExecuteAction()
	{
		GeneralBattleUnit general = m_director.General;
		if (general == null || !general.IsAlive || general.BattleCell == null)
		{
			return Status.Failed;
		}
		if (!CanAfford)
		{
			return Status.InsufficientCommandPower;
		}
		// The bodyguard goes into the general's own battle cell; a null from the deploy is
		// reported as NoSpawnLocation.
		return m_director.TryDeployBattleUnit(UnitType.SamuraiBodyguard, general.BattleCell) != null ? Status.Success : Status.NoSpawnLocation;
	}

	public override AIActionType NextActionType(Status status, out bool needsImmediateReevaluation)
	{
		return ActionForShortage(status, AIActionType.None, out needsImmediateReevaluation);
	}

	/// <summary>
	/// True if the bodyguard needs no command, or command power will be available soon.
	/// </summary>
	private bool CanAfford
	{
		get { return BattleUnit.HasSkill(UnitType.SamuraiBodyguard, SkillType.NoCommand) || CommandPowerAvailableSoon > 0; }
	}
}
