/*
 * Opens a level with a single wait of 8, then shows the objective, re-enabling victory conditions
 * with it, and clears the UI after a further wait of 5.
 */
using UnityEngine;

using CellGridGame;

public class Gameflow_Ch1_302_SD : GameFlowDescription
{
	public Gameflow_Ch1_302_SD()
	{
	}

	public override Command[] Commands
	{
		get
		{
       		// GeneralIndicator is still off when the list ends.
       		return new Command[]
       		{
				new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new WaitCommand(8f),
				new ObjectiveCommand(LocalizedStringID.Chap1_302_SD_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new WaitCommand(5f),
				new ClearUICommand()
			};
		} // end get Commands
	}
}
