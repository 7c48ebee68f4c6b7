/// <summary>
/// OK and its alias Placeable are 0; the five failure reasons are 1 to 5.
/// </summary>
public enum PlaceBuildingResultType
{
	OK,
	OutsideGrid,
	OutsideCamp,
	Unconnected,
	NoSpace,
	AdjacentToHate,
	Placeable = OK
}
