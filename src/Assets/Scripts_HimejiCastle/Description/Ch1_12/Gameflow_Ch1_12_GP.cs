/*
 * Scripts one stage as an ordered array of commands. It locks selection of every building type,
 * scrolling, the units bar, placement and production. It then flashes LumberCamp and Blacksmith
 * while text plays. Next it lets only the LumberCamp be selected, packed through building-bar slot
 * 2 and placed again. After that it reopens the other selections, moves units 201 and 202, shows
 * the objective and ends with three more text prompts.
 */
using UnityEngine;

/// <summary>
/// Overrides only Commands and declares no fields; every value used by the stage is inline.
/// </summary>
public class Gameflow_Ch1_12_GP : GameFlowDescription {



	// =================================================================================
	// Public properties
	// =================================================================================

	public override Command[] Commands {
		// Builds a new command array on each access.
		get {
			// Each BuildingTypesFlashCommand turned on with true is later turned off with false
			// for the same type before a different type flashes. LumberCamp is on for the first
			// two texts, off, then Blacksmith is on and off, then LumberCamp is on again until it
			// is selected. Only SelectLumbercamp is enabled before WaitUntilUnitSelectedCommand,
			// so the LumberCamp is the only building type switched back on at that point.
			// DeselectUnit stays off from that selection until WaitUntilBuildingPackedCommand
			// completes. PlaceBuilding is enabled only after packing, just before waiting for the
			// LumberCamp to be deployed again.
			return new Command[] {
				// Set initial states
				new SetEnabledCommand (SetEnabledCommand.OptionType.GeneralIndicator, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBattleUnit, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectHeadquarters, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SellBuilding, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PlaceBuilding, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ScrollLeft, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ScrollRight, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.UnitsBar, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectHeadquarters, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectMarket, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBlacksmith, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectLumbercamp, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ResourceProduction, false),
				new DyingGeneralCommand (),
				
				// [0] Wait for cam to swivel over
				new WaitCommand (4),
				new WaitCommand (1),

				// [1] Showing off the guys!
				new BuildingTypesFlashCommand (UnitType.LumberCamp, true),
				new TextCommand (LocalizedStringID.Chap1_12_GP_01, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand(),
				new WaitCommand (0.5f),
				new TextCommand (LocalizedStringID.Chap1_12_GP_05, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand(),
				new WaitCommand (0.5f),
				new BuildingTypesFlashCommand (UnitType.LumberCamp, false),
				new BuildingTypesFlashCommand (UnitType.Blacksmith, true),
				new TextCommand (LocalizedStringID.Chap1_12_GP_02, OriginType.TopLeft, TextPositionYLow, true, true),
				new BuildingTypesFlashCommand (UnitType.Blacksmith, false),
				new ClearUICommand (), 

				// [3] Second building - Lumberyard
				new WaitCommand (0.5f),
				new BuildingTypesFlashCommand (UnitType.LumberCamp, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectLumbercamp, true),
				
				new TextCommand (LocalizedStringID.Chap1_12_GP_03, OriginType.TopLeft, TextPositionYLow, false),
				
				new WaitUntilUnitSelectedCommand (UnitType.LumberCamp),
				new BuildingTypesFlashCommand (UnitType.LumberCamp, false),
				new ClearIndicatedGridCellsCommand (),
				
				new ClearUICommand (),
				new SetEnabledCommand (SetEnabledCommand.OptionType.DeselectUnit, false),
				
				new TextCommand (LocalizedStringID.Chap1_12_GP_04, OriginType.TopLeft, TextPositionYLow, false),
				new IndicateBuildingBarSlotCommand (2),
				new WaitUntilBuildingPackedCommand (),
				new SetEnabledCommand (SetEnabledCommand.OptionType.UnitsBar, true),
				
				new ClearUICommand(), 
				new SetEnabledCommand (SetEnabledCommand.OptionType.DeselectUnit, true),
				new WaitCommand (2),
				
				new TextCommand (LocalizedStringID.Chap1_12_GP_06, OriginType.TopLeft, TextPositionYLow, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PlaceBuilding, true),
				new WaitUntilUnitDeployedCommand (UnitType.LumberCamp),
				new ClearUICommand (), 
				
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBattleUnit, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBuilding, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectHeadquarters, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ScrollLeft, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ScrollRight, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectHeadquarters, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectMarket, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBlacksmith, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ResourceProduction, true),
				new UnitMoveCommand (201),
				new UnitMoveCommand (202),
				
				
				// (3) Objectives and work!
				new WaitCommand (1),
				new ObjectiveCommand (LocalizedStringID.Chap1_12_GP_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new WaitCommand (1.5f),
				new ClearUICommand (),
				
				new WaitCommand(2f),
				new TextCommand (LocalizedStringID.GP_12_Tuto_03, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand (),
				new WaitCommand (0.5f),
				new TextCommand (LocalizedStringID.GP_12_Tuto_04, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand (),
				
				new WaitCommand(5f),
				new TextCommand (LocalizedStringID.GP_06_Tuto_14, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand (),
			};
		}
	}
}
