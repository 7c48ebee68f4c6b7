/// <summary>
/// None is 0; Near, Medium and Far rise from 1 to 3.
/// </summary>
public enum ProjectileRange
{
	None,
	Near,
	Medium,
	Far
}
