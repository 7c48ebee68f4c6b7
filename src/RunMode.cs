/// <summary>
/// None is 0, the default; Mobile, Steam and XBLA follow as 1 to 3.
/// </summary>
public enum RunMode
{
	None,
	Mobile,
	Steam,
	XBLA
}
