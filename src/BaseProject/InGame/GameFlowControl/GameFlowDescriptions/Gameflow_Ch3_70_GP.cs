/// <summary>
/// Hides and freezes victory conditions, then disables the AI director after a wait of 4. It shows
/// the objective after a wait of 1 and restores victory conditions. After a wait of 1.5 it clears
/// the UI and waits 5 more before turning the AI director back on, so the director stays off
/// through 7.5 units of waiting.
/// </summary>
public class Gameflow_Ch3_70_GP : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
				new WaitCommand(4f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, false),
				new WaitCommand(1f),
				new ObjectiveCommand(LocalizedStringID.Chap3_70_GP_Objective, OriginType.TopLeft, GameFlowDescription.TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
				new WaitCommand(1.5f),
				new ClearUICommand(),
				new WaitCommand(5f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, true)
			};
		}
	}
}
