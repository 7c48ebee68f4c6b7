/*
 * Scripts a guided tutorial level as one ordered list of commands. It locks almost every control
 * and plays a dialogue cutscene. It then hands controls back a few at a time: the player must
 * select a Yari unit in the indicated cell and give a Go order before the flow moves on. A camera
 * pan out shows the objective and a pan back returns, then a closing block turns the remaining
 * locked options on and shows the last tutorial texts. Each enable or wait assumes the state left
 * by the entries before it, so moving entries changes what the player can do at each step.
 */
using UnityEngine;

using CellGridGame;

/// <summary>
/// Every option this flow turns off is switched back on before the end: PauseButton and Tooltip
/// after the cutscene, SelectBattleUnit before the selection wait, ShowVictoryConditions with the
/// objective, and the rest in the closing block. SelectInIndicatedGridCellsOnly is the one option
/// turned on and then off again. Keep that balance when adding a disabled option.
/// </summary>
public class Gameflow_Ch1_20_GP : GameFlowDescription
{
	/// <summary>
	/// Empty; the flow has no fields, so each run depends only on the array the Commands getter
	/// builds.
	/// </summary>
	public Gameflow_Ch1_20_GP()
	{
	}

	/// <summary>
	/// The cutscene repeats one pattern per line of dialogue: clear the UI, draw a portrait, wait
	/// 0.3, show text. Text is placed on the side opposite the portrait, so FatherNeutral at
	/// BottomLeft pairs with text at BottomRight, and SonDistressed at BottomRight pairs with text
	/// at BottomLeft. A TextCommand with a single trailing false stays up while the wait-until
	/// entry after it runs, and is cleared only once the player has acted. Texts given true, true
	/// are followed straight by ClearUICommand.
	/// </summary>
	public override Command[] Commands
	{
		// Invulnerability changes by stage. After the cutscene, 101 and 102 are set true, true.
		// After the Go order, 102, 201 and 202 are set false, false while 101 is set true again.
		// Unit 101 is set false, false only after the wait of 5 in the closing block, so all four
		// ids end with false flags.
		get
		{
       		// Each read builds a new array of new command objects, so no command instance is
       		// shared between runs. Each camera pan pairs a ScrollScreenCommand with a
       		// WaitUntilCameraIsAtXCommand for the same X: 13.5 going out and -12 coming back. Keep
       		// each pair equal when moving a pan. SelectInIndicatedGridCellsOnly is on only around
       		// the Yari selection wait, while HexTag1 is indicated. DeselectUnit is turned off
       		// right after that wait and stays off until the closing block.
       		return new Command[]
       		{
				new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.PauseButton, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBuilding, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.Zoom, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowBattleUnitMoveControls, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.Tooltip, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.LeftDisbandUnit, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourceProduction, false),
                new DyingGeneralCommand(),
                new WaitCommand(4f),
				new WaitCommand(1f),
				new SetIndicatedGridCellsCommand(new string[]{"HexTag9"}),

                new StartCutsceneCommand(),
                new ClearUICommand(),
                new BitmapCommand(ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
                new WaitCommand(0.3f),
                new TextCommand(LocalizedStringID.GP_20_Cutscene_01, LocalizedStringID.GP_20_Cutscene_02, OriginType.BottomRight, 200),
				new ClearUICommand(),
				new BitmapCommand(ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand(LocalizedStringID.GP_20_Cutscene_03, LocalizedStringID.GP_20_Cutscene_04, OriginType.BottomRight, 200),
				new ClearUICommand(),
				new BitmapCommand(ManagedTextureID.SonDistressed, OriginType.BottomRight, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand(LocalizedStringID.GP_20_Cutscene_05, LocalizedStringID.GP_20_Cutscene_06, OriginType.BottomLeft, 200),
				new ClearUICommand(),
				new BitmapCommand(ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand(LocalizedStringID.GP_20_Cutscene_07, OriginType.BottomRight, 200),
				new ClearUICommand(),
				new BitmapCommand(ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand(LocalizedStringID.GP_20_Cutscene_10, OriginType.BottomRight, 200),
				new ClearUICommand(),
				new BitmapCommand(ManagedTextureID.SonDistressed, OriginType.BottomRight, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand(LocalizedStringID.GP_20_Cutscene_11, OriginType.BottomLeft, 200),
				new ClearUICommand(),
				new BitmapCommand(ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new WaitCommand(0.3f),
				new TextCommand(LocalizedStringID.GP_20_Cutscene_12, LocalizedStringID.GP_20_Cutscene_13, OriginType.BottomRight, 200),
				new ClearUICommand(),
				new BitmapCommand(ManagedTextureID.FatherNeutral, OriginType.BottomLeft, 210, 280),
				new WaitCommand(1.0f),
				new EndCutsceneCommand(),
				new ClearIndicatedGridCellsCommand(),
				new SetEnabledCommand(SetEnabledCommand.OptionType.PauseButton, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.Tooltip, true),
				new UnitInvulnerabilityCommand(101,true,true),
				new UnitInvulnerabilityCommand(102,true,true),

                new WaitCommand(1f),
				new TextCommand(LocalizedStringID.GP_20_Tuto_04, OriginType.TopLeft, (int)TextPositionYLow, true, true),
				new ClearUICommand(),
				new WaitCommand(1.0f),

				new TextCommand(LocalizedStringID.Chap1_20_GP_01, OriginType.TopLeft, (int)TextPositionYLow, false),
				new SetIndicatedGridCellsCommand(new string[]{"HexTag1"}),
				new SetEnabledCommand(SetEnabledCommand.OptionType.BattleUnitMoveDownControl, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.BattleUnitMoveUpControl, false),

				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectInIndicatedGridCellsOnly, true),
				new WaitUntilUnitSelectedCommand(UnitType.Yari),
				new SetEnabledCommand(SetEnabledCommand.OptionType.DeselectUnit, false),
				new ClearIndicatedGridCellsCommand(),
                new SetEnabledCommand(SetEnabledCommand.OptionType.SelectInIndicatedGridCellsOnly, false),
				new ClearUICommand(),

				new WaitCommand(1.0f),
				new TextCommand(LocalizedStringID.GP_20_Tuto_06, OriginType.TopLeft, (int)TextPositionYLow, false),
				new IndicateMenuBarSlotCommand(1, IndicateMenuBarSlotCommand.FromDirection.Right),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowBattleUnitMoveControls, true),
				new WaitUntilMovementOrderCommand(MovementOrder.Go),
				new ClearUICommand(),

				new UnitInvulnerabilityCommand(101,true,true),
				new UnitInvulnerabilityCommand(102,false,false),
				new UnitInvulnerabilityCommand(201,false,false),
				new UnitInvulnerabilityCommand(202,false,false),

				new WaitCommand(2.0f),
				new TextCommand(LocalizedStringID.GP_20_Tuto_07, OriginType.TopLeft, (int)TextPositionYLow, true, true),
				new ClearUICommand(),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBuilding, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowBattleUnitMoveControls, false),

                new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, false),
				new ScrollScreenCommand(13.5f, 4f),
				new WaitUntilCameraIsAtXCommand(13.5f),
				new WaitCommand(0.5f),

				new SetIndicatedGridCellsCommand(new string[]{"HexTag2"}),
				new WaitCommand(1f),
				new ObjectiveCommand(LocalizedStringID.Chap1_20_GP_Objective, OriginType.TopLeft, (int)TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new WaitCommand(1.5f),
				new ClearUICommand(),
				new ClearIndicatedGridCellsCommand(),

				new ScrollScreenCommand(-12f, 2.5f),
				new WaitUntilCameraIsAtXCommand(-12f),

				// re-enable all options
				new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.DeselectUnit, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBuilding, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.Zoom, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowBattleUnitMoveControls, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.BattleUnitMoveDownControl, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.BattleUnitMoveUpControl, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.LeftDisbandUnit, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourceProduction, true),

				new TextCommand(LocalizedStringID.Chap1_20_GP_03, OriginType.TopLeft, (int)TextPositionYLow, true, true),
				new ClearUICommand(),

				new WaitCommand(5.0f),
				new UnitInvulnerabilityCommand(101,false,false),
				new TextCommand(LocalizedStringID.GP_20_Tuto_08, OriginType.TopLeft, (int)TextPositionYLow, true, true),
				new ClearUICommand(),
				new WaitCommand(2.0f),
				new TextCommand(LocalizedStringID.GP_20_Tuto_09, OriginType.TopLeft, (int)TextPositionYLow, true, true),
				new ClearUICommand(),
				new WaitCommand(2.0f),
				new TextCommand(LocalizedStringID.GP_20_Tuto_10, OriginType.TopLeft, (int)TextPositionYLow, true, true),
				new ClearUICommand(),
			};
		} // end get Commands
	}
}
