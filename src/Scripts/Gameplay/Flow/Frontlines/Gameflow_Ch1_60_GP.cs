/*
 * Pans the camera to X -2.5 with scrolling, the units bar and general selection locked. It then
 * sets unit 201's invulnerability flags to false and indicates the HexTag9 cell during two texts.
 * Finally it unlocks scrolling and the units bar and shows the objective.
 */
using UnityEngine;

using CellGridGame;

public class Gameflow_Ch1_60_GP : GameFlowDescription
{
	public Gameflow_Ch1_60_GP()
	{
	}

	public override Command[] Commands
	{
		get
		{
       		// The scroll to -2.5 is awaited by camera position before unit 201 changes. The
       		// HexTag9 indication lasts across both texts and is cleared before scrolling unlocks.
       		// SelectGeneral is still off when the list ends.
       		return new Command[]
       		{
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectGeneral, false),
				
				new WaitCommand(4f),
				
				new ScrollScreenCommand(-2.5f, 2.5f),
				new WaitUntilCameraIsAtXCommand(-2.5f),
				new UnitInvulnerabilityCommand(201, false, false),
               	new SetIndicatedGridCellsCommand(false, new string[]{"HexTag9"}),
				new TextCommand(LocalizedStringID.Chap1_60_GP_01, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand(),
               	new WaitCommand(0.5f),
				new TextCommand(LocalizedStringID.Chap1_60_GP_02, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand(),

				new ClearIndicatedGridCellsCommand(),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, true),
              	new WaitCommand(2f),
				new ObjectiveCommand(LocalizedStringID.Chap1_60_GP_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
              	new WaitCommand(1.5f),
				new ClearUICommand()
			};
		} // end get Commands
	}
}
