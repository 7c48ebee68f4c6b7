/// <summary>
/// A cell of a building shape where the paths to the building's neighbours are anchored: they join it from fixed
/// directions instead of running to the building's origin cell.
/// </summary>
public class SpecialPathCell
{
	public SpecialPathCell(GridCell.Direction[] cellFromBuilding, GridCell.Direction[] anchorDirections)
	{
		SpecialCellFromBuilding = cellFromBuilding;
		SpecialCellAnchorDirections = anchorDirections;
	}

	// The way from the building's origin cell to the special cell
	public readonly GridCell.Direction[] SpecialCellFromBuilding;

	// The directions from which paths join the special cell
	public readonly GridCell.Direction[] SpecialCellAnchorDirections;
}
