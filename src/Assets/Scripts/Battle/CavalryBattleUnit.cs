/*
 * Battle unit whose atoms are CavalryAtom instances, created through the CreateAtom override;
 * everything else comes from BattleUnit.
 */
using UnityEngine;
public class CavalryBattleUnit : BattleUnit
{
	public CavalryBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost)
		: base(id, definition, battleField, side, buildCost)
	{
	}
	protected override Atom CreateAtom(BattleUnit battleUnit, int id)
	{
		return new CavalryAtom(battleUnit, id);
	}
}
