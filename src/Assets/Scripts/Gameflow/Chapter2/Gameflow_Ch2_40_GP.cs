/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch2_40_GP : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Creates a new command array every time it is read.
        get
        {
            // SellBuilding, GeneralIndicator and RightDisbandUnit are switched off and stay off
            // for the whole list. After the objective, the UI clears, and a 2-second pause
            // precedes a text step with two extra true flags. Then come six Warbanner rounds, each
            // waiting for a Warbanner to disappear, pausing 1.5 seconds and starting production
            // with 22.5f. The second text step sits between the second and third rounds, so it
            // appears only after two Warbanners have been produced.
            return new Command[]
            {
                #region Cutscene 1
                
                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.SellBuilding, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.RightDisbandUnit, false),
                new WaitCommand(4.0f),
                new WaitCommand(1.5f),
                new ObjectiveCommand(LocalizedStringID.Chap2_40_GP_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new WaitCommand(1.5f),
                new ClearUICommand(),
                new WaitCommand(2.0f),
                new TextCommand(LocalizedStringID.Chap2_40_GP_01, OriginType.TopLeft, TextPositionYLow, true, true),
                new ClearUICommand(),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.5f),
                new StartUnitProductionCommand(UnitType.Warbanner, 22.5f),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.5f),
                new StartUnitProductionCommand(UnitType.Warbanner, 22.5f),
                new TextCommand(LocalizedStringID.Chap2_40_GP_02, OriginType.TopLeft, TextPositionYLow, true, true),
                new ClearUICommand(),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.5f),
                new StartUnitProductionCommand(UnitType.Warbanner, 22.5f),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.5f),
                new StartUnitProductionCommand(UnitType.Warbanner, 22.5f),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.5f),
                new StartUnitProductionCommand(UnitType.Warbanner, 22.5f),
                new WaitUntilUnitDisappearedCommand(UnitType.Warbanner),
                new WaitCommand(1.5f),
                new StartUnitProductionCommand(UnitType.Warbanner, 22.5f)

                #endregion           
            };
        }
    }
}
