/// <summary>
/// Left is 1 and Right is -1; None and Any both equal 0.
/// </summary>
public enum Side
{
	None,
	Left = 1,
	Right = -1,
	Any = 0
}
