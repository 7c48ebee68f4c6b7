/// <summary>
/// Switches a feature of the level (what the player may select, place, sell, scroll; the bars and indicators; the
/// AI director) or of the campaign map's upgrades screens on or off. Every option starts enabled in a new level;
/// a battle keeps what its flow switched, to save it.
/// </summary>
public class SetEnabledCommand : Command
{
    /// <summary>
    /// Each value is a key into the level's GameFlowSwitches and, except GeneralIndicator, selects
    /// one case of the switch in Execute.
    /// </summary>
    public enum OptionType
    {
        ShowVictoryConditions,
        UpdateVictoryConditions,
        ScrollLeft,
        ScrollRight,
        GeneralIndicator,
        SelectBattleUnit,
        UnitsBar,
        ResourcesBar,
        SelectBuilding,
        AIDirector,
        ResourceProduction,
        SellBuilding,
        LeftDisbandUnit,
        DeselectUnit,
        PlaceBuilding,
        SelectHeadquarters,
        ShowBattleUnitMoveControls,
        RightDisbandUnit,
        SelectGeneral,
        Zoom,
        PackupHeadquarters,
        PackupNonHeadquarters,
        PauseButton,
        SelectMarket,
        SelectBlacksmith,
        SelectLumbercamp,
        UpgradesButton,
        Highlighting,
        UpgradesScreenUpgradeButtons,
        UpgradesScreenCategoryButtons,
        UpgradesScreenPurchaseButton,
        Tooltip,
        StoreButton,
        GeneralCanFight,
        ShowPowerIndicators,
        TooltipForDeplayedUnit,
        SelectLevels,
        UpgradesHUDBackButton,
        BattleUnitMoveDownControl,
        BattleUnitMoveUpControl,
        SelectInIndicatedGridCellsOnly,
        SelectMenuBarBattleUnit,
        DiagonalBattle,
        BuildingPlacementLineSegment
    }

    /// <summary>
    /// The option picks which feature Execute changes; the same bool is written both to
    /// GameFlowSwitches and to that feature's flag.
    /// </summary>
    private readonly OptionType m_option;
    private readonly bool m_enabled;

    /// <summary>
    /// Nothing changes when the command is built; the switch is applied only when the controller
    /// reaches it and calls Execute.
    /// </summary>
    public SetEnabledCommand(OptionType option, bool enabled)
    {
        m_option = option;
        m_enabled = enabled;
    }

    /// <summary>
    /// Execute takes a single update. It records the value, sets the one flag the option maps to,
    /// and returns true.
    /// </summary>
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        // The switch is stored under its option in the level's GameFlowSwitches before the feature
        // itself is set. A later command for the same option overwrites the entry, so the last one
        // wins: ScrollLeft off and then on leaves true. When Level.TheLevel is null, as on the
        // campaign map, only the feature below changes and nothing is stored.
        if (Level.TheLevel != null)
            Level.TheLevel.GameFlowSwitches[m_option] = m_enabled;
        // Each case sets exactly one flag or calls one method. An option with no case is only
        // stored in GameFlowSwitches.
        switch (m_option)
        {
            // Camera and flow presentation, on any level with a game flow
            case OptionType.ScrollLeft: LevelBase.TheLevelBase.CanScrollLeft = m_enabled; break;
            // Left and right scrolling are separate flags, so a flow can block one direction and
            // leave the other open.
            case OptionType.ScrollRight: LevelBase.TheLevelBase.CanScrollRight = m_enabled; break;
            // Highlighting is held by the game flow controller itself, not by the level.
            case OptionType.Highlighting: gameFlowController.UseHighlighting = m_enabled; break;

            // Campaign map
            case OptionType.SelectLevels: JapanMap.TheJapanMap.CanSelectLevels = m_enabled; break;
            // These upgrades HUD and screen flags are set on the types, not on an instance, so the
            // value does not belong to any one screen object.
            case OptionType.UpgradesButton: UpgradesHUDAbstractInterface.GameFlowAllowsUpgradesButton = m_enabled; break;
            case OptionType.StoreButton: UpgradesHUDAbstractInterface.GameFlowAllowsStoreButton = m_enabled; break;
            case OptionType.UpgradesHUDBackButton: UpgradesHUDAbstractInterface.GameFlowAllowsBackButton = m_enabled; break;
            case OptionType.UpgradesScreenUpgradeButtons: UpgradesScreenAbstractInterface.GameFlowAllowsUpgradeButtons = m_enabled; break;
            case OptionType.UpgradesScreenCategoryButtons: UpgradesScreenAbstractInterface.GameFlowAllowsCategoryButtons = m_enabled; break;
            case OptionType.UpgradesScreenPurchaseButton: UpgradesScreenAbstractInterface.GameFlowAllowsPurchaseButton = m_enabled; break;

            // Battle
            case OptionType.AIDirector: Level.TheLevel.AIDirectorEnabled = m_enabled; break;
            case OptionType.ShowVictoryConditions: Level.TheLevel.ShowVictoryConditions = m_enabled; break;
            case OptionType.UpdateVictoryConditions: Level.TheLevel.UpdateVictoryConditions = m_enabled; break;
            case OptionType.ResourcesBar: Level.TheLevel.ResourcesBarEnabled = m_enabled; break;
            case OptionType.PauseButton: Level.TheLevel.PauseButtonEnabled = m_enabled; break;
            case OptionType.Zoom: Level.TheLevel.CanZoom = m_enabled; break;
            // The units bar goes through EnableUnitsMenuBar rather than a plain flag, and only the
            // player's (left side) bar is affected.
            case OptionType.UnitsBar: Level.TheLevel.EnableUnitsMenuBar(Level.TheLevel.UnitsMenuBarForSide(Side.Left), m_enabled); break;
            // Showing the move controls and enabling the up and down controls are separate, so a
            // tutorial can show both but allow only one.
            case OptionType.ShowBattleUnitMoveControls: Level.TheLevel.BattleUnitMenuBarForSide(Side.Left).ShowMoveControls = m_enabled; break;
            case OptionType.BattleUnitMoveUpControl: Level.TheLevel.BattleUnitMenuBarForSide(Side.Left).EnableMoveUpControl = m_enabled; break;
            case OptionType.BattleUnitMoveDownControl: Level.TheLevel.BattleUnitMenuBarForSide(Side.Left).EnableMoveDownControl = m_enabled; break;
            // Selection is gated per kind: battle units, buildings in general, the headquarters,
            // the market, the blacksmith, the lumbercamp, the general and the units bar entries
            // each have their own flag.
            case OptionType.SelectBattleUnit: Level.TheLevel.CanSelectBattleUnits = m_enabled; break;
            case OptionType.SelectBuilding: Level.TheLevel.CanSelectBuildingUnits = m_enabled; break;
            case OptionType.SelectHeadquarters: Level.TheLevel.CanSelectHeadquarters = m_enabled; break;
            case OptionType.SelectMarket: Level.TheLevel.CanSelectMarket = m_enabled; break;
            case OptionType.SelectBlacksmith: Level.TheLevel.CanSelectBlacksmith = m_enabled; break;
            case OptionType.SelectLumbercamp: Level.TheLevel.CanSelectLumbercamp = m_enabled; break;
            case OptionType.SelectGeneral: Level.TheLevel.CanSelectGeneralUnit = m_enabled; break;
            case OptionType.SelectMenuBarBattleUnit: Level.TheLevel.CanSelectMenuBarBattleUnits = m_enabled; break;
            case OptionType.SelectInIndicatedGridCellsOnly: Level.TheLevel.AllowUnitSelectionOnlyInIndicatedCells = m_enabled; break;
            case OptionType.DeselectUnit: Level.TheLevel.AllowDeselectingUnits = m_enabled; break;
            case OptionType.SellBuilding: Level.TheLevel.CanSellBuildings = m_enabled; break;
            // Disbanding is switched for each side separately; LeftDisbandUnit covers the player's
            // side.
            case OptionType.LeftDisbandUnit: Level.TheLevel.LeftCanDisbandBattleUnits = m_enabled; break;
            case OptionType.RightDisbandUnit: Level.TheLevel.RightCanDisbandBattleUnits = m_enabled; break;
            case OptionType.PlaceBuilding: Level.TheLevel.CanPlaceBuildings = m_enabled; break;
            case OptionType.BuildingPlacementLineSegment: Level.TheLevel.CanShowBuildingPlacementLineSegment = m_enabled; break;
            case OptionType.ResourceProduction: Level.TheLevel.CanProduceResources = m_enabled; break;
            case OptionType.PackupHeadquarters: Level.TheLevel.CanPackupHeadquarters = m_enabled; break;
            case OptionType.PackupNonHeadquarters: Level.TheLevel.CanPackupNonHeadquarters = m_enabled; break;
            case OptionType.Tooltip: Level.TheLevel.CanShowTooltip = m_enabled; break;
            case OptionType.TooltipForDeplayedUnit: Level.TheLevel.CanShowTooltipForDeployedUnit = m_enabled; break;
            // This is the flag DyingGeneralCommand clears. Setting it true again lets the general
            // fight, but it does not undo the invulnerability that command gave him.
            case OptionType.GeneralCanFight: Level.TheLevel.GeneralCanFight = m_enabled; break;
            case OptionType.ShowPowerIndicators: Level.TheLevel.ShowPowerIndicators = m_enabled; break;
            case OptionType.DiagonalBattle: Level.TheLevel.AllowDiagonalBattles = m_enabled; break;

            // GeneralIndicator switches nothing: no general indicator is shown.
        }
        // Returning true tells the controller the command is done, so the flow moves to the next
        // command.
        return true;
    }
}
