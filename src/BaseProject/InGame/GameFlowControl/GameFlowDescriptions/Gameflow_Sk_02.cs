/// <summary>
/// Keeps the AI director off and victory conditions hidden and frozen for a wait of 4. It then
/// shows an objective chosen from three strings named for easy, medium and hard, and restores
/// victory conditions. After a wait of 2 and a UI clear, it waits 25 more before enabling the AI
/// director. Counting waits alone, that comes 4 + 2 + 25 = 31 units in.
/// </summary>
public class Gameflow_Sk_02 : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
				new WaitCommand(4f),
				new ObjectiveCommand(LocalizedStringID.Sk_02_Snow_Objective_Easy, LocalizedStringID.Sk_02_Snow_Objective_Medium, LocalizedStringID.Sk_02_Snow_Objective_Hard, OriginType.TopLeft, GameFlowDescription.TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
				new WaitCommand(2f),
				new ClearUICommand(),
				new WaitCommand(25f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, true)
			};
		}
	}
}
