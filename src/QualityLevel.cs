/// <summary>
/// Device tiers 0 to 3, Maximum 4, None 5, so default is Iphone3GS.
/// </summary>
public enum QualityLevel
{
	Iphone3GS,
	Iphone4,
	Iphone4S,
	Iphone5,
	Maximum,
	None
}
