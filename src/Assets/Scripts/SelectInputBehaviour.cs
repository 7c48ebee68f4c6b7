/*
 * Handles one player's taps and drags on the units menu bar and the battlefield, and decides which
 * input behaviour comes next. A finger-down records where the touch started and which slot is
 * under it. A finger-move off a ready, placeable slot starts a placement or power behaviour. A
 * finger-up on that same slot selects it, explains why it can't be used, or cancels its
 * production. A finger-up elsewhere that moved under 20 units first offers the tap to clutter,
 * then to the closest selectable unit, which opens an edit behaviour with either the building bar
 * or the battle unit bar.
 */
using UnityEngine;

public class SelectInputBehaviour : InputBehaviour
{
private readonly UnitsMenuBar m_unitsMenuBar;
	private readonly BattleField m_battleField;
	private readonly BuildingUnitMenuBar m_buildingUnitMenuBar;
	private readonly BattleUnitMenuBar m_battleUnitMenuBar;
	private readonly OKCancelMenuBar m_okCancelMenuBar;
	private readonly ResourcesBar m_resourcesBar;

	/// <summary>
	/// Start point of the current touch, compared with the release point to tell a tap (under 20
	/// units) from a drag.
	/// </summary>
	private Vector2 m_fingerDownPosition;
	/// <summary>
	/// Slot under the finger at touch start; moves and releases act only on this slot, and it is
	/// cleared on release.
	/// </summary>
	private UnitPowerButton m_fingerDownSlot;
	/// <summary>
	/// True only while a touch that began on a non-empty slot of an enabled units bar is in
	/// progress; it routes the release to the menu path.
	/// </summary>
	private bool m_fingerDownInMenu;

	private bool m_destroyed;

	public SelectInputBehaviour(Level level, BattleField battleField, UnitsMenuBar unitsMenuBar, BattleUnitMenuBar battleUnitMenuBar, ResourcesBar resourceBar) :
		base(level)
	{
		m_battleField = battleField;
		m_unitsMenuBar  = unitsMenuBar;
		// The bar's side chooses the finger: Left tracks player 1, any other side player 2. If
		// that finger is already down at construction, the start point is seeded so the first
		// release measures movement from the real start rather than from the zero vector.
		var fingerID = m_unitsMenuBar.Side == Side.Left ? m_level.TrackingFingerPlayer1 : m_level.TrackingFingerPlayer2;
		if (m_level.FingerDown(fingerID))
		{
			m_fingerDownPosition = m_level.FingerPosition(fingerID);
		}

		m_resourcesBar    = resourceBar;

		// Created and owned here, and handed to EditUnitInputBehaviour when SelectUnit picks a
		// building.
		m_buildingUnitMenuBar = new BuildingUnitMenuBar(level, unitsMenuBar, 17u);

		m_battleUnitMenuBar = battleUnitMenuBar;
		m_okCancelMenuBar   = new OKCancelMenuBar(level, 1u);

		// In single-player a tooltip behaviour is queued from the start; in multiplayer nothing is
		// queued until a slot or unit is chosen.
		if (!m_level.Multiplayer)
		{
			SetNextInputBehaviour(new TooltipInputBehaviour(level, m_battleField, m_unitsMenuBar));
		}
    }

	public BuildingUnitMenuBar BuildingUnitMenuBar
	{
		get { return m_buildingUnitMenuBar; }
	}

	//--------------------------------------------------------------------------
	public override UpdateResult FrameStepUpdate(float deltaGameTime, float deltaRealTime)
	{
		// A DestroyMe from the base update is not passed on: a tooltip behaviour covering both the
		// building bar and the units bar is queued, the units bar is re-enabled, and this
		// behaviour always stays alive.
		if (base.FrameStepUpdate(deltaGameTime, deltaRealTime) == UpdateResult.DestroyMe)
		{
			SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_buildingUnitMenuBar, m_unitsMenuBar));
			m_level.EnableUnitsMenuBar(m_unitsMenuBar, true);
		}
		// The units bar is stepped every frame, whatever the base result was.
		m_unitsMenuBar.FrameStepUpdate(deltaGameTime, deltaRealTime);
		return UpdateResult.KeepMe;
	}
    
	protected override bool HandleFingerDown()
	{
		m_fingerDownPosition = m_fingerPosition;

		m_fingerDownSlot     = m_unitsMenuBar.GetSlot(m_fingerPosition);
		// A null slot, an empty slot or a disabled bar makes the touch an outside-menu touch, so
		// its release goes to HandleFingerUpOutsideMenu.
		m_fingerDownInMenu   = m_unitsMenuBar.Enabled && m_fingerDownSlot != null && !m_fingerDownSlot.Empty;

		return m_fingerDownInMenu;
	}

	protected override bool HandleFingerUp()
	{
		if (m_fingerDownInMenu)
		{
			var slot = m_unitsMenuBar.GetSlot(m_fingerPosition);

			// Releasing on a different slot than the pressed one falls through to outside-menu
			// handling, so dragging across slots activates neither. The flags are cleared first so
			// the next touch starts fresh.
			var sameSlotDepressed = m_fingerDownSlot == slot;

			m_fingerDownInMenu   = false;
			m_fingerDownSlot     = null;

			if (sameSlotDepressed)
			{
				return HandleFingerUpInMenu();
			}
		}

		return HandleFingerUpOutsideMenu();
	}

	protected override bool HandleFingerMove()
	{
		if (m_fingerDownInMenu)
		{
			var slot = m_unitsMenuBar.GetSlot(m_fingerPosition);

			// Dragging off the pressed slot starts a placement only when that slot's build is
			// exactly complete (FractionComplete 1) and it is placeable. Apart from a kind the
			// level forbids, the move is consumed for as long as the touch began in the menu.
			if (slot != m_fingerDownSlot &&
				m_fingerDownSlot != null && !m_fingerDownSlot.Empty &&
				m_fingerDownSlot.FractionComplete == 1 && m_fingerDownSlot.Placeable)
			{
				if ((Unit.IsBuildingUnit(m_fingerDownSlot.UnitType) && !m_level.CanSelectMenuBarBuildingUnits) ||
					(Unit.IsBattleUnit(m_fingerDownSlot.UnitType) && !m_level.CanSelectMenuBarBattleUnits))
				{
					return false;
				}

				// The current next behaviour is passed as the fallback, so it stays in place when
				// no slot behaviour fits.
				SetNextInputBehaviour(GetSlotInputBehaviour(m_level, m_battleField, m_unitsMenuBar, m_okCancelMenuBar, m_fingerDownSlot, NextInputBehaviour));
			}

			return true;                                                                                                                                                            
		}

		return false;
	}

	//--------------------------------------------------------------------------
	private bool HandleFingerUpInMenu()
	{
		if (!m_unitsMenuBar.Enabled)
			return false;

		// Re-read at the release point. HandleFingerUp only calls this when it matches the pressed
		// slot, which was non-null at finger-down.
		var slot = m_unitsMenuBar.GetSlot(m_fingerPosition);

		// A frozen slot swallows the tap with no effect.
		if (slot.Frozen)
		{
			return true;
		}

		// Slots with neither a unit nor a power, and unit kinds the level forbids, are rejected.
		if (	(slot.UnitType == UnitType.None && slot.PowerType == PowerType.None) ||
				(Unit.IsBuildingUnit(slot.UnitType) && !m_level.CanSelectMenuBarBuildingUnits) ||
				(Unit.IsBattleUnit(slot.UnitType) && !m_level.CanSelectMenuBarBattleUnits) )
		{
			return false;
		}

		if (slot.FractionComplete >= 1)
		{
			if (slot.Placeable)
			{
				// Tapping the already-selected slot toggles it off and returns to the tooltip
				// behaviour. Otherwise the tooltip is queued first, so GetSlotInputBehaviour gets
				// it as the fallback and it remains when nothing can be placed, for example a
				// building while CanPlaceBuildings is false.
				if (m_unitsMenuBar.IsSlotSelected(slot))
				{
					SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_unitsMenuBar));
				}
				else
				{
					SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_unitsMenuBar));
					SetNextInputBehaviour(GetSlotInputBehaviour(m_level, m_battleField, m_unitsMenuBar, m_okCancelMenuBar, slot, NextInputBehaviour));
				}

				return true;
			}

			// Inform player why cannot use slot
			if (Unit.IsBattleUnit(slot.UnitType))
			{
				// A battle unit that is built but not placeable gets the troop-limit message. Each
				// listed building type gets its own message, and any other type sends None.
				m_level.SetInfoBarMessage(m_unitsMenuBar.Side, LocalizedStringID.CannotCommandMoreTroops);
			}
			else
			{
				var message = LocalizedStringID.None;
				switch (slot.UnitType)
				{
					case UnitType.Market: message = LocalizedStringID.CannotBuildMarket; break;
					case UnitType.Blacksmith: message = LocalizedStringID.CannotBuildBlacksmith; break;
					case UnitType.LumberCamp: message = LocalizedStringID.CannotBuildLumber; break;
					case UnitType.Shrine: message = LocalizedStringID.CannotBuildShrine; break;
					case UnitType.Dojo: message = LocalizedStringID.CannotBuildDojo; break;
					case UnitType.Barracks: message = LocalizedStringID.CannotBuildBarracks; break;
					case UnitType.Monastery: message = LocalizedStringID.CannotBuildMon; break;
				}
				m_level.SetInfoBarMessage(m_unitsMenuBar.Side, message);
			}

			return false;
		}
		else if (!m_level.Multiplayer)
		{
			// Cancel production.
			m_level.PlayUISound(Level.SoundTuningValues2D.CancelProductionSound, Level.SoundTuningValues2D.CancelProductionSoundVolume);

			if (slot.BuildContributor != null)
			{
				slot.BuildContributor.CancelProduction();
			}

			m_level.CancelUnitsBarProduction(slot);
		}
		return true;
	}

	//--------------------------------------------------------------------------
	private bool HandleFingerUpOutsideMenu()
	{
		// Special - if the edit unit input behaviour is the next input behaviour and if unit selection when edit unit input behaviour is active is not allowed,
		//           handle finger up outside menu is considered complete - there is nothing else to do.
		//
		if (NextInputBehaviour is EditUnitInputBehaviour && !m_level.AllowDeselectingUnits)
			return false;

		// Worked example: a touch from (100,100) released at (112,116) moves exactly 20, which is
		// not below 20, so it counts as a drag and neither clutter nor units are tried.
		var moveMagnitude = (m_fingerDownPosition - m_fingerPosition).magnitude;
		if (moveMagnitude < 20f)
		{
			// Clutter gets the first chance at a tap, but only an OK result consumes it; any other
			// result falls through to unit selection.
			var clutter = m_battleField.GetClutter(m_fingerPosition);
			if (clutter != null)
			{
				var result = clutter.Clicked();
				if (result == ClickedResult.OK)
				{
					return true;
				}
			}
		}

		// Units can't be selected while a building is being placed.
		if (!(NextInputBehaviour is PlaceBuildingUnitInputBehaviour) && moveMagnitude < 20f)
		{
			Unit unit = null;
			if (NextInputBehaviour is EditUnitInputBehaviour)
			{
				// The unit currently being edited, if any, is passed as GetClosestUnit's third
				// argument.
				unit = (NextInputBehaviour as EditUnitInputBehaviour).Unit;
			}
			var clickedUnit = m_battleField.GetClosestUnit(m_fingerPosition, m_unitsMenuBar.Side, unit);
			if (clickedUnit != null)
			{
				// The hit is replaced by its SelectableUnit, which may itself be null, hence the
				// second check.
				clickedUnit = clickedUnit.SelectableUnit;
			}
			if (clickedUnit != null)
			{
				// In multiplayer, tapping the unit already shown in the battle unit bar toggles it
				// off: the bar is cleared, the units bar re-enabled and no next behaviour is left.
				if (m_level.Multiplayer && m_battleUnitMenuBar.Unit == clickedUnit)
				{
					m_battleUnitMenuBar.Unit = null;
					m_level.EnableUnitsMenuBar(m_unitsMenuBar, true);
					SetNextInputBehaviour(null);
					return true;
				}
				else if (SelectUnit(clickedUnit))
				{
					return true;
				}
			}
			// In single-player, a miss or a refused selection drops back to the tooltip behaviour;
			// in multiplayer the current selection is kept.
			if (!m_level.Multiplayer)
			{
				DeselectUnit();
			}
		}
		return false;
	}

	public void DeselectUnit()
	{
		SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_unitsMenuBar));
		m_level.EnableUnitsMenuBar(m_unitsMenuBar, true);
	}

	//--------------------------------------------------------------------------
	private static InputBehaviour GetSlotInputBehaviour(Level level, BattleField battleField, UnitsMenuBar unitsMenuBar, OKCancelMenuBar okCancelMenuBar, UnitPowerButton slot, InputBehaviour currentInputBehaviour)
	{
		// Priority order: a power first, then a battle unit other than a watchtower, then anything
		// else as a building if the level allows placing. Watchtowers therefore take the building
		// path.
		if (slot.PowerType != PowerType.None)
		{
			return new UsePowerInputBehaviour(level, battleField, unitsMenuBar, slot);

		}
		else if (Unit.IsBattleUnit(slot.UnitType) && !Unit.IsWatchtower(slot.UnitType))
		{
			return new PlaceBattleUnitInputBehaviour(level, battleField, unitsMenuBar, slot);
		}
		else if (level.CanPlaceBuildings)
		{
			return new PlaceBuildingUnitInputBehaviour(level, battleField, okCancelMenuBar, unitsMenuBar, slot);
		}

		return currentInputBehaviour;
	}

	public bool SelectUnit(Unit clickedUnit)
	{
		//Check if edit unit input behaviour is allowed - return false if it isn't as there is nothing further to do
		if ((clickedUnit is BuildingUnit && !m_level.CanSelectBuildingUnits) ||
			  (clickedUnit.Type == UnitType.GeneralBuilding && !m_level.CanSelectGeneralUnit) ||
			  (clickedUnit.Type == UnitType.HQ && !m_level.CanSelectHeadquarters) ||
			  (clickedUnit.Type == UnitType.Market && !m_level.CanSelectMarket) ||
			  (clickedUnit.Type == UnitType.Blacksmith && !m_level.CanSelectBlacksmith) ||
			  (clickedUnit.Type == UnitType.LumberCamp && !m_level.CanSelectLumbercamp) ||
			  (clickedUnit.Type == UnitType.Shrine && !m_level.CanSelectShrine) ||
			  (clickedUnit.Type == UnitType.Dojo && !m_level.CanSelectDojo) ||
			  (clickedUnit.Type == UnitType.Barracks && !m_level.CanSelectBarracks) ||
			  (clickedUnit.Type == UnitType.Monastery && !m_level.CanSelectMonastery) ||
			  (clickedUnit is BattleUnit && !m_level.CanSelectBattleUnits) ||
			  (m_level.AllowUnitSelectionOnlyInIndicatedCells && !m_battleField.IsIndicatedGridCell(clickedUnit.Cell))
			)
		{
			return false;
		}

		// Tapping the unit already being edited returns false and changes nothing.
		if (!(NextInputBehaviour is EditUnitInputBehaviour) ||
				(NextInputBehaviour as EditUnitInputBehaviour).Unit != clickedUnit)
		{
			// In multiplayer the bars come from the clicked unit's side; in single-player this
			// behaviour's own bars are used. The units bar is enabled only when a building was
			// clicked.
			var clickedUnitUnitsMenuBar = m_level.Multiplayer ? m_level.UnitsMenuBarForSide(clickedUnit.Side) : m_unitsMenuBar;
			m_level.EnableUnitsMenuBar(clickedUnitUnitsMenuBar, clickedUnit is BuildingUnit);
			var clickedUnitBattleUnitsMenuBar = m_level.Multiplayer ? m_level.BattleUnitMenuBarForSide(clickedUnit.Side) : m_battleUnitMenuBar;
			// Buildings get the building bar and battle units get the battle unit bar, while the
			// edit behaviour still receives this behaviour's own units bar.
			var menuBar = clickedUnit is BuildingUnit ? (MenuBar)m_buildingUnitMenuBar : clickedUnitBattleUnitsMenuBar;
			SetNextInputBehaviour(new EditUnitInputBehaviour(m_level, m_battleField, clickedUnit, menuBar, m_unitsMenuBar, m_resourcesBar));

			m_level.PlayUISound(AudioHelper2D.GetSelectUnitClip(clickedUnit.Type), AudioHelper2D.GetSelectUnitClipVolume(clickedUnit.Type));

			return true;
		}

		return false;
	}
}
