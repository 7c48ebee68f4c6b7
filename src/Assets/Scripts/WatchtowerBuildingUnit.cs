/*
 * Building half of a watchtower. It passes true for the base constructor's extra flag, takes its
 * needs relation from the level, and keeps its paired battle unit's range attack in step with its
 * state.
 */
using UnityEngine;

public class WatchtowerBuildingUnit : BuildingUnit
{
	public WatchtowerBuildingUnit(int id, UnitType unitType, BattleField battleField, TuningParameters parameters, GridCell originCell, Side side, Transform buildingModel, Transform shadowModel, Transform scaffoldModel, Vector3 localPosition, BuildingShape shape, UnitType[,] buildableUnits, UnitCost buildCost, float initialHealth, bool isInitialBuild, bool usesCustomSelectionIndicator, Level level)
			: base(id, unitType, battleField, parameters, originCell, side, buildingModel, shadowModel, scaffoldModel, localPosition, shape, buildableUnits, buildCost, initialHealth, isInitialBuild, usesCustomSelectionIndicator, true, level)
	{ }

	public WatchtowerBattleUnit BattleUnit { private get; set; }

	public override UnitType GetNeedsRelation()
	{ 
		return Level.TheLevel.GetDynamicNeedsRelation(this);
	}

	protected override void ChangeState(State newState)
	{
		// Range attack is off only while Orphaned, so BattleUnit must be set before any state
		// change.
		BattleUnit.RangeAttackEnabled = newState != State.Orphaned;
		base.ChangeState(newState);
	}
}
