/// <summary>
/// Runs the map tutorial by first scrolling the camera to 8 and locking scrolling, level selection,
/// store, upgrades and back buttons, then scrolling to -9 and showing text pages. Each later step
/// enables just one control, points an arrow at it, waits for the matching action, and disables
/// that control again. The steps go through the upgrades menu, the Dojo category, upgrade (1, 0),
/// its purchase, the store, and finally the back button. Then every locked option is re-enabled,
/// highlighting is turned off, and completion is recorded. Reading Commands binds
/// UIManager.FindUniqueElement, so LevelBase.TheLevelBase must be set by then.
/// </summary>
public class Gameflow_JapanMap : GameFlowDescription
{
	private const float CAMERA_START = -9f;

	private const float CAMERA_END = 8f;

	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new ScrollScreenCommand(8f, 0.1f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectLevels, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.StoreButton, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesButton, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesHUDBackButton, false),
				new WaitCommand(1f),
				new ScrollScreenCommand(-9f, 9f),
				new TextCommand(LocalizedStringID.Japan_Map_Tuto_03, OriginType.TopLeft, GameFlowDescription.TextPositionYLow, false, false),
				new WaitCommand(3f),
				new ClearUICommand(),
				new WaitCommand(1f),
				new TextCommand(LocalizedStringID.Japan_Map_Tuto_02, LocalizedStringID.Japan_Map_Tuto_04, OriginType.TopLeft, GameFlowDescription.TextPositionYLow, false, false),
				new WaitCommand(4.5f),
				new ClearUICommand(),
				new WaitCommand(1.5f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesButton, true),
				new BitmapAnimationCommand(ManagedTextureID.TutorialArrowIndicatorUp, 0f, 10f, 0.5f, LevelBase.TheLevelBase.UIManager.FindUniqueElement, "exp"),
				new TextCommand(LocalizedStringID.Japan_Map_Tuto_01, OriginType.TopLeft, GameFlowDescription.TextPositionYLow, false, false),
				new WaitUntilUpgradesMenuOpenedCommand(),
				new ClearUICommand(),
				new SetEnabledCommand(SetEnabledCommand.OptionType.Highlighting, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesButton, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenUpgradeButtons, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenCategoryButtons, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenPurchaseButton, false),
				new WaitCommand(0.5f),
				new TextCommand(LocalizedStringID.Japan_Map_Tuto_05, OriginType.TopLeft, GameFlowDescription.TextPositionYUpgrades, true, true),
				new ClearUICommand(),
				new WaitCommand(0.5f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenCategoryButtons, true),
				new TextCommand(LocalizedStringID.Japan_Map_Tuto_06, OriginType.TopLeft, GameFlowDescription.TextPositionYUpgrades, false, false),
				new BitmapAnimationCommand(ManagedTextureID.TutorialArrowIndicatorLeft, OriginType.TopLeft, 10f, 0f, 0.5f, UpgradesScreenAbstractInterface.GetCategoryArrowPosition, new object[]
				{
					UpgradesCatalog.Category.Dojo
				}),
				new WaitUntilUpgradesCategorySelected(UpgradesCatalog.Category.Dojo),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenCategoryButtons, false),
				new ClearUICommand(),
				new WaitCommand(0.5f),
				new TextCommand(LocalizedStringID.Japan_Map_Tuto_07, OriginType.TopLeft, GameFlowDescription.TextPositionYUpgrades, false, false),
				new BitmapAnimationCommand(ManagedTextureID.TutorialArrowIndicatorLeft, OriginType.TopLeft, 10f, 0f, 0.5f, UpgradesScreenAbstractInterface.GetUpgradeArrowPosition, new object[]
				{
					1,
					0
				}),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenUpgradeButtons, true),
				new WaitUntilUpgradeSelected(1, 0),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenUpgradeButtons, false),
				new ClearUICommand(),
				new WaitCommand(0.5f),
				new TextCommand(LocalizedStringID.Japan_Map_Tuto_08, OriginType.TopLeft, GameFlowDescription.TextPositionYUpgrades, false, false),
				new BitmapAnimationCommand(ManagedTextureID.TutorialArrowIndicatorUp, OriginType.TopLeft, 0f, 10f, 0.5f, UpgradesScreenAbstractInterface.GetPurchaseArrowPosition, new object[0]),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenPurchaseButton, true),
				new WaitUntilUpgradeBought(1, 0),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenPurchaseButton, false),
				new ClearUICommand(),
				new WaitCommand(0.5f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.Highlighting, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.StoreButton, true),
				new BitmapAnimationCommand(ManagedTextureID.TutorialArrowIndicatorUp, 0f, 10f, 0.5f, LevelBase.TheLevelBase.UIManager.FindUniqueElement, "mapShop"),
				new TextCommand(LocalizedStringID.Japan_Map_Tuto_09, LocalizedStringID.Japan_Map_Tuto_10, OriginType.TopLeft, GameFlowDescription.TextPositionYUpgrades, true, true),
				new ClearUICommand(),
				new WaitCommand(1.5f),
				new SetEnabledCommand(SetEnabledCommand.OptionType.Highlighting, true),
				new BitmapAnimationCommand(ManagedTextureID.TutorialArrowIndicatorUp, 0f, 10f, 0.5f, LevelBase.TheLevelBase.UIManager.FindUniqueElement, "mapBack"),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesHUDBackButton, true),
				new TextCommand(LocalizedStringID.Japan_Map_Tuto_11, OriginType.TopLeft, GameFlowDescription.TextPositionYLow, false, false),
				new WaitUntilBackButtonClicked(),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectLevels, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.StoreButton, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenUpgradeButtons, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesButton, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenCategoryButtons, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpgradesScreenPurchaseButton, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.Highlighting, false),
				new ClearUICommand(),
				new JapanmapTutorialCompleted()
			};
		}
	}
}
