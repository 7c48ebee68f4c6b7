/*
 * SamuraiBattleUnit subtype that adds nothing; all behaviour comes from SamuraiBattleUnit.
 */
using UnityEngine;
public class MusashiBattleUnit : SamuraiBattleUnit
{
	public MusashiBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost)
		: base(id, definition, battleField, side, buildCost)
	{
	}
}
