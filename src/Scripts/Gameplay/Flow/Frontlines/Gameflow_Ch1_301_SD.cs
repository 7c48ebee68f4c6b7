/*
 * Opens a level by hiding the general indicator and victory conditions, scrolling the camera, then
 * showing the objective and restoring victory conditions before clearing the UI.
 */
using UnityEngine;

using CellGridGame;

public class Gameflow_Ch1_301_SD : GameFlowDescription
{
	public Gameflow_Ch1_301_SD()
	{
	}

	public override Command[] Commands
	{
		get
		{
       		// The scroll to X 3 is not awaited by camera position; a plain wait of 3 follows it
       		// instead, and the objective stays up for 5.
       		return new Command[]
       		{
				new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),

				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new WaitCommand(3f),
				new ScrollScreenCommand(3f, 0.5f),
				new WaitCommand(3f),
				new ObjectiveCommand(LocalizedStringID.Chap1_301_SD_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new WaitCommand(5f),
				new ClearUICommand()
			};
		} // end get Commands
	}
}
