/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch3_11_GP : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Returns a fresh command array on each access.
        get
        {
            // HexTag1 is indicated before the intro and is not cleared in this list.
            // GeneralIndicator, UnitsBar, ResourcesBar and LeftDisbandUnit stay off throughout.
            // The objective appears after 5 seconds, the UI clears 1 second later, and after
            // another 1-second pause a final text step with two true flags runs before the last
            // clear.
            return new Command[]
            {
                #region Cutscene 1
                 
                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.LeftDisbandUnit, false),
                new SetIndicatedGridCellsCommand(new string[] { "HexTag1" }),
                new WaitCommand(4.0f),
                new WaitCommand(1.0f),
                new ObjectiveCommand(LocalizedStringID.Chap3_11_GP_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new WaitCommand(1.0f),
                new ClearUICommand(),
                new WaitCommand(1.0f),
                new TextCommand(LocalizedStringID.Chap3_11_GP_01, OriginType.TopLeft, TextPositionYLow, true, true),
                new ClearUICommand()

                #endregion           
            };
        }
    }
}
