/// <summary>
/// An archer battle unit: it differs from BattleUnit only in that each atom it creates is a
/// BowAtom.
/// </summary>
public class ArcherBattleUnit : BattleUnit
{
	public ArcherBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost) : base(id, definition, battleField, side, buildCost)
	{
	}

	protected override Atom CreateAtom(BattleUnit battleUnit, int id)
	{
		return new BowAtom(battleUnit, id);
	}
}
