/*
 * Scripts one stage as an ordered array of commands. It has the player select the LumberCamp,
 * start Barracks production from building-bar slot 0, wait for the Barracks to be built and then
 * place it. Once the Barracks is placed, scrolling, selection, packing and production are turned
 * back on. It then spawns right-side enemies at SpawnPoint1 and SpawnPoint3, shows the objective,
 * and spawns timed waves at SpawnPoint2, SpawnPoint4 and SpawnPoint5.
 */
using UnityEngine;

/// <summary>
/// Overrides only Commands; all enemy ids, spawn tags and timings are literals in the array.
/// </summary>
public class Gameflow_Ch1_13_GP : GameFlowDescription {



	// =================================================================================
	// Public properties
	// =================================================================================

	public override Command[] Commands {
		// Returns a newly built array, with new SpawnBattleUnitCommand objects, on every read.
		get {
			// Enemy ids follow a pattern: the last digit equals the spawn point number, and the
			// hundreds digit (2, 3, 4) gives the order within that wave. In the SpawnPoint1 wave,
			// the first spawn takes five arguments, and the next two add 4 and the previous
			// entry's id (301 gets 201, 401 gets 301). Counting only wait arguments, waves start
			// after these gaps: SpawnPoint3 after 2, the objective after 2 + 1 = 3, SpawnPoint2
			// after 1.5 + 20 = 21.5, SpawnPoint4 after 46.5, and SpawnPoint5 after 71.5.
			// PlaceBuilding stays off until WaitUntilUnitBuiltCommand for the Barracks has passed.
			return new Command[] {
				// Set initial states
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SellBuilding, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PlaceBuilding, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ScrollLeft, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ScrollRight, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.UnitsBar, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBattleUnit, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectHeadquarters, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectMarket, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBlacksmith, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectLumbercamp, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PackupNonHeadquarters, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ResourceProduction, false),
				new DyingGeneralCommand (),
				
				// [0] Wait for cam to swivel over
				new WaitCommand (4),
				new WaitCommand (1),
				
				// Reminders			
				new BuildingTypesFlashCommand (UnitType.LumberCamp, true),
				new TextCommand (LocalizedStringID.Chap1_13_GP_01, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand(),
				
				// [1] Barracks instructions
				new WaitCommand (0.5f),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectLumbercamp, true),
				new TextCommand (LocalizedStringID.Chap1_12_GP_03, OriginType.TopLeft, TextPositionYLow, false),
				new WaitUntilUnitSelectedCommand (UnitType.LumberCamp),
				new BuildingTypesFlashCommand (UnitType.LumberCamp, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.UnitsBar, true),
				new ClearUICommand(), 				
				new SetEnabledCommand (SetEnabledCommand.OptionType.DeselectUnit, false),
				new IndicateBuildingBarSlotCommand (0),
				new TextCommand (LocalizedStringID.Chap1_13_GP_02, OriginType.TopLeft, TextPositionYLow, false),
				new WaitUntilProductionStarted(UnitType.Barracks),
				new ClearUICommand(), 
				new WaitUntilUnitBuiltCommand (UnitType.Barracks),
				
				new SetEnabledCommand (SetEnabledCommand.OptionType.PlaceBuilding, true),
				new TextCommand (LocalizedStringID.Chap1_13_GP_03, OriginType.TopLeft, TextPositionYLow, false),
				new WaitUntilUnitDeployedCommand (UnitType.Barracks),
				new SetEnabledCommand (SetEnabledCommand.OptionType.DeselectUnit, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ScrollLeft, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ScrollRight, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBattleUnit, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectHeadquarters, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectMarket, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBlacksmith, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PackupNonHeadquarters, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ResourceProduction, true),
				new ClearUICommand(), 
				
				new WaitCommand (1),
				
				new BuildingTypesFlashCommand (UnitType.Barracks, true),
				new TextCommand (LocalizedStringID.Chap1_13_GP_04, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand (), 
				new BuildingTypesFlashCommand (UnitType.Barracks, false),
				
				// [2] Spawn enemies at 1
				new SpawnBattleUnitCommand (UnitType.Heimin, Side.Right, 201, "SpawnPoint1", true),
				new SpawnBattleUnitCommand (UnitType.Ronin, Side.Right, 301, "SpawnPoint1", true, 4, 201),
				new SpawnBattleUnitCommand (UnitType.Heimin, Side.Right, 401, "SpawnPoint1", true, 4, 301),
		
				// [3] Spawn enemies at 3
				new WaitCommand (2f),
				new SpawnBattleUnitCommand (UnitType.Ronin, Side.Right, 203, "SpawnPoint3", true),
				new SpawnBattleUnitCommand (UnitType.Heimin, Side.Right, 303, "SpawnPoint3", true, 4, 203),
				new SpawnBattleUnitCommand (UnitType.Ronin, Side.Right, 403, "SpawnPoint3", true, 4, 403),
				
				// [4] Display objectives
				new WaitCommand (2f),
				new WaitCommand (1),
				new ObjectiveCommand (LocalizedStringID.Chap1_13_GP_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new WaitCommand (1.5f),
				new ClearUICommand (),
				
				new WaitCommand (20f),
				new SpawnBattleUnitCommand (UnitType.Heimin, Side.Right, 202, "SpawnPoint2", true),
				new SpawnBattleUnitCommand (UnitType.Ronin, Side.Right, 302, "SpawnPoint2", true, 4, 203),
				new SpawnBattleUnitCommand (UnitType.Yari, Side.Right, 402, "SpawnPoint2", true, 4, 403),
				new WaitCommand (25f),
				new SpawnBattleUnitCommand (UnitType.Ronin, Side.Right, 204, "SpawnPoint4", true),
				new SpawnBattleUnitCommand (UnitType.Heimin, Side.Right, 304, "SpawnPoint4", true, 4, 204),
				new SpawnBattleUnitCommand (UnitType.Cavalry, Side.Right, 404, "SpawnPoint4", true, 4, 404),
				new WaitCommand (25f),
				new SpawnBattleUnitCommand (UnitType.Heimin, Side.Right, 205, "SpawnPoint5", true),
				new SpawnBattleUnitCommand (UnitType.Yari, Side.Right, 305, "SpawnPoint5", true, 4, 205),
				new SpawnBattleUnitCommand (UnitType.Cavalry, Side.Right, 405, "SpawnPoint5", true, 4, 405),
};
		}
	}
}
