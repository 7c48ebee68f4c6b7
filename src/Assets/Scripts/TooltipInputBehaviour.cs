/*
 * Opens a tooltip that pauses the game when a finger is held still for 0.75 s of real time on a
 * menu bar element or on a deployed unit's grid cell, and handles taps on that tooltip.
 * Finger-down records the target and starts the hold timer, and a finger-move cancels the hold if
 * the finger leaves that element or cell. FrameStepUpdate advances the timer, and HandleFingerHold
 * chooses what the tooltip shows. While the tooltip is open, a tap that starts and ends inside it
 * may sell the held building, then closes it and unpauses. The shown unit, power and sell flags
 * are kept so SaveState and LoadState can write and reopen an open tooltip.
 */
using System;
using System.IO;
using UnityEngine;

public class TooltipInputBehaviour : InputBehaviour
{
/// <summary>
/// Compared against real time, so a hold keeps counting even while game time is paused.
/// </summary>
const float HoldThresholdTime = 0.75f;
	private readonly BattleField m_battleField;
	private readonly MenuBar m_menuBar;
	/// <summary>
	/// Null when the three-argument constructor is used.
	/// </summary>
	private readonly MenuBar m_menuBar2;
	private readonly Tooltip   m_tooltip;

	private Vector2 m_fingerDownPosition;
	/// <summary>
	/// Same value as the start point, but set only for menu holds; HandleFingerHold looks up the
	/// element at this point.
	/// </summary>
	private Vector2 m_fingerDownInMenuPosition;
	private bool    m_fingerHolding;
	private float   m_fingerHeldTime;
	private MenuBar m_fingerDownMenuBar;
	private UIElement m_fingerDownElement;
	private bool      m_fingerDownInTooltip;
	/// <summary>
	/// Element under the finger at the last touch-down on a menu bar while the tooltip was closed;
	/// this is what SellUnit receives when the tooltip returns OK.
	/// </summary>
	private UIElement m_tooltipElement;
	private Unit      m_fingerDownUnit;
	/// <summary>
	/// These four hold the last tooltip parameters, written out by SaveState.
	/// </summary>
	private UnitType   m_stateUnitType;
	private PowerType  m_statePowerType;
	private bool       m_stateShowSellButton;
	private bool	   m_stateEnableSellButton;

	public TooltipInputBehaviour(
		Level level,
		BattleField battleField,
		MenuBar menuBar) :
		base(level)
	{
		m_menuBar         = menuBar;
		m_battleField     = battleField;

		m_tooltip         = level.Tooltip;
	}

	public TooltipInputBehaviour(
		Level level,
		BattleField battleField,
		MenuBar menuBar,
		MenuBar menuBar2) :
		base(level)
	{
		m_menuBar         = menuBar;
		m_menuBar2        = menuBar2;
		m_battleField     = battleField;

		m_tooltip         = level.Tooltip;
	}

	//--------------------------------------------------------------------------
	public override UpdateResult FrameStepUpdate(float deltaGameTime, float deltaRealTime)
	{
		m_tooltip.FrameStepUpdate(deltaGameTime, deltaRealTime);

		if (m_fingerHolding)
		{
			// Worked example: with 0.3 s frames the timer reads 0.3, 0.6, then 0.9, so the hold
			// fires on the third frame. HandleFingerHold clears m_fingerHolding at once, so it
			// fires only once per touch.
			m_fingerHeldTime += deltaRealTime;
			if (m_fingerHeldTime >= HoldThresholdTime)
			{
				HandleFingerHold();
			}
		}

		return UpdateResult.KeepMe;
	}

	//--------------------------------------------------------------------------
	protected override bool HandleFingerDown()
	{
		// No tooltips in multiplayer or when the level disables them.
		if (Level.TheLevel.Multiplayer ||!m_level.CanShowTooltip)
		{
			return false;
		}

		m_fingerDownPosition = m_fingerPosition;

		// A touch inside an open tooltip is remembered for the release and claimed. Only this case
		// returns true.
		if (m_tooltip.Enabled)
		{
			if (m_tooltip.IsInside(m_fingerPosition))
			{
				m_fingerDownInTooltip = true;
				return true;
			}
		}
		else
		{
			m_fingerDownInTooltip = false;
		}

		// The second bar is tried when the first doesn't contain the point; it may be null, hence
		// the check. A touch on neither bar falls to the unit branch.
		MenuBar menuBar = m_menuBar.IsInside(m_fingerPosition) ? m_menuBar : m_menuBar2;
		if (menuBar != null && menuBar.IsInside(m_fingerPosition))
		{
			// The element is captured only while the tooltip is closed, so an open tooltip keeps
			// the element it was opened for.
			if (!m_tooltip.Enabled) m_tooltipElement = menuBar.GetFrontUIElement(m_fingerPosition);

			if (menuBar.IsInside(m_fingerDownPosition))
			{
				m_fingerDownMenuBar = menuBar;
				m_fingerDownElement = menuBar.GetFrontUIElement(m_fingerPosition);
				m_fingerDownUnit = null;
				m_fingerDownInMenuPosition = m_fingerDownPosition;
				m_fingerHolding = true;
				m_fingerHeldTime = 0;
			}
		}
		else if (m_level.CanShowTooltipForDeployedUnit)
		{
			// Unit tooltips need the level's permission and a cell with a TooltipUnit. Clearing
			// m_fingerDownElement makes the move check follow the unit instead.
			GridCell containingCell = m_battleField.GetContainingCell(m_fingerPosition);
			if (containingCell != null)
			{
				Unit tooltipUnit = containingCell.TooltipUnit;
				if (tooltipUnit != null)
				{
					m_fingerDownUnit = tooltipUnit;
					m_fingerDownElement = null;
					m_fingerHolding = true;
					m_fingerHeldTime = 0;
				}
			}
		}

		return false;
	}

	protected override bool HandleFingerMove()
	{
		if (!m_level.CanShowTooltip)
		{
			return false;
		}
		// While the tooltip is open every move is claimed.
		if (m_tooltip.Enabled)
		{
			return true;
		}
		if (m_fingerHolding)
		{
			// A hold survives a move only while the finger stays over the same unit's cell, or
			// over the same front element of the same bar; otherwise it is cancelled.
			if (m_fingerDownUnit != null)
			{
				GridCell containingCell = m_battleField.GetContainingCell(m_fingerPosition);
				if (containingCell != null && containingCell.TooltipUnit == m_fingerDownUnit)
				{
					return true;
				}
			}
			if (m_fingerDownMenuBar != null && m_fingerDownMenuBar.IsInside(m_fingerPosition) && m_fingerDownElement == m_fingerDownMenuBar.GetFrontUIElement(m_fingerPosition))
			{
				return true;
			}
			m_fingerHolding = false;
		}
		return false;
	}

	protected override bool HandleFingerUp()
	{
		if (!m_level.CanShowTooltip)
		{
			return false;
		}
		if (m_tooltip.Enabled)
		{
			// Only a touch that began inside is passed to the tooltip. Any result other than
			// KeepMeClosed closes it and unpauses, and OK also sells the stored element.
			if (m_fingerDownInTooltip)
			{
				ClickedResult clickedResult = m_tooltip.Clicked(m_fingerPosition);
				if (clickedResult != ClickedResult.KeepMeClosed)
				{
					if (clickedResult == ClickedResult.OK)
					{
						m_level.SellUnit(m_tooltipElement as UnitPowerButton);
					}
					m_tooltip.Enabled = false;
					m_level.Pause(false, false);
				}
			}
			// Any release while the tooltip is open ends the hold and is claimed.
			m_fingerHolding = false;
			return true;
		}

		// A release before the threshold cancels the pending hold. The held time isn't reset here;
		// the next hold start zeroes it.
		if (m_fingerHeldTime < HoldThresholdTime)
		{
			m_fingerHolding = false;
		}

		return false;
	}

	//--------------------------------------------------------------------------
	private void HandleFingerHold()
	{
		// Cleared first so the hold fires once.
		m_fingerHolding = false;
		if (m_fingerDownUnit != null)
		{
			// The cell at the touch start is read again, so the tooltip shows whatever unit is
			// there now. Non-HQ buildings show a sell button, but it is never enabled from here.
			GridCell containingCell = m_battleField.GetContainingCell(m_fingerDownPosition);
			if (containingCell != null)
			{
				Unit tooltipUnit = containingCell.TooltipUnit;
				if (tooltipUnit != null)
				{
					EnableTooltip(tooltipUnit.Type, PowerType.None, tooltipUnit is BuildingUnit && tooltipUnit.Type != UnitType.HQ, false);
				}
			}
		}
		else if (m_fingerDownMenuBar != null)
		{
			UIElement frontUIElement = m_fingerDownMenuBar.GetFrontUIElement(m_fingerDownInMenuPosition);
			if (frontUIElement != null && frontUIElement is UnitPowerButton)
			{
				UnitPowerButton unitPowerButton = frontUIElement as UnitPowerButton;
				if (unitPowerButton.AllowTooltip)
				{
					UnitType unitType2 = unitPowerButton.UnitType;
					// A starred button for a non-elite unit shows the tooltip of its elite type.
					if (unitType2 != UnitType.None && unitPowerButton.StarCount > 0 && !Unit.IsEliteBattleUnit(unitType2))
					{
						unitType2 = Unit.GetEliteType(unitType2);
					}
					// A sell button appears only for non-HQ building buttons that don't show
					// costs, and it is enabled as the level's CanSellBuildings allows.
					EnableTooltip(unitType2, unitPowerButton.PowerType, !unitPowerButton.ShowCosts && Unit.IsBuildingUnit(unitPowerButton.UnitType) && unitPowerButton.UnitType != UnitType.HQ, m_level.CanSellBuildings);
				}
			}
		}
	}

	//--------------------------------------------------------------------------
	private void EnableTooltip(UnitType unitType, PowerType powerType, bool showSellButton, bool enableSellButton)
	{
		// State
		m_stateUnitType = unitType;
		m_statePowerType = powerType;
		m_stateShowSellButton = showSellButton;
		m_stateEnableSellButton = enableSellButton;

		// States
		m_fingerDownInTooltip = false;

		m_level.PlayUISound(Level.SoundTuningValues2D.OpenTooltipSound, Level.SoundTuningValues2D.OpenTooltipSoundVolume);
		m_tooltip.SetParameters(unitType, powerType, showSellButton, enableSellButton);
		m_tooltip.Enabled = true;
		// Opening any tooltip pauses the game; HandleFingerUp undoes this when the tooltip closes.
		m_level.Pause(true);
	}

	//--------------------------------------------------------------------------
	public override void ShowUITooltip(ManagedTextureID texture, UITooltip uiTooltip)
	{
		// State
		m_stateUnitType   = UnitType.None;
		m_statePowerType  = PowerType.None;
		
		// States
		m_fingerDownInTooltip = false;

		m_level.PlayUISound(Level.SoundTuningValues2D.OpenTooltipSound, Level.SoundTuningValues2D.OpenTooltipSoundVolume);
		// Aspect-style tooltips also pass their positive and negative aspect lists.
		if (uiTooltip is AspectsStyleUITooltip)
		{
			var uiTooltipAspect = (uiTooltip as AspectsStyleUITooltip);
			m_tooltip.SetParameters(texture, uiTooltipAspect.Title, uiTooltipAspect.PositiveAspects, uiTooltipAspect.NegativeAspects, uiTooltipAspect.Message);
		}
		else
		{
			m_tooltip.SetParameters(texture, uiTooltip.Title, uiTooltip.Message);
		}
		m_tooltip.Enabled = true;
		m_level.Pause(true);
	}

	//--------------------------------------------------------------------------
	public void SaveState(StreamWriter writer)
	{
		// Format: a start line, then a single "state UnitType PowerType bool bool" line only while
		// the tooltip is open, then an end line. The enum and bool values are written as their
		// names so Enum.Parse and bool.Parse can read them back.
		writer.WriteLine("tooltipinputbehaviour start");

		if (m_tooltip.Enabled)
		{
			// State
			writer.WriteLine(string.Format("{0} {1} {2} {3} {4}", 
				"state", 
				m_stateUnitType, 
				m_statePowerType, 
				m_stateShowSellButton,
				m_stateEnableSellButton));
		}

		writer.WriteLine("tooltipinputbehaviour end");
	}

	public void LoadState(TextReader reader)
	{
		// The start line is consumed without being checked.
		var header = reader.ReadLine();

		var endOfPreviousState = false;
		// Lines are read until the first one whose first word isn't "state", normally the end
		// line, which is consumed too.
		while (!endOfPreviousState)
		{
			var words = reader.ReadWords(' ');
			switch (words[0])
			{
				case "state":
					{
						UnitType unitType     = (UnitType)Enum.Parse(typeof(UnitType), words[1]);
						PowerType powerType   = (PowerType)Enum.Parse(typeof(PowerType), words[2]);
						bool      showSell    = bool.Parse(words[3]);
						bool	  enableSell  = bool.Parse(words[4]);

						// A None/None state leaves the tooltip closed; any other state reopens it
						// and pauses the game again.
						if (unitType != UnitType.None || powerType != PowerType.None)
						{
							EnableTooltip(unitType, powerType, showSell, enableSell);
						}
					}
                    break;
				default:
					endOfPreviousState = true;
					break;
			}
		}
	}
}
