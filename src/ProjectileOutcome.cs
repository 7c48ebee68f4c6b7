/// <summary>
/// Outcomes valued 0 to 5; None is last, so default value is Miss.
/// </summary>
public enum ProjectileOutcome
{
	Miss,
	Deflect,
	HitArmour,
	Kill,
	HitBuilding,
	None
}
