/// <summary>
/// Earth is 0 and so the default; None is 1.
/// </summary>
public enum SurfaceType
{
	Earth,
	None
}
