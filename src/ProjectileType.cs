/// <summary>
/// None is 0, the default; seven projectile kinds follow as 1 to 7.
/// </summary>
public enum ProjectileType
{
	None,
	Arrow,
	Bullet,
	Cannonball,
	FireArrow,
	Torch,
	Shuriken,
	CrimsonFeathersArrow
}
