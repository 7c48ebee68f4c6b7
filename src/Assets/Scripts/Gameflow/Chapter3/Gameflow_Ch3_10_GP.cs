/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch3_10_GP : GameFlowDescription
{
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Creates a new command array every time the property is read.
        get
        {
            // After 4.5 seconds the camera scrolls to x = -2.5. Each ScrollScreenCommand is
            // followed by a WaitUntilCameraIsAtXCommand with the same x, so the steps resume on
            // camera position rather than after a fixed time. If a target changes, its wait must
            // change too. A left-side unit is spawned at SpawnPoint1 with ID -1, and input options
            // return only after two text steps. The list then holds until the movement orders Up
            // and Go are given. Counted from that point, units 201 to 203 move at 3 seconds, 204
            // at 23, and 205 and 207 at 51.
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.Zoom, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.LeftDisbandUnit, false),
                new SetIndicatedGridCellsCommand(new string[] { "HexTag1" }),
                new WaitCommand(4.0f),
                new WaitCommand(0.5f),
                new ScrollScreenCommand(-2.5f, 1.5f),
                new WaitUntilCameraIsAtXCommand(-2.5f),
                new WaitCommand(1.0f),
                new ObjectiveCommand(LocalizedStringID.Chap3_10_GP_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new ClearUICommand(),
                new ScrollScreenCommand(-11.5f, 2.5f),
                new WaitUntilCameraIsAtXCommand(-11.5f),
                new SetIndicatedGridCellsCommand(new string[] { "HexTag2" }),
                new SpawnBattleUnitCommand(UnitType.Ninja, Side.Left, -1, "SpawnPoint1", false),
                new TextCommand(LocalizedStringID.Chap3_10_GP_01, OriginType.TopLeft, TextPositionYLow, true, true),
                new ClearUICommand(),
                new WaitCommand(0.5f),	
                new TextCommand(LocalizedStringID.Chap3_10_GP_02, OriginType.TopLeft, TextPositionYLow, true, true),
                new ClearUICommand(),
                new SetEnabledCommand(SetEnabledCommand.OptionType.Zoom, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit, true),
                new WaitUntilMovementOrderCommand(new MovementOrder[] { MovementOrder.Up, MovementOrder.Go }),
                new ClearIndicatedGridCellsCommand(),
                new SetIndicatedGridCellsCommand(new string[] { "HexTag1" }),
                new WaitCommand(3.0f),			
                new UnitMoveCommand(201),
                new UnitMoveCommand(202),
            	new UnitMoveCommand(203),
                new WaitCommand(20.0f),
                new UnitMoveCommand(204),
				new WaitCommand(2.0f),
                new WaitCommand(11.0f),
                new WaitCommand(15.0f),	
                new UnitMoveCommand(205),
                new UnitMoveCommand(207),
                new WaitCommand(1.0f),
					
                #endregion           
            };
        }
    }
}
