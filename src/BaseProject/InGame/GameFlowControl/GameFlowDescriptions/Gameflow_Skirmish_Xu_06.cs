/// <summary>
/// Waits 4, then disables right-side unit disbanding; nothing in the list turns it back on.
/// </summary>
public class Gameflow_Skirmish_Xu_06 : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new WaitCommand(4f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.RightDisbandUnit, false)
			};
		}
	}
}
