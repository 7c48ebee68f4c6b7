/*
 * Scripts one stage as an ordered array of Command objects returned by the Commands property. It
 * first switches most interface options off and starts with DyingGeneralCommand. It then runs
 * camera moves and a portrait-and-text cutscene. Next it walks the player through deploying a
 * Market, starting Ronin production and deploying the Ronin, before reopening the controls. Each
 * WaitUntil… entry sits right after the prompt text and indicators it belongs to, so array
 * position is script order. An option switched off early stays off until a later SetEnabledCommand
 * with true, so moving an entry changes how long a control stays locked.
 */
using UnityEngine;

/// <summary>
/// Overrides only Commands from GameFlowDescription and declares no fields, so every id, grid tag,
/// timing and text key the stage uses is written inline in the array.
/// </summary>
public class Gameflow_Ch1_10_GP : GameFlowDescription {



	// =================================================================================
	// Public properties
	// =================================================================================

	public override Command[] Commands {
		// Builds a new array and new command objects on every read, so two reads of Commands
		// return separate instances rather than one shared script.
		get {
			// Camera steps pair a move with a matching wait: ScrollScreenCommand(14.5f, 0.5f) is
			// followed by WaitUntilCameraIsAtXCommand(14.5f) with the same 14.5 value. The zoom to
			// 0.8 and the scroll to -12 both take 1.7 as their second argument. The closing zoom
			// back to 0 also uses 1.7 and is followed by waits of 2.2 + 2.0 = 4.2 before the
			// resource bar, pause, zoom and units bar are enabled. Each dialog block starts with
			// ClearUICommand and shows FatherNeutral bottom-left or SonDistressed bottom-right
			// before its text. ResourceProduction is off from the Market deployment until Ronin
			// production starts, and DeselectUnit is off from the Market selection to that same
			// point.
			return new Command[] {
				// Set initial states
				new SetEnabledCommand (SetEnabledCommand.OptionType.PauseButton, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.GeneralIndicator, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ResourcesBar, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBattleUnit, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBuilding, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectHeadquarters, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ScrollLeft, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ScrollRight, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.Zoom, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.Tooltip, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowBattleUnitMoveControls, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SellBuilding, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.UnitsBar, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PackupHeadquarters, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PackupNonHeadquarters, false),
				new DyingGeneralCommand (),
				
				// [0] Wait for cam to swivel over
				new WaitCommand (1.5f),
				
				// [1] Proceed to bridge
				new ScrollScreenCommand (14.5f, 0.5f),
				new WaitUntilCameraIsAtXCommand (14.5f),
				
				// [2] Show path to bridge
				new WaitCommand (2.5f),
				new ScrollScreenCommand (-7, 5),
				
				// [3] Indicate objective to castle
				new SetIndicatedGridCellsCommand (new string[] { "HexTag9" }),
				new WaitCommand (5),
				
				// [4] Crow turn attack strike
				new WaitCommand (0.5f),
				new UnitInvulnerabilityCommand(401, false, false),
				
				// [5] Zoom camera
				new ZoomCameraCommand(0.8f, 1.7f),
				new ScrollScreenCommand (-12, 1.7f),
				
				// [6] Scroll camera to crow general
				new WaitCommand (1.5f),
				new StartCutsceneCommand (),
				
				// Unit is no longer invulnerable before cutscene starts to prevent the crow from delaying the father's attack.
				new UnitInvulnerabilityCommand(200, false, false),
				
				// [7] Father mortally wounds general
				new BattleFightActionCommand (101, BattleAction.Kill),
				// [8] Son
				new BitmapCommand (ManagedTextureID.SonDistressed, OriginType.BottomRight, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_01, LocalizedStringID.GP_10_Cutscene_02, OriginType.BottomLeft, 200),
				
				// [9] Father
				new ClearUICommand (),
				new BitmapCommand (ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_03, LocalizedStringID.GP_10_Cutscene_04, OriginType.BottomLeft, 200),
				
				// [10] Son
				new ClearUICommand (),
				new BitmapCommand (ManagedTextureID.SonDistressed, OriginType.BottomRight, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_05, OriginType.BottomLeft, 200),
				
				
				// [11] Father
				new ClearUICommand (),
				new BitmapCommand (ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_06, LocalizedStringID.GP_10_Cutscene_07, OriginType.BottomLeft, 200),
				
				// [12] Father
				new ClearUICommand (),
				new BitmapCommand (ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_08, OriginType.BottomLeft, 200),
				
				// [13] Son
				new ClearUICommand (),
				new BitmapCommand (ManagedTextureID.SonDistressed, OriginType.BottomRight, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_10, LocalizedStringID.GP_10_Cutscene_11, OriginType.BottomLeft, 200),
				
				// [14] Father
				new ClearUICommand (),
				new BitmapCommand (ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_12, LocalizedStringID.GP_10_Cutscene_13, OriginType.BottomLeft, 200),
				
				// [15] Father
				new ClearUICommand (),
				new BitmapCommand (ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_14, LocalizedStringID.GP_10_Cutscene_15, OriginType.BottomLeft, 200),
				
				// [16] Son
				new ClearUICommand (),
				new BitmapCommand (ManagedTextureID.SonDistressed, OriginType.BottomRight, 210, 280),
				new WaitCommand (0.3f),
				new BitmapCommand (ManagedTextureID.SonDistressed, OriginType.BottomRight, 210, 280),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_17, LocalizedStringID.GP_10_Cutscene_18, OriginType.BottomLeft, 200),
				
				
				// [17] Father
				new ClearUICommand (), 
				new BitmapCommand (ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new WaitCommand (0.3f),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_19, LocalizedStringID.GP_10_Cutscene_20, OriginType.BottomLeft, 200),
				
				// [18] Father
				new ClearUICommand (), 
				new BitmapCommand (ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new TextCommand (LocalizedStringID.GP_10_Cutscene_22, OriginType.BottomLeft, 200),
				
				// All done
				new EndCutsceneCommand (),
				new ClearIndicatedGridCellsCommand (),
				
				// Reset zoom when done!
				new ZoomCameraCommand(0, 1.7f),
				new WaitCommand(2.2f),
				
				// User controls
				new WaitCommand (2.0f),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ResourcesBar, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.PauseButton, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.Zoom, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.UnitsBar, true),
				
				new ClearUICommand (), 

				// [1] This is the market!
				new AddUnitsBarEntryCommand (UnitType.Market),
				new TextCommand (LocalizedStringID.GP_05_Tuto_06, OriginType.TopLeft, TextPositionYLow, false),
				new IndicateMenuBarSlotCommand (0, IndicateMenuBarSlotCommand.FromDirection.Right),
				new WaitUntilUnitsBarSlotSelectedCommand(0),
				new ClearUICommand (), 
				new TextCommand (LocalizedStringID.GP_05_Tuto_06, OriginType.TopLeft, TextPositionYLow, false),
				new WaitUntilUnitDeployedCommand (UnitType.Market),		
				new SetEnabledCommand (SetEnabledCommand.OptionType.ResourceProduction, false),
				new ClearUICommand (), 
				
				// [2] Select the building
				new WaitCommand (0.5f),
				new TextCommand (LocalizedStringID.GP_05_Tuto_09, OriginType.TopLeft, TextPositionYLow, false),
				new BuildingTypesFlashCommand (UnitType.Market, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBuilding, true),
				new WaitUntilUnitSelectedCommand (UnitType.Market),
				new BuildingTypesFlashCommand (UnitType.Market, false),
				new SetEnabledCommand (SetEnabledCommand.OptionType.DeselectUnit, false),				
				new ClearUICommand (), 
				
				// [3] Make a ronin
				new TextCommand (LocalizedStringID.GP_05_Tuto_10, OriginType.TopLeft, TextPositionYLow, false),
				new IndicateBuildingBarSlotCommand (0),
				new WaitUntilProductionStarted (UnitType.Ronin),
				new SetEnabledCommand (SetEnabledCommand.OptionType.DeselectUnit, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ResourceProduction, true),
				new ClearUICommand (), 
				
				// [4] Showing off the guys!
				new WaitCommand (3),
				new TextCommand (LocalizedStringID.Chap1_10_GP_01, OriginType.TopLeft, TextPositionYLow, true, true),
				
				new ClearUICommand (), 
				
				// [5] Setting up the army
				new WaitUntilUnitBuiltCommand (UnitType.Ronin),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBuilding, false),
				new ClearUICommand (), 
				new SetIndicatedGridCellsCommand (new string[] { "HexTag1", "HexTag2" }),
				new TextCommand (LocalizedStringID.GP_05_Tuto_02, OriginType.TopLeft, TextPositionYLow, false),
				new IndicateMenuBarSlotCommand (0, IndicateMenuBarSlotCommand.FromDirection.Right),
				new WaitUntilUnitDeployedCommand (UnitType.Ronin),
				new ClearUICommand (), 
				new ClearIndicatedGridCellsCommand (),
				
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBuilding, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectBattleUnit, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.ShowBattleUnitMoveControls, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SelectHeadquarters, true),
				new SetEnabledCommand (SetEnabledCommand.OptionType.SellBuilding, true),
				
				// [7] Bridging the gap
				new UnitInvulnerabilityCommand (102, false, false),
				new WaitCommand (1.5f),
				new TextCommand(LocalizedStringID.Chap1_10_GP_02, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand (),
				
				new UnitInvulnerabilityCommand(101, false, false),
				new ApplyPowerCommand(101, PowerType.None),
				new WaitCommand(0.5f),
				
				
				new ScrollScreenCommand(-2, 2.5f),
				new WaitCommand(0.5f),
				
				new SetIndicatedGridCellsCommand(false, new string[]{"HexTag8", "HexTag7"}),
				new UnitInvulnerabilityCommand(206, false, false),
				new UnitInvulnerabilityCommand(207, false, false),
				
				
				new WaitCommand(0.5f),
				
				// Objective updated
				new ObjectiveCommand (LocalizedStringID.Chap1_10_GP_Objective, OriginType.TopLeft, TextPositionYLow),
				
				// [8] Unlock access to both parties
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true),
				
				new ClearIndicatedGridCellsCommand(),
				
				// Move units towards crow
				new UnitMoveCommand(206),
				
				// [9] Explain the situation
				new ClearUICommand(),
				new WaitCommand(2),
				
				new TextCommand(LocalizedStringID.GP_05_Tuto_13, OriginType.TopLeft, TextPositionYLow, true, true),				
				new ClearUICommand(),
				
				new WaitUntilUnitDestroyedCommand(206),
				
				new UnitMoveCommand(207),
			};
		}
	}
}
