/*
 * Runs a deployment tutorial. With selection, scrolling and resource production locked, it points
 * at menu bar slot 0 and the HexTag1 and HexTag2 cells, unlocks menu bar unit selection and waits
 * for a NaginataMonk to be deployed. The camera then pans to X 29 for the objective and back to X
 * 10 while two texts play. Controls are restored only once the camera reaches 10.
 */
using UnityEngine;

using CellGridGame;

/// <summary>
/// BuildingPlacementLineSegment is the one option switched off here and left off when the list
/// ends. SelectMenuBarBattleUnit is turned on mid-flow, ShowVictoryConditions with the objective,
/// and the others in the closing block.
/// </summary>
public class Gameflow_Ch1_31_GP : GameFlowDescription
{
	public Gameflow_Ch1_31_GP()
	{
	}

	public override Command[] Commands
	{
		get
		{
       		// The pan back to 10 starts before the two texts and is awaited only after them, so
       		// the texts show while the camera moves, and the final WaitUntilCameraIsAtXCommand
       		// keeps the controls locked until it arrives. The first two texts pass the literal 225
       		// as their Y where the later ones pass TextPositionYLow.
       		return new Command[]
       		{
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.BuildingPlacementLineSegment, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBuilding, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectMenuBarBattleUnit, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourceProduction, false),
				new WaitCommand(3f),
				new ScrollScreenCommand(10f, 0.5f),
               	new WaitCommand(1.5f),
               	new WaitCommand(0.5f),
				new IndicateMenuBarSlotCommand(0),
				new TextCommand(LocalizedStringID.Chap1_31_GP_01, OriginType.TopLeft, 225, true, true),
				new ClearUICommand(),
				new IndicateMenuBarSlotCommand(0),
				new SetIndicatedGridCellsCommand(new string[]{"HexTag1", "HexTag2"}),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectMenuBarBattleUnit, true),
				new TextCommand(LocalizedStringID.Chap1_31_GP_02, OriginType.TopLeft, 225, false),
				new WaitUntilUnitDeployedCommand(UnitType.NaginataMonk),
				new ClearUICommand(),
                new ClearIndicatedGridCellsCommand(),
               	new WaitCommand(0.5f),
               	new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, false),
				new WaitCommand(0.5f),
				new ScrollScreenCommand(29f, 3.5f),
				new WaitUntilCameraIsAtXCommand(29f),
				new ObjectiveCommand(LocalizedStringID.Chap1_31_GP_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new ClearUICommand(),
				new ScrollScreenCommand(10f, 5.5f),
               	new WaitCommand(0.5f),
				new TextCommand(LocalizedStringID.Chap1_31_GP_03, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand(),
               	new WaitCommand(0.5f),
				new TextCommand(LocalizedStringID.Chap1_31_GP_04, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand(),

				new WaitUntilCameraIsAtXCommand(10f),
               	new WaitCommand(0.5f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBuilding, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourceProduction, true)

			};
		} // end get Commands
	}
}
