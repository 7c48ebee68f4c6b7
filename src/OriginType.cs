/// <summary>
/// Four corner origins valued 0 to 3; Left equals BottomLeft, Right equals TopRight.
/// </summary>
public enum OriginType
{
	BottomLeft,
	TopLeft,
	BottomRight,
	TopRight,
	Left = BottomLeft,
	Right = TopRight
}
