/// <summary>
/// The troop that guards a general, placed in the cell in front of his building.
/// </summary>
public enum BodyguardType
{
	None,
	Samurai
}
