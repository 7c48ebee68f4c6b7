using UnityEngine;

/// <summary>
/// Marks a battle unit placed in the battle scene, on an object tagged "InitialBattleUnit" standing in the unit's cell.
/// </summary>
public class InitialUnitTemplate : MonoBehaviour
{
	public int ID = -1;
	public UnitType UnitType = UnitType.None;
	public Side Side = Side.Right;
	public int AtomCount = 9;
	public bool Visible = true;
	public bool StartMoving;
	public bool Invulnerable;
	public bool CanBeDisbanded = true;
}
