/*
 * Places a building from a units menu bar slot, using a draggable shape and an OK/Cancel bar. The
 * constructor builds the shape, looks up the building types this one needs and hates, creates
 * hidden building and scaffold preview models, and queues a TooltipInputBehaviour as the
 * successor. A small state machine drives input. InitialDrag or InitialIdle apply before the first
 * placement, Drag applies while a placed shape follows the finger, and Idle applies once the shape
 * is set down and OK or Cancel decides. Each frame refreshes the reticule, the connection line,
 * the adjacency and conflict cells and the OK button. m_quitPhase ends the behaviour, and
 * OnDestroy tears down the visuals it created.
 */
using UnityEngine;

public class PlaceBuildingUnitInputBehaviour : InputBehaviour
{
  public PlaceBuildingUnitInputBehaviour ( Level level, BattleField battleField, OKCancelMenuBar okCancelMenuBar, UnitsMenuBar unitsMenuBar, UnitPowerButton slot ):
    base(level)
  {
    m_unitsMenuBar = unitsMenuBar;
    m_slot = slot;
    m_okCancelMenuBar = okCancelMenuBar;
    m_battleField = battleField;
    // Every watchtower variant shares the Watchtower shape; other types use their own.
    m_buildingShape = BuildingUnit.CreateBuildingShape(Unit.IsWatchtower(m_slot.UnitType) ? UnitType.Watchtower : m_slot.UnitType, m_battleField.HexGrid, true);
    m_buildingShapeDragOffset = Vector2.zero;
    // The line to the nearest needed building stays hidden until a disconnected shape enables it
    // in FrameStepUpdate.
    m_connectionLineSegment = new DynamicLineSegment(0.6f, Level.TheLevel.UITuningValues.BuildingLineMaterial) {Enabled = false};
    BuildingUnit.GetRelations(m_buildingShape.BuildingType, out m_needsUnit, out m_hatesUnit);
    CreateBuildingModels();
    SetNextInputBehaviour( new TooltipInputBehaviour(m_level, m_battleField, m_unitsMenuBar) );
  }

  private void CreateBuildingModels()
  {
    BuildingUnitDefinition def = m_level.GetBuildingUnitDefinition(m_slot.UnitType);
    m_buildingPrefab = def.BuildingPrefab;
    m_scaffoldPrefab = def.ScaffoldPrefab;
    
    // The building and scaffold copies follow the shape as a preview; both start inactive and are
    // only shown by UpdateBuildingReticule.
    m_buildingModel = (Transform)Transform.Instantiate(m_buildingPrefab, Vector3.zero, m_buildingPrefab.transform.localRotation);
    m_buildingModel.parent = Level.TheLevel.BattleField.BuildingsGroup.transform;
    Shader opaqueShader = Level.BuildingTuningValues.BuildingOpaqueShader;
    // When an opaque shader is configured, the preview's material is switched to it and given the
    // building shader variables.
    if (opaqueShader != null && m_buildingModel.renderer != null)
    {
      m_buildingModel.renderer.material.shader = opaqueShader;
      BuildingUnit.SetShaderVariables(m_buildingModel.renderer.material);
    }
    
    m_scaffoldingModel = (Transform)Transform.Instantiate(m_scaffoldPrefab, Vector3.zero, m_scaffoldPrefab.transform.localRotation);
    if (m_scaffoldingModel != null)
      m_scaffoldingModel.parent = Level.TheLevel.BattleField.BuildingsGroup.transform;
    
    m_buildingModel.gameObject.active = m_scaffoldingModel.gameObject.active = false;
  }
  
  protected override void OnInitialize ()
  {
    m_unitsMenuBar.SelectSlot(m_slot);
    FingerID builderId = m_unitsMenuBar.Side == Side.Left ? m_level.TrackingFingerPlayer1 : m_level.TrackingFingerPlayer2;
    // If the side's tracking finger is already down, the shape starts out following it
    // (InitialDrag); otherwise it waits for a tap (InitialIdle).
    ChangeState(m_level.FingerDown(builderId) ? State.InitialDrag : State.InitialIdle);
    if (m_state == State.InitialDrag)
    {
      // Starting in a drag swaps the units menu bar for the OK/Cancel bar at once, the same swap
      // that a first tap does in HandleFingerUp.
      m_level.EnableUnitsMenuBar(m_unitsMenuBar, false);
      m_okCancelMenuBar.Enabled = true;
    }
  }

  private void UpdateBuildingReticule(BuildingShape shape, Vector2 position, float snapRadius)
  {
    // Moves the shape toward the given screen position, then decides whether the preview models
    // are shown at the shape's new position.
    m_level.UpdateBuildingShape(shape, position, snapRadius);
    bool tallEnough = true;
    foreach (BuildingUnit building in m_battleField.BuildingUnits)
    {
      // For each left-side building whose shape is not red, the preview is hidden when the cell
      // under the moving shape already has a main building.
      if (building.Side == Side.Left && building.Shape != null && building.Shape.Colour != BuildingShape.ShapeColour.Red)
      {
        GridCell cell = m_battleField.GetContainingCell(shape.Position);
        if (cell != null && cell.MainBuilding != null)
        {
          tallEnough = false;
          break;
        }
      }
    }
    GridCell cellUnder = m_battleField.GetContainingCell(shape.Position);
    // The preview is also hidden off the grid or over clutter.
    if (cellUnder == null || cellUnder.Clutter != null)
      tallEnough = false;
    m_buildingModel.gameObject.active = m_scaffoldingModel.gameObject.active = tallEnough;
    m_buildingModel.transform.position = m_scaffoldingModel.transform.position = shape.Position;
  }

  public override UpdateResult FrameStepUpdate ( float deltaGameTime, float deltaRealTime )
  {
    if (base.FrameStepUpdate(deltaGameTime, deltaRealTime) == UpdateResult.DestroyMe)
      SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_unitsMenuBar));
    
    if (IsDragging)
    {
      // The drag offset keeps the grabbed point of the shape under the finger, instead of jumping
      // the shape's origin to the finger.
      Vector2 buildingShapePosition = m_fingerPosition + m_buildingShapeDragOffset;
      UpdateBuildingReticule(m_buildingShape, buildingShapePosition, Level.TheLevel.GameTuningValues.BuildingToGridSnapRadius);
    }
    
    if (IsDragging || IsPlaced)
    {
      m_buildingShape.SelectForPlacementHighlight = true;
      // Only the first placement check is run here, and its failure is what marks the shape
      // disconnected.
      bool disconnected = !m_battleField.CanPlaceBuildingUnit(m_buildingShape, true, false, false, false, false, false, false, Side.Left);
      m_buildingShape.Disconnected = disconnected;
      UpdateAdjacencyBonusesAndConflicts();
      
      if (disconnected)
      {
        BuildingUnit closest = m_battleField.GetClosestDependency(m_buildingShape.BuildingType, m_buildingShape.Position);
        // The line is drawn only when a needed building exists and the level allows the placement
        // line.
        m_connectionLineSegment.Enabled = (closest != null) && m_level.CanShowBuildingPlacementLineSegment;
        if (m_connectionLineSegment.Enabled == true)
          m_connectionLineSegment.SetPoints(m_buildingShape.Position, closest.Position);
      }
      else
        m_connectionLineSegment.Enabled = false;
    }
    
    if (m_okCancelMenuBar.Enabled)
    {
      // OK is enabled only when every placement check passes.
      m_okCancelMenuBar.EnableOK = m_battleField.CanPlaceBuildingUnit(m_buildingShape, true, true, true, true, true, true, true, Side.Left);
      m_okCancelMenuBar.FrameStepUpdate(deltaGameTime, deltaRealTime);
    }
    
    if (m_quitPhase)
      return UpdateResult.DestroyMe;
    
    // The shape colour is refreshed only on frames that keep the behaviour.
    m_buildingShape.UpdateColour();
    return UpdateResult.KeepMe;
  }
  
  public override void OnDestroy ()
  {
    // Restores the units menu bar and hides OK/Cancel. It then removes the line, the highlight,
    // the related and hated lists, the bonus clutter and both preview models.
    base.OnDestroy();
    m_unitsMenuBar.SelectSlot(null);
    m_okCancelMenuBar.Enabled = false;
    m_level.EnableUnitsMenuBar(m_unitsMenuBar, true);
    m_connectionLineSegment.Destroy();
    m_buildingShape.ClearHighlight();
    DestroyRelatedBuildingShapeGeometries(m_needsUnit);
    DestroyHatedBuildingShapeGeometries(m_hatesUnit);
    m_buildingShape.BonusClutters = null;
    UnityEngine.Transform.Destroy(m_buildingModel.gameObject);
    UnityEngine.Transform.Destroy(m_scaffoldingModel.gameObject);
    m_level.RemoveInputHandler(new InputHandler(HandleInput));
  }
  
  protected override bool HandleFingerDown ()
  {
    m_fingerDownPosition = m_fingerPosition;
    
    m_fingerDownInMenu = false;
    // Pressing on an already placed shape picks it back up. The hit position within the shape
    // becomes the drag offset, and the drag length restarts at zero.
    if (IsPlaced && m_level.GetLocalShapeHitPosition(m_buildingShape, m_fingerPosition, out m_buildingShapeDragOffset))
    {
      ChangeState(State.Drag);
      m_dragLength = 0;
      return true;
    }
    
    // Outside the initial states, a press inside the OK/Cancel bar is remembered so that the
    // release can be resolved as a button click.
    if (!InInitialState && m_okCancelMenuBar.IsInside(m_fingerPosition))
    {
      m_fingerDownInMenu = true;
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// Key functionality in this method is to detect a drag, or if the finger has only moved a very short distance,
  /// some intent in the more general sense, e.g.: rotate shape, engage in menu selection.
  /// If a building unit drag is detected, then we also check if we tapped on a menu bar element.
  /// </summary>
  protected override bool HandleFingerUp ()
  {
    float tapLength = (m_fingerDownPosition - m_fingerPosition).magnitude;
    // m_dragLength is the furthest the finger got from its press during the drag. A finger that
    // wanders 8 away and comes back still counts as a tap (8 < 20) and rotates the shape instead
    // of moving it.
    if (IsDragging && m_dragLength < 20/*see FingerToleranceXYForClicks*/)     // We tapped a finger without moving. Rotate the structures
    {
      m_buildingShape.Rotate(true);
      // After a rotate or a drop, the shape is snapped with SnapRadiusAlwaysSnap instead of the
      // drag-time tuning radius.
      UpdateBuildingReticule(m_buildingShape, m_fingerPosition + m_buildingShapeDragOffset, SnapRadiusAlwaysSnap);
      m_level.BuildingShapeRotated();     // Voice-over saying building has been rotated.
      ChangeState(State.Idle);
      Level.TheLevel.PlayUISound(Level.SoundTuningValues2D.RotateBuilding, Level.SoundTuningValues2D.RotateBuildingVolume);
      return true;
    }

    if (IsDragging)             // We finished dragging a building unit over the battle field
    {
      UpdateBuildingReticule(m_buildingShape, m_fingerPosition + m_buildingShapeDragOffset, SnapRadiusAlwaysSnap);
      ChangeState(State.Idle);
      PlayPlaceBuildingShapeUISound();
      return true;
    }

    // In an initial state, a short tap over the grid drops the shape there and swaps the units
    // menu bar for the OK/Cancel bar; a tap off the grid falls through.
    if (InInitialState && tapLength < 20)
    {
      GridCell cellUnder = m_battleField.GetContainingCell(m_fingerPosition);
      if (cellUnder != null)
      {
        UpdateBuildingReticule(m_buildingShape, m_fingerPosition + m_buildingShapeDragOffset, SnapRadiusAlwaysSnap);
        ChangeState(State.Idle);
        PlayPlaceBuildingShapeUISound();
        m_level.EnableUnitsMenuBar(m_unitsMenuBar, false);
        m_okCancelMenuBar.Enabled = true;
        return true;
      }
    }
    
    // A click only counts when the shape is already placed and both the press and the release were
    // inside the bar.
    if (IsPlaced && m_fingerDownInMenu && m_okCancelMenuBar.IsInside(m_fingerPosition))
    {
      ClickedResult result = m_okCancelMenuBar.Clicked(m_fingerPosition);
      
      if (result == ClickedResult.OK)
      {
        // OK re-runs the full query instead of trusting the button state. Any result other than
        // Placeable leaves the behaviour active and may show an info bar message.
        PlaceBuildingResultType placeResult = m_battleField.PlaceBuildingUnitQuery(m_buildingShape, true, true, true, true, true, true, true, Side.Left);
        if (placeResult == PlaceBuildingResultType.Placeable)
        {
          m_level.PlaceBuildingFromShape(m_buildingShape, m_slot.UnitType, -1, m_slot.UnitBuildCost, m_slot.SavedHealthAmount, false);
          if (!Level.TheLevel.KeepSlotOnDeployUnit)
          {
            m_slot.Clear();
            m_unitsMenuBar.Compact();   // We have removed a unit from the menu bar, so compact the remaining items
          }
          m_quitPhase = true;
        }
        else
        {
          switch(placeResult)
          {
            case PlaceBuildingResultType.OutsideGrid:
            case PlaceBuildingResultType.OutsideCamp:
            case PlaceBuildingResultType.NoSpace:
              m_level.SetInfoBarMessage(Side.Left, LocalizedStringID.Can_not_build_footprint);
              break;
            case PlaceBuildingResultType.Unconnected:
              m_level.SetInfoBarMessage(Side.Left, LocalizedStringID.Can_not_build_disco);
              break;
            case PlaceBuildingResultType.AdjacentToHate:
              // Shrines get their own message when they are placed next to a hated building.
              m_level.SetInfoBarMessage(Side.Left, (m_slot.UnitType == UnitType.Shrine) ? LocalizedStringID.Can_not_build_meditation : LocalizedStringID.Can_not_build_close);
              break;
            default:
              break;
          }
        }
        return true;
      }
      else if (result == ClickedResult.Cancel)
      {
        m_quitPhase = true;
        return true;
      }
    }
    return false;
  }

  void PlayPlaceBuildingShapeUISound()
  {
    // A green shape plays the ideal placement sound, and any other colour plays the plain one.
    if (m_buildingShape.Colour == BuildingShape.ShapeColour.Green)
      Level.TheLevel.PlayUISound(Level.SoundTuningValues2D.PlaceBuildingIdeal, Level.SoundTuningValues2D.PlaceBuildingIdealVolume);
    else
      Level.TheLevel.PlayUISound(Level.SoundTuningValues2D.PlaceBuilding, Level.SoundTuningValues2D.PlaceBuildingVolume);
  }
  
  protected override bool HandleFingerMove ()
  {
    // This tracks the largest distance from the press, not the current one, and the result feeds
    // the tap test in HandleFingerUp.
    if (IsDragging)
      m_dragLength = Mathf.Max(m_dragLength, (m_fingerDownPosition - m_fingerPosition).magnitude);
    return IsDragging || m_fingerDownInMenu;
  }

  private bool IsDragging                           { get { return m_state == State.InitialDrag || m_state == State.Drag; } }
  private bool IsPlaced                             { get { return m_state == State.Idle; } }
  public bool InInitialState                        { get { return m_state == State.InitialDrag || m_state == State.InitialIdle; } }
  /// <summary>
  /// Entering InitialDrag or Idle refreshes the shape's related and hated building lists from the
  /// left side's current buildings. Drag and InitialIdle keep the previous lists.
  /// </summary>
  private void ChangeState ( State newState )      
  { 
    if (newState == State.InitialDrag || newState == State.Idle)
    {
      CreateRelatedBuildingShapeGeometries(m_needsUnit);
      CreateHatedBuildingShapeGeometries(m_hatesUnit);
    }
    m_state = newState;  
  }

  private void CreateRelatedBuildingShapeGeometries(UnitType relatedBuildingType)
  {
    // A building with no needed type leaves Related untouched.
    if (relatedBuildingType == UnitType.None)
      return;
    m_buildingShape.Related = m_battleField.GetBuildings(relatedBuildingType, Side.Left);
  }

  private void DestroyRelatedBuildingShapeGeometries(UnitType relatedBuildingType)
  {
    if (relatedBuildingType == UnitType.None)
      return;
    
    m_buildingShape.Related = null;
  }

  private void CreateHatedBuildingShapeGeometries(UnitType hatedBuildingType)
  {
    if (hatedBuildingType == UnitType.None)
      return;
    m_buildingShape.HatesUnits = m_battleField.GetBuildings(hatedBuildingType, Side.Left);
  }

  private void DestroyHatedBuildingShapeGeometries(UnitType hatedBuildingType)
  {
    if (hatedBuildingType == UnitType.None)
      return;
    
    m_buildingShape.HatesUnits = null;
  }

  /// <summary>
  /// Recomputes the shape's overlay data from a series of placement queries. Bonus clutter is set
  /// only when every check passes, overlaps are null when there are none, adjacent-conflict cells
  /// are set, and general conflicting cells are set unless the shape is disconnected.
  /// </summary>
  void UpdateAdjacencyBonusesAndConflicts ()
  {
    bool connected = m_battleField.CanPlaceBuildingUnit(m_buildingShape, true, true, true, true, true, true, true, Side.Left);
    m_buildingShape.BonusClutters = connected ? m_battleField.GetInfluencingClutter(m_buildingShape, m_buildingShape.BonusClutterType) : null;
    
    BuildingUnit[] overlaps = m_battleField.GetOverlappingBuildings(m_buildingShape);
    m_buildingShape.Overlaps = overlaps.Length > 0 ? overlaps : null;
    
    // This is true when placement fails only because of the check controlled by the second flag:
    // it passes with that flag off and fails with every flag on.
    bool adjacent = m_battleField.CanPlaceBuildingUnit(m_buildingShape, true, false, true, true, true, true, true, Side.Left) &&
                    !m_battleField.CanPlaceBuildingUnit(m_buildingShape, true, true, true, true, true, true, true, Side.Left);

    if (adjacent && !m_buildingShape.Disconnected)
    {
      BuildingUnit[] adjacentConflicts = m_battleField.GetAdjacentConflicts(m_buildingShape, m_hatesUnit);
      var adjacentCells = new System.Collections.Generic.List<GridCell>();
      // adjacentCells is filled by reference alongside the returned cause cells, and both are
      // passed to the shape together.
      GridCell[] adjacentCause = m_battleField.ShapeCellsAtAdjacentConflictingPositions(m_buildingShape, adjacentConflicts, ref adjacentCells).ToArray();
      m_buildingShape.SetConflictingCellsAdjacent(adjacentCause, adjacentCells.ToArray());
    }
    else
      m_buildingShape.ClearConflictingCellsAdjacent();
    
    m_buildingShape.ConflictingCells = m_buildingShape.Disconnected ? null : m_battleField.ShapeCellsAtConflictingPositions(m_buildingShape).ToArray();
  }
  
  private readonly UnitsMenuBar m_unitsMenuBar;
  private readonly UnitPowerButton m_slot;
  private readonly OKCancelMenuBar m_okCancelMenuBar;
  private readonly BuildingShape m_buildingShape;
  private readonly BattleField m_battleField;
  private readonly UnitType m_needsUnit;
  private readonly UnitType m_hatesUnit;
  
  private readonly DynamicLineSegment m_connectionLineSegment;
  private bool m_quitPhase;
  private bool m_fingerDownInMenu;
  private Vector2 m_buildingShapeDragOffset;
  private Vector2 m_fingerDownPosition;
  private State m_state;
  private float m_dragLength;
  
  Transform     m_buildingPrefab;
  Transform     m_scaffoldPrefab;
  Transform     m_buildingModel;
  Transform     m_scaffoldingModel;

  /// <summary>
  /// This is passed as the snap radius when the shape is dropped or rotated, in place of the
  /// drag-time tuning value.
  /// </summary>
  private const float SnapRadiusAlwaysSnap = 10000.0f;
  private enum State { InitialDrag, InitialIdle, Idle, Drag }
}   // public class PlaceBuildingUnitInputBehaviour : InputBehaviour
