public enum OriginType
{
	BottomLeft,
	TopLeft,
	BottomRight,
	TopRight
}
