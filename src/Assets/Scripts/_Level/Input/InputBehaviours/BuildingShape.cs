using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cells a building covers: its origin cell, where the building stands, and its grounds. Each cell is given
/// as the way (a list of directions) from the origin cell, so turning the building turns every direction.
/// A shape also shows itself on the grid: the reticule of a building being placed, green where it fits and red
/// where it does not, the buildings it relates to or hates, and a selected building.
/// </summary>
public class BuildingShape
{
  public enum ShapeColour { None, Green, Red, Blue }

  public BuildingShape ( UnitType buildingType, GridCell.Direction[][] componentsDirections, ClutterType bonusClutterType, HexGrid hexGrid, bool forReticule )
  {
    BuildingType = buildingType;
    ComponentsDirections = componentsDirections;
    BonusClutterType = bonusClutterType;
    ForReticule = forReticule;
    m_hexGrid = hexGrid;
    if (buildingType == UnitType.HQ)
      SpecialPathCell = new SpecialPathCell(new[] { GridCell.Direction.E }, new[] { GridCell.Direction.E, GridCell.Direction.SE });
  }

  /// <summary>
  /// The shapes of the buildings, as ways from the origin cell (the empty way is the origin cell itself).
  /// </summary>
  public static GridCell.Direction[][] GetDirections ( UnitType buildingType )
  {
    GridCell.Direction[] origin = new GridCell.Direction[0];
    switch (buildingType)
    {
      case UnitType.HQ:
        return new[] { origin, new[] { GridCell.Direction.E }, new[] { GridCell.Direction.NE }, new[] { GridCell.Direction.NW } };
      case UnitType.Market:
      case UnitType.Blacksmith:
        return new[] { origin, new[] { GridCell.Direction.E } };
      case UnitType.LumberCamp:
      case UnitType.Dojo:
        return new[] { origin, new[] { GridCell.Direction.E }, new[] { GridCell.Direction.NE } };
      case UnitType.Shrine:
        return new[] { origin, new[] { GridCell.Direction.NE } };
      case UnitType.Barracks:
        return new[] { origin, new[] { GridCell.Direction.E }, new[] { GridCell.Direction.SE } };
      case UnitType.Monastery:
        return new[] { origin, new[] { GridCell.Direction.E }, new[] { GridCell.Direction.NE }, new[] { GridCell.Direction.SE } };
      default:    // watchtowers and the general's building stand in one cell
        return new[] { origin };
    }
  }

  public UnitType BuildingType { get; private set; }
  public GridCell.Direction[][] ComponentsDirections { get; private set; }
  public ClutterType BonusClutterType { get; private set; }
  public SpecialPathCell SpecialPathCell { get; private set; }

  /// <summary>
  /// Where the shape lies: the cell holding this world position is its origin cell.
  /// </summary>
  public Vector3 Position { get; set; }

  /// <summary>
  /// A reticule (a building not yet placed) may stick out of the grid: it shows its cells outside too.
  /// </summary>
  public bool ForReticule { get; set; }

  public bool Disconnected { get; set; }
  public bool SelectHighlight { get; set; }
  public bool SelectForPlacementHighlight { get; set; }
  public GridCell[] ConflictingCells { get; set; }
  public BuildingUnit[] Overlaps { get; set; }
  public Clutter[] BonusClutters { get; set; }
  public ShapeColour Colour { get; private set; }

  /// <summary>
  /// The buildings this one needs: they are shown green while it is being placed.
  /// </summary>
  public BuildingUnit[] Related
  {
    get { return m_related; }
    set
    {
      SetHighlight(m_related, ShapeColour.None);
      m_related = value;
      SetHighlight(m_related, ShapeColour.Green);
    }
  }

  /// <summary>
  /// The buildings this one may not stand next to: they are shown red while it is being placed.
  /// </summary>
  public BuildingUnit[] HatesUnits
  {
    get { return m_hatesUnits; }
    set
    {
      SetHighlight(m_hatesUnits, ShapeColour.None);
      m_hatesUnits = value;
      SetHighlight(m_hatesUnits, ShapeColour.Red);
    }
  }

  /// <summary>
  /// Turns the shape about its origin cell by 60 degrees, clockwise or counter-clockwise as seen from above.
  /// </summary>
  public void Rotate ( bool clockwise )
  {
    int step = clockwise ? (int)GridCell.Direction.Count - 1 : 1;
    foreach (GridCell.Direction[] path in ComponentsDirections)
      RotateDirections(path, step);
    if (SpecialPathCell != null)
    {
      RotateDirections(SpecialPathCell.SpecialCellFromBuilding, step);
      RotateDirections(SpecialPathCell.SpecialCellAnchorDirections, step);
    }
  }

  /// <summary>
  /// The cells of hated buildings next to the shape (cause), and the shape's cells next to them (partners):
  /// while there are any, the shape does not fit.
  /// </summary>
  public void SetConflictingCellsAdjacent ( GridCell[] cause, GridCell[] partners )
  {
    m_adjacentConflictCells = cause;
  }

  public void ClearConflictingCellsAdjacent ()
  {
    m_adjacentConflictCells = null;
  }

  /// <summary>
  /// Works out the shape's colour from its state and shows it on its cells.
  /// </summary>
  public void UpdateColour ()
  {
    if (SelectForPlacementHighlight)
    {
      bool fits = !Disconnected && Overlaps == null && IsEmpty(ConflictingCells) && IsEmpty(m_adjacentConflictCells);
      Colour = fits ? ShapeColour.Green : ShapeColour.Red;
    }
    else if (m_highlight != ShapeColour.None)
      Colour = m_highlight;
    else
      Colour = SelectHighlight ? ShapeColour.Blue : ShapeColour.None;
    UpdateGeometry();
  }

  public void ClearHighlight ()
  {
    SelectForPlacementHighlight = false;
    Disconnected = false;
    ConflictingCells = null;
    Overlaps = null;
    ClearConflictingCellsAdjacent();
    Colour = ShapeColour.None;
    DestroyGeometry();
  }

  public void DestroyGeometry ()
  {
    foreach (Transform model in m_cellModels)
    {
      if (model != null)
        Object.Destroy(model.gameObject);
    }
    m_cellModels.Clear();
    m_geometryColour = ShapeColour.None;
  }

  private void UpdateGeometry ()
  {
    List<GridCell> cells = Colour == ShapeColour.None ? new List<GridCell>() : m_hexGrid.GetCells(this, ForReticule);
    if (Colour != m_geometryColour || cells.Count != m_cellModels.Count)
    {
      DestroyGeometry();
      UITuningValues tuning = Level.TheLevel.UITuningValues;
      Transform prefab = Colour == ShapeColour.Green ? tuning.NonMainBuildingCellIndicatorGreen :
                         Colour == ShapeColour.Red ? tuning.NonMainBuildingCellIndicatorRed : tuning.NonMainBuildingCellIndicatorBlue;
      foreach (GridCell cell in cells)
        m_cellModels.Add(prefab == null ? null : (Transform)Object.Instantiate(prefab, cell.WorldPosition, prefab.localRotation));
      m_geometryColour = Colour;
    }
    for (int i = 0; i < cells.Count; i++)
    {
      if (m_cellModels[i] != null)
        m_cellModels[i].position = cells[i].WorldPosition;
    }
  }

  private static void SetHighlight ( BuildingUnit[] buildings, ShapeColour colour )
  {
    if (buildings == null)
      return;
    foreach (BuildingUnit building in buildings)
    {
      if (building.Shape != null)
        building.Shape.m_highlight = colour;
    }
  }

  private static void RotateDirections ( GridCell.Direction[] directions, int step )
  {
    for (int i = 0; i < directions.Length; i++)
      directions[i] = (GridCell.Direction)(((int)directions[i] + step) % (int)GridCell.Direction.Count);
  }

  private static bool IsEmpty ( GridCell[] cells )
  {
    return cells == null || cells.Length == 0;
  }

  private readonly HexGrid m_hexGrid;
  private readonly List<Transform> m_cellModels = new List<Transform>();
  private ShapeColour m_geometryColour;
  private ShapeColour m_highlight;
  private BuildingUnit[] m_related;
  private BuildingUnit[] m_hatesUnits;
  private GridCell[] m_adjacentConflictCells;
}   // public class BuildingShape
