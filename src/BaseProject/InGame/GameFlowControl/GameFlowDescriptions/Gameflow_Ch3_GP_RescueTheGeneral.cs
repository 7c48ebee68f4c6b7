/// <summary>
/// Uses the flag overload with false for the same "HexTag1" cell.
/// </summary>
public class Gameflow_Ch3_GP_RescueTheGeneral : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new SetIndicatedGridCellsCommand(false, new string[]
				{
					"HexTag1"
				})
			};
		}
	}
}
