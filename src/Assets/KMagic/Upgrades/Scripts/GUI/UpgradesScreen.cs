/*
 * Builds and runs an animated upgrades menu. The constructor lays out the static parts:
 * background, row separators, price tags, XP icons, description box, category strip, purchase
 * button and one button per category. Outside mobile run mode it frames everything in a centred
 * rectangle with a title and a full-screen blocking layer. MakeInitialSelection shows the Market
 * category and slides every element in. After that, Update runs once per frame: it applies
 * selections forced through the static interface, refreshes the purchase button, advances and
 * prunes animations, and reports when an exit slide has finished. Showing a category rebuilds its
 * upgrade buttons. Selecting a button fills the description box and moves the purchase button to
 * that row. Buying either spends profile experience or goes through the store and then retries the
 * purchase. TheUpgradesScreen is set at the end of construction and cleared by Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UpgradesScreen
{
    /// <summary>
    /// Height of the bottom category strip. It is also the distance the strip and the category
    /// buttons slide down on exit and up on entry.
    /// </summary>
    private const int CategoriesStripHeight = 113;
    /// <summary>
    /// Thickness of each separator bar. UpgradeSectionButtonOffset also uses it, so the buttons sit
    /// just below a separator.
    /// </summary>
    private const int SeperatorHeight = 4;
    /// <summary>
    /// Price tag and XP icon x positions are in menu space. In rectangle mode
    /// FrameMenuForPresentationInRectangle adds the menu rect's x to them.
    /// </summary>
    private const float PriceTagX = 630f;
    private const int PriceTagWidth = 150;
    private const float XPIconX = 788f;

    /// <summary>
    /// Assigned as the last step of the constructor and reset to null in Destroy.
    /// </summary>
    public static UpgradesScreen TheUpgradesScreen;

    private readonly List<UpgradeButton> m_upgradeButtons = new List<UpgradeButton>();
    private readonly List<UILabel> m_upgradePriceTags = new List<UILabel>();
    private readonly List<CategoryButton> m_categoryButtons = new List<CategoryButton>();
    /// <summary>
    /// Running animations, advanced by Update. StartAnimation keeps at most one entry per element.
    /// </summary>
    private readonly List<MenuUtils.PositionalAnimation> m_animations = new List<MenuUtils.PositionalAnimation>();
    /// <summary>
    /// Labels made by CreateFloatingIcon. Update destroys each one when its animation finishes.
    /// </summary>
    private readonly List<UILabel> m_upgradeFloaters = new List<UILabel>();
    private readonly List<UILabel> m_seperators = new List<UILabel>();
    private readonly List<UILabel> m_xpIcons = new List<UILabel>();
    /// <summary>
    /// Six ability batch entries built in the constructor. Only the Market category shows them, in
    /// a grid three wide and two high: column i % 3, row i / 3.
    /// </summary>
    private readonly AbilityBatchUpgradeInfo[] m_abilityBatches = new AbilityBatchUpgradeInfo[6];

    /// <summary>
    /// Store product requested when experience falls short. It is cleared when a completed
    /// transaction triggers the retry.
    /// </summary>
    private InGameProduct m_purchasingProduct;
    /// <summary>
    /// m_frameImage, m_blockingBackground and m_titleLabel are created only in rectangle mode, so
    /// they stay null in mobile run mode. Destroy null-checks them, and Exit and
    /// PositionItemsForEntry touch them only when ShowInRectangle is true.
    /// </summary>
    private UILabel m_frameImage;
    private UILabel m_blockingBackground;
    private UILabel m_titleLabel;
    /// <summary>
    /// Set by Exit so repeated calls do nothing. Update clears it and notifies the interface once
    /// no animations remain.
    /// </summary>
    private bool m_exiting;

    private readonly UIManager m_uiManager;
    private UpgradesCatalog.Category m_lastCategoryShown;
    private UpgradeInfo m_selectedUpgrade;
    private bool m_enabled;
    private UpgradesCatalog.Category m_category;
    /// <summary>
    /// True when the centred menu would start above the display area. In that case the title is
    /// hidden and the background loses the title band.
    /// </summary>
    private readonly bool m_tooTall;

    /// <summary>
    /// Every upgrade slot and the purchase button use the size of the time1 texture, so all upgrade
    /// icons are expected to share that size.
    /// </summary>
    private readonly int m_upgradeIconWidth;
    private readonly int m_upgradeIconHeight;

    private readonly UILabel m_background;
    private readonly UILabel m_categoriesStrip;
    private readonly DescriptionBox m_descriptionBox;
    private readonly UIButton m_purchaseButton;
    /// <summary>
    /// In rectangle mode this is the centred menu area. Otherwise it covers the whole UI, with
    /// origin 0,0.
    /// </summary>
    private Rect m_menuRect;

    private readonly UpgradesCatalog m_upgradesCatalog;
    private readonly UpgradesScreenAbstractInterface m_upgradesScreenInterface;

    /// <summary>
    /// True only when the screen is under 640 pixels high and the UI scale is exactly 1.
    /// GetButtonImage uses it to choose between its short and full icon tables.
    /// </summary>
    private bool ShortScreen { get; set; }

    #region Public Methods

    /// <summary>
    /// The steps run in dependency order. The rows, description box and strip come first. Next come
    /// ability batch data, the menu rect, the purchase button and the category buttons. Framing
    /// comes last, because it offsets only the elements built before m_menuRect existed.
    /// </summary>
    public UpgradesScreen(UpgradesCatalog upgradesCatalog, UpgradesScreenAbstractInterface upgradesScreenInterface)
    {
        m_upgradesScreenInterface = upgradesScreenInterface;
        m_uiManager = m_upgradesScreenInterface.UIManager;

        m_upgradeIconWidth = m_uiManager.GetTextureWidth(ManagedTextureID.time1);
        m_upgradeIconHeight = m_uiManager.GetTextureHeight(ManagedTextureID.time1);
        // In rectangle mode the width is capped at 960: a 1280-wide UI gives a 960-wide menu, and
        // an 800-wide UI stays at 800. Mobile always uses the full width.
        int menuWidth = ShowInRectangle ? Mathf.Min(m_uiManager.UIWidth, 960) : m_uiManager.UIWidth;

        m_upgradesCatalog = upgradesCatalog;
        ShortScreen = (UnityEngine.Screen.height < 640) && (m_uiManager.UIScale == 1f);
        bool showInRectangleLocal = ShowInRectangle;

        // The background starts at the origin. Its height is set further down, once the
        // description box's y is known.
        m_background = new UILabel(0f, 0f, 73f, ManagedTextureID.upgradeBackground, showInRectangleLocal, m_uiManager)
        {
            Origin = OriginType.TopLeft,
            Enabled = true
        };

        // Each upgrade line has three rows (levels 0 to 2). Every row gets a price tag, a
        // separator above it and an XP icon.
        for (int i = 0; i < 3; ++i)
        {
            // Button top for this row: the row's section start plus the gap below its separator.
            float sectionYPosition = UpgradeSectionY(i) + UpgradeSectionButtonOffset();

            // money tags
            UILabel priceTag = new UILabel(PriceTagX, sectionYPosition, 70f, PriceTagWidth, m_uiManager.GetTextureHeight(ManagedTextureID.time1), m_uiManager)
            {
                Origin = OriginType.TopLeft,
                Text = m_upgradesCatalog.CategoryUpgradeLines[0][0].Upgrades[i].Cost.ToString(),
                TextAnchor = TextAnchor.MiddleRight,
                TextSkin = UISkins.ChineseRocksBigger,
                TextColour = Color.white,
            TextBorder = false,
                Enabled = true
            };
            // The tag text is the cost of level i in the first line of category index 0, set once
            // here. RefreshUpgradePriceTags parses the text back into an int, so it must stay a
            // plain number.
            m_upgradePriceTags.Add(priceTag);

            // seperator bars
            UILabel seperator = new UILabel(0f, UpgradeSectionY(i), 72f, ManagedTextureID.separator, showInRectangleLocal, m_uiManager)
            {
                Origin = OriginType.TopLeft,
                Enabled = true,
            };
            // Each separator is stretched to the full menu width and SeperatorHeight tall,
            // whatever its texture size.
            seperator.SetSize(menuWidth, SeperatorHeight);
            m_seperators.Add(seperator);

            // xp icons
            float xpIconY = sectionYPosition + ((m_upgradeIconHeight - m_uiManager.GetTextureHeight(ManagedTextureID.expIcon)) * 0.5f);
            // Centres the XP icon vertically on the button row. For example, an 80-high button and
            // a 40-high icon give y = sectionYPosition + 20.
            UILabel xpIcon = new UILabel(XPIconX, xpIconY, 70f, ManagedTextureID.expIcon, showInRectangleLocal, m_uiManager)
            {
                Origin = OriginType.TopLeft,
                Enabled = true
            };
            m_xpIcons.Add(xpIcon);
        }

        // A fourth separator closes off the bottom of the third row. Its y becomes the description
        // box position in rectangle mode.
        int y = UpgradeSectionY(3);
        UILabel seperatorBar = new UILabel(0f, y, 71f, ManagedTextureID.separator, showInRectangleLocal, m_uiManager)
        {
            Origin = OriginType.TopLeft,
            Enabled = true,
        };
        seperatorBar.SetSize(menuWidth, SeperatorHeight);
        m_seperators.Add(seperatorBar);

        // In rectangle mode the description box sits directly under the last separator. On mobile
        // it is anchored upward from the bottom of the UI, so that the infobar and the strip fill
        // the lowest part of the screen.
        y = ShowInRectangle
            ? Mathf.RoundToInt(seperatorBar.Y)
            : Mathf.RoundToInt((float)(m_uiManager.UIHeight - CategoriesStripHeight - m_uiManager.GetTextureHeight(ManagedTextureID.UpgradeInfobar)));
        m_descriptionBox = new DescriptionBox(menuWidth, y, this);

        // The background covers everything from its top down to the description box.
        m_background.SetSize(menuWidth, y);

        // In rectangle mode the strip follows the description box. On mobile it takes the last
        // CategoriesStripHeight units of the UI.
        int categoriesY = ShowInRectangle
            ? Mathf.RoundToInt(y + m_descriptionBox.Height)
            : Mathf.RoundToInt((float)(m_uiManager.UIHeight - CategoriesStripHeight));

        m_categoriesStrip = new UILabel(
            0f, categoriesY, 72f, ManagedTextureID.UpgradeActionbar, showInRectangleLocal, m_uiManager)
        {
            Origin = OriginType.TopLeft,
            Enabled = true,
        };

        m_categoriesStrip.SetSize(menuWidth, CategoriesStripHeight);

        // Builds one upgrade record per ability batch definition, in definition order.
        // AbilityBatchType is cast from the index, so definition order must match that enum.
        for(int i = 0; i < m_abilityBatches.Length; ++i)
        {
            // Name and Description strings are turned into LocalizedStringID by member name.
            // Enum.Parse throws if a string is not an exact member name.
            LocalizedStringID abilityDescription = (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), m_upgradesCatalog.AbilityBatchDefinitions[i].Description);
            // Derived level value. For example, with three Market lines, i = 4 gives 3 + 1 = 4.
            int specialUnitUpgradeLevel = m_upgradesCatalog.CategoryUpgradeLines[(int)UpgradesCatalog.Category.Market].Count + (i % 3);

            m_abilityBatches[i] = new AbilityBatchUpgradeInfo(
                (UpgradesCatalog.AbilityBatchType)i,
                UpgradesCatalog.Category.Market,
                specialUnitUpgradeLevel,
                m_upgradesCatalog.AbilityBatchDefinitions[i].Cost,
                m_upgradesCatalog.AbilityBatchDefinitions[i].Size,
                (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), m_upgradesCatalog.AbilityBatchDefinitions[i].Name),
                abilityDescription,
                i / 3,
                0
            );
        }

        if (ShowInRectangle)
        {
            // Vertical centring happens in the space between the display area top and the UI
            // bottom.
            int positionY = m_upgradesScreenInterface.UpgradesDisplayAreaY();
            int positionX = (m_uiManager.UIWidth - menuWidth) / 2;
            // The menu height runs from the background top to the strip bottom, before any title
            // offset.
            float menuHeight = (m_categoriesStrip.Y + m_categoriesStrip.Height) - m_background.Y;
            // Example: UIHeight 720, positionY 100 and menuHeight 500 give 100 + (720 - 100 - 500)
            // / 2 = 160.
            float menuYPosition = (positionY + ((m_uiManager.UIHeight - positionY - menuHeight) / 2));
            // If the menu is taller than the space, the half-gap is negative. For example, with
            // menuHeight 700 the result is 100 - 40 = 60, which is below 100, so the menu is too
            // tall.
            m_tooTall = menuYPosition < positionY;

            if (m_tooTall)
            {
                // Remove title area.
                m_background.Height = m_background.Height - UpgradeSectionY(0);
                // Drops the title band from the background height and pins its top to the display
                // area start.
                m_background.Y = positionY;

                int borderHeight = LevelBase.TheLevelBase.BorderHeight;
                float totalHeight = m_background.Height + m_categoriesStrip.Height + m_descriptionBox.Height;
                // Recentres the trimmed stack in the space left after two border heights and the
                // background's new top. The menuHeight used for the rect is still the untrimmed
                // value.
                menuYPosition = Mathf.RoundToInt(((m_uiManager.UIHeight - (borderHeight * 2) - m_background.Y) - totalHeight) * 0.5f);
            }
            else
            {
                // The menu is lifted by one border height so it sits centred inside the bordered
                // view.
                menuYPosition -= LevelBase.TheLevelBase.BorderHeight;
            }

            m_menuRect = new Rect(positionX, menuYPosition, menuWidth, menuHeight);
        }
        else
        {
            // On mobile the rect is the whole UI, so the offsets added later are zero.
            m_menuRect = new Rect(0f, 0f, m_uiManager.UIWidth, m_uiManager.UIHeight);
        }

        // Right-aligned, one icon width plus 6 units in from the menu's right edge.
        // ShowUpgradeInfo later sets its Y to the selected row. It stays disabled until an upgrade
        // that can be bought is selected.
        float purchaseButtonX = (m_menuRect.xMax - 6f) - m_upgradeIconWidth;
        m_purchaseButton = new UIButton(purchaseButtonX, m_menuRect.y, 70f, ManagedTextureID.mapAccept, showInRectangleLocal, m_uiManager)
        {
            Origin = OriginType.TopLeft,
            Enabled = false,
            ClickedSound = m_upgradesScreenInterface.UpgradesScreenGetUpgradeButtonSound,
            ClickedSoundVolume = m_upgradesScreenInterface.UpgradesScreenGetUpgradeButtonSoundVolume
        };
        m_purchaseButton.SetSize(m_upgradeIconWidth, m_upgradeIconHeight);
        // Clicking routes to PurchaseUpgradeClicked, which still checks the game flow flag before
        // buying.
        m_purchaseButton.OnClicked += PurchaseUpgradeClicked;

        // Must run after m_menuRect and m_categoriesStrip exist, because the buttons are placed
        // from both.
        CreateCategoryButtons(false);

        // Starts the selection arrow centred under the Market button, which is the category
        // MakeInitialSelection shows.
        m_descriptionBox.SelectionArrow.X = m_categoryButtons[(int)UpgradesCatalog.Category.Market].MiddleXPosition - (m_descriptionBox.SelectionArrow.Width * 0.5f);

        if(ShowInRectangle)
        {
            // Offsets only the elements placed in menu space. The category buttons and the
            // purchase button already include m_menuRect, so they are not moved twice.
            FrameMenuForPresentationInRectangle();
        }

        TheUpgradesScreen = this;
    }

    /// <summary>
    /// Returns just the category's button, looked up by enum value as a list index.
    /// </summary>
    public List<UIElement> GetUIElementsForCategory(UpgradesCatalog.Category category)
    {
        List<UIElement> elements = new List<UIElement>
        {
            m_categoryButtons[(int)category].Button
        };
        return elements;
    }

    /// <summary>
    /// Centre of the category's button in UI coordinates. The index lookup throws for a category
    /// with no button.
    /// </summary>
    public Vector2 GetCategoryArrowPosition(UpgradesCatalog.Category category)
    {
        CategoryButton button = m_categoryButtons[(int)category];
        Vector2 position = (button != null) ? new Vector2(button.Button.X + (button.Button.Width * 0.5f), button.Button.Y + (button.Button.Height * 0.5f)) : Vector2.zero;
        return position;
    }

    /// <summary>
    /// Button and highlight for the upgrade at line index column and level row in the category
    /// currently shown. The list is empty when no such button exists.
    /// </summary>
    public List<UIElement> GetUIElementsForUpgrade(int column, int row)
    {
        UpgradeButton button = ButtonAtPosition(column, row);
        if(button != null)
        {
            List<UIElement> elements = new List<UIElement> { button.Button, button.Highlight };
            return elements;
        }
        return new List<UIElement>();
    }

    /// <summary>
    /// Centre of that upgrade button, or Vector2.zero when it is not on screen.
    /// </summary>
    public Vector2 GetUpgradeArrowPosition(int column, int row)
    {
        UpgradeButton button = ButtonAtPosition(column, row);
        return (button != null)
            ? new Vector2(button.Button.X + (button.Button.Width * 0.5f), button.Button.Y + (button.Button.Height * 0.5f))
            : Vector2.zero;
    }

    /// <summary>
    /// Same as GetUIElementsForUpgrade, with the purchase button added.
    /// </summary>
    public List<UIElement> GetUIElementsForPurchaseUpgrade(int column, int row)
    {
        UpgradeButton button = ButtonAtPosition(column, row);
        if(button != null)
        {
            List<UIElement> elements = new List<UIElement> { button.Button, button.Highlight, m_purchaseButton };
            return elements;
        }
        return new List<UIElement>();
    }

    public Vector2 GetPurchaseArrowPosition()
    {
        return m_purchaseButton != null
            ? new Vector2(m_purchaseButton.X + (m_purchaseButton.Width * 0.5f), m_purchaseButton.Y + (m_purchaseButton.Height * 0.5f))
            : Vector2.zero;
    }

    /// <summary>
    /// Starts the exit slide. The interface's OnUpgradesScreenExited call comes later, from Update,
    /// once every animation has finished.
    /// </summary>
    public void Exit()
    {
        if(!m_exiting)
        {
            m_exiting = true;

            // Passed as the final animation argument: true in rectangle mode, false on mobile.
            bool standaloneExit = ShowInRectangle;

            // These three get an animation whose target is their current position. They do not
            // move, but they stay in m_animations for 0.2 seconds.
            if(ShowInRectangle)
            {
                StartAnimation(new MenuUtils.PositionalAnimation(m_blockingBackground, m_blockingBackground.X, m_blockingBackground.Y, 0.2f, true));
                StartAnimation(new MenuUtils.PositionalAnimation(m_frameImage, m_frameImage.X, m_frameImage.Y, 0.2f, true));
                StartAnimation(new MenuUtils.PositionalAnimation(m_titleLabel, m_titleLabel.X, m_titleLabel.Y, 0.2f, true));
            }

            // Rectangle mode slides by the screen width in pixels, mobile by the UI width. Either
            // way the contents leave the view fully.
            float shiftAmount = ShowInRectangle ? Screen.width : m_uiManager.UIWidth;

            // The background, purchase button and upgrade rows slide left. The description box
            // parts slide right. The strip and the category buttons drop down by the strip height.
            StartAnimation(new MenuUtils.PositionalAnimation(
                m_background, m_background.X - shiftAmount, m_background.Y, 0.2f, standaloneExit));
            StartAnimation(new MenuUtils.PositionalAnimation(
                m_descriptionBox.TopBackground, m_descriptionBox.TopBackground.X + shiftAmount, m_descriptionBox.TopBackground.Y, 0.2f, standaloneExit));
            StartAnimation(new MenuUtils.PositionalAnimation(
                m_descriptionBox.BottomBackground, m_descriptionBox.BottomBackground.X + shiftAmount, m_descriptionBox.BottomBackground.Y, 0.2f, standaloneExit));
            StartAnimation(new MenuUtils.PositionalAnimation(
                m_descriptionBox.SelectionArrow, m_descriptionBox.SelectionArrow.X + shiftAmount, m_descriptionBox.SelectionArrow.Y, 0.2f, standaloneExit));
            StartAnimation(new MenuUtils.PositionalAnimation(
                m_purchaseButton, m_purchaseButton.X - shiftAmount, m_purchaseButton.Y, 0.2f, standaloneExit));

            // Connector and highlight are null-checked, because only buttons built with
            // showConnector have a connector.
            foreach(UpgradeButton item in m_upgradeButtons)
            {
                StartAnimation(new MenuUtils.PositionalAnimation(
                    item.Button, item.Button.X - shiftAmount, item.Button.Y, 0.2f, standaloneExit));
                if(item.ButtonConnector != null)
                {
                    StartAnimation(new MenuUtils.PositionalAnimation(
                        item.ButtonConnector, item.ButtonConnector.X - shiftAmount, item.ButtonConnector.Y, 0.2f, standaloneExit));
                }
                if(item.Highlight != null)
                {
                    StartAnimation(new MenuUtils.PositionalAnimation(
                        item.Highlight, item.Highlight.X - shiftAmount, item.Highlight.Y, 0.2f, standaloneExit));
                }
            }

            foreach(UILabel label in m_upgradePriceTags)
            {
                // hide the upgrade prices
                StartAnimation(new MenuUtils.PositionalAnimation(label, label.X - shiftAmount, label.Y, 0.2f, standaloneExit));
            }

            foreach(UILabel label in m_seperators)
            {
                // hide the seperators
                StartAnimation(new MenuUtils.PositionalAnimation(label, label.X - shiftAmount, label.Y, 0.2f, standaloneExit));
            }

            foreach(UILabel label in m_xpIcons)
            {
                // hide the xp icons
                StartAnimation(new MenuUtils.PositionalAnimation(label, label.X - shiftAmount, label.Y, 0.2f, standaloneExit));
            }

            // animate categories strip offscreen...
            StartAnimation(new MenuUtils.PositionalAnimation(m_categoriesStrip, m_categoriesStrip.X, m_categoriesStrip.Y + CategoriesStripHeight, 0.2f, standaloneExit));

            // animate category buttons offscreen...
            foreach(CategoryButton item in m_categoryButtons)
            {
                StartAnimation(new MenuUtils.PositionalAnimation(item.Button, item.Button.X, item.Button.Y + CategoriesStripHeight, 0.2f, standaloneExit));
                StartAnimation(new MenuUtils.PositionalAnimation(item.ProgressIcon, item.ProgressIcon.X, item.ProgressIcon.Y + CategoriesStripHeight, 0.2f, standaloneExit));
            }
        }
    }

    /// <summary>
    /// Destroys every created element and empties the lists. The optional frame, title and blocking
    /// labels exist only in rectangle mode.
    /// </summary>
    public void Destroy()
    {
        m_background.Destroy();
        m_descriptionBox.Destroy();
        m_categoriesStrip.Destroy();

        foreach(CategoryButton item in m_categoryButtons)
        {
            item.Destroy();
        }
        m_categoryButtons.Clear();

        foreach(UpgradeButton item in m_upgradeButtons)
        {
            item.Destroy();
        }
        m_upgradeButtons.Clear();

        foreach(UILabel item in m_upgradePriceTags)
        {
            item.Destroy();
        }
        m_upgradePriceTags.Clear();

        foreach(UILabel item in m_upgradeFloaters)
        {
            item.Destroy();
        }
        m_upgradeFloaters.Clear();

        foreach(UILabel item in m_seperators)
        {
            item.Destroy();
        }
        m_seperators.Clear();

        foreach(UILabel item in m_xpIcons)
        {
            item.Destroy();
        }
        m_xpIcons.Clear();

        m_purchaseButton.Destroy();

        if (m_frameImage != null)
        {
            m_frameImage.Destroy();
        }

        if(m_titleLabel != null)
        {
            m_titleLabel.Destroy();
        }

        if(m_blockingBackground != null)
        {
            m_blockingBackground.Destroy();
        }

        // Cleared last, after every element this screen owns has been destroyed.
        TheUpgradesScreen = null;
    }

    /// <summary>
    /// Must be called once after construction. Selecting Market builds the upgrade buttons, so the
    /// entry animation below includes them.
    /// </summary>
    public void MakeInitialSelection()
    {
        if(m_categoryButtons.Count > 0)
        {
            // Select goes through the category click handler. When the game flow blocks category
            // buttons, no category is shown here.
            m_categoryButtons[(int)UpgradesCatalog.Category.Market].Select();
        }
        PositionItemsForEntry();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Shifts menu-space elements by the menu rect offset and adds the frame, the blocking layer
    /// and the title. The constructor calls it only in rectangle mode.
    /// </summary>
    private void FrameMenuForPresentationInRectangle()
    {
        // All positions specified relative to menu rect.
        m_background.X += m_menuRect.x;
        m_background.Y += m_menuRect.y;

        foreach(UILabel item in m_xpIcons)
        {
            item.X += m_menuRect.x;
            item.Y += m_menuRect.y;
        }

        foreach(UILabel item in m_upgradePriceTags)
        {
            item.X += m_menuRect.x;
            item.Y += m_menuRect.y;
        }

        foreach(UILabel item in m_seperators)
        {
            item.X += m_menuRect.x;
            item.Y += m_menuRect.y;
        }

        m_descriptionBox.X += m_menuRect.x;
        m_descriptionBox.Y += m_menuRect.y;

        m_categoriesStrip.X += m_menuRect.x;
        m_categoriesStrip.Y += m_menuRect.y;

        // The black frame extends 4 units past the menu on every side.
        m_frameImage = new UILabel(m_menuRect.x - 4f, m_background.Y - 4f, 75f, ManagedTextureID.Black, true, m_uiManager)
        {
            Origin = OriginType.TopLeft,
            Enabled = true,
        };
        // The frame is 8 units wider than the menu. Its height runs from the background top to the
        // strip bottom, plus 8.
        m_frameImage.SetSize(m_menuRect.width + 8f, (m_categoriesStrip.Y + m_categoriesStrip.Height) - m_background.Y + 8f);

        // A full-screen label behind the menu, using screen positioning and scaling on both axes.
        m_blockingBackground = new UILabel(0f, 0f, 76f, ManagedTextureID.Unselectable_shared, true, m_uiManager)
        {
            Origin = OriginType.TopLeft,
            Enabled = true,
            ScreenPositioningX = true,
            ScreenPositioningY = true,
            ScreenScalingX = true,
            ScreenScalingY = true
        };

        m_blockingBackground.SetSize(UnityEngine.Screen.width, UnityEngine.Screen.height);

        // The title fills the band above the first separator (height UpgradeSectionY(0)). It is
        // hidden when m_tooTall, and ShowUpgradesForNewCategory replaces its text per category.
        m_titleLabel = new UILabel(
            m_menuRect.x,
            m_menuRect.y,
            69f,
            ManagedTextureID.Black,
            true,
            m_uiManager)
        {
            Origin = OriginType.TopLeft,
            Text = "Market Upgrades",
            TextAnchor = TextAnchor.MiddleCenter,
            TextSkin = UISkins.ChineseRocksBigger,
            TextColour = Color.white,
            TextBorder = false,
            Enabled = !m_tooTall,
        };
        m_titleLabel.SetSize(m_menuRect.width, UpgradeSectionY(0));
        m_titleLabel.TextRect = new Rect(
            0f,
            0f,
            m_titleLabel.Width,
            m_titleLabel.Height);

        // When the title shows, the background starts below it and loses the same height, so its
        // bottom edge does not move.
        if(!m_tooTall)
        {
            m_background.Y += m_titleLabel.Height;
            m_background.Height -= m_titleLabel.Height;
        }
    }

    /// <summary>
    /// Runs once per frame. It reads m_selectedUpgrade right away, so a category must have been
    /// shown (MakeInitialSelection) before the first call.
    /// </summary>
    public void Update()
    {
        // Forced selections are applied first, so this frame's purchase state and description
        // reflect them.
        ApplyGameflowForcedSelection();

        // The button is active when the selected upgrade is affordable, or when the store can sell
        // now and no transaction is pending.
        m_purchaseButton.Active = (m_selectedUpgrade.CanAfford() || (InGamePurchasingInterface.CanBuyProductsNow() && !InGamePurchasingInterface.HasPendingTransaction));

        // Finished animations are collected first and removed afterwards, because removing from
        // m_animations inside its foreach would throw.
        List<MenuUtils.PositionalAnimation> animationsToDestroy = new List<MenuUtils.PositionalAnimation>();
        float time = Time.realtimeSinceStartup;
        foreach(MenuUtils.PositionalAnimation item in m_animations)
        {
            // Real time since startup is used, so animation timing does not follow Time.timeScale.
            bool finished = item.Update(time, m_exiting);
            if(finished)
            {
                animationsToDestroy.Add(item);
            }
        }

        foreach(MenuUtils.PositionalAnimation item in animationsToDestroy)
        {
            foreach(UILabel floater in m_upgradeFloaters)
            {
                // A finished floater is destroyed here. The break leaves the loop at once, so the
                // modified list is not enumerated further.
                if(floater == item.Element)
                {
                    m_upgradeFloaters.Remove(floater);
                    floater.Destroy();
                    break;
                }
            }
            m_animations.Remove(item);
        }

        // The exit completes only after the last animation is pruned, including the zero-distance
        // frame, title and blocking ones.
        if(m_exiting && (m_animations.Count == 0))
        {
            m_exiting = false;
            m_upgradesScreenInterface.OnUpgradesScreenExited();
        }

        // The description is rewritten every frame, so it follows any change in the upgrade's
        // text.
        if(m_selectedUpgrade != null)
        {
            m_descriptionBox.Name = LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(m_selectedUpgrade.NameLabel);
            m_descriptionBox.Description = m_selectedUpgrade.GetDescription();
        }
    }

    /// <summary>
    /// Consumes requests placed in static fields of UpgradesScreenAbstractInterface, where -1 means
    /// no request.
    /// </summary>
    private void ApplyGameflowForcedSelection()
    {
        // The category request is cleared even when that category is already shown.
        if(UpgradesScreenAbstractInterface.ForcedCategorySelection != -1)
        {
            UpgradesCatalog.Category newCategory = (UpgradesCatalog.Category)UpgradesScreenAbstractInterface.ForcedCategorySelection;
            if(newCategory != m_lastCategoryShown)
            {
                ShowUpgradesForNewCategory(newCategory);
            }
            UpgradesScreenAbstractInterface.ForcedCategorySelection = -1;
        }

        // x is the line index (column) and y the level (row).
        if(UpgradesScreenAbstractInterface.ForcedUpgradeSelection.x >= 0)
        {
            int column = Mathf.RoundToInt(UpgradesScreenAbstractInterface.ForcedUpgradeSelection.x);
            int row = Mathf.RoundToInt(UpgradesScreenAbstractInterface.ForcedUpgradeSelection.y);
            UpgradeButton button = ButtonAtPosition(column, row);
            // The upgrade request is cleared only when it changes the selection. If the button is
            // not on screen, or its upgrade is already selected, the request stays and is checked
            // again every frame.
            if(button != null && m_selectedUpgrade != button.UpgradeInfo)
            {
                // Select bypasses the GameFlowAllowsUpgradeButtons check that applies to clicks.
                button.Select();
                UpgradesScreenAbstractInterface.ForcedUpgradeSelection = new Vector2(-1f, -1f);
            }
        }
    }

    /// <summary>
    /// Linear search for the first button whose upgrade has this line index and level. Returns null
    /// when none matches.
    /// </summary>
    private UpgradeButton ButtonAtPosition(int column, int row)
    {
        foreach(UpgradeButton button in m_upgradeButtons)
        {
            if((button.UpgradeInfo.LineIndex == column) && (button.UpgradeInfo.Level == row))
            {
                return button;
            }
        }
        return null;
    }

    /// <summary>
    /// Moves each element away by the shift amount, then animates it back to where it was. For
    /// example, a background at x 160 with a 1280 shift starts at -1120 and slides to 160.
    /// </summary>
    private void PositionItemsForEntry()
    {
        float shiftAmount = ShowInRectangle ? Screen.width : m_uiManager.UIWidth;

        bool standaloneEntry = ShowInRectangle;

        if(ShowInRectangle)
        {
            // These three do not move, but they still take a 0.3 second slot in m_animations.
            StartAnimation(new MenuUtils.PositionalAnimation(m_blockingBackground, m_blockingBackground.X, m_blockingBackground.Y, 0.3f, true));
            StartAnimation(new MenuUtils.PositionalAnimation(m_frameImage, m_frameImage.X, m_frameImage.Y, 0.3f, true));
            StartAnimation(new MenuUtils.PositionalAnimation(m_titleLabel, m_titleLabel.X, m_titleLabel.Y, 0.3f, true));
        }

        // animate backgrounds on
        m_background.X = Mathf.RoundToInt(m_background.X - shiftAmount);
        StartAnimation(new MenuUtils.PositionalAnimation(m_background, m_background.X + shiftAmount, m_background.Y, 0.3f, standaloneEntry));
        // Description box parts start to the right and slide left, the opposite direction from the
        // background.
        m_descriptionBox.TopBackground.X += Mathf.RoundToInt(shiftAmount);
        StartAnimation(new MenuUtils.PositionalAnimation(m_descriptionBox.TopBackground, m_descriptionBox.TopBackground.X - shiftAmount, m_descriptionBox.TopBackground.Y, 0.3f, standaloneEntry));
        m_descriptionBox.BottomBackground.X += Mathf.RoundToInt(shiftAmount);
        StartAnimation(new MenuUtils.PositionalAnimation(m_descriptionBox.BottomBackground, m_descriptionBox.BottomBackground.X - shiftAmount, m_descriptionBox.BottomBackground.Y, 0.3f, standaloneEntry));
        m_descriptionBox.SelectionArrow.X += Mathf.RoundToInt(shiftAmount);
        StartAnimation(new MenuUtils.PositionalAnimation(m_descriptionBox.SelectionArrow, m_descriptionBox.SelectionArrow.X - shiftAmount, m_descriptionBox.SelectionArrow.Y, 0.3f, standaloneEntry));
        // Positions are rounded to whole units before the slide, so elements land on integer
        // coordinates.
        m_purchaseButton.X -= Mathf.RoundToInt(shiftAmount);
        StartAnimation(new MenuUtils.PositionalAnimation(m_purchaseButton, m_purchaseButton.X + shiftAmount, m_purchaseButton.Y, 0.3f, standaloneEntry));

        foreach(UpgradeButton button in m_upgradeButtons)
        {
            button.Button.X -= Mathf.RoundToInt(shiftAmount);
            StartAnimation(new MenuUtils.PositionalAnimation(button.Button, button.Button.X + shiftAmount, button.Button.Y, 0.3f, standaloneEntry));
            if(button.ButtonConnector != null)
            {
                button.ButtonConnector.X -= Mathf.RoundToInt(shiftAmount);
                StartAnimation(new MenuUtils.PositionalAnimation(button.ButtonConnector, button.ButtonConnector.X + shiftAmount, button.ButtonConnector.Y, 0.3f, standaloneEntry));
            }

            if(button.Highlight != null)
            {
                button.Highlight.X -= Mathf.RoundToInt(shiftAmount);
                StartAnimation(new MenuUtils.PositionalAnimation(button.Highlight, button.Highlight.X + shiftAmount, button.Highlight.Y, 0.3f, standaloneEntry));
            }
        }

        foreach(UILabel item in m_upgradePriceTags)
        {
            item.X -= Mathf.RoundToInt(shiftAmount);
            StartAnimation(new MenuUtils.PositionalAnimation(item, item.X + shiftAmount, item.Y, 0.3f, standaloneEntry));
        }

        foreach(UILabel item in m_seperators)
        {
            item.X -= Mathf.RoundToInt(shiftAmount);
            StartAnimation(new MenuUtils.PositionalAnimation(item, item.X + shiftAmount, item.Y, 0.3f, standaloneEntry));
        }

        foreach(UILabel item in m_xpIcons)
        {
            item.X -= Mathf.RoundToInt(shiftAmount);
            StartAnimation(new MenuUtils.PositionalAnimation(item, item.X + shiftAmount, item.Y, 0.3f, standaloneEntry));
        }

        // The strip and the category buttons rise from one strip height below their resting
        // position.
        m_categoriesStrip.Y += CategoriesStripHeight;
        StartAnimation(new MenuUtils.PositionalAnimation(m_categoriesStrip, m_categoriesStrip.X, m_categoriesStrip.Y - CategoriesStripHeight, 0.3f, standaloneEntry));
        foreach(CategoryButton button in m_categoryButtons)
        {
            button.Button.Y += CategoriesStripHeight;
            StartAnimation(new MenuUtils.PositionalAnimation(button.Button, button.Button.X, button.Button.Y - CategoriesStripHeight, 0.3f, standaloneEntry));
            button.ProgressIcon.Y += CategoriesStripHeight;
            StartAnimation(new MenuUtils.PositionalAnimation(button.ProgressIcon, button.ProgressIcon.X, button.ProgressIcon.Y - CategoriesStripHeight, 0.3f, standaloneEntry));
        }
    }

    /// <summary>
    /// Clicks buy only when the game flow allows the purchase button.
    /// </summary>
    private void PurchaseUpgradeClicked(UIElement element, Vector2 position)
    {
        if (UpgradesScreenAbstractInterface.GameFlowAllowsPurchaseButton)
        {
            PurchaseUpgrade(m_selectedUpgrade);
        }
    }

    /// <summary>
    /// Does nothing without an active profile. Otherwise it buys with experience, or sends the
    /// player to the store when experience is short.
    /// </summary>
    private void PurchaseUpgrade(UpgradeInfo upgrade)
    {
        PlayerProfile profile = ProfileManager.ActivePlayerProfile;
        if(profile != null)
        {
            if(upgrade.CanAfford())
            {
                // An ability batch purchase grows the profile's batch size by BonusValue, rounded,
                // and logs a metrics event. Other upgrades are marked purchased by category, line
                // and level.
                if(upgrade is AbilityBatchUpgradeInfo)
                {
                    GameMetricsInterface.LogEvent("Upgrade purchased : " + upgrade.NameLabel);
                    profile.IncreaseAbilityBatchSize((upgrade as AbilityBatchUpgradeInfo).AbilityBatchType, Mathf.RoundToInt(upgrade.BonusValue));
                }
                else 
                {
                    profile.SetUpgradePurchased(upgrade.NameLabel, upgrade.Category, upgrade.LineIndex, upgrade.Level);
                    
                    m_upgradesScreenInterface.UpgradeBought(upgrade.LineIndex, upgrade.Level);
                }

                // set the experience after setting the upgrade.
                profile.Experience -= upgrade.Cost;

                // The profile is saved right after experience drops, so the spend and the purchase
                // are stored together.
                ProfileManager.FlushActiveProfile();

                m_upgradesScreenInterface.RefreshExperience();

                // Rebuilds the current category, so bought states, icons, connectors and the
                // selection reflect the purchase.
                ShowUpgradesForCategory(m_lastCategoryShown);
            }
            else if(InGamePurchasingInterface.CanMakePayments())
            {
                // The experience still needed is cost minus current experience. For example, cost
                // 500 with 320 experience gives 180.
                int requiredExperience = Mathf.RoundToInt(-(profile.Experience - upgrade.Cost));
                m_purchasingProduct = InGamePurchasingInterface.ClosestProductForRequiredExperience(requiredExperience);
                if(InGamePurchasingInterface.CanBuyProductsNow() && (m_purchasingProduct != null))
                {
                    // The result arrives later through UpgradesScreenTransactionResult.
                    InGamePurchasingInterface.BuyProduct(m_purchasingProduct.ID, UpgradesScreenTransactionResult);
                }
                else
                {
                    ShowInformationDialog(UIDialogs.InformationDialogType.CantAccessStore);
                }
            }
            else
            {
                ShowInformationDialog(UIDialogs.InformationDialogType.CantMakePayments);
            }
        }
    }

    /// <summary>
    /// On a completed purchase it retries buying the upgrade selected at callback time, which now
    /// has the experience. Other results are handed to the interface to report.
    /// </summary>
    private void UpgradesScreenTransactionResult(TransactionResult result, string description)
    {
        if ((result == TransactionResult.Completed) && (m_purchasingProduct != null))
        {
            m_purchasingProduct = null;
            PurchaseUpgrade(m_selectedUpgrade);
        }
        else
        {
            m_upgradesScreenInterface.TransactionResultReport(result, UpgradeScreenDialogAccept, description);
        }
        // Experience may have changed either way, so the price colours are recomputed.
        RefreshUpgradePriceTags();
    }

    private void ShowInformationDialog(UIDialogs.InformationDialogType dialogType)
    {
        // Every dialog opened here uses the no-op accept handler and an empty extra text.
        m_upgradesScreenInterface.ShowInformationDialog(dialogType, UpgradeScreenDialogAccept, string.Empty);
    }

    private void UpgradeScreenDialogAccept()
    {
        // never ever do anything..
    }

    /// <summary>
    /// Copies the matching button's texture into a new label at the button's place, then scales and
    /// moves it toward the middle of the shown category's button.
    /// </summary>
    private void CreateFloatingIcon(UpgradeInfo upgrade)
    {
        UIElement buttonUpgraded = null;
        foreach(UpgradeButton Button in m_upgradeButtons)
        {
            if(Button.UpgradeInfo.Level == upgrade.Level && Button.UpgradeInfo.LineIndex == upgrade.LineIndex)
            {
                buttonUpgraded = Button.Button;
                break;
            }
        }

        if(buttonUpgraded != null)
        {
            UILabel floater = new UILabel(buttonUpgraded.X, buttonUpgraded.Y, buttonUpgraded.Depth, buttonUpgraded.BackgroundTextureID, m_uiManager)
            {
                Origin = OriginType.TopLeft,
                Enabled = true,
            };
            m_upgradeFloaters.Add(floater);

            // The target is the category button's middle, minus one eighth of the upgrade button's
            // size. For example, an 80-wide button gives an offset of 10.
            float xPosition = m_categoryButtons[(int)m_lastCategoryShown].MiddleXPosition - buttonUpgraded.Width * 0.125f;
            float yPosition = m_categoryButtons[(int)m_lastCategoryShown].MiddleYPosition - buttonUpgraded.Height * 0.125f;

            StartAnimation(new MenuUtils.PositionalScalingAnimation(floater, xPosition, yPosition, 0.25f, 0.25f, 0.5f, true));
        }
    }

    /// <summary>
    /// Destroys every upgrade button, including connectors and highlights, before a category is
    /// rebuilt.
    /// </summary>
    private void ClearUpgradeIcons()
    {
        for(int i = 0; i < m_upgradeButtons.Count; ++i)
        {
            m_upgradeButtons[i].Destroy();
        }
        m_upgradeButtons.Clear();
    }

    private enum UpgradePurchaseState
    {
        Bought,
        Available,
        Locked
    }

    /// <summary>
    /// Level 0 has no parent. An invalid parent counts as satisfied. With no profile, only those
    /// two cases are Available and everything else is Locked.
    /// </summary>
    private static UpgradePurchaseState UpgradeState(UpgradeInfo upgradeInfo)
    {
        bool parentUpgradePurchased = upgradeInfo.Level == 0 // No parent.
            || upgradeInfo.UpgradeLine.Upgrades[upgradeInfo.Level - 1].Invalid() // Parent doesn't exist.
            || ((ProfileManager.ActivePlayerProfile != null) // Platform Player has purchased parent.
                && ProfileManager.ActivePlayerProfile.IsUpgradePurchased(upgradeInfo.Category, upgradeInfo.LineIndex, upgradeInfo.Level - 1));

        return parentUpgradePurchased
            ? ((ProfileManager.ActivePlayerProfile != null) && ProfileManager.ActivePlayerProfile.IsUpgradePurchased(upgradeInfo.Category, upgradeInfo.LineIndex, upgradeInfo.Level))
                ? UpgradePurchaseState.Bought // It's bought.
                : UpgradePurchaseState.Available // Parent is bought but we don't have one.
            : UpgradePurchaseState.Locked; // Parent's not purchased.
    }

    private void ShowUpgradesForNewCategory(UpgradesCatalog.Category category)
    {
        m_selectedUpgrade = null;

        ShowUpgradesForCategory(category);

        if(ShowInRectangle)
        {
            m_titleLabel.Text = CategoryTitle(category);
        }

        m_upgradesScreenInterface.CategorySelected(category);
    }

    /// <summary>
    /// Picks the icon for an upgrade button. Bought upgrades use the normal tables, available ones
    /// the faded tables, and locked ones always show the padlock.
    /// </summary>
    private ManagedTextureID GetButtonImage(UpgradeInfo upgradeInfo, UpgradePurchaseState state)
    {
        // Rows follow IconCategory (five rows) and columns follow Level (three columns).
        ManagedTextureID[,] buttonIconsNormalFull =
            new[,]
            {
                { 
                    ManagedTextureID.time1,
                    ManagedTextureID.time2,
                    ManagedTextureID.time3
                    
                },
                { 
                    ManagedTextureID.production1,
                    ManagedTextureID.production2,
                    ManagedTextureID.production3
                    
                },
                { 
                    ManagedTextureID.misc1,
                    ManagedTextureID.misc2,
                    ManagedTextureID.misc3
                },
                { 
                    ManagedTextureID.increase1,
                    ManagedTextureID.increase2,
                    ManagedTextureID.increase3
                },
                { 
                    ManagedTextureID.elite1,
                    ManagedTextureID.elite2,
                    ManagedTextureID.elite3
                }
            };
        ManagedTextureID[,] buttonIconsNormalShort =
            new[,]
            {
                { 
                    ManagedTextureID.time1,
                    ManagedTextureID.time2,
                    ManagedTextureID.time3
                    
                },
                { 
                    ManagedTextureID.production1,
                    ManagedTextureID.production2,
                    ManagedTextureID.production3
                    
                },
                { 
                    ManagedTextureID.misc1,
                    ManagedTextureID.misc2,
                    ManagedTextureID.misc3
                },
                { 
                    ManagedTextureID.increase1,
                    ManagedTextureID.increase2,
                    ManagedTextureID.increase3
                },
                { 
                    ManagedTextureID.elite1,
                    ManagedTextureID.elite2,
                    ManagedTextureID.elite3
                }
            };


        ManagedTextureID[,] buttonIconsFadedFull =
            new[,]
            {
                { 
                    ManagedTextureID.Time1_Faded,
                    ManagedTextureID.Time2_Faded,
                    ManagedTextureID.Time3_Faded
                    
                },
                { 
                    ManagedTextureID.Production1_Faded,
                    ManagedTextureID.Production2_Faded,
                    ManagedTextureID.Production3_Faded
                    
                },
                { 
                    ManagedTextureID.Misc1_Faded,
                    ManagedTextureID.Misc2_Faded,
                    ManagedTextureID.Misc3_Faded
                },
                { 
                    ManagedTextureID.Increase1_Faded,
                    ManagedTextureID.Increase2_Faded,
                    ManagedTextureID.Increase3_Faded
                },
                { 
                    ManagedTextureID.Elite1_Faded,
                    ManagedTextureID.Elite2_Faded,
                    ManagedTextureID.Elite3_Faded
                }
            };

         ManagedTextureID[,] buttonIconsFadedShort =
            new[,]
            {
                { 
                    ManagedTextureID.Time1_Faded,
                    ManagedTextureID.Time2_Faded,
                    ManagedTextureID.Time3_Faded
                    
                },
                { 
                    ManagedTextureID.Production1_Faded,
                    ManagedTextureID.Production2_Faded,
                    ManagedTextureID.Production3_Faded
                    
                },
                { 
                    ManagedTextureID.Misc1_Faded,
                    ManagedTextureID.Misc2_Faded,
                    ManagedTextureID.Misc3_Faded
                },
                { 
                    ManagedTextureID.Increase1_Faded,
                    ManagedTextureID.Increase2_Faded,
                    ManagedTextureID.Increase3_Faded
                },
                { 
                    ManagedTextureID.Elite1_Faded,
                    ManagedTextureID.Elite2_Faded,
                    ManagedTextureID.Elite3_Faded
                }
            };

        // ShortScreen chooses between the short and full table of the chosen kind.
        ManagedTextureID[,] buttonIconsNormal = (state == UpgradePurchaseState.Bought)
            ? (ShortScreen) ? buttonIconsNormalShort : buttonIconsNormalFull
            : (ShortScreen) ? buttonIconsFadedShort : buttonIconsFadedFull;

        // For a non-locked upgrade, an IconCategory outside 0 to 4 or a Level outside 0 to 2
        // throws IndexOutOfRangeException.
        return (state == UpgradePurchaseState.Locked)
                ? ManagedTextureID.Padlock
                : buttonIconsNormal[upgradeInfo.IconCategory, upgradeInfo.Level];
    }

    /// <summary>
    /// Rebuilds the upgrade buttons for a category, sets the selection, moves the arrow and updates
    /// that category's progress icon.
    /// </summary>
    private void ShowUpgradesForCategory(UpgradesCatalog.Category category)
    {
        ClearUpgradeIcons();

        const int ButtonSeperation = 40;
        // Horizontal pitch of one column: the icon width plus 40. For example, 80-wide icons give
        // 120.
        int icons = ButtonSeperation + m_upgradeIconWidth;

        // Only the left edge of this area is read: it sits 16 units in from the menu's x.
        Rect iconArea = new Rect(
            m_menuRect.x + 16f,
            m_menuRect.y + m_upgradesScreenInterface.UpgradesDisplayAreaY() + 13f,
            m_menuRect.width - 32f,
            m_descriptionBox.TitleAreaLabel.Y - 26f);

        List<UpgradeLine> upgradeLine = m_upgradesCatalog.CategoryUpgradeLines[(int)category];
        Vector2 position = new Vector2(iconArea.x, m_menuRect.y);

        UpgradeInfo firstUpgradeAvailable = null;

        foreach(UpgradeLine line in upgradeLine)
        {
            for(int j = 0; j < line.Upgrades.Length; ++j)
            {
                UpgradeInfo upgradeInfo = line.Upgrades[j];

                // Upgrades with no positive bonus get no button and leave their row empty in the
                // column.
                if(upgradeInfo.BonusValue > 0)
                {
                    // A level-j button goes in row j.
                    position.y = m_menuRect.y + UpgradeSectionY(j) + UpgradeSectionButtonOffset();

                    UpgradePurchaseState state = UpgradeState(upgradeInfo);
                    ManagedTextureID buttonImage = GetButtonImage(upgradeInfo, state);

                    m_upgradeButtons.Add(new UpgradeButton(buttonImage, true, upgradeInfo, position, state, this, m_upgradesScreenInterface.UpgradesScreenUpgradeButtonSound, m_upgradesScreenInterface.UpgradesScreenUpgradeButtonSoundVolume));

                    if (upgradeInfo.CanBuy() && ((firstUpgradeAvailable == null) || (firstUpgradeAvailable.Level > j)))
                    {
                        firstUpgradeAvailable = upgradeInfo;
                    }
                }
            }
            // Each line moves one column right, even when it produced no buttons.
            position.x += ButtonSeperation + m_upgradeIconWidth;
        }

        if(category == UpgradesCatalog.Category.Market)
        {
            // The batch grid starts one column past the last upgrade line. Each batch has a fixed
            // Available state and no connector.
            Vector2 abilityBatchesPosition = position;
            for(int i = 0; i < m_abilityBatches.Length; ++i) 
            {
                position.x = abilityBatchesPosition.x + ((i % 3) * (icons));
                position.y = m_menuRect.y + UpgradeSectionY(i / 3) + UpgradeSectionButtonOffset();
                AbilityBatchUpgradeInfo info = m_abilityBatches[i];
                m_upgradeButtons.Add(new SpecialUnitBatchButton(m_upgradesCatalog.AbilityBatchDefinitions[i].Image, info, position, UpgradePurchaseState.Available, this, m_upgradesScreenInterface.UpgradesScreenUpgradeButtonSound, m_upgradesScreenInterface.UpgradesScreenUpgradeButtonSoundVolume));
            }
        }

        // The arrow glides over 0.1 seconds to centre under the chosen category's button.
        StartAnimation(new MenuUtils.PositionalAnimation(
            m_descriptionBox.SelectionArrow,
            m_categoryButtons[(int)category].MiddleXPosition - (m_descriptionBox.SelectionArrow.Width * 0.5f),
            m_descriptionBox.SelectionArrow.Y,
            0.1f,
            false));

        // A prior selection wins. ShowUpgradesForNewCategory nulls it, so this applies only when
        // the same category is refreshed, for example after a purchase.
        if(m_selectedUpgrade != null)
        {
            firstUpgradeAvailable = m_selectedUpgrade;
        }

        if(firstUpgradeAvailable == null)
        {
            // With nothing buyable, the first button is selected. This expects the category to
            // have at least one button.
            firstUpgradeAvailable = m_upgradeButtons[0].UpgradeInfo;
        }

        // Buttons hold the same catalog UpgradeInfo objects, so matching by reference finds the
        // kept selection after a rebuild.
        foreach(UpgradeButton item in m_upgradeButtons)
        {
            if(firstUpgradeAvailable == item.UpgradeInfo)
            {
                item.Select();
                break;
            }
        }

        m_categoryButtons[(int)category].UpdateProgressIcon();
        m_lastCategoryShown = category;
        // Set again after Select, which has already set it through ShowUpgradeInfo, so the value
        // holds even when no button matched.
        m_selectedUpgrade = firstUpgradeAvailable;
    }

    /// <summary>
    /// The section top is the display area y plus section times (icon height + connector height).
    /// For example, 100 + 2 * (80 + 30) = 320.
    /// </summary>
    private int UpgradeSectionY(int section)
    {
        return Mathf.RoundToInt(m_upgradesScreenInterface.UpgradesDisplayAreaY() + (section * (m_upgradeIconHeight + m_uiManager.GetTextureHeight(ManagedTextureID.connect))));
    }

    /// <summary>
    /// The gap below a separator: SeperatorHeight plus half the rest of the connector height. With
    /// a 30-high connector, that is 4 + 13 = 17.
    /// </summary>
    private int UpgradeSectionButtonOffset()
    {
        return SeperatorHeight + Mathf.RoundToInt((m_uiManager.GetTextureHeight(ManagedTextureID.connect) - SeperatorHeight) * 0.5f);
    }

    private void ShowUpgradeInfo(UpgradeInfo upgradeInfo)
    {
        // Shared by button selection and by Update's text refresh. Update rewrites the name and
        // description every frame from this field.
        m_selectedUpgrade = upgradeInfo;

        m_descriptionBox.Name = LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(m_selectedUpgrade.NameLabel);
        m_descriptionBox.Description = m_selectedUpgrade.GetDescription();

        // The purchase button shows only for upgrades that can be bought. It moves to the selected
        // upgrade's row. When hidden, it keeps its old Y.
        m_purchaseButton.Enabled = upgradeInfo.CanBuy();
        if (m_purchaseButton.Enabled)
        {
            m_purchaseButton.Y = Mathf.RoundToInt(m_menuRect.y + UpgradeSectionY(upgradeInfo.Level) + UpgradeSectionButtonOffset());
        }

        RefreshUpgradePriceTags();

        // Tells the interface which line and level are now selected.
        m_upgradesScreenInterface.UpgradeSelected(upgradeInfo.LineIndex, upgradeInfo.Level);
    }

    /// <summary>
    /// Sets colour of upgrade prices depending on whether the player can afford them.
    /// </summary>
    public void RefreshUpgradePriceTags()
    {
        for(int i = 0; i < m_upgradePriceTags.Count; ++i)
        {
            UILabel priceTag = m_upgradePriceTags[i];
            // Int32.Parse throws FormatException when a tag holds non-numeric text. A tag turns
            // red when no profile exists or when its price exceeds current experience.
            int price = Int32.Parse(priceTag.Text);
            priceTag.TextColour = (ProfileManager.ActivePlayerProfile == null || price > ProfileManager.ActivePlayerProfile.Experience) ? Color.red : Color.white;
        }
    }

    /// <summary>
    /// Creates one button per category enum value, in enum order, so list index i equals the
    /// category value. Then it spreads the buttons across the menu width.
    /// </summary>
    private void CreateCategoryButtons(bool halfHeight)
    {
        float buttonHeight = m_uiManager.GetTextureHeight(ManagedTextureID.generalUP);
        // Buttons sit 2 units above the strip bottom, or above the UI bottom on mobile. Their
        // height is halved when halfHeight is set.
        float buttonY = ShowInRectangle
            ? m_categoriesStrip.Y + m_categoriesStrip.Height - 2f - (halfHeight ? buttonHeight * 0.5f : buttonHeight)
            : m_uiManager.UIHeight - 2f - (halfHeight ? buttonHeight * 0.5f : buttonHeight);

        for(int i = 0; i < Enum.GetValues(typeof(UpgradesCatalog.Category)).Length; ++i)
        {
            m_categoryButtons.Add(new CategoryButton(
                (UpgradesCatalog.Category)i,
                new Vector2(m_menuRect.x, m_menuRect.y + buttonY),
                halfHeight,
                this,
                m_upgradesScreenInterface.UpgradesScreenCategoryButtonSound,
                m_upgradesScreenInterface.UpgradesScreenCategoryButtonSoundVolume));
        }

        // Total width is a 20-unit margin plus each width plus 8 between buttons. The leftover
        // width is shared equally: nine 90-wide buttons in 960 give 20 + 810 + 64 = 894, so
        // spacing is 8 + 66 / 9 ≈ 15.3.
        float spacing = 8f;
        float totalWidth = 20f;
        foreach(CategoryButton button in m_categoryButtons)
        {
            totalWidth += button.Width + spacing;
        }
        totalWidth -= spacing;
        spacing += (m_menuRect.width - totalWidth) / m_categoryButtons.Count;

        foreach(CategoryButton button in m_categoryButtons)
        {
            // The buttons start 10 units in from the menu's left edge. The progress icon is
            // re-placed after the move.
            button.Button.X = m_menuRect.x + 10f + CategoryPositionX(button.Category, spacing);
            button.UpdateProgressIcon();
        }
    }

    /// <summary>
    /// Sums the width plus spacing of every category ordered before this one.
    /// PositionIndexForCategory sets the left-to-right order, not the enum value.
    /// </summary>
    private int CategoryPositionX(UpgradesCatalog.Category category, float spacing)
    {
        int positionIndex = PositionIndexForCategory(category);
        float x = 0f;
        for(int i = 0; i < Enum.GetValues(typeof(UpgradesCatalog.Category)).Length; ++i)
        {
            if(PositionIndexForCategory((UpgradesCatalog.Category)i) < positionIndex)
            {
                x += m_categoryButtons[i].Button.Width + spacing;
            }
        }
        return Mathf.RoundToInt(x);
    }

    /// <summary>
    /// Market is leftmost. Categories not listed, General included, get 8 and sit last.
    /// </summary>
    private static int PositionIndexForCategory(UpgradesCatalog.Category category)
    {
        switch(category)
        {
            case UpgradesCatalog.Category.Market:
                return 0;
            case UpgradesCatalog.Category.Blacksmith:
                return 1;
            case UpgradesCatalog.Category.LumberYard:
                return 2;
            case UpgradesCatalog.Category.Shrine:
                return 3;
            case UpgradesCatalog.Category.Barracks:
                return 4;
            case UpgradesCatalog.Category.Dojo:
                return 5;
            case UpgradesCatalog.Category.Monastery:
                return 6;
            case UpgradesCatalog.Category.Headquarters:
                return 7;
            default:
                return 8;
        }
    }

    #endregion

    /// <summary>
    /// Two labels of the same size on the same spot, plus an arrow. The top label draws the name in
    /// its first 56 units, the bottom label the description below that. The arrow sits on the
    /// bottom edge of the box.
    /// </summary>
    private class DescriptionBox
    {
        private readonly UpgradesScreen m_upgradesScreen;

        private readonly UILabel m_selectionArrow;

        public DescriptionBox(float menuWidth, int positionY, UpgradesScreen upgradesScreen)
        {
            m_upgradesScreen = upgradesScreen;

            bool showInRectangle = UpgradesScreen.ShowInRectangle;

            // The top label uses the infobar texture, resized to the menu width at the texture's
            // own height.
            TopBackground = new UILabel(0f, positionY, 74f, ManagedTextureID.UpgradeInfobar, showInRectangle, m_upgradesScreen.m_uiManager)
            {
                Text = string.Empty,
                TextAnchor = TextAnchor.UpperLeft,
                TextSkin = UISkins.ChineseRocksBig,
                TextColour = Color.white,
                TextBorder = false,
                Origin = OriginType.TopLeft,
                Enabled = true
            };
            TopBackground.SetSize(menuWidth, TopBackground.Height);
            TopBackground.TextRect = new Rect(
                2f,
                1f,
                TopBackground.Width - 4f,
                56f);

            // The bottom label is built from the top label's size, not from a texture.
            BottomBackground = new UILabel(
                TopBackground.X, TopBackground.Y,
                74f,
                UnityEngine.Mathf.RoundToInt(TopBackground.Width),
                UnityEngine.Mathf.RoundToInt(TopBackground.Height),
                m_upgradesScreen.m_uiManager)
            {
                Text = string.Empty,
                TextAnchor = TextAnchor.UpperLeft,
                TextSkin = UISkins.ChineseRocksNormal,
                TextColour = Color.white,
                TextBorder = false,
                Origin = OriginType.TopLeft,
                Enabled = true
            };
            BottomBackground.SetSize(menuWidth, BottomBackground.Height);
            // Description text starts 56 units down. Its height is the box height minus 72: a
            // 200-high box gives 128.
            BottomBackground.TextRect = new Rect(
                2f,
                56f,
                BottomBackground.Width - 4f,
                TopBackground.Height - 58f - 14f);

            // Selection Arrow.
            m_selectionArrow = new UILabel(0f, SelectionArrowY(), 73f, ManagedTextureID.Selector, showInRectangle, m_upgradesScreen.m_uiManager)
            {
                Origin = OriginType.TopLeft,
                Enabled = true,
            };
        }

        #region Public Methods

        public void Destroy()
        {
            TopBackground.Destroy();
            BottomBackground.Destroy();
            SelectionArrow.Destroy();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// ShowUpgradesForCategory reads this label's Y when it builds its icon area.
        /// </summary>
        public UILabel TitleAreaLabel { get { return TopBackground; } }

        public string Description { set { BottomBackground.Text = value; } }

        public string Name { set { TopBackground.Text = value; } }

        /// <summary>
        /// Both labels share the same height, so the bottom one stands for the whole box.
        /// </summary>
        public float Height { get { return BottomBackground.Height; } }

        /// <summary>
        /// Setting X does not move the selection arrow. The arrow's X follows the category buttons
        /// instead.
        /// </summary>
        public float X 
        { 
            get { return TopBackground.X; } 
            set { TopBackground.X = value;
            BottomBackground.X = value;
            }
        }

        /// <summary>
        /// Setting Y also re-places the arrow, which keeps it on the bottom edge after framing.
        /// </summary>
        public float Y 
        { 
            get { return TopBackground.Y; } 
            set { TopBackground.Y = value;
            BottomBackground.Y = value;
            m_selectionArrow.Y = SelectionArrowY();
            }
        }

        /// <summary>
        /// The arrow's bottom aligns with the box's bottom: top Y plus height minus the selector
        /// texture height.
        /// </summary>
        private float SelectionArrowY()
        {
            return Mathf.RoundToInt(TopBackground.Position.y + TopBackground.Height - m_upgradesScreen.m_uiManager.GetTextureHeight(ManagedTextureID.Selector));
        }

        public UILabel SelectionArrow { get { return m_selectionArrow; } }

        public UILabel TopBackground { get; private set; }

        public UILabel BottomBackground { get; private set; }

        #endregion
    }

    #region Nested Type: CategoryButton

    private class CategoryButton
    {
        /// <summary>
        /// Icons are indexed by category enum value, so this order must follow the enum. It has
        /// nine entries.
        /// </summary>
        private static readonly ManagedTextureID[] ms_categoryIcons = new[] { ManagedTextureID.generalUP, ManagedTextureID.HQUP, ManagedTextureID.marketUP, ManagedTextureID.blacksmithUP, ManagedTextureID.lumberyardUP, ManagedTextureID.shrineUP, ManagedTextureID.barracksUP, ManagedTextureID.dojoUP, ManagedTextureID.monasteryUP };
        private const float LevelIconScale = 0.4f;  // Level indicator is 40% of the button size.

        private readonly UpgradesScreen m_upgradesScreen;
        private readonly UIButton m_progressIcon;

        /// <summary>
        /// Creates the button at the given position and a progress icon. The icon's first position
        /// is overwritten when CreateCategoryButtons calls UpdateProgressIcon.
        /// </summary>
        public CategoryButton(UpgradesCatalog.Category category, Vector2 position, bool halfHeight, UpgradesScreen upgradesScreen, AudioClip clickedSound, float clickedSoundVolume)
        {
            m_upgradesScreen = upgradesScreen;
            Category = category;

            ManagedTextureID buttonImage = ms_categoryIcons[(int)category];

            bool showInRectangle = UpgradesScreen.ShowInRectangle;

            Button = new UIButton(position.x, position.y, 71f, buttonImage, showInRectangle, upgradesScreen.m_uiManager)
            {
                Origin = OriginType.TopLeft,
                Enabled = true,
                ClickedSound = clickedSound,
                ClickedSoundVolume = clickedSoundVolume
            };
            // Half-height mode halves both the button and the progress icon.
            if (halfHeight)
            {
                Button.Height = Button.Height * 0.5f;
            }
            Button.OnClicked += OnCategoryButtonClicked;

            m_progressIcon = new UIButton(
                0f, 0f,
                70f,
                ManagedTextureID.upgradedOne,
                showInRectangle,
                m_upgradesScreen.m_uiManager)
            {
                Origin = OriginType.TopLeft,
                Enabled = true
            };

            if (halfHeight)
            {
                m_progressIcon.Height = m_progressIcon.Height * 0.5f;
            }

            UpdateProgressIcon();
        }

        #region Public Methods

        public void Destroy()
        {
            Button.Destroy();
            m_progressIcon.Destroy();
        }

        /// <summary>
        /// The icon is hidden when nothing is bought. It shows upgradedOne when some are bought and
        /// upgradedAll when all are. It is centred horizontally and sits 2 units above the button
        /// bottom.
        /// </summary>
        public void UpdateProgressIcon()
        {
            float upgradesProgress = m_upgradesScreen.UpgradgesProgressForCategory(Category);

            m_progressIcon.Enabled = upgradesProgress > 0;
            if (m_progressIcon.Enabled)
            {
                m_progressIcon.BackgroundTextureID = (upgradesProgress < 1) ? ManagedTextureID.upgradedOne : ManagedTextureID.upgradedAll;
            }

            m_progressIcon.X = Mathf.RoundToInt(Button.X + ((Button.Width - m_progressIcon.Width) * 0.5f));
            m_progressIcon.Y = Mathf.RoundToInt(Button.Y + Button.Height - m_progressIcon.Height - 2f);

            // Any progress reports one achievement at 100 and the other at the rounded percentage.
            // For example, 3 of 12 bought reports 25.
            if (upgradesProgress > 0)
            {
                ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Forged_In_The_Hottest_Flame, 100);
                ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Zen_Like_Dedication, Mathf.RoundToInt(upgradesProgress * 100));
            }
        }

        /// <summary>
        /// Goes through the click handler, so GameFlowAllowsCategoryButtons still applies.
        /// </summary>
        public void Select()
        {
            OnCategoryButtonClicked(Button, Vector2.zero);
        }

        #endregion

        #region Public Properties

        public UIButton Button { get; private set; }

        public UILabel ProgressIcon { get { return m_progressIcon; } }

        public float Width { get { return Button.Width; } }

        public float MiddleXPosition { get { return Button.X + (Button.Width * 0.5f); } }
        public float MiddleYPosition { get { return Button.Y + (Button.Height * 0.5f); } }

        public UpgradesCatalog.Category Category { get; private set; }

        #endregion

        #region Private Methods

        private void OnCategoryButtonClicked(UIElement element, Vector2 position)
        {
            if (UpgradesScreenAbstractInterface.GameFlowAllowsCategoryButtons)
            {
                m_upgradesScreen.ShowUpgradesForNewCategory(Category);
            }
        }

        #endregion
    }

    #endregion

    /// <summary>
    /// An upgrade button without a connector. It prints the profile's current batch size in its
    /// top-right corner, or X when there is no profile.
    /// </summary>
    private class SpecialUnitBatchButton : UpgradeButton
    {
        private readonly UpgradesCatalog.AbilityBatchType m_batchType;

        public SpecialUnitBatchButton(ManagedTextureID buttonImage, AbilityBatchUpgradeInfo upgradeInfo, Vector2 position, UpgradePurchaseState state, UpgradesScreen upgradesScreen, AudioClip clickedSound, float clickedSoundVolume)
            :base(buttonImage, false, upgradeInfo, position, state, upgradesScreen, clickedSound, clickedSoundVolume)
        {
            m_batchType = upgradeInfo.AbilityBatchType;
            Button.Text = (ProfileManager.ActivePlayerProfile != null)
                ? ProfileManager.ActivePlayerProfile.AbilityBatchSize(m_batchType).ToString()
                : "X";
            Button.TextSkin = UISkins.SmallSkin;
            Button.TextAnchor = TextAnchor.UpperRight;
            Button.TextColour = Color.white;
            // The text box starts at 45% of the width and 5% of the height and covers half of
            // each. An 80 by 80 button gives 36, 4, 40, 40.
            Button.TextRect = new Rect(
                Mathf.RoundToInt(Button.Width * 0.45f),
                Mathf.RoundToInt(Button.Height * 0.05f),
                Mathf.RoundToInt(Button.Width * 0.5f),
                Mathf.RoundToInt(Button.Height * 0.5f));
            Button.TextBorder = true;
            Button.TextAutoResize = false;
        }
    }

    /// <summary>
    /// Icon button with a selection highlight and, optionally, a connector drawn under it toward
    /// the next level.
    /// </summary>
    private class UpgradeButton
    {
        private readonly UpgradesScreen m_upgradesScreen;

        public UpgradeButton(ManagedTextureID buttonImage, bool showConnector, UpgradeInfo upgradeInfo, Vector2 position, UpgradePurchaseState state, UpgradesScreen upgradesScreen, AudioClip clickedSound, float clickedSoundVolume)
        {
            m_upgradesScreen = upgradesScreen;
            UpgradeInfo = upgradeInfo;

            bool showInRectangle = UpgradesScreen.ShowInRectangle;

            Button = new UIButton(position.x, position.y, 70f, buttonImage, showInRectangle, m_upgradesScreen.m_uiManager)
            {
                Origin = OriginType.TopLeft,
                Enabled = true,
                ClickedSound = clickedSound,
                ClickedSoundVolume = clickedSoundVolume,
            };
            Button.OnClicked += OnUpgradeClicked;
            
            // Upgrades with no UpgradeLine get the lock highlight texture. All others get the
            // plain highlight.
            ManagedTextureID highlight = (upgradeInfo.UpgradeLine == null) ? ManagedTextureID.Lock_Highlight : ManagedTextureID.Highlight;
            Highlight = new UILabel(Button.X, Button.Y,
                69f,
                highlight, showInRectangle,
                m_upgradesScreen.m_uiManager)
            {
                Origin = OriginType.TopLeft
            };
            // The highlight matches the button size. SelectUpgradeForButton enables it and places
            // it.
            Highlight.SetSize(Button.Width, Button.Height);

            if(showConnector)
            {
                // The connector is visible only above level 2 and when the next level has a
                // positive bonus, which is when a button exists below. It is filled once this
                // upgrade is bought, and sits centred right under the button.
                bool showConnectorTexture = ((upgradeInfo.Level < 2) 
                    && (LevelBase.UpgradesCatalog.UpgradeBonus(upgradeInfo, upgradeInfo.Level + 1) > 0));
                ManagedTextureID ConnectorTexture = (state == UpgradePurchaseState.Bought) ? ManagedTextureID.connectFilled : ManagedTextureID.connect;
                int OffsetX = m_upgradesScreen.m_uiManager.GetTextureWidth(ConnectorTexture);
                ButtonConnector = new UILabel(Button.X + ((Button.Width - OffsetX) * 0.5f), position.y + Button.Height,
                    71f,
                    ConnectorTexture, showInRectangle,
                    m_upgradesScreen.m_uiManager)
                {
                    Origin = OriginType.TopLeft,
                    Enabled = showConnectorTexture
                };
            }
        }

        #region Public Properties

        public UpgradeInfo UpgradeInfo { get; private set; }

        #endregion

        #region Public Methods

        public void Destroy()
        {
            Button.Destroy();
            if(ButtonConnector != null)
            {
                ButtonConnector.Destroy();
            }
            if(Highlight != null)
            {
                Highlight.Destroy();
            }
        }

        public void Select()
        {
            SelectUpgradeForButton(Button);
        }

        #endregion

        #region Public Properties

        public UIButton Button { get; private set; }

        public UILabel ButtonConnector { get; private set; }

        public UILabel Highlight { get; private set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Turns off every other button's highlight, puts this one over the element and shows the
        /// upgrade's details.
        /// </summary>
        private void SelectUpgradeForButton(UIElement element)
        {
            List<UpgradeButton> buttons = m_upgradesScreen.m_upgradeButtons;
            for(int i = 0; i < buttons.Count; ++i)
            {
                if(buttons[i] != this)
                {
                    buttons[i].Highlight.Enabled = false;
                }
            }

            Highlight.X = element.X;
            Highlight.Y = element.Y;
            Highlight.Enabled = true;

            m_upgradesScreen.ShowUpgradeInfo(UpgradeInfo);
        }

        /// <summary>
        /// Only clicks are gated by GameFlowAllowsUpgradeButtons. Select calls the same routine
        /// directly.
        /// </summary>
        private void OnUpgradeClicked(UIElement element, Vector2 position)
        {
            if (UpgradesScreenAbstractInterface.GameFlowAllowsUpgradeButtons)
            {
                SelectUpgradeForButton(element);
            }
        }

        #endregion
    }

    #region Private Methods

    /// <summary>
    /// Fraction of valid upgrades in the category that the profile has bought. With no valid
    /// upgrades, 0/0 gives NaN, and NaN &gt; 0 is false, so the progress icon stays hidden.
    /// </summary>
    private float UpgradgesProgressForCategory(UpgradesCatalog.Category category)
    {
        float totalUpgrades = 0f;
        float totalPurchased = 0f;

        foreach(UpgradeLine upgradeLine in m_upgradesCatalog.CategoryUpgradeLines[(int)category])
        {
            foreach(UpgradeInfo upgrade in upgradeLine.Upgrades)
            {
                if(!upgrade.Invalid())
                {
                    ++totalUpgrades;
                    if((ProfileManager.ActivePlayerProfile != null) && ProfileManager.ActivePlayerProfile.IsUpgradePurchased((int)category, upgrade.LineIndex, upgrade.Level))
                    {
                        ++totalPurchased;
                    }
                }
            }
        }

        return (totalPurchased / totalUpgrades);
    }

    /// <summary>
    /// A new animation replaces any running one on the same element. The new one starts from
    /// wherever the element is now. The break stops the loop right after the Remove, so the changed
    /// list is not enumerated further.
    /// </summary>
    private void StartAnimation(MenuUtils.PositionalAnimation animation)
    {
        // Check for any ongoing animation on the element we're about to animate, and stop if there is one.
        foreach(MenuUtils.PositionalAnimation item in m_animations)
        {
            if(item.Element == animation.Element)
            {
                m_animations.Remove(item);
                break;
            }
        }

        m_animations.Add(animation);
    }

    /// <summary>
    /// Maps a category to its localized title. Unlisted values ask the language manager for
    /// LocalizedStringID.None.
    /// </summary>
    private string CategoryTitle(UpgradesCatalog.Category category)
    {
        LocalizedStringID titleStringID = LocalizedStringID.None;
        switch(category)
        {
            case UpgradesCatalog.Category.Market:
                titleStringID = LocalizedStringID.PC_TradingPost_Upgrades;
                break;
            case UpgradesCatalog.Category.Blacksmith:
                titleStringID = LocalizedStringID.PC_Blacksmith_Upgrades;
                break;
            case UpgradesCatalog.Category.LumberYard:
                titleStringID = LocalizedStringID.PC_LumberYard_Upgrades;
                break;
            case UpgradesCatalog.Category.Shrine:
                titleStringID = LocalizedStringID.PC_Shrine_Upgrades;
                break;
            case UpgradesCatalog.Category.Barracks:
                titleStringID = LocalizedStringID.PC_Barracks_Upgrades;
                break;
            case UpgradesCatalog.Category.Dojo:
                titleStringID = LocalizedStringID.PC_Dojo_Upgrades;
                break;
            case UpgradesCatalog.Category.Monastery:
                titleStringID = LocalizedStringID.PC_Monastery_Upgrades;
                break;
            case UpgradesCatalog.Category.Headquarters:
                titleStringID = LocalizedStringID.PC_Headquarters_Upgrades;
                break;
            case UpgradesCatalog.Category.General:
                titleStringID = LocalizedStringID.PC_General_Upgrades;
                break;
            default:
                break;  // No Title.
        }

        return LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(titleStringID);
    }

    /// <summary>
    /// Every run mode except Mobile uses the framed, centred rectangle layout.
    /// </summary>
    private static bool ShowInRectangle { get { return (LevelBase.RunMode != RunMode.Mobile); } }

    #endregion
}
