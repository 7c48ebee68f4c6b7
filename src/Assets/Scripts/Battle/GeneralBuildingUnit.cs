/*
 * A building tied to the general that can produce powers only while that general waits in its
 * meditate cell. It is never packable.
 */
using UnityEngine;
public class GeneralBuildingUnit : BuildingUnit
{
	private GeneralBattleUnit m_general;
	public GeneralBattleUnit General
	{
		// Only the building reads General; setting it copies the building's invulnerability to the
		// general.
		private get
		{
			return this.m_general;
		}
		set
		{
			this.m_general = value;
			this.m_general.IsInvulnerable = this.m_invulnerable;
		}
	}
	public override Bounds Bounds
	{
		get
		{
			return base.DefaultBounds;
		}
	}
	public override bool IsSelectable
	{
		get
		{
			// Selectable only in single player, only when the base allows it, and only while the
			// general waits in the meditate cell.
			return !Level.TheLevel.Multiplayer && base.IsSelectable && this.General != null && this.General.WaitingInMeditateCell;
		}
	}
	public GeneralBuildingUnit(int id, UnitType unitType, BattleField battleField, BuildingUnit.TuningParameters parameters, GridCell originCell, Side side, Transform buildingModel, Transform shadowModel, Transform scaffoldModel, Vector3 localPosition, BuildingShape shape, UnitType[,] buildableUnits, UnitCost buildCost, float initialHealth, bool isInitialBuild, bool usesCustomSelectionIndicator, Level level)
		: base(id, unitType, battleField, parameters, originCell, side, buildingModel, shadowModel, scaffoldModel, localPosition, shape, buildableUnits, buildCost, initialHealth, isInitialBuild, usesCustomSelectionIndicator, false, level)
	{
		this.m_canBePackedEver = false;
	}
	public override UpdateResult TimeStepUpdate(float deltaTime)
	{
		// When powers cannot be produced, production is cancelled and this side's unfinished
		// powers are destroyed on every step, before the base update.
		if (!this.CanProducePowers)
		{
			this.CancelProduction();
			Level.TheLevel.DestroyUnfinishedPowers(base.Side);
		}
		return base.TimeStepUpdate(deltaTime);
	}
	public override bool CanProducePowers
	{
		get
		{
			return this.General != null && this.General.WaitingInMeditateCell;
		}
	}
}
