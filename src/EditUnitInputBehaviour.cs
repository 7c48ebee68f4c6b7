/*
 * Drives the selection state of one unit. It shows the unit's edit menu bar, marks the unit with a
 * trailing cell indicator or a highlighted building shape, and for battle units shows up to five
 * upcoming path cells. A TooltipInputBehaviour child sits in front of it and is recreated whenever
 * it ends; in multiplayer, a press on a finished menu slot installs a
 * MultiplayerEditUnitInputBehaviour child instead. FrameStepUpdate reports DestroyMe once the unit
 * dies or becomes unselectable, or the menu is closed or dismissed, and OnDestroy undoes the
 * highlights and selection.
 */
using UnityEngine;

public class EditUnitInputBehaviour : InputBehaviour
{
    /// <summary>
    /// Number of time steps the path indicators stay hidden after the unit enters Ready or Move.
    /// </summary>
    private const int DelayBeforeShowingPathIndicators = 2;

    private readonly BattleField m_battleField;
    private readonly Unit m_unit;
    private readonly MenuBar m_editMenuBar;
    private readonly UnitsMenuBar m_unitsMenuBar;
    private readonly ResourcesBar m_resourcesBar;
    private readonly CellIndicator m_cellIndicator;
    private Vector2 m_fingerDownPosition;
    private UnitType m_fingerDownUnitType;
    private PowerType m_fingerDownPowerType;
    private bool m_quitPhase;

    private readonly CellIndicator[] m_pathIndicators = new CellIndicator[5];
    private int m_delayBeforeShowingPathIndicators = DelayBeforeShowingPathIndicators;
    /// <summary>
    /// Blend progress from the indicator's old position to the unit's; 1 means no blend is running.
    /// </summary>
    private float m_blendCellIndicatorPositionFactor = 1f;

    public EditUnitInputBehaviour(
        Level level,
        BattleField battleField,
        Unit unit,
        MenuBar editUnitMenuBar,
        UnitsMenuBar unitsMenuBar,
        ResourcesBar resourcesBar
    ) : base(level)
    {
        m_battleField = battleField;
        m_unit = unit;
        m_editMenuBar = editUnitMenuBar;
        m_unitsMenuBar = unitsMenuBar;
        m_resourcesBar = resourcesBar;

        m_editMenuBar.Unit = unit;
        m_editMenuBar.Dismissed = false;

        // Battle units and buildings with custom selection get a white cell indicator. Other units
        // are treated as buildings whose shape is highlighted together with the clutter that
        // influences it.
        if (unit is BattleUnit || (unit is BuildingUnit && (unit as BuildingUnit).UsesCustomSelection))
        {
            m_cellIndicator = new CellIndicator
                              {
                                  Colour = CellIndicator.IndicatorColour.White,
                                  Position = m_unit.Position
                              };
        }
        else
        {
            BuildingShape shape = (m_unit as BuildingUnit).Shape;
            shape.SelectHighlight = true;
            shape.BonusClutters = m_battleField.GetInfluencingClutter(shape, shape.BonusClutterType);
        }

        // Five path indicators, all using the white indicator transform, one per cell ahead.
        if (unit is BattleUnit)
        {
            var whiteIndicator = Level.TheLevel.UITuningValues.PathIndicatorWhite;
            var textures = new System.Collections.Generic.List<Transform>
                           {
                               whiteIndicator,
                               whiteIndicator,
                               whiteIndicator,
                               whiteIndicator,
                               whiteIndicator
                           };

            for (int i = 0; i < m_pathIndicators.Length; ++i)
            {
                m_pathIndicators[i] = new CellIndicator(1, textures);
            }
        }
        else
        {
            ((BuildingUnit) unit).Selected = true;
        }

        SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_editMenuBar, m_unitsMenuBar));
    }

    public Unit Unit
    {
        get { return m_unit; }
    }

    /// <summary>
    /// Runs when a parent installs this behaviour. It replaces the tooltip child made in the
    /// constructor and claims the battlefield selection.
    /// </summary>
    protected override void OnInitialize()
    {
        SetHighlightedResources();
        SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_editMenuBar, m_unitsMenuBar));
        m_editMenuBar.Enabled = true;
        m_battleField.SelectedUnit = Unit;
        m_level.SetPlayer1InfoBarPosition();
    }

    public override void TimeStepUpdate(float deltaTime)
    {
        base.TimeStepUpdate(deltaTime);
        if (m_unit is BattleUnit)
        {
            this.UpdateBattleUnitPathIndicators();
        }
    }

    public override UpdateResult FrameStepUpdate(float deltaGameTime, float deltaRealTime)
    {
        // A child that has finished is replaced by a fresh tooltip behaviour.
        if (base.FrameStepUpdate(deltaGameTime, deltaRealTime) == UpdateResult.DestroyMe)
        {
            SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_editMenuBar, m_unitsMenuBar));
        }

        // Destruction, death or loss of selectability ends the behaviour, and a building's
        // Selected flag follows that result every frame.
        bool quitIfNotAlive = m_unit.Destroyed;

        if (m_unit is BattleUnit)
        {
            var battleUnit = m_unit as BattleUnit;
            quitIfNotAlive |= !battleUnit.IsAlive;
        }
        else if (m_unit is BuildingUnit)
        {
            var buildingUnit = m_unit as BuildingUnit;
            quitIfNotAlive |= !buildingUnit.IsSelectable;
            buildingUnit.Selected = !quitIfNotAlive;
        }

        if (quitIfNotAlive)
        {
            m_quitPhase = true;
        }

        if (!m_quitPhase)
        {
            if (m_cellIndicator != null)
            {
                // The indicator eases toward the unit. Once it drifts more than about 0.03 units
                // (squared distance 0.001), the factor restarts at 0 and grows by 0.25 per second
                // of game time, and each frame the indicator moves that fraction of the remaining
                // gap. For example, after 1 second of game time the factor is 0.25 and the
                // indicator covers a quarter of what remains. Past 1 the factor is clamped, and
                // the next frame either snaps or restarts.
                if (m_blendCellIndicatorPositionFactor < 1)
                {
                    m_blendCellIndicatorPositionFactor += 0.25f*deltaGameTime;
                    m_cellIndicator.Position = (1 - m_blendCellIndicatorPositionFactor)*m_cellIndicator.Position + m_blendCellIndicatorPositionFactor*m_unit.Position;

                    if (m_blendCellIndicatorPositionFactor > 1)
                    {
                        m_blendCellIndicatorPositionFactor = 1;
                    }
                }
                else if ((m_cellIndicator.Position - m_unit.Position).sqrMagnitude > 0.001f)
                {
                    m_blendCellIndicatorPositionFactor = 0;
                }
                else
                {
                    m_cellIndicator.Position = m_unit.Position;
                }
            }
            else
            {
                BuildingShape shape = (m_unit as BuildingUnit).Shape;
                shape.BonusClutters = m_battleField.GetInfluencingClutter(shape, shape.BonusClutterType);
            }
        }

        // In multiplayer a dismissed menu ends the behaviour, and the menu is no longer updated.
        if (m_level.Multiplayer && m_editMenuBar.Dismissed)
        {
            m_quitPhase = true;
        }
        else
        {
            m_editMenuBar.FrameStepUpdate(deltaGameTime, deltaRealTime);
        }

        return m_quitPhase ? UpdateResult.DestroyMe : UpdateResult.KeepMe;
    }

    public override void OnDestroy()
    {
        // The menu is disabled and the selection cleared before the child is destroyed. After that
        // the indicators are hidden and this behaviour's input handler is removed from the level.
        m_editMenuBar.Enabled = false;
        m_battleField.SelectedUnit = null; 

        base.OnDestroy();

        if (m_cellIndicator != null)
        {
            m_cellIndicator.Colour = CellIndicator.IndicatorColour.None;
        }
        else
        {
            BuildingShape shape = (m_unit as BuildingUnit).Shape;
            if (shape != null)
            {
                shape.BonusClutters = null;
                shape.ConflictingCells = null;
                shape.ClearConflictingCellsAdjacent();
                shape.SelectHighlight = false;
            }
        }

        foreach (CellIndicator pathIndicator in m_pathIndicators)
        {
            if (pathIndicator != null)
            {
                pathIndicator.Colour = CellIndicator.IndicatorColour.None;
            }
        }

        m_resourcesBar.HightlightResourceTypes(ResourceType.None, ResourceType.None);
        m_level.RemoveInputHandler(HandleInput);

        if (m_unit is BuildingUnit)
        {
            BuildingUnit buildingUnit = m_unit as BuildingUnit;

            buildingUnit.Selected = false;
            m_level.SetPlayer1InfoBarPosition();
        }
    }

    protected override bool HandleFingerDown()
    {
        // Saved so HandleFingerUp can tell a tap from a drag.
        m_fingerDownPosition = m_fingerPosition;

		if (m_level.Multiplayer && m_level.MultiplayerDraggableUnitEdits)
		{
	        if (m_editMenuBar.IsInside(m_fingerPosition))
	        {
	            var battleUnitMenuBar = m_editMenuBar as BattleUnitMenuBar;

	            if (battleUnitMenuBar != null)
	            {
	                UIButton uiButton = battleUnitMenuBar.GetSlot(m_fingerDownPosition);
	                // Only a slot whose FractionComplete has reached 1 can be dragged. The new
	                // child then receives later input first through HandleInput.
	                if (uiButton != null && uiButton.FractionComplete >= 1)
	                {
	                    SetNextInputBehaviour(new MultiplayerEditUnitInputBehaviour(m_level, m_battleField, battleUnitMenuBar, uiButton));
	                    return true;
	                }
	            }
	        }
		}  

        return false;
    }

    protected override bool HandleFingerUp()
    {
        bool handled = false;

        float moveDistance = (m_fingerPosition - m_fingerDownPosition).magnitude;

        // A tap is a release within 30 units, scaled by UIScale (60 at UIScale 2), of the press
        // point and inside the menu bar. A Close click result ends the behaviour.
        if (moveDistance < (30 * m_level.UIScale) && m_editMenuBar.IsInside(m_fingerPosition))
        {
            handled = true;

            ClickedResult clickedResult = m_editMenuBar.Clicked(m_fingerPosition);

            if (clickedResult == ClickedResult.Close)
            {
                m_quitPhase = true;
            }

            SetHighlightedResources();
        }

        return handled;
    }

    protected override bool HandleFingerMove()
    {
        return false;
    }

    private void SetHighlightedResources()
    {
        // Only buildings highlight a resource; battle units leave the bar unchanged.
        if (m_unit is BuildingUnit)
        {
            BuildingUnit unit = m_unit as BuildingUnit;
            ResourceType resourceType = unit.ResourceProduced;
            m_resourcesBar.HightlightResourceTypes(resourceType, ResourceType.None);
        }
    }

    private void UpdateBattleUnitPathIndicators()
    {
        BattleUnit unit = m_unit as BattleUnit;
        if (!unit.Definition.CanMove)
        {
            return;
        }

        // Indicators appear after DelayBeforeShowingPathIndicators time steps in Ready or Move.
        // Any other state hides them and restarts the delay.
        if (unit.CurrentState == BattleUnit.State.Ready || unit.CurrentState == BattleUnit.State.Move)
        {
            if (m_delayBeforeShowingPathIndicators > 0)
            {
                --m_delayBeforeShowingPathIndicators;
            }
            else
            {
                GridCell[] pathCells = unit.GetNextCells(m_pathIndicators.Length);

                for (int i = 0; i < m_pathIndicators.Length; ++i)
                {
                    CellIndicator pathIndicator = m_pathIndicators[i];

                    // A missing cell leaves its indicator where it was.
                    if (pathCells[i] != null)
                    {
                        m_pathIndicators[i].Position = pathCells[i].WorldPosition;
                    }

                    // An indicator shows the normal colour when there is no cell, when it is the
                    // first cell and the unit's CellOffset equals CellWidth, or when it is the
                    // last cell and the offset is non-zero; otherwise it shows red.
                    bool canMove = (pathCells[i] == null) || ((i == 0) && (unit.CellOffset == m_battleField.CellWidth)) || ((i >= (m_pathIndicators.Length - 1)) && (unit.CellOffset != 0));
                    pathIndicator.Colour = (canMove ? CellIndicator.IndicatorColour.Normal : CellIndicator.IndicatorColour.Red);
                }
            }
        }
        else
        {
            foreach (CellIndicator pathIndicator in m_pathIndicators)
            {
                pathIndicator.Colour = CellIndicator.IndicatorColour.None;
            }

            m_delayBeforeShowingPathIndicators = DelayBeforeShowingPathIndicators;
        }
    }

    public override void ShowUITooltip(ManagedTextureID texture, UITooltip uiTooltip)
    {
        if (NextInputBehaviour != null)
        {
            NextInputBehaviour.ShowUITooltip(texture, uiTooltip);
        }
    }
}
