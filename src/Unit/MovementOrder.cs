/// <summary>
/// Stop is 0 and so the default; Go, Up, Down are 1 to 3.
/// </summary>
public enum MovementOrder
{
	Stop,
	Go,
	Up,
	Down
}
