using UnityEngine;
using Xunit;

public class GridTests
{
    private static HexGrid MakeGrid()
    {
        GameObject gridObject = new GameObject("HexGrid");
        gridObject.transform.position = new Vector3(-10f, 0f, 2f);
        return gridObject.AddComponent<HexGrid>();
    }

    // Every cell and the ring just outside the grid: a neighbour lies one cell width away in its direction's angle,
    // the containing cell flips exactly half way to it, and the cells, directions and angles agree with it.
    [Fact]
    public void NeighboursDirectionsAndContainingCellsAgree()
    {
        HexGrid grid = MakeGrid();
        for (int y = -1; y <= 5; y++)
        {
            for (int x = -1; x <= grid.CellCountX; x++)
            {
                Vector3 centre = grid.GetCellCentreInWorldSpace(x, y);
                int cx, cy;
                grid.GetContainingCellPosition(centre, out cx, out cy);
                Assert.Equal((x, y), (cx, cy));
                GridCell cell = grid.GetCell(x, y);
                Assert.Equal(x >= 0 && y >= 0 && x < grid.CellCountX && y < 5, cell != null);
                Assert.Same(cell, grid.GetContainingCell(centre));
                for (GridCell.Direction direction = GridCell.Direction.E; direction < GridCell.Direction.Count; direction++)
                {
                    int nx = x, ny = y;
                    HexGrid.MoveInDirection(direction, ref nx, ref ny);
                    Vector3 delta = grid.GetCellCentreInWorldSpace(nx, ny) - centre;
                    Assert.Equal(grid.CellWidth, delta.magnitude, 3);
                    float angle = Mathf.Atan2(delta.z, delta.x) * 180f / Mathf.PI;
                    Assert.Equal(0f, ((angle - 60f * (int)direction) % 360f + 540f) % 360f - 180f, 2);

                    int ix, iy, bx, by;
                    grid.GetContainingCellPosition(centre + 0.49f * delta, out ix, out iy);
                    grid.GetContainingCellPosition(centre + 0.51f * delta, out bx, out by);
                    Assert.Equal((x, y), (ix, iy));
                    Assert.Equal((nx, ny), (bx, by));

                    if (cell != null)
                    {
                        GridCell neighbour = cell.GetCell(direction);
                        Assert.Same(grid.GetCell(nx, ny), neighbour);
                        Assert.Same(neighbour, cell.GetAdjacentCells()[(int)direction]);
                        if (neighbour != null)
                        {
                            Assert.Equal((int)direction, HexGrid.GetCellDirection(cell, neighbour));
                            Assert.Equal(Mathf.RoundToInt(angle), cell.GetAngleToAdjacentCell(neighbour));
                        }
                    }
                }
            }
        }
    }

    // The walking directions the units use: up is the next row, world Z grows with the rows, and a left unit's
    // up-forward neighbour on an even row is one cell further along (AIDirector's spawn search counts on it).
    [Fact]
    public void DirectionsMatchTheUnitsWalkingDirections()
    {
        HexGrid grid = MakeGrid();
        GridCell cell = grid.GetCell(4, 2);
        Assert.Same(grid.GetCell(5, 3), cell.GetCell(GridCell.Direction.NE));
        Assert.Same(grid.GetCell(4, 3), cell.GetCell(GridCell.Direction.NW));
        Assert.Same(grid.GetCell(5, 1), cell.GetCell(GridCell.Direction.SE));
        Assert.Same(grid.GetCell(4, 1), cell.GetCell(GridCell.Direction.SW));
        Assert.Same(grid.GetCell(5, 2), cell.GetCell(GridCell.Direction.Right));
        Assert.Same(grid.GetCell(3, 2), cell.GetCell(GridCell.Direction.Left));
        Assert.Same(cell, cell.GetCell(GridCell.Direction.Self));
        Assert.Null(cell.GetCell(GridCell.Direction.None));
        Assert.True(cell.GetCell(GridCell.Direction.NE).WorldPosition.z > cell.WorldPosition.z);
        Assert.Equal(grid.CellRadius, grid.GetCell(4, 3).WorldPosition.z - cell.WorldPosition.z, 4);
        Assert.Null(grid.GetCell(0, 4).GetCell(GridCell.Direction.NE));
        Assert.Null(grid.GetCell(0, 1).GetCell(GridCell.Direction.W));
    }

    [Fact]
    public void BuildingShapeCoversItsCellsAndTurnsAboutItsOrigin()
    {
        HexGrid grid = MakeGrid();
        BuildingShape shape = new BuildingShape(UnitType.HQ, BuildingShape.GetDirections(UnitType.HQ), ClutterType.None, grid, true);
        shape.Position = grid.GetCellCentreInWorldSpace(6, 2) + new Vector3(0.2f, 0f, -0.3f);
        Assert.Equal(new[] { grid.GetCell(6, 2), grid.GetCell(7, 2), grid.GetCell(7, 3), grid.GetCell(6, 3) }, grid.GetCells(shape));

        shape.Rotate(true);
        Assert.Equal(new[] { grid.GetCell(6, 2), grid.GetCell(7, 1), grid.GetCell(7, 2), grid.GetCell(7, 3) }, grid.GetCells(shape));
        shape.Rotate(false);
        shape.Rotate(false);
        Assert.Equal(new[] { grid.GetCell(6, 2), grid.GetCell(7, 3), grid.GetCell(6, 3), grid.GetCell(5, 2) }, grid.GetCells(shape));

        // on the top row, the cells above are outside: left out, or made as cells no grid holds
        shape.Position = grid.GetCellCentreInWorldSpace(0, 4);
        Assert.Equal(new[] { grid.GetCell(0, 4) }, grid.GetCells(shape));
        var outside = grid.GetCells(shape, true);
        Assert.Equal(new[] { (0, 4), (1, 5), (0, 5), (-1, 4) }, outside.ConvertAll(c => (c.X, c.Y)));
        Assert.Null(grid.GetCell(outside[1].X, outside[1].Y));
    }

    [Fact]
    public void FindPathStepsForwardAroundObstacles()
    {
        HexGrid grid = MakeGrid();
        void Block(int x, int y)
        {
            GridCell cell = grid.GetCell(x, y);
            cell.Clutter = new Clutter(ClutterType.Rock, x, y, cell.WorldPosition, null);
        }

        // nothing in the way: straight on; a rock ahead: round it, up or down as preferred, for either side
        Assert.Same(grid.GetCell(3, 2), grid.FindPath(Side.Left, 2, 2, 8, 2, false, true));
        Block(3, 2);
        Assert.Same(grid.GetCell(3, 3), grid.FindPath(Side.Left, 2, 2, 8, 2, true, true));
        Assert.Same(grid.GetCell(3, 1), grid.FindPath(Side.Left, 2, 2, 8, 2, false, true));
        Assert.Same(grid.GetCell(4, 3), grid.FindPath(Side.Right, 4, 2, 1, 2, true, true));
        Assert.Same(grid.GetCell(4, 1), grid.FindPath(Side.Right, 4, 2, 1, 2, false, true));

        // a wall across rows 1 to 4 leaves only the bottom row: the shortest way starts down even when up is preferred
        Block(6, 1);
        Block(6, 2);
        Block(6, 3);
        Block(6, 4);
        Assert.Same(grid.GetCell(3, 1), grid.FindPath(Side.Left, 2, 2, 8, 2, true, true));
        Block(6, 0);
        Assert.Null(grid.FindPath(Side.Left, 2, 2, 8, 2, true, true));
    }

    // A tutorial closes the grid to placement and opens the cells it indicates; opening the grid again must not
    // open the cells a general keeps closed.
    [Fact]
    public void PlacementSwitchReopensOnlyTheCellsItClosed()
    {
        HexGrid grid = MakeGrid();
        GridCell generalCell = grid.GetCell(1, 2);
        GridCell indicatedCell = grid.GetCell(5, 3);
        generalCell.CanPlaceUnit = false;

        grid.SetAllowUnitPlacement(false);
        indicatedCell.CanPlaceUnit = true;
        Assert.False(grid.GetCell(7, 1).CanPlaceUnit);
        grid.SetAllowUnitPlacement(false);
        Assert.False(indicatedCell.CanPlaceUnit);

        grid.SetAllowUnitPlacement(true);
        Assert.True(grid.GetCell(7, 1).CanPlaceUnit);
        Assert.True(indicatedCell.CanPlaceUnit);
        Assert.False(generalCell.CanPlaceUnit);
    }
}
