/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch3_12_GP : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Builds a new command array for every read.
        get
        {
            // ResourcesBar stays off for the whole battle, and victory conditions return only
            // after the objective at 5 seconds. Counted from the UI clear, the waits add up as
            // follows. Productions of 10.0f start at 45 seconds (EliteNaginataMonk), 85
            // (EliteArcherMonk), 135 (EliteNaginataMonk), 165 (EliteArcherMonk), 195 and 225 (both
            // EliteNaginataCavalry). Units 301 and 302 move at 100 seconds, a right-side
            // ArcherMonk spawns at SpawnPoint2 at 180, units 303 to 305 move at 185, and 306 moves
            // at 195.
            return new Command[]
            {
                new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
                new WaitCommand(4.0f),
                new WaitCommand(1.0f),
                new ObjectiveCommand(LocalizedStringID.Chap3_12_GP_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
                new WaitCommand(1.5f),
                new ClearUICommand(),
                new WaitCommand(45.0f),
                new StartUnitProductionCommand(UnitType.EliteNaginataMonk, 10.0f),
                new WaitCommand(40.0f),
                new StartUnitProductionCommand(UnitType.EliteArcherMonk, 10.0f),
                new WaitCommand(15.0f),
                new UnitMoveCommand(301),
                new UnitMoveCommand(302),
                new WaitCommand(25.0f),
                new WaitCommand(10.0f),
                new StartUnitProductionCommand(UnitType.EliteNaginataMonk, 10.0f),
                new WaitCommand(30.0f),
                new StartUnitProductionCommand(UnitType.EliteArcherMonk, 10.0f),
                new WaitCommand(15.0f),
                new SpawnBattleUnitCommand(UnitType.ArcherMonk, Side.Right, -1, "SpawnPoint2", true),
                new WaitCommand(5.0f),
                new UnitMoveCommand(303),
                new UnitMoveCommand(304),
                new UnitMoveCommand(305),
                new WaitCommand(10.0f),
                new StartUnitProductionCommand(UnitType.EliteNaginataCavalry, 10.0f),
                new UnitMoveCommand(306),
                new WaitCommand(30.0f),
                new StartUnitProductionCommand(UnitType.EliteNaginataCavalry, 10.0f)
            };
        }
    }
}
