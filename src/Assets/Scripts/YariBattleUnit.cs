/*
 * Yari battle unit built from YariAtoms whose spear-wall skill reacts to nearby enemies while the
 * unit idles in WaitMove.
 */
using UnityEngine;

public class YariBattleUnit : BattleUnit
{
	private const int SpearWallMaximumEnemyDetectionDistance = 5;

	public YariBattleUnit(int id, BattleUnitDefinition definition, BattleField battleField, Side side, UnitCost buildCost) : base (id, definition, battleField, side, buildCost)
	{ }

	protected override Atom CreateAtom(BattleUnit battleUnit, int id)
	{
		return new YariAtom(battleUnit, id);
	}

	// Spear Wall skills (to detect enemies nearby, so that we can trigger the delay attack animation)
	protected override State UpdateWaitMove(float deltaTime)
	{
		State newState = base.UpdateWaitMove(deltaTime);

		// Checked once every 30 time-step frames, staggered by ID: unit 47 checks when the frame
		// index mod 30 is 17.
		if (newState == State.WaitMove && (ID % 30 == (Level.TimeStepFrameIndex % 30)) && IsIdle && HasSkill(SkillType.SpearWall))
		{
			// Get spearwall state
			bool enemyInDetectionDistance = false;
			BattleFieldObject closestObject = m_battleField.GetClosestVisibleObject(this, Side == Side.Left ? GridCell.Direction.Right : GridCell.Direction.Left);
			if (closestObject != null && closestObject.Side == EnemySide)
			{
				// Distance counts grid columns only; an enemy up to 5 columns away triggers the
				// stance.
				float distanceDelta = Mathf.Abs(closestObject.Cell.X - Cell.X);
				if (distanceDelta <= SpearWallMaximumEnemyDetectionDistance)
				{
					enemyInDetectionDistance = true;
				}
			}

			if (enemyInDetectionDistance)
			{
				for (int i = 0; i < AtomCount; ++i)
				{
					var atom = Atoms[i];
					if (atom.HealthState == HealthState.Healthy)
					{
						// Healthy atoms hold position and atoms in frontline slots also form the
						// spear wall; with no enemy near, the else branch calls Wait instead.
						atom.ExecuteOrders(Orders.Standoff | (BattleUnit.IsFrontlineSlotIndex(atom.SlotIndex) ? Orders.Spearwall : Orders.None));
					}
				}
			}
			else
			{
				Wait();
			}
		}
		return newState;
	}
}
