/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch2_60_GP : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Creates a new command array on every access.
        get
        {
            // HexTag1 is indicated before the objective and is not cleared anywhere in this list.
            // ResourcesBar, GeneralIndicator and LeftDisbandUnit stay off. Counted from the UI
            // clear, the waits add up as follows: unit 101 moves at 15 seconds, 102 at 55, 103 at
            // 110, 104 at 150, units 105, 205 and 305 together at 195, and 106 at 235.
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.LeftDisbandUnit, false),
                new WaitCommand(4.0f),
                new WaitCommand(1.5f),
                new SetIndicatedGridCellsCommand(new string[] { "HexTag1" }),
                new ObjectiveCommand(LocalizedStringID.Chap2_60_GP_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new WaitCommand(1.5f),
                new ClearUICommand(),
                new WaitCommand(15.0f),
                new UnitMoveCommand(101),
                new WaitCommand(40.0f),
                new UnitMoveCommand(102),
                new WaitCommand(55.0f),
                new UnitMoveCommand(103),
                new WaitCommand(40.0f),
                new UnitMoveCommand(104),
                new WaitCommand(45.0f),
                new UnitMoveCommand(105),
                new UnitMoveCommand(205),
                new UnitMoveCommand(305),
                new WaitCommand(40.0f),
                new UnitMoveCommand(106)

                #endregion           
            };
        }
    }
}
