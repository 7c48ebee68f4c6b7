/*
 * Opens a building tutorial level. Scrolling, building selection and selling are locked while the
 * camera pans left, then unlocked together with building placement before the objective and three
 * timed tutorial texts. GeneralIndicator is turned off and not turned back on in this list.
 */
using UnityEngine;

using CellGridGame;

public class Gameflow_Ch1_30_GP : GameFlowDescription
{
	public Gameflow_Ch1_30_GP()
	{
	}

	/// <summary>
	/// PlaceBuilding is only ever set to true in this list, so before that entry it keeps whatever
	/// state the level starts with.
	/// </summary>
	public override Command[] Commands
	{
		get
		{
       		// The pan to X -5.5 is followed only by a wait of 0.5, with no
       		// WaitUntilCameraIsAtXCommand before the unlock. The tutorial texts are spaced by
       		// waits of 3, 15 and 0.5, and each is given true, true and cleared right after it.
       		return new Command[]
       		{
				new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBuilding, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SellBuilding, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false),
				
				new WaitCommand(4f),
				
				new ScrollScreenCommand(-5.5f, 2f),
               	new WaitCommand(0.5f),
               	new ClearUICommand(),
               	
               	new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBuilding, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SellBuilding, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.PlaceBuilding, true),
               	
               	new WaitCommand(1f),
				new ObjectiveCommand(LocalizedStringID.Chap1_30_GP_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
               	
				new ClearUICommand(),

				new WaitCommand(3f),					
				new TextCommand(LocalizedStringID.GP_30_Tuto_02, OriginType.TopLeft, (int)TextPositionYLow, true, true),
				new ClearUICommand(),
				new WaitCommand(15f),					
				new TextCommand(LocalizedStringID.GP_30_Tuto_03, OriginType.TopLeft, (int)TextPositionYLow, true, true),
				new ClearUICommand(),
				new WaitCommand(0.5f),
				new TextCommand(LocalizedStringID.GP_30_Tuto_04, OriginType.TopLeft, (int)TextPositionYLow, true, true),
				new ClearUICommand()
			};
		} // end get Commands
	}
}
