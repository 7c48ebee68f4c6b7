/// <summary>
/// Battle half of a watchtower, linked to a WatchtowerBuildingUnit; the Building setter writes the
/// back-reference into the building. It is never selectable or visible and fights only at range. It
/// can be disbanded only when the base allows it and any linked building can be packed now. Each
/// time step it asks to be destroyed once its building is destroyed, and it runs base behaviour
/// only while the building is alive. Destroying it also destroys a building that is not yet
/// destroyed. ProjectileFired hides the base method and plays a near-range firing sound; AimStarted
/// does nothing.
/// </summary>
public class WatchtowerBattleUnit : BattleUnit
{
	private WatchtowerBuildingUnit m_building;

	public WatchtowerBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost) : base (id, definition, battleField, side, buildCost)
	{ }
	
	public WatchtowerBuildingUnit Building
	{
		get
		{
			return m_building;
		}
		set
		{
			m_building = value;
			if (m_building != null)
			{
				// Set back-reference
				m_building.BattleUnit = this;
			}
		}
	}

	public override bool IsSelectable
	{
		get { return false; }
	}

	public override bool IsVisible
	{
		get { return false; }
	}

	public override bool CanBeDisbanded
	{
		get { return base.CanBeDisbanded && (m_building == null || m_building.CanBePackedNow); }
	}

	protected override bool WantsToFightThisEnemy(Unit enemyUnit, bool contactDistance)
	{
		// watchtower atoms can only fight enemies in range (in which case the enemy will be a catapult)
		return !contactDistance;
	}

	public override UpdateResult TimeStepUpdate(float deltaTime)
	{
		if (Building.Destroyed)
		{
			return UpdateResult.DestroyMe;
		}
		if (Building.IsAlive)
		{
			return base.TimeStepUpdate(deltaTime);
		}
		return UpdateResult.KeepMe;
	}

	public override void Destroy()
	{
		if (!Building.Destroyed)
		{
			BattleField.DestroyUnit(Building);
			Building = null;
		}
		base.Destroy();
	}

	public new void ProjectileFired(ProjectileType projectileType) // project is always released by catapult
	{ 
		m_audioPlayer.TryPlayAudio(AnimationEventType.FireProjectile, SurfaceType.Earth, projectileType, ProjectileRange.Near);
	}

	public new void AimStarted()
	{ }

	protected override Atom CreateAtom(BattleUnit battleUnit, int id)
	{
		return new WatchtowerAtom(battleUnit, id);
	}
}
