/// <summary>
/// Battle unit whose atom troops are warbanners.
/// </summary>
public class WarbannerBattleUnit : BattleUnit
{
	public WarbannerBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost) : base (id, definition, battleField, side, buildCost)
	{ }

	/// <summary>
	/// The only change from BattleUnit is the atom type created here.
	/// </summary>
	protected override Atom CreateAtom(BattleUnit battleUnit, int id)
	{
		return new WarbannerAtom(battleUnit, id);
	}
}
