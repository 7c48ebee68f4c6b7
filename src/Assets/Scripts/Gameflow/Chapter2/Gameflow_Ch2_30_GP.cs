/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch2_30_GP : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Builds a new command array whenever the property is read.
        get
        {
            // HUD bars, the general indicator and manual scrolling are switched off. After 5
            // seconds, ScrollScreenCommand(-4.5f, 2.5f) runs. The fixed 2.5-second wait after it
            // is the only thing keeping scrolling locked while the view moves, because no
            // WaitUntilCameraIsAtXCommand is used here. UpdateVictoryConditions stays off until
            // after the objective text and is switched on together with ShowVictoryConditions.
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),                
                new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),                
                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false),
                new WaitCommand(4.0f),
                new WaitCommand(1.0f),
                new ScrollScreenCommand(-4.5f, 2.5f),                
                new WaitCommand( 2.5f),                
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, true),                
                new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, true),
                new WaitCommand(1.0f),
                new ObjectiveCommand(LocalizedStringID.Chap2_30_GP_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
                new WaitCommand(1.5f),
                new ClearUICommand()  

                #endregion           
            };
        }
    }
}
