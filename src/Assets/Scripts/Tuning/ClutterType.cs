/// <summary>
/// The kinds of clutter on a battle field; a scene tags each clutter object "&lt;type&gt;Clutter" (e.g. "ForestClutter").
/// </summary>
public enum ClutterType
{
	None,
	Forest,
	Lake,
	PrayerTree,
	Rock,
	HoleInTheGround
}
