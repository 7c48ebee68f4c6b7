/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch2_401_SD : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Returns a fresh command array on each read.
        get
        {
            // After the intro (objective at 5 seconds, UI cleared 1.5 seconds later),
            // SelectGeneral, GeneralIndicator and RightDisbandUnit remain off. The rest is six
            // identical rounds: wait until a Warbanner unit disappears, pause 1 second, then
            // StartUnitProductionCommand(UnitType.Warbanner, 20.0f). The first round waits before
            // this list has started any production. After the sixth production the list ends, so
            // nothing here reacts to a later disappearance. Adding a round means adding all three
            // commands in this order.
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.SelectGeneral, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.RightDisbandUnit, false),
                new WaitCommand(4.0f),
                new WaitCommand(1.0f),
                new ObjectiveCommand(LocalizedStringID.Chap2_401_SD_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new WaitCommand(1.5f),
                new ClearUICommand(),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.0f),
                new StartUnitProductionCommand(UnitType.Warbanner, 20.0f),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.0f),
                new StartUnitProductionCommand(UnitType.Warbanner, 20.0f),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.0f),
                new StartUnitProductionCommand(UnitType.Warbanner, 20.0f),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.0f),
                new StartUnitProductionCommand(UnitType.Warbanner, 20.0f),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.0f),
                new StartUnitProductionCommand(UnitType.Warbanner, 20.0f),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.0f),
                new StartUnitProductionCommand(UnitType.Warbanner, 20.0f)

                #endregion           
            };
        }
    }
}
