/*
 * Shows the objective after an opening pause, then waits for an attrition increase and shows one
 * tutorial text about it.
 */
using UnityEngine;

using CellGridGame;

public class Gameflow_Ch1_50_GP : GameFlowDescription
{
	public Gameflow_Ch1_50_GP()
	{
	}

	public override Command[] Commands
	{
		get
		{
       		// SelectGeneral and RightDisbandUnit are turned off at the top and not turned back on
       		// in this list; only ShowVictoryConditions is restored.
       		return new Command[]
       		{
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectGeneral, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.RightDisbandUnit, false),

				new WaitCommand(4f),
               	new WaitCommand(1.5f),
				new ObjectiveCommand(LocalizedStringID.Chap1_50_GP_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
               	new WaitCommand(1.5f),
				new ClearUICommand(),
                new WaitUntilAttritionIncreaseCommand(),
			    new TextCommand(LocalizedStringID.Chap1_50_GP_01, OriginType.TopLeft, TextPositionYLow, true, true),
                    
				new ClearUICommand()
			};
		} // end get Commands
	}
}
