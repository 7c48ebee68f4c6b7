/// <summary>
/// Disables headquarters and non-headquarters packing and right-side disbanding, which the list
/// never restores. After a wait of 4 it repeats fourteen pairs: start RainOfSteel production with
/// 75, then wait 75. Productions therefore start at 4, 79, 154 and so on, each 75 apart, with the
/// fourteenth at 4 + 13 × 75 = 979. The list ends after a final wait at 1054. The literals 75f
/// match WAIT_DURATION, so changing the constant alone changes none of them.
/// </summary>
public class Gameflow_Ch4_ROS : GameFlowDescription
{
	private const int WAIT_DURATION = 75;

	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new SetEnabledCommand(SetEnabledCommand.OptionType.PackupHeadquarters, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.PackupNonHeadquarters, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.RightDisbandUnit, false),
				new WaitCommand(4f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f),
				new StartPowerProductionCommand(PowerType.RainOfSteel, 75f),
				new WaitCommand(75f)
			};
		}
	}
}
