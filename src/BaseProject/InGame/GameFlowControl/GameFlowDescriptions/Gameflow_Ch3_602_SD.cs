/// <summary>
/// Same sequence as the other objective-only flows. Victory conditions are hidden for the 6 units
/// of waiting and while the objective shows. They return before the UI clears.
/// </summary>
public class Gameflow_Ch3_602_SD : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new WaitCommand(4f),
				new WaitCommand(2f),
				new ObjectiveCommand(LocalizedStringID.Chap3_602_SD_Objective, OriginType.TopLeft, GameFlowDescription.TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new WaitCommand(2f),
				new ClearUICommand()
			};
		}
	}
}
