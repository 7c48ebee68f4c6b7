/*
 * Places a battle unit from a units menu bar slot onto the grid. The constructor decides whether
 * placement follows a drag by checking whether the side's tracking finger (player 1 for the left
 * side, player 2 otherwise) is already down. It also shows the side's spawn boundary and queues a
 * TooltipInputBehaviour as the successor. While dragging, each frame colours the cell indicator
 * green or red from CanPlaceBattleUnit, and for a warbanner it highlights the cell. On finger up
 * the unit is placed through Level.TryPlaceBattleUnit; m_quitPhase makes the next frame return
 * DestroyMe, and OnDestroy undoes the selection, boundary, indicator and highlight.
 */
using UnityEngine;

public class PlaceBattleUnitInputBehaviour : InputBehaviour
{
  public PlaceBattleUnitInputBehaviour ( Level level, BattleField battleField, UnitsMenuBar unitsMenuBar, UnitPowerButton slot ):
    base(level)
  {
    m_unitsMenuBar = unitsMenuBar;
    m_slot = slot;
    m_battleField = battleField;
    m_cellIndicator = new CellIndicator();
    FingerID placerId = unitsMenuBar.Side == Side.Left ? level.TrackingFingerPlayer1 : level.TrackingFingerPlayer2;
    m_placeByDragging = m_level.FingerDown(placerId);
    m_battleField.ShowHideSpawnBoundary(unitsMenuBar.Side, true);
    SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_unitsMenuBar));
  }

  protected override void OnInitialize ()
  {
    m_unitsMenuBar.SelectSlot(m_slot);
  }

  public override UpdateResult FrameStepUpdate ( float deltaGameTime, float deltaRealTime )
  {
    if (base.FrameStepUpdate(deltaGameTime, deltaRealTime) == UpdateResult.DestroyMe)
      SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_unitsMenuBar));
    bool weWin;
    if (m_quitPhase || m_level.LevelEnded(out weWin))
      return UpdateResult.DestroyMe;
    if (m_placeByDragging)
    {
      // This position is used for the indicator when the finger is off the grid.
      Vector3 worldPosition = new Vector3(-1000, -1000, -1000);
      GridCell containingCell = m_battleField.GetContainingCell(m_fingerPosition);
      bool positionable = false;
      if (containingCell != null)
      {
        positionable = m_battleField.CanPlaceBattleUnit(m_slot.UnitType, containingCell, m_unitsMenuBar.Side, !m_level.EnableTestingFeatures);
        worldPosition = containingCell.WorldPosition;
      }
      m_cellIndicator.Colour = positionable ? CellIndicator.IndicatorColour.Green : CellIndicator.IndicatorColour.Red;
      m_cellIndicator.Position = worldPosition;
      if (m_slot.UnitType == UnitType.Warbanner)
        m_battleField.HighlightedCellForWarbannerFlag = positionable ? containingCell : null;
    }
    return UpdateResult.KeepMe;
  }
  
  public override void OnDestroy ()
  {
    base.OnDestroy();
    m_unitsMenuBar.SelectSlot(null);
    m_battleField.ShowHideSpawnBoundary(m_unitsMenuBar.Side, false);
    m_level.RemoveInputHandler(new InputHandler(HandleInput));
    m_cellIndicator.Colour = CellIndicator.IndicatorColour.None;
    m_battleField.HighlightedCellForWarbannerFlag = null;
  }
  
  protected override bool HandleFingerDown ()
  {
    m_fingerDownPosition = m_fingerPosition;
    return false;
  }
  
  protected override bool HandleFingerUp ()
  {
    float tapLength = (m_fingerPosition - m_fingerDownPosition).magnitude;
    GridCell containingCell = m_battleField.GetContainingCell(m_fingerPosition);
    // Without dragging, a release only places the unit in single player and only if it lies under
    // 20 from the press. For example, a press at (100,100) and a release at (112,109) give a
    // length of 15, which counts as a tap.
    bool placeUnitAtTap = (!m_level.Multiplayer && tapLength < 20/*see FingerToleranceXYForClicks*/) || m_placeByDragging;
    if (containingCell != null)
    {
      bool spawnCheese = true;
      Side castSide = m_unitsMenuBar.Side;
      // In testing mode no cheese is spawned, and holding any key casts the unit for the right
      // side instead of the menu bar's side.
      if (Level.TheLevel.EnableTestingFeatures)
      {
            spawnCheese = false;
            if (Input.anyKey)    // Old way of doing things
            castSide = Side.Right;
      }
      if (placeUnitAtTap && m_level.TryPlaceBattleUnit(m_slot.UnitType, -1, containingCell, castSide, m_slot.UnitBuildCost, true, spawnCheese, !Level.Debugging.DebugSuppressCheerOnDeploy, false) != null)
      {
        // Placing an elite battle unit in single player reports the achievement with a value of
        // 100.
        if (!m_level.Multiplayer && m_slot.UnitType != UnitType.None && Unit.IsEliteBattleUnit(m_slot.UnitType))
          ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Living_For_Battle, 100);
        if (!Level.TheLevel.KeepSlotOnDeployUnit)
        {
          m_slot.Clear();
          m_unitsMenuBar.Compact();   // We have removed a unit from the menu bar, so compact the remaining items
        }
        m_quitPhase = true;
        return true;  // We still use this Input Behaviour to place, to reduce logic switching in higher levels.
      }
    }
    
    // When the release placed nothing, the behaviour only ends if the level allows deselecting
    // menu bar options; otherwise it stays active and waits for another release.
    if (m_level.AllowDeselectMenuBarOptions)
    {
      m_quitPhase = true;
      return false;
    }
    return true;  // We still use this Input Behaviour to place, to reduce logic switching in higher levels.
  }
  
  protected override bool HandleFingerMove ()
  {
    return m_placeByDragging;
  }

  private readonly UnitsMenuBar m_unitsMenuBar;
  private readonly UnitPowerButton m_slot;
  private readonly BattleField m_battleField;
  private readonly CellIndicator m_cellIndicator;
  private readonly bool m_placeByDragging;
  
  private Vector2 m_fingerDownPosition;
  private bool m_quitPhase;
}   // public class PlaceBattleUnitInputBehaviour : InputBehaviour
