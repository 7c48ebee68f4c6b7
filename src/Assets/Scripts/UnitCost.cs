/// <summary>
/// Cost in up to two resources, each a type and an amount; Zero is all defaults.
/// </summary>
public struct UnitCost
{
	public static readonly UnitCost Zero;

	public ResourceType ResourceType1;
	public int ResourceAmount1;
	public ResourceType ResourceType2;
	public int ResourceAmount2;
}
