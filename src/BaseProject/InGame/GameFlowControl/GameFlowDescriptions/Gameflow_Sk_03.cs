/// <summary>
/// After a wait of 4, shows the three-string objective, waits 2, and clears the UI. No options are
/// toggled.
/// </summary>
public class Gameflow_Sk_03 : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new WaitCommand(4f),
				new ObjectiveCommand(LocalizedStringID.Sk_03_Mountain_Objective_Easy, LocalizedStringID.Sk_03_Mountain_Objective_Medium, LocalizedStringID.Sk_03_Mountain_Objective_Hard, OriginType.TopLeft, GameFlowDescription.TextPositionYLow),
				new WaitCommand(2f),
				new ClearUICommand()
			};
		}
	}
}
