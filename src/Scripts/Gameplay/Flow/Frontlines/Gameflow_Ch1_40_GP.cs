/*
 * Shows the objective after an opening pause, then waits on two game events in turn, a Dojo being
 * deployed and a building contact attack on Side.Right, each followed by tutorial text.
 */
using UnityEngine;

using CellGridGame;

public class Gameflow_Ch1_40_GP : GameFlowDescription
{
	public Gameflow_Ch1_40_GP()
	{
	}

	public override Command[] Commands
	{
		get
		{
       		// UpdateVictoryConditions is turned off with ShowVictoryConditions and back on with it
       		// around the objective; SelectGeneral is turned off and stays off. The event waits run
       		// in order, so the contact-attack texts can't appear before the Dojo text has been
       		// shown and cleared.
       		return new Command[]
       		{
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectGeneral, false),
				new WaitCommand(4f),
               	new WaitCommand(1.5f),
				new ObjectiveCommand(LocalizedStringID.Chap1_40_GP_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
               	new WaitCommand(1.5f),
				new ClearUICommand(),
				new WaitUntilUnitDeployedCommand(UnitType.Dojo),
                new WaitCommand(0.5f),
				new TextCommand(LocalizedStringID.Chap1_40_GP_03, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand(),
                new WaitUntilBuildingContactAttackCommand(Side.Right),
				new TextCommand(LocalizedStringID.Chap1_40_GP_01, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand(),
                new WaitCommand(0.5f),
				new TextCommand(LocalizedStringID.Chap1_40_GP_02, OriginType.TopLeft, TextPositionYLow, true, true),
				new ClearUICommand()
			};
		} // end get Commands
	}
}
