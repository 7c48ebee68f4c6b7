/// <summary>
/// Matches the river flow's shape except for the last wait. The AI director is off for waits of 4,
/// 2 and 20, so 26 units in all, and is restored after the UI clear.
/// </summary>
public class Gameflow_Sk_06 : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, false),
				new WaitCommand(4f),
				new ObjectiveCommand(LocalizedStringID.Sk_06_Seaside_Objective_Easy, LocalizedStringID.Sk_06_Seaside_Objective_Medium, LocalizedStringID.Sk_06_Seaside_Objective_Hard, OriginType.TopLeft, GameFlowDescription.TextPositionYLow),
				new WaitCommand(2f),
				new ClearUICommand(),
				new WaitCommand(20f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, true)
			};
		}
	}
}
