using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle field's grid of hexagonal cells: a component of the battle scene's "HexGrid" object.
/// The cells are pointy topped. A row (cell index Y) runs along the world X axis (cell index X, growing to the
/// right, the left side's forward direction), the rows are stacked along the world Z axis from the bottom row 0,
/// and the odd rows are shifted half a cell to the left (-X). The grid lies in the plane Y = position.y and
/// the object's position is the centre of cell (0, 0).
/// </summary>
public class HexGrid : MonoBehaviour
{
	// The battle field always has five rows (camp limits, spawn boundaries and the AI count on it)
	private const int CellCountY = 5;

	// sin(60): the distance between two rows, in cell widths
	private const float RowSpacing = 0.8660254f;

	// Distance between the centres of two neighbouring cells. A battle unit is half a cell wide.
	public float CellWidth = 1.448684f;

	public int CellCountX = 24;

	private GridCell[,] m_cells;

	// The cells that SetAllowUnitPlacement closed, to open them again
	private readonly List<GridCell> m_cellsClosedToPlacement = new List<GridCell>();

	/// <summary>
	/// Radius of the arc that a walking unit follows when it turns from one row into the next:
	/// the distance between two rows.
	/// </summary>
	public float CellRadius
	{
		get { return RowSpacing * CellWidth; }
	}

	private GridCell[,] Cells
	{
		get
		{
			if (m_cells == null)
			{
				m_cells = new GridCell[CellCountX, CellCountY];
				for (int y = 0; y < CellCountY; y++)
				{
					for (int x = 0; x < CellCountX; x++)
					{
						m_cells[x, y] = new GridCell(this, x, y);
					}
				}
			}
			return m_cells;
		}
	}

	/// <summary>
	/// Moves the cell position (x, y) to its neighbour in the given direction. The position may lie outside the grid.
	/// </summary>
	public static void MoveInDirection(GridCell.Direction direction, ref int x, ref int y)
	{
		// a cell of an even row has its diagonal neighbours at x and x + 1, a cell of an odd row at x - 1 and x
		bool oddRow = (y & 1) != 0;
		switch (direction)
		{
		case GridCell.Direction.E:
			x++;
			break;
		case GridCell.Direction.W:
			x--;
			break;
		case GridCell.Direction.NE:
		case GridCell.Direction.SE:
			x += oddRow ? 0 : 1;
			y += (direction == GridCell.Direction.NE) ? 1 : -1;
			break;
		case GridCell.Direction.NW:
		case GridCell.Direction.SW:
			x -= oddRow ? 1 : 0;
			y += (direction == GridCell.Direction.NW) ? 1 : -1;
			break;
		}
	}

	/// <summary>
	/// The direction (0 to 5, see GridCell.Direction) from a cell to its neighbour, or -1 if they are not neighbours.
	/// </summary>
	public static int GetCellDirection(GridCell fromCell, GridCell toCell)
	{
		for (GridCell.Direction direction = GridCell.Direction.E; direction < GridCell.Direction.Count; direction++)
		{
			int x = fromCell.X;
			int y = fromCell.Y;
			MoveInDirection(direction, ref x, ref y);
			if (x == toCell.X && y == toCell.Y)
			{
				return (int)direction;
			}
		}
		return -1;
	}

	public GridCell GetCell(int x, int y)
	{
		if (x < 0 || y < 0 || x >= CellCountX || y >= CellCountY)
		{
			return null;
		}
		return Cells[x, y];
	}

	public Vector3 GetCellCentreInWorldSpace(int x, int y)
	{
		float offsetX = ((y & 1) != 0) ? -0.5f : 0f;
		return transform.position + new Vector3((x + offsetX) * CellWidth, 0f, y * RowSpacing * CellWidth);
	}

	/// <summary>
	/// The position of the cell that holds a world position, whether or not it lies inside the grid.
	/// </summary>
	public void GetContainingCellPosition(Vector3 worldPosition, out int x, out int y)
	{
		Vector3 local = worldPosition - transform.position;
		// axial coordinates: q along the row, r along the rows' north east axis
		float r = local.z / (RowSpacing * CellWidth);
		float q = local.x / CellWidth - 0.5f * r;
		float s = -q - r;
		int roundedQ = Mathf.RoundToInt(q);
		int roundedR = Mathf.RoundToInt(r);
		int roundedS = Mathf.RoundToInt(s);
		float errorQ = Mathf.Abs(roundedQ - q);
		float errorR = Mathf.Abs(roundedR - r);
		float errorS = Mathf.Abs(roundedS - s);
		// the three rounded coordinates must add up to 0: recompute the one that was rounded the most
		if (errorQ > errorR && errorQ > errorS)
		{
			roundedQ = -roundedR - roundedS;
		}
		else if (errorR > errorS)
		{
			roundedR = -roundedQ - roundedS;
		}
		y = roundedR;
		x = roundedQ + ((roundedR + (roundedR & 1)) >> 1);
	}

	/// <summary>
	/// The position of the cell under a screen position (in pixels, as the input events give them).
	/// </summary>
	public void GetContainingCellPosition(Vector2 screenPosition, out int x, out int y)
	{
		GetContainingCellPosition(Level.TheLevel.WorldPositionOnGround(screenPosition), out x, out y);
	}

	public GridCell GetContainingCell(Vector3 worldPosition)
	{
		int x;
		int y;
		GetContainingCellPosition(worldPosition, out x, out y);
		return GetCell(x, y);
	}

	public GridCell GetContainingCell(Vector2 screenPosition)
	{
		return GetContainingCell(Level.TheLevel.WorldPositionOnGround(screenPosition));
	}

	/// <summary>
	/// The cells that a building shape covers from the cell under its position. Cells outside the grid are
	/// left out, or with includeOutsideGrid made as cells that no grid holds.
	/// </summary>
	public List<GridCell> GetCells(BuildingShape shape, bool includeOutsideGrid)
	{
		int originX;
		int originY;
		GetContainingCellPosition(shape.Position, out originX, out originY);
		return GetCells(shape, originX, originY, includeOutsideGrid);
	}

	public List<GridCell> GetCells(BuildingShape shape)
	{
		return GetCells(shape, false);
	}

	/// <summary>
	/// Whether a building of the given type lies next to the shape, as it stands on the grid.
	/// </summary>
	public bool IsShapeAdjacentTo(BuildingShape shape, UnitType buildingType, bool allowOrphaned, bool allowBeingPackedUp, int ignoredUnitID)
	{
		return IsAdjacentTo(GetCells(shape), buildingType, allowOrphaned, allowBeingPackedUp, ignoredUnitID);
	}

	/// <summary>
	/// Whether a building of the given type lies next to the shape placed at originCell, a cell that may lie
	/// outside the grid (a building reticule dragged over the edge).
	/// </summary>
	public bool IsShapeAdjacentToEvenIfOutsideGrid(GridCell originCell, BuildingShape shape, UnitType buildingType, bool allowOrphaned, bool allowBeingPackedUp, int ignoredUnitID)
	{
		return IsAdjacentTo(GetCells(shape, originCell.X, originCell.Y, true), buildingType, allowOrphaned, allowBeingPackedUp, ignoredUnitID);
	}

	/// <summary>
	/// The shortest walk from startCell to endCell through the cells of two building shapes, both ends included.
	/// </summary>
	public GridCell[] GetBestPathInShapes(GridCell startCell, GridCell endCell, BuildingShape startShape, BuildingShape endShape)
	{
		List<GridCell> allowed = GetCells(startShape);
		allowed.AddRange(GetCells(endShape));
		allowed.Add(endCell);
		Dictionary<GridCell, GridCell> cameFrom = new Dictionary<GridCell, GridCell>();
		Queue<GridCell> open = new Queue<GridCell>();
		cameFrom[startCell] = null;
		open.Enqueue(startCell);
		while (open.Count > 0 && !cameFrom.ContainsKey(endCell))
		{
			GridCell cell = open.Dequeue();
			foreach (GridCell next in cell.GetAdjacentCells())
			{
				if (next != null && allowed.Contains(next) && !cameFrom.ContainsKey(next))
				{
					cameFrom[next] = cell;
					open.Enqueue(next);
				}
			}
		}
		if (!cameFrom.ContainsKey(endCell))
		{
			return new GridCell[] { startCell, endCell };
		}
		List<GridCell> path = new List<GridCell>();
		for (GridCell cell = endCell; cell != null; cell = cameFrom[cell])
		{
			path.Insert(0, cell);
		}
		return path.ToArray();
	}

	/// <summary>
	/// Finds a way for a battle unit of the given side from one cell to another, stepping only forwards
	/// (forward, up-forward or down-forward, as battle units walk) around clutter and buildings.
	/// Returns the first cell to step into, or null if there is no way.
	/// </summary>
	public GridCell FindPath(Side side, int fromX, int fromY, int toX, int toY, bool preferGoingUp, bool moveAroundEnemyBuildings)
	{
		GridCell start = GetCell(fromX, fromY);
		GridCell goal = GetCell(toX, toY);
		if (start == null || goal == null || start == goal)
		{
			return null;
		}
		GridCell.Direction forward = (side == Side.Right) ? GridCell.Direction.W : GridCell.Direction.E;
		GridCell.Direction up = (side == Side.Right) ? GridCell.Direction.NW : GridCell.Direction.NE;
		GridCell.Direction down = (side == Side.Right) ? GridCell.Direction.SW : GridCell.Direction.SE;
		GridCell.Direction[] steps = preferGoingUp ? new[] { forward, up, down } : new[] { forward, down, up };
		// breadth first, remembering for each cell reached the first step taken from the start
		Dictionary<GridCell, GridCell> firstSteps = new Dictionary<GridCell, GridCell>();
		Queue<GridCell> open = new Queue<GridCell>();
		open.Enqueue(start);
		while (open.Count > 0)
		{
			GridCell cell = open.Dequeue();
			foreach (GridCell.Direction step in steps)
			{
				GridCell next = cell.GetCell(step);
				if (next == null || next == start || firstSteps.ContainsKey(next))
				{
					continue;
				}
				BuildingUnit building = next.MainBuilding;
				bool blocked = next.Clutter != null || (building != null && (building.Side == side || moveAroundEnemyBuildings));
				if (blocked && next != goal)
				{
					continue;
				}
				GridCell firstStep = (cell == start) ? next : firstSteps[cell];
				if (next == goal)
				{
					return firstStep;
				}
				firstSteps[next] = firstStep;
				open.Enqueue(next);
			}
		}
		return null;
	}

	/// <summary>
	/// Closes every cell to the placement of units (a tutorial then opens the cells it indicates), or opens again
	/// the cells it closed. Cells that were closed already (a general's cells) stay as they are.
	/// </summary>
	public void SetAllowUnitPlacement(bool allow)
	{
		if (allow)
		{
			foreach (GridCell cell in m_cellsClosedToPlacement)
			{
				cell.CanPlaceUnit = true;
			}
			m_cellsClosedToPlacement.Clear();
			return;
		}
		foreach (GridCell cell in Cells)
		{
			if (cell.CanPlaceUnit)
			{
				cell.CanPlaceUnit = false;
				m_cellsClosedToPlacement.Add(cell);
			}
		}
	}

	// The cells of a shape whose origin cell is at (originX, originY); see GetCells(BuildingShape, bool)
	private List<GridCell> GetCells(BuildingShape shape, int originX, int originY, bool includeOutsideGrid)
	{
		List<GridCell> cells = new List<GridCell>();
		foreach (GridCell.Direction[] path in shape.ComponentsDirections)
		{
			int x = originX;
			int y = originY;
			foreach (GridCell.Direction direction in path)
			{
				MoveInDirection(direction, ref x, ref y);
			}
			GridCell cell = GetCell(x, y);
			if (cell == null && includeOutsideGrid)
			{
				cell = new GridCell(this, x, y);
			}
			if (cell != null)
			{
				cells.Add(cell);
			}
		}
		return cells;
	}

	private bool IsAdjacentTo(List<GridCell> cells, UnitType buildingType, bool allowOrphaned, bool allowBeingPackedUp, int ignoredUnitID)
	{
		foreach (GridCell cell in cells)
		{
			foreach (GridCell neighbour in cell.GetAdjacentCells())
			{
				if (neighbour == null || cells.Contains(neighbour))
				{
					continue;
				}
				BuildingUnit building = neighbour.BuildingUnit;
				if (building != null && building.Type == buildingType && building.ID != ignoredUnitID && building.IsAlive &&
					(allowOrphaned || !building.IsOrphaned) && (allowBeingPackedUp || !building.IsBeingPackedUp))
				{
					return true;
				}
			}
		}
		return false;
	}
}
