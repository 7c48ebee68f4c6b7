/*
 * Battle unit whose atoms are KatanaAtom instances, created through the CreateAtom override.
 */
using UnityEngine;
public class SamuraiBattleUnit : BattleUnit
{
	public SamuraiBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost)
		: base(id, definition, battleField, side, buildCost)
	{
	}
	protected override Atom CreateAtom(BattleUnit battleUnit, int id)
	{
		return new KatanaAtom(battleUnit, id);
	}
}
