/// <summary>
/// Waits 4, shows the objective picked from its easy, medium and hard strings, waits 2, then clears
/// the UI. No other state changes.
/// </summary>
public class Gameflow_Sk_05 : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new WaitCommand(4f),
				new ObjectiveCommand(LocalizedStringID.Sk_05_Forest_Objective_Easy, LocalizedStringID.Sk_05_Forest_Objective_Medium, LocalizedStringID.Sk_05_Forest_Objective_Hard, OriginType.TopLeft, GameFlowDescription.TextPositionYLow),
				new WaitCommand(2f),
				new ClearUICommand()
			};
		}
	}
}
