/*
 * YariBattleUnit subtype that adds nothing; all behaviour comes from YariBattleUnit.
 */
using UnityEngine;
public class HeiminsBattleUnit : YariBattleUnit
{
	public HeiminsBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost)
		: base(id, definition, battleField, side, buildCost)
	{
	}
}
