/*
 * Battle unit built from CannonAtom instances that tells each atom when a ranged attack begins.
 */
using UnityEngine;
public class CannonBattleUnit : BattleUnit
{
	public CannonBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost)
		: base(id, definition, battleField, side, buildCost)
	{
	}
	protected override Atom CreateAtom(BattleUnit battleUnit, int id)
	{
		return new CannonAtom(battleUnit, id);
	}
	/// <summary>
	/// Each time the state is set to RangedAttack, every atom slot gets RangeAttackStarted before
	/// the base class switches state.
	/// </summary>
	protected override void ChangeState(State newState)
	{
		if (newState == State.RangedAttack)
		{
			for (int i = 0; i < AtomCount; i++)
			{
				((CannonAtom)Atoms[i]).RangeAttackStarted();
			}
		}
		base.ChangeState(newState);
	}
}
