/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch3_201_SD : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Returns a new command array per read.
        get
        {
            // Victory conditions are hidden until the objective appears after 6 seconds (4.0 plus
            // 2.0), then shown. The UI clears 2 seconds later.
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new WaitCommand(4.0f),
                new WaitCommand(2.0f),                
                new ObjectiveCommand(LocalizedStringID.Chap3_201_SD_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new WaitCommand(2.0f),
                new ClearUICommand()  

                #endregion           
            };
        }
    }
}
