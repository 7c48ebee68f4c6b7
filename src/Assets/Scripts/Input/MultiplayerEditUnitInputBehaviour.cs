/*
 * Lets a player pick a unit of their side on the battle field for a battle unit menu bar. Every
 * frame the ground point under the finger is resolved to a grid cell, and a cell indicator is
 * coloured blue when BattleField.GetMultiplayerEditApplicant finds a unit there for the menu bar's
 * side, red otherwise. Releasing over such a unit hands it to the menu bar and clicks the stored
 * slot. Any press or release sets m_quitPhase, so the next frame update returns DestroyMe, and
 * OnDestroy clears the slot selection and hides the indicator.
 */
using UnityEngine;

public class MultiplayerEditUnitInputBehaviour : InputBehaviour
{
  public MultiplayerEditUnitInputBehaviour ( Level level, BattleField battleField, BattleUnitMenuBar battleUnitMenuBar, UIButton slot ):
    base(level)
  {
    m_draggingSlot = slot;
    m_battleField = battleField;
    m_battleUnitMenuBar = battleUnitMenuBar;
    m_cellIndicator = new CellIndicator();
  }
  
  public override UpdateResult FrameStepUpdate ( float deltaGameTime, float deltaRealTime )
  {
    Vector3 targetWorldPosition = m_level.WorldPositionOnGround(m_fingerPosition);
    Vector3 indicatorWorldPosition = targetWorldPosition;
    GridCell containingCell = m_battleField.GetContainingCell(m_fingerPosition);
    bool applicantExists = false;
    if (containingCell != null)
    {
      applicantExists = BattleField.GetMultiplayerEditApplicant(containingCell, targetWorldPosition, m_battleUnitMenuBar.Side) != null;
      // Over a cell the indicator snaps to the cell's centre; off the grid it follows the raw
      // ground point under the finger.
      indicatorWorldPosition = containingCell.WorldPosition;
    }
    m_cellIndicator.Colour = applicantExists ? CellIndicator.IndicatorColour.Blue : CellIndicator.IndicatorColour.Red;
    m_cellIndicator.Position = indicatorWorldPosition;
    return m_quitPhase ? UpdateResult.DestroyMe : UpdateResult.KeepMe;
  }
  
  public override void OnDestroy ()
  {
    base.OnDestroy();
    m_battleUnitMenuBar.SelectSlot(null);
    m_cellIndicator.Colour = CellIndicator.IndicatorColour.None;
  }
  
  protected override void OnInitialize ()
  {
    m_battleUnitMenuBar.Enabled = true;
  }
  
  protected override bool HandleFingerDown ()
  {
    m_quitPhase = true;
    return false;
  }
  
  protected override bool HandleFingerUp ()
  {
    GridCell containingCell = m_battleField.GetContainingCell(m_fingerPosition);
    if (containingCell != null)
    {
      Vector3 position = m_level.WorldPositionOnGround(m_fingerPosition);
      // This is the same applicant lookup the frame update uses, so a blue indicator at release
      // means this branch runs for that position.
      Unit unitToRotate = BattleField.GetMultiplayerEditApplicant(containingCell, position, m_battleUnitMenuBar.Side);
      if (unitToRotate != null)
      {
        m_battleUnitMenuBar.Unit = unitToRotate;
        m_draggingSlot.PerformClick(Vector2.zero);
      }
    }
    m_quitPhase = true;
    return true;
  }
  
  protected override bool HandleFingerMove ()
  {
    return true;
  }
  
  private readonly BattleField m_battleField;
  private readonly BattleUnitMenuBar m_battleUnitMenuBar;
  private readonly UIButton m_draggingSlot;
  private readonly CellIndicator m_cellIndicator;
  private readonly bool m_usePowerByDragging;
  private bool m_quitPhase;
}   // public class MultiplayerEditUnitInputBehaviour : InputBehaviour
