/// <summary>
/// Represents the gameflow of the battle
/// </summary>
public class Gameflow_Ch2_10_GP : GameFlowDescription
{
    /// <summary>
    /// Unit ID that two steps share. Before the cutscene, SetUnitEnabledCommand uses it to switch
    /// off this unit's RangeAttack, and the sequence never switches it back on. Later,
    /// WaitUntilUnitDestroyedCommand uses it to hold the tutorial until this unit is gone. If the
    /// ID changes, both steps change with it.
    /// </summary>
    private const int NinjaUnitID = 301;
    /// <summary>
    /// Unit ID given to BattleFightActionCommand with BattleAction.Kill. GeneralCanFight is
    /// switched off at the top of the list and switched back on only in the step just before this
    /// command. Moving the fight action earlier would issue it while fighting is still disabled.
    /// </summary>
    private const int GeneralUnitID = 302;
    
    /// <summary>
    /// Gets the commands
    /// </summary>
    public override Command[] Commands
    {
        // Builds a new array and new command objects on every read, so no two reads share step
        // instances.
        get
        {
            // In array order the list has three phases. First, SetEnabledCommand steps switch off
            // HUD, selection and scrolling options, and a cutscene shows two portraits in turn,
            // each line of dialogue in the opposite corner. Next comes the scripted kill, then
            // tutorial steps that each wait on a player action: Reinforce deployed, general
            // building selected, production started. Last, a 90-second wait precedes the general
            // indicator and an arrow that stays for 8 seconds. ResourcesBar and LeftDisbandUnit
            // stay off throughout. DeselectUnit is off only from the general building's selection
            // until Reinforce production starts.
            return new Command[]
            {
                #region Cutscene 1

                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.SelectGeneral, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralCanFight, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false),
                new SetUnitEnabledCommand(Gameflow_Ch2_10_GP.NinjaUnitID, SetUnitEnabledCommand.OptionType.RangeAttack, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ResourcesBar, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.LeftDisbandUnit, false),
                new WaitCommand(4.0f),     
                new StartCutsceneCommand(),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowPowerIndicators, false), 
                new WaitCommand(1.0f),
                new BitmapCommand(ManagedTextureID.Ninja, OriginType.BottomRight, 210, 280 ),
                new WaitCommand(0.3f),
                new TextCommand(LocalizedStringID.Chap2_10_GP_cutscene_01, OriginType.BottomLeft, 200 ),
                new ClearUICommand(),
                new BitmapCommand(ManagedTextureID.SonDistressedLeft, OriginType.BottomLeft, 210, 280 ),
                new WaitCommand(0.3f),
                new TextCommand(LocalizedStringID.Chap2_10_GP_cutscene_02, OriginType.BottomRight, 200 ),
                new ClearUICommand(),
                new BitmapCommand(ManagedTextureID.Ninja, OriginType.BottomRight, 210, 280 ),
                new WaitCommand(0.3f),
                new TextCommand(LocalizedStringID.Chap2_10_GP_cutscene_03, OriginType.BottomLeft, 200 ),
                new ClearUICommand(),
                new BitmapCommand(ManagedTextureID.SonDistressedLeft, OriginType.BottomLeft, 210, 280 ),
                new WaitCommand(0.3f),      
                new TextCommand(LocalizedStringID.Chap2_10_GP_cutscene_04, OriginType.BottomRight, 200 ),  
                new EndCutsceneCommand(),
                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralCanFight, true),
                new BattleFightActionCommand(Gameflow_Ch2_10_GP.GeneralUnitID, BattleAction.Kill),
                new WaitUntilUnitDestroyedCommand(Gameflow_Ch2_10_GP.NinjaUnitID),
                new WaitCommand(2.0f),                 
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowPowerIndicators, true), 
                new SetEnabledCommand(SetEnabledCommand.OptionType.UnitsBar, true),    
                new WaitCommand(1.0f),
                new SetIndicatedGridCellsCommand(new string[] { "HexTag1", "HexTag2" }),	
                new TextCommand(LocalizedStringID.Chap2_10_GP_01, OriginType.TopLeft, TextPositionYLow, false),
                new AddUnitsBarEntryCommand(PowerType.Reinforce),
                new IndicateMenuBarSlotCommand(0, IndicateMenuBarSlotCommand.FromDirection.Right),	
                new WaitUntilPowerDeployedCommand(PowerType.Reinforce),             
                new ClearUICommand(),
                new ClearIndicatedGridCellsCommand(),
                new WaitCommand(1.0f),
                new TextCommand(LocalizedStringID.Chap2_10_GP_02, OriginType.TopLeft, TextPositionYLow, true, true),
                new ClearUICommand(),
                new WaitCommand(0.5f),
                new SetIndicatedGridCellsCommand(new string[] { "HexTag9" }),
                new TextCommand(LocalizedStringID.Chap2_10_GP_03, OriginType.TopLeft, TextPositionYLow, false),
                new SetEnabledCommand(SetEnabledCommand.OptionType.SelectGeneral, true), 
                new WaitUntilUnitSelectedCommand(UnitType.GeneralBuilding),
                new SetEnabledCommand(SetEnabledCommand.OptionType.DeselectUnit, false),
                new ClearUICommand(),
                new ClearIndicatedGridCellsCommand(),
                new IndicateBuildingBarSlotCommand(0),
                new TextCommand(LocalizedStringID.Chap2_10_GP_04, OriginType.TopLeft, TextPositionYLow, false),
                new WaitUntilProductionStarted(PowerType.Reinforce),                
                new SetEnabledCommand(SetEnabledCommand.OptionType.DeselectUnit, true),
                new ClearUICommand(),
                new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true),
                new WaitCommand(1.5f),
                new ObjectiveCommand(LocalizedStringID.Chap2_10_GP_Objective, OriginType.TopLeft, TextPositionYLow ),
                new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
                new WaitCommand(1.5f),
                new ClearUICommand(),
                new WaitCommand(90.0f),
                new SetEnabledCommand(SetEnabledCommand.OptionType.GeneralIndicator, true),
                new WaitCommand(3.0f),
                new TextCommand(LocalizedStringID.Chap2_10_GP_06, OriginType.TopLeft, TextPositionYLow, false),
                new BitmapAnimationCommand(ManagedTextureID.TutorialArrowIndicatorUp, OriginType.TopLeft, 40, 50, 0.0f, 10, 0.5f),
                new WaitCommand(8.0f),
                new ClearUICommand()  

                #endregion           
            };
        }
    }
}
