/*
 * Scripts one stage as an ordered array of commands. Most selection, placement, sell and
 * production options are switched off at the start. A tooltip walkthrough on menu-bar slot 0 comes
 * first. Then a Blacksmith placement is limited to three indicated grid cells. Once the Blacksmith
 * is deployed, units 201–203 are moved and the locked options are turned back on before the
 * objective is shown.
 */
using UnityEngine;

/// <summary>
/// Overrides only Commands and holds no fields, so the whole stage is the literal array below.
/// </summary>
public class Gameflow_Ch1_11_GP : GameFlowDescription {



	// =================================================================================
	// Public properties
	// =================================================================================

	public override Command[] Commands {
		// Returns a newly built array on every read.
		get {
			// The opening waits of 4 and 1 add up to 5 before the first prompt. The tooltip step
			// follows a strict order: indicate slot 0 and show text, wait until a tooltip is
			// displayed, clear the UI, then wait until the tooltip is cleared. Swapping the two
			// waits would require the tooltip to clear before it has appeared. PlaceBuilding stays
			// off until the Blacksmith prompt, and it is enabled in the same step that indicates
			// HexTag1–HexTag3. The four-argument TextCommand forms with false are each followed,
			// before the next ClearUICommand, by a WaitUntil… entry.
			return new Command[] {
				// Set initial states
				new SetEnabledCommand (SetEnabledCommand.OptionType.GeneralIndicator, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBuilding, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBattleUnit, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowBattleUnitMoveControls, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SellBuilding, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PlaceBuilding, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PackupHeadquarters, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PackupNonHeadquarters, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.TooltipForDeplayedUnit, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ResourceProduction, false),
				new DyingGeneralCommand (),
				
				// [0] Wait for cam to swivel over
				new WaitCommand (4),
				new WaitCommand (1),
				new IndicateMenuBarSlotCommand (0, IndicateMenuBarSlotCommand.FromDirection.Right),
				new TextCommand (LocalizedStringID.Chap1_11_GP_02, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand(),
				
				new IndicateMenuBarSlotCommand (0, IndicateMenuBarSlotCommand.FromDirection.Right),
				new TextCommand (LocalizedStringID.Chap1_11_GP_03, OriginType.TopLeft, TextPositionYLow, false),
				
				new WaitUntilTooltipDisplayedCommand(),
				new ClearUICommand(),
				new WaitUntilTooltipClearedCommand(),
				
				new WaitCommand (1),
				
				// [1] Let me tell you the value of the market
				new BuildingTypesFlashCommand (UnitType.Market, true),
				new TextCommand (LocalizedStringID.GP_12_Tuto_13, OriginType.TopLeft, TextPositionYLow, true, true),
				new BuildingTypesFlashCommand (UnitType.Market, false),
				new ClearIndicatedGridCellsCommand (),
				
				new ClearUICommand (), 
				new WaitCommand (0.5f),
				
				// [2] You can see that we can build neary where you were there is a large flat space, Lets make a Blacksmith
				new TextCommand (LocalizedStringID.GP_12_Tuto_14, OriginType.TopLeft, TextPositionYLow, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PlaceBuilding, true),
				
				new SetIndicatedGridCellsCommand (new string[]{"HexTag1", "HexTag2", "HexTag3"}),
				
				new WaitUntilUnitsBarSlotSelectedCommand (0),
				
				new ClearUICommand (), 
				new TextCommand (LocalizedStringID.GP_12_Tuto_09, OriginType.TopLeft, TextPositionYLow, false),
				
				new WaitUntilUnitDeployedCommand (UnitType.Blacksmith),
				
				new ClearUICommand (), 
				new ClearIndicatedGridCellsCommand (),
				
				new UnitMoveCommand (201),
				new UnitMoveCommand (202),
				new UnitMoveCommand (203),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBuilding, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBattleUnit, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowBattleUnitMoveControls, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SellBuilding, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.TooltipForDeplayedUnit, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ResourceProduction, true),
				
				// [3] Showing off the guys!
				new WaitCommand (1.5f),
				new TextCommand (LocalizedStringID.GP_06_Tuto_05, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand (), 
				
				// (4) Objectives and work!
				new ObjectiveCommand (LocalizedStringID.Chap1_11_GP_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				
				new WaitCommand (1.5f),
				
				new ClearUICommand(),
			};
		}
	}
}
