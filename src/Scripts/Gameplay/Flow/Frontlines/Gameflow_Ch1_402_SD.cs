/*
 * Matches Gameflow_Ch1_401_SD step for step and differs only in the objective string it shows.
 */
using UnityEngine;

using CellGridGame;

public class Gameflow_Ch1_402_SD : GameFlowDescription
{
	public Gameflow_Ch1_402_SD()
	{
	}

	public override Command[] Commands
	{
		get
		{
       		// After the objective, a wait of 1.5 keeps it on screen before ClearUICommand. Of the
       		// four disabled options, only ShowVictoryConditions is switched back on.
       		return new Command[]
       		{
				new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.LeftDisbandUnit, false),
				new WaitCommand(4f),
               	new WaitCommand(1.5f),
				new ObjectiveCommand(LocalizedStringID.Chap1_402_SD_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
               	new WaitCommand(1.5f),
				new ClearUICommand()
			};
		} // end get Commands
	}
}
