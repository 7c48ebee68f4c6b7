/// <summary>
/// Hides the general indicator, victory conditions and resources bar. It then indicates the single
/// grid cell tagged "HexTag1" using the overload without a leading flag. None of these are restored
/// here.
/// </summary>
public class Gameflow_Ch3_GP_NinjaCommando : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
				new SetIndicatedGridCellsCommand(new string[]
				{
					"HexTag1"
				})
			};
		}
	}
}
