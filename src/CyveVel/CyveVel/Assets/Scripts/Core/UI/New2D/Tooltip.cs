using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// UI element to provide information to the user about an item / building in
/// the game.
/// </summary>
public class Tooltip : MenuBar
{
    /// <summary>
    /// Elements that providing backing / border to the tool tip display.
    /// </summary>
    private UILabel[] m_backgroundElements;

    /// <summary>
    /// Tooltip background graphics.
    /// </summary>
    private UILabel m_background;

    /// <summary>
    /// Label for item.
    /// </summary>
    private UILabel m_itemLabel;

    /// <summary>
    /// Reference to sell building button ("Sell Building").
    /// </summary>
    private UIButton m_sellButton;

    /// <summary>
    /// Reference to cancel button ("Cancel")
    /// </summary>
    private UIButton m_cancelButton;

    /// <summary>
    /// Text table title for drawbacks panel.
    /// </summary>
    private UILabel m_drawbacksLabel;

    /// <summary>
    /// Text table title for advantages panel.
    /// </summary>
    private UILabel m_advantagesLabel;

    /// <summary>
    /// Label for drawbacks.
    /// </summary>
    private UILabel m_drawbacksText;

    /// <summary>
    /// Label for advantages.
    /// </summary>
    private UILabel m_advantagesText;

    /// <summary>
    /// Text that appears below the sell building button.
    /// </summary>
    private UILabel m_messageText;

    /// <summary>
    /// Time that message text is presented to user.
    /// </summary>
    private float m_timeRemainingToShowMessageText;

    /// <summary>
    /// Whether we are showing the sell building.
    /// </summary>
    private bool m_showSellButton;

    /// <summary>
    /// Whether to show the advantages label.
    /// </summary>
    private bool m_showAdvantagesLabel;

    /// <summary>
    /// Whether to show the drawbacks label.
    /// </summary>
    private bool m_showDrawbacksLabel;

    /// <summary>
    /// Size of the item icon stored here so we're not reading from
    /// graphics assets every update.
    /// </summary>
    private Vector2 m_iconSize;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="level">Current level.</param>
    /// <param name="uiGroupMask">UI group mask of the tooltip.</param>
    public Tooltip(Level level, uint uiGroupMask) : base(level, uiGroupMask, Side.Left)
    {
        // The components are built on Level.TheLevel's UI manager, not one reached through the
        // level argument.
        CreateUIComponents(Level.TheLevel.UIManager, uiGroupMask);
    }

    /// <summary>
    /// Enables / Disables the entire tooltip.
    /// </summary>
    public override bool Enabled
    {
        get
        {
            return base.Enabled;
        }

        set
        {
            // The base setter toggles sell and cancel through m_buttons first. The lines below
            // then override that, so sell shows only when m_showSellButton is set.
            base.Enabled = value;

            m_background.Enabled = value;
            foreach (UILabel label in m_backgroundElements)
            {
                label.Enabled = value;
            }
            m_itemLabel.Enabled = value;
            m_sellButton.Enabled = value && m_showSellButton;
            m_cancelButton.Enabled = value;
            m_drawbacksLabel.Enabled = value && m_showDrawbacksLabel;
            m_drawbacksText.Enabled = value && m_showDrawbacksLabel;
            m_advantagesLabel.Enabled = value && m_showAdvantagesLabel;
            m_advantagesText.Enabled = value && m_showAdvantagesLabel;
            m_messageText.Enabled = value;

            // The level is notified on every set, even if the value hasn't changed.
            if (value)
            {
                m_level.TooltipOpened();
            }
            else
            {
                m_level.TooltipClosed();
            }
        }
    }

    /// <summary>
    /// Creates the UIElements for the tool tip.
    /// </summary>
    /// <param name="uiManager">Current UImanager.</param>
    private void CreateUIComponents(UIManager uiManager, uint uiGroupMask)
    {
        // Tooltip resides in the middle of the screen.
        float actionButtonWidth = uiManager.GetTextureWidth(ManagedTextureID.ArcherAction);

        m_background = new UILabel(0, 0, 41f, ManagedTextureID.Tooltip_body, uiManager)
        {
            TextAnchor = TextAnchor.MiddleCenter,
            TextSkin = UISkins.ChineseRocksBigger,
            TextColour = Level.TheLevel.UITuningValues.TooltipHeadingColour,
            UIGroupMask = uiGroupMask
        };

        // The body is fixed at 952 by 573. The frame below depends on that width.
        m_background.SetSize( 952f, 573f );

        // The title area starts past the 22 margin, the icon and a 10 gap, at y 451 and 92 high.
        // With a 100-wide icon it starts at 132 and is 798 wide.
        m_background.TextRect = new Rect(22 + actionButtonWidth + 10, 451, 952 - actionButtonWidth - 44 - 10, 92);

        // The body must be centred before its X and Y are used for the elements below.
        m_background.SetScreenCentrePosition();

        // The HQ icon only sets the label's initial size, which is kept in m_iconSize.
        // SetParameters replaces the texture.
        ManagedTextureID itemLabelTextureID = TextureIDPicker.UnitAction(UnitType.HQ);
        int textureHeight = uiManager.GetTextureHeight(itemLabelTextureID);
        // The icon's bottom sits 27 above the body's bottom, and its depth is 2 in front of the
        // body.
        m_itemLabel = new UILabel(m_background.X + 22, m_background.Y + (m_background.Height - (textureHeight + 27)), m_background.Depth - 2, itemLabelTextureID, uiManager);

        // This assumes the body is centred horizontally on the UI width. For example, a UIWidth of
        // 1280 gives left 164 and right 1116 by integer division.
        int left = (uiManager.UIWidth - 952) / 2;
        int top = Mathf.RoundToInt(m_background.Y);
        int right = (uiManager.UIWidth + 952) / 2;
        int bottom = Mathf.RoundToInt(m_background.Y + m_background.Height);

        // There are ten pieces: 4 corners, top and bottom edges, 2 side edges and 2 mirrored inner
        // pieces. The last one is written without incrementing, at index 9.
        m_backgroundElements = new UILabel[10];

        int cornerWidth = uiManager.GetTextureWidth(ManagedTextureID.Tooltip_Corner);
        int cornerHeight = uiManager.GetTextureHeight(ManagedTextureID.Tooltip_Corner);

        int backgroundElementCounter = 0;

        // A lower depth is nearer the front, so the frame at 40 is drawn over the body at 41, and
        // the buttons and text at 39 over both.
        m_backgroundElements[backgroundElementCounter++] = new UILabel(left, top, 40f, ManagedTextureID.Tooltip_Corner, uiManager);
        // Flipping reuses the single corner texture for the other three corners.
        m_backgroundElements[backgroundElementCounter++] = new UILabel(right - cornerWidth, top, 40f, ManagedTextureID.Tooltip_Corner, uiManager)
        {
            XFlipped = true,
        };
        m_backgroundElements[backgroundElementCounter++] = new UILabel(left, bottom - cornerHeight, 40f, ManagedTextureID.Tooltip_Corner, uiManager)
        {
            YFlipped = true,
        };
        m_backgroundElements[backgroundElementCounter++] = new UILabel(right - cornerWidth, bottom - cornerHeight, 40f, ManagedTextureID.Tooltip_Corner, uiManager)
        {
            XFlipped = true,
            YFlipped = true,
        };

        UILabel uilabel = new UILabel(left + cornerWidth, top, 40f, ManagedTextureID.Tooltip_base, uiManager);

        // The top and bottom edges stretch across the gap between the corners: total width minus
        // two corner widths.
        uilabel.SetSize(right - left - (2 * cornerWidth), uilabel.Height);
        m_backgroundElements[backgroundElementCounter++] = uilabel;

        UILabel uilabel_2 = new UILabel(left + cornerWidth, bottom - cornerHeight, 40f, ManagedTextureID.Tooltip_base, uiManager)
        {
            YFlipped = true,
        };

        uilabel_2.SetSize(right - left - (2 * cornerWidth), uilabel_2.Height);
        m_backgroundElements[backgroundElementCounter++] = uilabel_2;

        UILabel uilabel_3 = new UILabel(left, top + cornerHeight, 40f, ManagedTextureID.Tooltip_side, uiManager);

        // The side edges stretch between the corners: total height minus two corner heights.
        uilabel_3.SetSize(uilabel_3.Width, bottom - top - (2 * cornerHeight));
        m_backgroundElements[backgroundElementCounter++] = uilabel_3;

        UILabel uilabel_4 = new UILabel(right - cornerWidth, top + cornerHeight, 40f, ManagedTextureID.Tooltip_side, uiManager)
        {
            XFlipped = true
        };

        uilabel_4.SetSize(uilabel_4.Width, bottom - top - (2 * cornerHeight));
        m_backgroundElements[backgroundElementCounter++] = uilabel_4;

        int width = uiManager.GetTextureWidth(ManagedTextureID.Tooltip_Topleft);

        // The two inner pieces meet at left + 476, half of the 952 width, 122 above the bottom.
        // The second is mirrored.
        m_backgroundElements[backgroundElementCounter++] = new UILabel(left + 476 - width, bottom - 122, 40f, ManagedTextureID.Tooltip_Topleft, uiManager);
        m_backgroundElements[backgroundElementCounter] = new UILabel(left + 476, bottom - 122, 40f, ManagedTextureID.Tooltip_Topleft, uiManager)
        {
            XFlipped = true
        };

        float x = m_background.Position.x;
        float y = m_background.Position.y;

        // Only buttons added to m_buttons are hit-tested by GetFrontUIElement.
        m_sellButton = new UIButton(x + 20, y + 20, 39f, ManagedTextureID.sell_building, uiManager)
        {
            UIGroupMask = uiGroupMask,
            Text = m_level.LanguageManager.GetLocalizedString(LocalizedStringID.SellBuilding),
            TextAnchor = TextAnchor.MiddleLeft,
            TextSkin = UISkins.ChineseRocksBig,
            InputEventsFallThrough = true,
        };
        m_buttons.Add(m_sellButton);
        // The sell text starts 82 in, beside the button's graphic.
        m_sellButton.TextRect = new Rect(82, 0, m_sellButton.Width - 82, m_sellButton.Height);

        // The cancel button is right-aligned 20 in from the body's right edge, level with sell.
        m_cancelButton = new UIButton(m_background.Position.x + m_background.Width - uiManager.GetTextureWidth(ManagedTextureID.CancelTT) - 20f,
            y + 20,
            39f,
            ManagedTextureID.CancelTT,
            uiManager)
        {
            UIGroupMask = uiGroupMask,
            InputEventsFallThrough = true,
        };
        m_buttons.Add(m_cancelButton);

        int advantagesDrawbacksX = (int)(x + 20);
        // The advantages row is placed 245 below the sell button's far edge. The drawbacks row
        // sits 120 before it.
        int advantagesDrawbacksY = (int)(m_sellButton.Position.y + m_sellButton.Height + 25) + 220;

        int totalWidth = (int)(m_cancelButton.Position.x + m_cancelButton.Width);
        // The text width runs to the cancel button's right edge, less the start x and 70.
        int advantagesDrawbacksItemsWidth = totalWidth - advantagesDrawbacksX - 70;

        m_advantagesLabel = new UILabel(advantagesDrawbacksX, advantagesDrawbacksY, 39f, ManagedTextureID.Positive, uiManager)
        {
            UIGroupMask = uiGroupMask,
        };

        m_advantagesText = new UILabel(0, 0, 39f, advantagesDrawbacksItemsWidth, 140, uiManager)
        {
            TextSkin = UISkins.SmallSkin,
            TextAnchor = TextAnchor.MiddleLeft,
            TextColour = Level.TheLevel.UITuningValues.TooltipBonusColour,
            TextAllowSplitOverLines = false,
            UIGroupMask = uiGroupMask
        };

        // This aligns the text with the icon. X is then overwritten to start 10 past the icon.
        m_advantagesText.Position += m_advantagesText.CentrePosition(m_advantagesLabel);

        m_advantagesText.X = Mathf.RoundToInt(m_advantagesLabel.X + m_advantagesLabel.Width + 10);

        advantagesDrawbacksY -= 120;

        m_drawbacksLabel = new UILabel(advantagesDrawbacksX, advantagesDrawbacksY, 39f, ManagedTextureID.Negative, uiManager)
        {
            UIGroupMask = uiGroupMask,
        };

        m_drawbacksText = new UILabel(0, 0, 39f, advantagesDrawbacksItemsWidth, 140, uiManager)
        {
            TextSkin = UISkins.SmallSkin,
            TextAnchor = TextAnchor.MiddleLeft,
            TextColour = Level.TheLevel.UITuningValues.TooltipDrawbackColour,
            TextAllowSplitOverLines = false,
            UIGroupMask = uiGroupMask
        };

        m_drawbacksText.Position += m_drawbacksText.CentrePosition(m_drawbacksLabel);

        m_drawbacksText.X = Mathf.RoundToInt(m_drawbacksLabel.X + m_drawbacksLabel.Width + 10);

        int messageWidth = Mathf.RoundToInt(m_cancelButton.X + m_cancelButton.Width - m_sellButton.X);

        // The message sits directly below the sell button and spans from sell's left edge to
        // cancel's right edge.
        m_messageText = new UILabel(m_sellButton.X, m_sellButton.Y + m_sellButton.Height, 39f, messageWidth, 40, uiManager)
        {
            TextSkin = UISkins.SmallSkin,
            TextColour = Color.black,
            TextAnchor = TextAnchor.MiddleCenter
        };

        // Stored so we don't read from assets every frame when moving the menu.
        m_iconSize = new Vector2(m_itemLabel.Width, m_itemLabel.Height);
    }

    /// <summary>
    /// Makes the tooltip conformed to UI requirements given information from the tooltip.
    /// </summary>
    private void SetInformationComponents()
    {
        //Dock item icon to tooltip's left.
        m_itemLabel.SetSize(m_iconSize);

        // Empty text hides its panel. The flags take effect the next time Enabled is set.
        m_showAdvantagesLabel = (string.IsNullOrEmpty(m_advantagesText.Text) == false);
        if (!string.IsNullOrEmpty(m_advantagesText.Text))
        {
            m_advantagesText.Position = m_advantagesText.CentrePosition(m_advantagesLabel);
            m_advantagesText.X = Mathf.RoundToInt(m_advantagesLabel.X + m_advantagesLabel.Width + 10);
        }

        m_showDrawbacksLabel = (string.IsNullOrEmpty(m_drawbacksText.Text) == false);
        if (!string.IsNullOrEmpty(m_drawbacksText.Text))
        {
            m_drawbacksText.Position = m_drawbacksText.CentrePosition(m_drawbacksLabel);
            m_drawbacksText.X = Mathf.RoundToInt(m_drawbacksLabel.X + m_drawbacksLabel.Width + 10);
        }
    }

    /// <summary>
    /// Check to see if we are clicking on any of the tooltip slots.
    /// </summary>
    /// <param name="screenPosition">Position on screen to check for slot.</param>
    /// <returns>Result of the click. None if nothing was clicked / outside tooltip area.</returns>
    public override ClickedResult Clicked(Vector2 screenPosition)
    {
        UIElement clickedElement = GetFrontUIElement(screenPosition);

        if (clickedElement is UIButton)
        {
            UIButton clickedButton = clickedElement as UIButton;

            // Cancel returns Close whether or not it reports Clickable.
            if (clickedButton == m_cancelButton)
            {
                m_level.PlayUISound(Level.SoundTuningValues2D.TooltipSellButtonSound, Level.SoundTuningValues2D.TooltipSellButtonSoundVolume);

                return ClickedResult.Close;
            }
            else if (clickedButton == m_sellButton)
            {
                if (clickedButton.Clickable)
                {
                    m_level.PlayUISound(Level.SoundTuningValues2D.TooltipCloseButtonSound, Level.SoundTuningValues2D.TooltipCloseButtonSoundVolume);

                    return ClickedResult.OK;
                }
                else
                {
                    // A sell button that isn't clickable shows a reason instead. The reason
                    // depends on CanSellBuildings, and it shows for 4 seconds of real time.
                    m_messageText.Text = m_level.LanguageManager.GetLocalizedString(m_level.CanSellBuildings ? LocalizedStringID.CantSellBuildingDueToNoHQ : LocalizedStringID.CantSellBuildings);
                    m_timeRemainingToShowMessageText = 4f;
                }
            }
        }

        return ClickedResult.None;
    }

    /// <summary>
    /// Whether the given <paramref name="screenPosition"/> is inside the
    /// tool tip.
    /// </summary>
    /// <param name="screenPosition">Screen position to check.</param>
    /// <returns>True if <paramref name="screenPosition"/> is inside the tooltip. False if not.</returns>
    public override bool IsInside(Vector2 screenPosition)
    {
        // The whole body counts as inside, not just the buttons, so clicks on empty tooltip areas
        // are captured here.
        return m_background.Contains(screenPosition);
    }

    /// <summary>
    /// Sets all parameters for a tooltip. Used for power buttons and
    /// notification window.
    /// </summary>
    /// <param name="texture"></param>
    /// <param name="title"></param>
    /// <param name="message"></param>
    public void SetParameters(ManagedTextureID texture, string title, string message)
    {
        // No advantages / drawbacks panels for powers and notifications.
        m_drawbacksText.Text = string.Empty;
        m_advantagesText.Text = string.Empty;

        // Title of tooltip.
        m_background.Text = title;

        // Don't show the sell button.
        m_showSellButton = false;
        // This overload disables sell outright. The other overloads set only Active and leave
        // visibility to m_showSellButton.
        m_sellButton.Enabled = false;

        m_showAdvantagesLabel = m_showDrawbacksLabel = false;

        // Icon to show top-left.
        m_itemLabel.BackgroundTextureID = texture;

        // Message text.
        m_timeRemainingToShowMessageText = 0;
        // A zero timer means this message stays until it is replaced.
        m_messageText.Text = message;

        SetInformationComponents();
    }

    /// <summary>
    /// Set parameters for the tool-tip.
    /// </summary>
    /// <param name="texture">Texture to put in left-hand top corner.</param>
    /// <param name="title">Title of tooltip.</param>
    /// <param name="advantages">Text for the advantages panel.</param>
    /// <param name="disadvantages">Text for the drawbacks panel.</param>
    /// <param name="additionalText">Message to show on tooltip.</param>
    public void SetParameters(ManagedTextureID texture, string title, string advantages, string disadvantages, string additionalText)
    {
        // Text to show in advantage / drawback panels.
        m_drawbacksText.Text = disadvantages;
        m_advantagesText.Text = advantages;

        // Title of tooltip.
        m_background.Text = title;

        // Don't show the sell button.
        m_showSellButton = false;
        m_sellButton.Active = false;

        // Icon to show top-left.
        m_itemLabel.BackgroundTextureID = texture;

        // Message text.
        m_timeRemainingToShowMessageText = 0;
        m_messageText.Text = additionalText;

        SetInformationComponents();
    }

    /// <summary>
    /// Fills the tooltip for a unit or a power. A unitType of None makes the icon and the advantage
    /// and drawback lookups use powerType.
    /// </summary>
    public void SetParameters(UnitType unitType, PowerType powerType, bool showSellButton, bool enableSellButton)
    {
        string name = m_level.GetUnitOrPowerName(unitType, powerType);

        // On Steam, building units and the General get their keyboard shortcut appended to the
        // title.
        if (LevelBase.RunMode == RunMode.Steam)
        {
            // Only add key for units that can be created via keyboard shortcuts
            if (Unit.IsBuildingUnit(unitType) || unitType == UnitType.General)
            {
                name += " [" + DesktopInputCollector.GetKeyboardShortCut(unitType) + "]";
            }
        }

        // Text to show in advantage / drawback panels.
        m_drawbacksText.Text = GetDrawbacks(unitType, powerType);
        m_advantagesText.Text = GetAdvantages(unitType, powerType);

        // Title of tooltip.
        m_background.Text = name;

        // Whether to show the sell button.
        m_showSellButton = showSellButton;
        m_sellButton.Active = enableSellButton;

        // Icon to show top-left.
        m_itemLabel.BackgroundTextureID = (unitType != UnitType.None ? TextureIDPicker.UnitAction(unitType) : TextureIDPicker.PowerAction(powerType));

        // No message text.
        m_timeRemainingToShowMessageText = 0;
        m_messageText.Text = string.Empty;

        // The sell text is grey when the sell button is inactive.
        m_sellButton.TextColour = enableSellButton ? Color.white : Color.gray;

        SetInformationComponents();
    }

    /// <summary>
    /// Updates internal components of tool tip.
    /// </summary>
    /// <param name="deltaGameTime">Change in game time.</param>
    /// <param name="deltaRealTime">Change in real time.</param>
    public override void FrameStepUpdate(float deltaGameTime, float deltaRealTime)
    {
        // If we're not enabled then don't bother.
        if (!Enabled)
        {
            // While the tooltip is disabled, the message countdown pauses.
            return;
        }

        // Countdown removing message text.
        if (m_timeRemainingToShowMessageText > 0)
        {
            // The countdown uses real time, so the message clears even when game time is stopped
            // or scaled.
            m_timeRemainingToShowMessageText -= deltaRealTime;
            if (m_timeRemainingToShowMessageText <= 0)
            {
                m_messageText.Text = string.Empty;
            }
        }

        base.FrameStepUpdate(deltaGameTime, deltaRealTime);
    }

    /// <summary>
    /// Joins up to three lines from IDs named like "HQ_Advantage_1" to "_3". Names with no enum
    /// member throw and are skipped, so gaps are allowed.
    /// </summary>
    private string GetAdvantages(UnitType unitType, PowerType powerType)
    {
        string suffix = (unitType != UnitType.None ? unitType.ToString() : powerType.ToString());

        string advantages = string.Empty;

        for (int i = 1; i <= 3; ++i)
        {
            try
            {
                advantages += m_level.GetLocalizedString((LocalizedStringID)System.Enum.Parse(typeof(LocalizedStringID), suffix + "_Advantage_" + i)) + "\n";
            }
            catch { }
        }
        // Remove the last "\n". Unity doesn't support using a \n at the end of a string when using their layout system.
        if (advantages.Length > 0) advantages = advantages.Remove(advantages.Length - 1);
        
        return advantages;
    }

    /// <summary>
    /// Joins up to three lines from IDs named like "HQ_Drawback_1" to "_3". Missing names are
    /// skipped, and all three missing gives an empty string.
    /// </summary>
    private string GetDrawbacks(UnitType unitType, PowerType powerType)
    {
        string suffix = (unitType != UnitType.None ? unitType.ToString() : powerType.ToString());

        string drawbacks = string.Empty;

        for (int i = 1; i <= 3; ++i)
        {
            try
            {
                drawbacks += m_level.GetLocalizedString((LocalizedStringID)System.Enum.Parse(typeof(LocalizedStringID), suffix + "_Drawback_" + i)) + "\n";
            }
            catch { }
        }
        // Remove the last "\n". Unity doesn't support using a \n at the end of a string when using their layout system.
        if (drawbacks.Length > 0) drawbacks = drawbacks.Remove(drawbacks.Length - 1);

        return drawbacks;
    }
}
