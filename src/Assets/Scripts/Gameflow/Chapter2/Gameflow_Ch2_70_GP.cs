/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch2_70_GP : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Returns a new command array for each read.
        get
        {
            // AIDirector is off during the intro and while six right-side units are spawned at
            // SpawnPoint1 with IDs 105 to 110. Each spawn's last argument is the ID of the one
            // before it, and the first spawn's is 103. The director is switched back on 15 seconds
            // after the spawns. Counted from that point, unit 101 moves at 60 seconds, 102 at 105,
            // and 103 and 104 together at 360 (60 plus 45 plus 255).
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, false),
                new WaitCommand(4.0f),
                new WaitCommand(1.5f),
                new ObjectiveCommand(LocalizedStringID.Chap2_70_GP_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new WaitCommand(1.5f),
                new ClearUICommand(),    
                new SpawnBattleUnitCommand(UnitType.ArcherMonk, Side.Right, 105, "SpawnPoint1", true, 4, 103),
                new SpawnBattleUnitCommand(UnitType.ArcherMonk, Side.Right, 106, "SpawnPoint1", true, 4, 105),
                new SpawnBattleUnitCommand(UnitType.ArcherMonk, Side.Right, 107, "SpawnPoint1", true, 4, 106),
                new SpawnBattleUnitCommand(UnitType.EliteArcherMonk, Side.Right, 108, "SpawnPoint1", true, 4, 107),
                new SpawnBattleUnitCommand(UnitType.EliteArcherMonk, Side.Right, 109, "SpawnPoint1", true, 4, 108),
                new SpawnBattleUnitCommand(UnitType.EliteArcherMonk, Side.Right, 110, "SpawnPoint1", true, 4, 109),
                new WaitCommand(15.0f),                
                new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, true),
                new WaitCommand(60.0f),
                new UnitMoveCommand(101),
                new WaitCommand(45.0f),
                new UnitMoveCommand(102),
                new WaitCommand(255.0f),
                new UnitMoveCommand(103),
                new UnitMoveCommand(104)

                #endregion           
            };
        }
    }
}
