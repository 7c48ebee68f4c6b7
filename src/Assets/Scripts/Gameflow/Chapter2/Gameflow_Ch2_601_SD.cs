/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch2_601_SD : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Builds a new command array on every read.
        get
        {
            // ResourcesBar is switched off and never switched back on in this list.
            // UpdateVictoryConditions and ShowVictoryConditions both stay off until the objective
            // appears at 6 seconds (4.0 plus 2.0), then both are switched on together. The UI
            // clears 1.5 seconds after that.
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
                new WaitCommand(4.0f),
                new WaitCommand(2.0f),
                new ObjectiveCommand(LocalizedStringID.Chap2_601_SD_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
                new WaitCommand(1.5f),
                new ClearUICommand()  

                #endregion           
            };
        }
    }
}
