/// <summary>
/// Hides victory conditions and stops their updates, waits 4 then 2, shows the Chapter 3 objective,
/// then turns both back on before a final wait of 2 and a UI clear. Showing is restored before
/// updating resumes.
/// </summary>
public class Gameflow_Ch3_40_GP : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new WaitCommand(4f),
				new WaitCommand(2f),
				new ObjectiveCommand(LocalizedStringID.Chap3_40_GP_Objective, OriginType.TopLeft, GameFlowDescription.TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
				new WaitCommand(2f),
				new ClearUICommand()
			};
		}
	}
}
