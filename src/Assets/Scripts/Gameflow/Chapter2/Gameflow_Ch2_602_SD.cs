/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch2_602_SD : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Returns a freshly built command array each time.
        get
        {
            // Opens like the other skirmish intros: ResourcesBar stays off, and victory conditions
            // are held back until the objective at 6 seconds. After the UI clears, three
            // 150-second waits pace the unit moves. Counted from the clear, unit 203 moves at 150
            // seconds, 202 and 204 at 300 seconds, and 201 and 205 at 450 seconds.
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
                new WaitCommand(4.0f),
                new WaitCommand(2.0f),
                new ObjectiveCommand(LocalizedStringID.Chap2_602_SD_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
                new WaitCommand(1.5f),
                new ClearUICommand(),

                new WaitCommand(150.0f),
                new UnitMoveCommand(203),
                new WaitCommand(150.0f),
                new UnitMoveCommand(202),
                new UnitMoveCommand(204),
                new WaitCommand(150.0f),
                new UnitMoveCommand(201),
                new UnitMoveCommand(205),

                #endregion           
            };
        }
    }
}
