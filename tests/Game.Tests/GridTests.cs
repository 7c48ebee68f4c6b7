using UnityEngine;
using Xunit;

// The hex grid's geometry, building shapes, the units' path finding and the placement switch on a grid of its own;
// then the victory conditions of this area and the buildings' connections on the player's battle scene.
[Collection("Engine")]
public class GridTests
{
    private static HexGrid MakeGrid()
    {
        Play.Start(null);
        GameObject gridObject = new GameObject("HexGrid");
        // The grid is placed off the origin, so the cell to world conversions are checked with an
        // offset.
        gridObject.transform.position = new Vector3(-10f, 0f, 2f);
        return gridObject.AddComponent<HexGrid>();
    }

    // The walking directions the units use: up is the next row, world Z grows with the rows, and a left unit's
    // up-forward neighbour on an even row is one cell further along (AIDirector's spawn search counts on it). Then
    // every cell and the ring just outside the grid: a neighbour lies one cell width away in its direction's angle,
    // the containing cell flips exactly half way to it, and the cells, directions and angles agree with it.
    [Fact]
    public void NeighboursDirectionsAndContainingCellsAgree()
    {
        HexGrid grid = MakeGrid();
        GridCell walker = grid.GetCell(4, 2);
        Assert.Same(grid.GetCell(5, 3), walker.GetCell(GridCell.Direction.NE));
        Assert.Same(grid.GetCell(4, 3), walker.GetCell(GridCell.Direction.NW));
        Assert.Same(grid.GetCell(5, 1), walker.GetCell(GridCell.Direction.SE));
        Assert.Same(grid.GetCell(4, 1), walker.GetCell(GridCell.Direction.SW));
        Assert.Same(grid.GetCell(5, 2), walker.GetCell(GridCell.Direction.Right));
        Assert.Same(grid.GetCell(3, 2), walker.GetCell(GridCell.Direction.Left));
        Assert.Same(walker, walker.GetCell(GridCell.Direction.Self));
        Assert.Null(walker.GetCell(GridCell.Direction.None));
        Assert.Equal(grid.CellRadius, grid.GetCell(4, 3).WorldPosition.z - walker.WorldPosition.z, 4);

        // Rows -1 to 5 and columns -1 to CellCountX take in the ring of positions one cell outside
        // the grid's cells.
        for (int y = -1; y <= 5; y++)
        {
            for (int x = -1; x <= grid.CellCountX; x++)
            {
                Vector3 centre = grid.GetCellCentreInWorldSpace(x, y);
                int cx, cy;
                grid.GetContainingCellPosition(centre, out cx, out cy);
                Assert.Equal((x, y), (cx, cy));
                GridCell cell = grid.GetCell(x, y);
                // Cells exist only in columns 0 to CellCountX - 1 and rows 0 to 4; outside them
                // GetCell gives null, though the centres and containing positions still work.
                Assert.Equal(x >= 0 && y >= 0 && x < grid.CellCountX && y < 5, cell != null);
                Assert.Same(cell, grid.GetContainingCell(centre));
                for (GridCell.Direction direction = GridCell.Direction.E; direction < GridCell.Direction.Count; direction++)
                {
                    int nx = x, ny = y;
                    HexGrid.MoveInDirection(direction, ref nx, ref ny);
                    Vector3 delta = grid.GetCellCentreInWorldSpace(nx, ny) - centre;
                    Assert.Equal(grid.CellWidth, delta.magnitude, 3);
                    float angle = Mathf.Atan2(delta.z, delta.x) * 180f / Mathf.PI;
                    // Wraps the angle's difference from 60° per direction into -180 to 180. For
                    // example, -60° from Atan2 against 300°: (-360 % 360 + 540) % 360 - 180 = 0.
                    Assert.Equal(0f, ((angle - 60f * (int)direction) % 360f + 540f) % 360f - 180f, 2);

                    int ix, iy, bx, by;
                    // 0.49 and 0.51 of the way to the neighbour lie on either side of the boundary
                    // half way between the centres.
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

    [Fact]
    public void BuildingShapeCoversItsCellsAndTurnsAboutItsOrigin()
    {
        HexGrid grid = MakeGrid();
        BuildingShape shape = new BuildingShape(UnitType.HQ, BuildingShape.GetDirections(UnitType.HQ), ClutterType.None, grid, true);
        // An offset within the cell still puts the shape's origin on cell (6, 2); its cells are
        // listed origin first.
        shape.Position = grid.GetCellCentreInWorldSpace(6, 2) + new Vector3(0.2f, 0f, -0.3f);
        Assert.Equal(new[] { grid.GetCell(6, 2), grid.GetCell(7, 2), grid.GetCell(7, 3), grid.GetCell(6, 3) }, grid.GetCells(shape));

        // Each Rotate turns the shape one step about its origin; the two turns back end up one
        // step the other way from the start.
        shape.Rotate(true);
        Assert.Equal(new[] { grid.GetCell(6, 2), grid.GetCell(7, 1), grid.GetCell(7, 2), grid.GetCell(7, 3) }, grid.GetCells(shape));
        shape.Rotate(false);
        shape.Rotate(false);
        Assert.Equal(new[] { grid.GetCell(6, 2), grid.GetCell(7, 3), grid.GetCell(6, 3), grid.GetCell(5, 2) }, grid.GetCells(shape));

        // on the top row, the cells above are outside: left out, or made as cells no grid holds
        shape.Position = grid.GetCellCentreInWorldSpace(0, 4);
        Assert.Equal(new[] { grid.GetCell(0, 4) }, grid.GetCells(shape));
        // With the second argument set, cells past the grid's edge are made rather than left out.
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
        // Once the last gap is closed no path exists and FindPath gives null.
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
        // Closed before the switch, so opening the grid again must leave it closed.
        generalCell.CanPlaceUnit = false;

        grid.SetAllowUnitPlacement(false);
        indicatedCell.CanPlaceUnit = true;
        Assert.False(grid.GetCell(7, 1).CanPlaceUnit);
        // A second close while closed shuts the indicated cell again, and the later open still
        // leaves the general's cell alone.
        grid.SetAllowUnitPlacement(false);
        Assert.False(indicatedCell.CanPlaceUnit);

        grid.SetAllowUnitPlacement(true);
        Assert.True(grid.GetCell(7, 1).CanPlaceUnit);
        Assert.True(indicatedCell.CanPlaceUnit);
        Assert.False(generalCell.CanPlaceUnit);
    }

    // The battle with the objective `condition`; the scene's mark of cell (13, 0), "HexTag6", a little off its centre.
    private static Level LoadBattle(VictoryConditionType condition, UnitType unitType, string target)
    {
        Level level = Play.Battle(scene =>
        {
            scene.ConditionType = condition;
            scene.ConditionUnitType = unitType;
            scene.ConditionTarget = target;
            // Moving the mark off its centre checks that the tag is resolved to the cell that
            // contains it.
            GameObject.FindGameObjectsWithTag("HexTag6")[0].transform.position += new Vector3(0.3f, 0f, 0.2f);
        });
        // On failure the message carries the host's log.
        Assert.True(level != null && level.LevelStarted, string.Join("\n", Host.LogLines));
        return level;
    }

    private static BattleUnit Deploy(Level level, UnitType unitType, int x, int y, Side side)
    {
        // Placed at no cost, so the placement does not depend on the side's resources.
        return level.TryPlaceBattleUnit(unitType, -1, level.BattleField.GetGridCell(x, y), side, UnitCost.Zero, true, false, false);
    }

    // Commanding two samurai wins: the enemy's troops do not count, nor a troop that is gone.
    [Fact]
    public void CommandingTheTroopsTheObjectiveAsksForWinsTheBattle()
    {
        Level level = LoadBattle(VictoryConditionType.CommandNumberOfTroops, UnitType.Samurai, "2");
        bool victory;
        // An enemy samurai, which must not count toward the objective.
        Deploy(level, UnitType.Samurai, 9, 2, Side.Right);
        BattleUnit lost = Deploy(level, UnitType.Samurai, 4, 0, Side.Left);
        Host.RunFrame();
        // After a frame with it on the field, the troop is removed; only the samurai at (4, 4)
        // then counts, one short of the target of 2.
        level.BattleField.DestroyUnit(lost);
        Deploy(level, UnitType.Samurai, 4, 4, Side.Left);
        Host.RunFrame();
        Assert.False(level.LevelEnded(out victory));

        Deploy(level, UnitType.Samurai, 5, 0, Side.Left);
        Host.RunFrame();
        Assert.True(level.LevelEnded(out victory));
        Assert.True(victory);
    }

    // The battle is won when a troop of the player walks into the tagged cell; an enemy standing there does not win it.
    [Fact]
    public void ATroopReachingTheTaggedCellWinsTheBattle()
    {
        Level level = LoadBattle(VictoryConditionType.BattleUnitOccupiesCell, UnitType.None, "HexTag6");
        bool victory;
        GridCell taggedCell = level.BattleField.GetGridCell("HexTag6");
        Assert.Same(level.BattleField.GetGridCell(13, 0), taggedCell);
        BattleUnit enemy = Deploy(level, UnitType.Samurai, 13, 0, Side.Right);
        // Stopped so that it stays on the tagged cell for the frames that follow.
        enemy.Stop();
        Host.RunFrames(5);
        Assert.False(level.LevelEnded(out victory));
        level.BattleField.DestroyUnit(enemy);

        BattleUnit troop = Deploy(level, UnitType.Samurai, 11, 0, Side.Left);
        troop.Go();
        // Runs for at most 3000 frames, about 50 s at 60 frames a second.
        Assert.True(Play.RunUntil(() => level.LevelEnded(out victory), 3000));
        Assert.True(victory);
        Assert.Same(taggedCell, troop.Cell);
    }

    // A building needs its parent building next to it: away from the camp's headquarters, it is orphaned, and so are
    // the buildings that need it in turn; a parent placed next to it connects the chain again.
    [Fact]
    public void BuildingsAwayFromTheBuildingTheyNeedAreOrphaned()
    {
        Level level = LoadBattle(VictoryConditionType.TimedSurvival, UnitType.None, "1000");
        BattleField battleField = level.BattleField;
        BuildingUnit market = level.CreateBuildingUnit(UnitType.Market, -1, 1f, 10, 1, Side.Left, 0, true);
        BuildingUnit blacksmith = level.CreateBuildingUnit(UnitType.Blacksmith, -1, 1f, 12, 1, Side.Left, 0, true);
        // Orphaned state changes only when the disruptions are recalculated, so each check follows
        // a recalculation.
        battleField.CalculateBuildingDisruptions(Side.Left);
        Assert.True(market.IsOrphaned);
        Assert.True(blacksmith.IsOrphaned);

        // a market's reticule is connected next to the headquarters' cells only
        BuildingShape reticule = BuildingUnit.CreateBuildingShape(UnitType.Market, battleField.HexGrid, true);
        reticule.Position = battleField.GetGridCell(3, 1).WorldPosition;
        // (3, 1) lies next to the headquarters' cells; (6, 3) does not.
        Assert.Equal(PlaceBuildingResultType.OK, battleField.PlaceBuildingUnitQuery(reticule, true, true, true, true, true, true, false, Side.None));
        reticule.Position = battleField.GetGridCell(6, 3).WorldPosition;
        Assert.Equal(PlaceBuildingResultType.Unconnected, battleField.PlaceBuildingUnitQuery(reticule, true, true, true, true, true, true, false, Side.None));

        level.CreateBuildingUnit(UnitType.HQ, -1, 1f, 8, 1, Side.Left, 0, true);
        // The headquarters at (8, 1) connects the market, and through it the blacksmith.
        battleField.CalculateBuildingDisruptions(Side.Left);
        Assert.False(market.IsOrphaned);
        Assert.False(blacksmith.IsOrphaned);
    }
}
