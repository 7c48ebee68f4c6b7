/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch2_SD_GauntletDefence : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Builds a new command array on each read.
        get
        {
            // ShowVictoryConditions is switched off, and this list never turns it back on. After a
            // single 65-second wait, thirteen UnitMoveCommand steps for IDs 201 to 213 follow with
            // no waits between them.
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new WaitCommand(65.0f),                
                new UnitMoveCommand(201),
                new UnitMoveCommand(202),
                new UnitMoveCommand(203),
                new UnitMoveCommand(204),
                new UnitMoveCommand(205),
                new UnitMoveCommand(206),
                new UnitMoveCommand(207),
                new UnitMoveCommand(208),
                new UnitMoveCommand(209),
                new UnitMoveCommand(210),
                new UnitMoveCommand(211),
                new UnitMoveCommand(212),
                new UnitMoveCommand(213)

                #endregion           
            };
        }
    }
}
