/// <summary>
/// None is 0, the default; Gold, Wood, Iron and Honour follow as 1 to 4.
/// </summary>
public enum ResourceType
{
	None,
	Gold,
	Wood,
	Iron,
	Honour
}
