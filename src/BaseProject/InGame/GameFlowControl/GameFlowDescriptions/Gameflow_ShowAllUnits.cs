/// <summary>
/// Returns a one-element list holding a DyingGeneralCommand and nothing else.
/// </summary>
public class Gameflow_ShowAllUnits : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new DyingGeneralCommand()
			};
		}
	}
}
