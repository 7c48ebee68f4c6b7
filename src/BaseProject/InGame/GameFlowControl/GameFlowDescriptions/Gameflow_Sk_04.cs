/// <summary>
/// Turns off the AI director, waits 4, and shows the three-string objective. After a wait of 2 and
/// a UI clear, it waits 25 more and turns the director back on, 31 units of waiting in all.
/// </summary>
public class Gameflow_Sk_04 : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, false),
				new WaitCommand(4f),
				new ObjectiveCommand(LocalizedStringID.Sk_04_River_Objective_Easy, LocalizedStringID.Sk_04_River_Objective_Medium, LocalizedStringID.Sk_04_River_Objective_Hard, OriginType.TopLeft, GameFlowDescription.TextPositionYLow),
				new WaitCommand(2f),
				new ClearUICommand(),
				new WaitCommand(25f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, true)
			};
		}
	}
}
