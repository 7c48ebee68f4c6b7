/*
 * Opens a level with a fixed command list that hides four interface options, pauses, shows the
 * objective with victory conditions turned back on, then clears the UI; GeneralIndicator,
 * ResourcesBar and LeftDisbandUnit are still off when the list ends.
 */
using UnityEngine;

using CellGridGame;

public class Gameflow_Ch2_101_SD : GameFlowDescription
{
	public Gameflow_Ch2_101_SD()
	{
	}

	public override Command[] Commands
	{
		get
		{
       		// Waits of 4 and 2 run back to back, so the objective appears after 6 in total.
       		return new Command[]
       		{
				new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.LeftDisbandUnit, false),
				new WaitCommand(4f),
               	new WaitCommand(2f),
				new ObjectiveCommand(LocalizedStringID.Chap2_101_SD_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
               	new WaitCommand(1.5f),
				new ClearUICommand()
			};
		} // end get Commands
	}
}
