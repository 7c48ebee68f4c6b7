/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch2_20_GP : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Returns a freshly built command array each time the property is read.
        get
        {
            // Victory conditions stay hidden until the objective text appears after 5.5 seconds of
            // waiting (4.0 plus 1.5). They are shown right after it, and the UI clears 1.5 seconds
            // later.
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new WaitCommand(4.0f),
                new WaitCommand(1.5f),
                new ObjectiveCommand(LocalizedStringID.Chap2_20_GP_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new WaitCommand(1.5f),
                new ClearUICommand()  

                #endregion           
            };
        }
    }
}
