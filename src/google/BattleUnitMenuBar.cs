/*
 * Drives the command bar for a selected battle unit. The constructor builds stop, go, up, down,
 * unveil, gun-switch and disband buttons, plus a back button in multiplayer, and wires each click
 * event to a handler; off mobile it scales them to 75%. Every frame, FrameStepUpdate reads the
 * unit's charge, visibility, movement and state to set each button's Enabled and Active flags,
 * moves the highlight label onto the button for the unit's current order and, in single player,
 * recentres the up/down group. The click handlers check the same charge and Active state, then
 * issue the order on the unit and report it to the level.
 */
using UnityEngine;

public class BattleUnitMenuBar : MenuBar
{
    const int MaximumPowerDisplayCount = 4;

    /// <summary>
    /// Fixed at construction. Right means the bar is drawn rotated, and the up and down buttons
    /// swap meaning both in the click wiring and in the highlight choice.
    /// </summary>
    readonly Side m_side;
    /// <summary>
    /// Horizontal step between adjacent buttons. It comes from the disband texture width and is cut
    /// to 75% off mobile, to match the SetNewSize(0.75f) scaling applied later.
    /// </summary>
    readonly int m_slotWidth;
    /// <summary>
    /// Marker drawn over the button for the unit's current order. It is not added to m_buttons, so
    /// the Enabled override and FrameStepUpdate toggle it directly.
    /// </summary>
    readonly UILabel m_hiliteLabel;
    readonly EditBattleUnitButton m_stopButton, m_goButton, m_upButton, m_downButton;
    readonly EditBattleUnitButton m_disbandButton, m_uncloakButton, m_switchModeButton;
    /// <summary>
    /// Created only in multiplayer and null otherwise, which the resizing and repositioning code
    /// checks for.
    /// </summary>
    readonly EditBattleUnitButton m_closeMenuButton;

    public BattleUnitMenuBar(Level level, uint uiGroupMask, Side side)
        : base(level, uiGroupMask, side)
    {
        m_side = side;
        // The right-hand bar is drawn rotated and anchored at the top-right corner instead of the
        // bottom-left.
        bool rotated = side == Side.Right;
        OriginType rotatedOrigin = rotated ? OriginType.TopRight : OriginType.BottomLeft;
        UIManager uiManager = Level.TheLevel.UIManager;

        // Position and layout buttons
        float x = 0f;
        float y = 0f;

        m_slotWidth = uiManager.GetTextureWidth(DisbandTexture);
        if (LevelBase.RunMode != RunMode.Mobile)
        {
            m_slotWidth = (int)(0.75f * m_slotWidth);
            // In letterbox mode, buttons built with this x and y sit 10% of the border height
            // above the border and 115 units in. That covers stop, go, disband and close; the
            // other buttons get their X later.
            if (LevelBase.LetterBoxMode)
            {
                y = m_level.BorderHeight * 1.1f;
                x = 115.0f;
            }
        }

        if (m_level.Multiplayer)
        {
            m_closeMenuButton = new EditBattleUnitButton(this, x, y, 70.0f, ManagedTextureID.multiplayer_back, uiManager, rotated)
            {
                UIGroupMask = uiGroupMask,
                Origin = rotated ? OriginType.TopRight : OriginType.BottomLeft
            };
            m_closeMenuButton.OnClicked += OnCloseMenuButtonClicked;
            // Added before every other button, so in multiplayer it comes first in m_buttons and
            // shifts the indices that PositionButtons reads.
            m_buttons.Add(m_closeMenuButton);
        }

        m_stopButton = new EditBattleUnitButton(this, x, y, 70.0f, StopTexture, uiManager, rotated)
        {
            Tooltip = new AspectsStyleUITooltip("Stop"),
            UIGroupMask = uiGroupMask,
            Origin = rotatedOrigin
        };
        m_stopButton.OnClicked += OnStopButtonClicked;
        m_buttons.Add(m_stopButton);

        m_goButton = new EditBattleUnitButton(this, x + m_slotWidth, y, 70.0f, GoTexture, uiManager, rotated)
        {
            Tooltip = new AspectsStyleUITooltip("Move"),
            UIGroupMask = uiGroupMask,
            Origin = rotatedOrigin
        };
        m_goButton.OnClicked += OnGoButtonClicked;
        m_buttons.Add(m_goButton);

        // Built at x 0: its X is set later, by PositionButtons in multiplayer or by
        // FrameStepUpdate in single player. The two Allow flags let clicks through while the
        // button is charging or inactive, so the handler can show a refusal message.
        m_upButton = new EditBattleUnitButton(this, 0f, y, 70.0f, UpTexture, uiManager, rotated)
        {
            Tooltip = new AspectsStyleUITooltip("Up"),
            UIGroupMask = uiGroupMask,
            Origin = rotatedOrigin,
            AllowClickingWhenInComplete = true,
            AllowClickingWhenInActive = true,
            OnProgressComplete = m_level.PlayButtonProgressCompleteSound
        };

        // On the rotated right-hand bar, the button with the up texture issues the down order and
        // vice versa. FrameStepUpdate applies the same swap when it picks the button to highlight.
        if (rotated)
        {
            m_upButton.OnClicked += OnDownButtonClicked;
        }
        else
        {
            m_upButton.OnClicked += OnUpButtonClicked;
        }

        m_buttons.Add(m_upButton);

        m_downButton = new EditBattleUnitButton(this, 0f, y, 70.0f, DownTexture, uiManager, rotated)
        {
            Tooltip = new AspectsStyleUITooltip("Down"),
            UIGroupMask = uiGroupMask,
            Origin = rotatedOrigin,
            AllowClickingWhenInComplete = true,
            AllowClickingWhenInActive = true,
            OnProgressComplete = m_level.PlayButtonProgressCompleteSound
        };

        if (rotated)
        {
            m_downButton.OnClicked += OnUpButtonClicked;
        }
        else
        {
            m_downButton.OnClicked += OnDownButtonClicked;
        }

        m_buttons.Add(m_downButton);

        m_uncloakButton = new EditBattleUnitButton(this, 0f, y, 70.0f, UncloakTexture, uiManager, rotated)
        {
            Tooltip = new AspectsStyleUITooltip("Unveil"),
            UIGroupMask = uiGroupMask,
            Origin = rotatedOrigin
        };
        m_uncloakButton.OnClicked += OnUncloakButtonClicked;
        m_buttons.Add(m_uncloakButton);

        m_switchModeButton = new EditBattleUnitButton(this, 0f, y, 70.0f, SwitchModeTexture, uiManager, rotated)
        {
            Tooltip = new AspectsStyleUITooltip("GunSwitch"),
            UIGroupMask = uiGroupMask,
            Origin = rotatedOrigin,
            AllowClickingWhenInComplete = true,
            AllowClickingWhenInActive = true
        };
        m_switchModeButton.OnClicked += OnSwitchModeButtonClicked;
        m_buttons.Add(m_switchModeButton);

        // Disband is anchored at the opposite corner from the other buttons. It accepts inactive
        // clicks so that OnDisbandButtonClicked can explain why disbanding is refused.
        m_disbandButton = new EditBattleUnitButton(this, x, y, 70.0f, DisbandTexture, uiManager, rotated)
        {
            Tooltip = new AspectsStyleUITooltip("Disband"),
            UIGroupMask = uiGroupMask,
            Origin = rotated ? OriginType.BottomRight : OriginType.TopLeft,
            AllowClickingWhenInActive = true
        };
        m_disbandButton.OnClicked += OnDisbandButtonClicked;
        if (m_level.Multiplayer)
        {
            m_disbandButton.Origin = rotated ? OriginType.BottomRight : OriginType.TopLeft;
        }

        m_buttons.Add(m_disbandButton);

        m_hiliteLabel = new UILabel(0f, 0f, 70.0f, ManagedTextureID.ActionHilite, uiManager, rotated)
        {
            UIGroupMask = uiGroupMask,
            Origin = rotatedOrigin
        };

        // Off mobile every element shrinks to 75%, in step with the reduced m_slotWidth used for
        // spacing.
        if(LevelBase.RunMode != RunMode.Mobile)
        {
            if(m_closeMenuButton != null)
            {
                m_closeMenuButton.SetNewSize(0.75f);
            }
            m_stopButton.SetNewSize(0.75f);
            m_goButton.SetNewSize(0.75f);
            m_upButton.SetNewSize(0.75f);
            m_downButton.SetNewSize(0.75f);
            m_uncloakButton.SetNewSize(0.75f);
            m_switchModeButton.SetNewSize(0.75f);
            m_disbandButton.SetNewSize(0.75f);
            m_hiliteLabel.SetNewSize(0.75f);
        }

        // Must run after all buttons are added, because it indexes m_buttons by position.
        PositionButtons();

        // Setup defaults
        ShowMoveControls = true;
        EnableMoveUpControl = true;
        EnableMoveDownControl = true;
        EnableMoveStopControl = true;
        EnableMoveGoControl = true;
    }

    public bool ShowMoveControls
    { private get; set; }

    public bool EnableMoveUpControl
    { private get; set; }

    public bool EnableMoveDownControl
    { private get; set; }

    public bool EnableMoveStopControl
    { private get; set; }

    public bool EnableMoveGoControl
    { private get; set; }

    /// <summary>
    /// Also toggles the highlight label, because it sits outside m_buttons.
    /// </summary>
    public override bool Enabled
    {
        set
        {
            m_hiliteLabel.Enabled = value;
            base.Enabled = value;
        }
    }

    /// <summary>
    /// Multiplayer uses the standard textures and single player the alt set. Since m_slotWidth
    /// comes from DisbandTexture, the slot spacing also depends on the mode.
    /// </summary>
    static ManagedTextureID UpTexture
    {
        get { 
            return Level.TheLevel.Multiplayer ? ManagedTextureID.battleunitmenu_up : ManagedTextureID.battleunitmenu_alt_up;
        }
    }

    static ManagedTextureID DownTexture
    {
        get { 
            return Level.TheLevel.Multiplayer ? ManagedTextureID.battleunitmenu_down : ManagedTextureID.battleunitmenu_alt_down; }
    }

    static ManagedTextureID StopTexture
    {
        get { 
            return Level.TheLevel.Multiplayer ? ManagedTextureID.battleunitmenu_stop : ManagedTextureID.battleunitmenu_alt_stop; }
    }

    static ManagedTextureID GoTexture
    {
        get { 
            return Level.TheLevel.Multiplayer ? ManagedTextureID.battleunitmenu_go : ManagedTextureID.battleunitmenu_alt_go;
        }
    }

    static ManagedTextureID DisbandTexture
    {
        get { 
            return Level.TheLevel.Multiplayer ? ManagedTextureID.battleunitmenu_disband : ManagedTextureID.battleunitmenu_alt_disband; 
        }
    }

    static ManagedTextureID UncloakTexture
    {
        get { return ManagedTextureID.battleunitmenu_uncloak; }
    }

    static ManagedTextureID SwitchModeTexture
    {
        get { return ManagedTextureID.battleunitmenu_switchmode; }
    }

    /// <summary>
    /// Acts only in multiplayer, with indices following the constructor's add order (close button
    /// first). Stop and go start three slots plus 8 left of centre, and up and down start one slot
    /// right of centre; each step is slot width plus 8. For example, UIWidth 1024 and slot 96 give
    /// stop 216, go 320, up 608 and down 712.
    /// </summary>
    void PositionButtons()
    {
        if (Level.TheLevel.Multiplayer)
        {
            var buttonX = Level.TheLevel.UIManager.UIWidth * 0.5f - m_slotWidth * 3 - 8f;

            for (int i = 1; i < 3; i++)
            {
                m_buttons[i].X = buttonX;
                buttonX = buttonX + m_slotWidth + 8;
            }

            buttonX = Level.TheLevel.UIManager.UIWidth * 0.5f + m_slotWidth;
            for (int i = 0; i < 2; i++)
            {
                m_buttons[i + 3].X = buttonX;
                buttonX = buttonX + m_slotWidth + 8;
            }
        }
    }

    // Return y position so as to avoid obscuring the menu bar with the info bar
    public float PositionForInfoBar()
    {
        // Tracks the largest y plus height of any button. It stays 0 when m_buttons is empty, and
        // the highlight label is not counted.
        float y = 0.0f;
        foreach (UIButton button in m_buttons)
        {
            if (button.Position.y + button.Height > y)
            {
                y = button.Position.y + button.Height;
            }
        }
        return y;
    }

    /// <summary>
    /// Returns the first button in add order whose area contains the point, or null if none does.
    /// Where buttons overlap, the earlier-added one wins.
    /// </summary>
    public UIButton GetSlot(Vector2 screenPosition)
    {
        foreach (UIButton button in m_buttons)
        {
            if (button.Contains(screenPosition))
            {
                return button;
            }
        }
        return null;
    }

    /// <summary>
    /// Every state flag is recomputed from the unit each frame, so Enabled or Active values set on
    /// these buttons elsewhere last only until the next update.
    /// </summary>
    public override void FrameStepUpdate(float deltaGameTime, float deltaRealTime)
    {
        m_upButton.FractionComplete = BattleUnit.UpDownCharge;
        m_downButton.FractionComplete = BattleUnit.UpDownCharge;
        m_switchModeButton.FractionComplete = BattleUnit.SwitchModeCharge;
        m_upButton.RefreshProgressIndicator();
        m_downButton.RefreshProgressIndicator();

        // By operator precedence this reads (ninja and hidden) or not (adjacent enemy and moving).
        // A visible unit moving beside an enemy gets false, the same unit standing still gets
        // true, and a hidden ninja always gets true.
        var canUpDown = BattleUnit is NinjaBattleUnit && !BattleUnit.IsVisible || !(BattleUnit.HasAdjacentEnemyUnit() && BattleUnit.IsMoving);
        m_upButton.Active = canUpDown;
        m_downButton.Active = canUpDown;

        // Shared gate for the movement buttons, unveil and the highlight. A unit that cannot move,
        // hidden move controls or the SlayThemAll power turn them all off. The gun-switch and
        // disband buttons ignore it.
        var moveControlsAvailable = BattleUnit.Definition.CanMove && ShowMoveControls && BattleUnit.ActivePower != PowerType.SlayThemAll;

        m_uncloakButton.Enabled = !BattleUnit.IsVisible && moveControlsAvailable;
        m_switchModeButton.Enabled = BattleUnit.Type == UnitType.BlackDevils;
        m_stopButton.Enabled = moveControlsAvailable && EnableMoveStopControl;
        m_goButton.Enabled = moveControlsAvailable && EnableMoveGoControl;
        m_upButton.Enabled = moveControlsAvailable && BattleUnit.Definition.CanMoveUpDown && EnableMoveUpControl;
        m_downButton.Enabled = moveControlsAvailable && BattleUnit.Definition.CanMoveUpDown && EnableMoveDownControl;
        m_hiliteLabel.Enabled = moveControlsAvailable;

        // Enabled decides per side whether disband shows at all; Active decides whether it works,
        // and testing features make it active.
        m_disbandButton.Enabled = m_side == Side.Left ? m_level.LeftCanDisbandBattleUnits : m_level.RightCanDisbandBattleUnits;
        m_disbandButton.Active = BattleUnit.CanBeDisbanded || m_level.EnableTestingFeatures;

        // Gun switching is inactive while the unit is fighting or attacking a building in contact;
        // the click still reaches the handler, which reports the refusal.
        m_switchModeButton.Active = BattleUnit.CurrentState != BattleUnit.State.Battle &&
                                    BattleUnit.CurrentState != BattleUnit.State.ContactBuildingAttack;

        // Highlight precedence: a pending unveil first, then up, down and forward. Any other
        // direction falls back to stop. Up and down map to swapped buttons on the right side.
        UIButton targetButton = m_stopButton;
        if (BattleUnit.WantsUncloak)
        {
            targetButton = m_uncloakButton; 
        }
        else if (BattleUnit.CurrentDirection == BattleUnit.UpDirection)
        {
            targetButton = m_side == Side.Left ? m_upButton : m_downButton;
        }
        else if (BattleUnit.CurrentDirection == BattleUnit.DownDirection)
        {
            targetButton = m_side == Side.Left ? m_downButton : m_upButton;
        }
        else if (BattleUnit.CurrentDirection == BattleUnit.ForwardDirection)
        {
            targetButton = m_goButton;
        }

        m_hiliteLabel.Position = m_hiliteLabel.CentrePosition(targetButton);

        // Reposition buttons
        if (!m_level.Multiplayer)
        {
            // Single player only. The up/down group is centred on a count that starts at 2 and
            // gains one for a shown unveil or gun-switch button and one for a close button.
            var additionalButtons = 2;
            if (m_uncloakButton.Enabled || m_switchModeButton.Enabled)
            {
                additionalButtons += 1;
            }
            if(m_closeMenuButton != null)
            {
                additionalButtons += 1;
            }

            // Worked example: UIWidth 1024, slot 96 and three buttons give 192 + 368 - 144 = 416,
            // so up sits at 416, down at 512 and the extra button at 608. With two buttons, x is
            // 464. Stop and go keep their constructor X.
            float x = 2.0f * m_slotWidth + 0.5f * (Level.TheLevel.UIManager.UIWidth - (3.0f * m_slotWidth)) -
                0.5f * additionalButtons * m_slotWidth;
            m_upButton.X = x;
            x += m_slotWidth;
            m_downButton.X = x;
            x += m_slotWidth;
            // There is only one extra slot. When both unveil and gun-switch are enabled, unveil
            // takes it and gun-switch keeps its previous X.
            if (m_uncloakButton.Enabled)
            {
                m_uncloakButton.X = x;
            }
            else if(m_switchModeButton.Enabled)
            {
                m_switchModeButton.X = x;
            }
        }
    }

    /// <summary>
    /// Clicks are handled through each button's OnClicked event, so this always reports no result.
    /// </summary>
    public override ClickedResult Clicked(Vector2 screenPosition)
    {
        return ClickedResult.None;
    }
    
    /// <summary>
    /// Null when the menu's unit is not a BattleUnit or has been cleared; the click handlers test
    /// for this.
    /// </summary>
    BattleUnit BattleUnit
    {
        get { return Unit as BattleUnit; }
    }

    /// <summary>
    /// Maps 0 to 4 to stop, go, up, down and disband; any other value leaves slot null. Returns the
    /// midpoint of the edge at Position.y plus Height, in the button's own origin space, without
    /// the right-side up/down swap.
    /// </summary>
    public Vector2 GetSlotTopCentre(int slotIndex)
    {
        UIButton slot = null;
        switch (slotIndex)
        {
            case 0:
                slot = m_stopButton;
                break;
            case 1:
                slot = m_goButton;
                break;
            case 2:
                slot = m_upButton;
                break;
            case 3:
                slot = m_downButton;
                break;
            case 4:
                slot = m_disbandButton;
                break;
        }

        return slot.Position + new Vector2(0.5f * slot.Width, slot.Height);
    }

    /// <summary>
    /// Uses the same index mapping as GetSlotTopCentre and returns the right edge at half height,
    /// also unconverted.
    /// </summary>
    public Vector2 GetSlotRightCentre(int slotIndex)
    {
        UIButton slot = null;
        switch (slotIndex)
        {
            case 0:
                slot = m_stopButton;
                break;
            case 1:
                slot = m_goButton;
                break;
            case 2:
                slot = m_upButton;
                break;
            case 3:
                slot = m_downButton;
                break;
            case 4:
                slot = m_disbandButton;
                break;
        }

        return slot.Position + new Vector2(slot.Width, 0.5f * slot.Height);
    }

    void OnDisbandButtonClicked(UIElement element, Vector2 position)
    {
        // Disband accepts inactive clicks, so the else branch shows why disbanding is refused
        // instead of dropping the click.
        if (m_disbandButton.Active)
        {
            m_level.PlayUISound(Level.SoundTuningValues2D.DisbandButtonSound, Level.SoundTuningValues2D.DisbandButtonSoundVolume);
            m_level.SellUnit(Unit);
        }
        else
        {
            m_level.SetInfoBarMessage(Side, LocalizedStringID.CannotDisbandInBattle);
        }
    }

    void OnDownButtonClicked(UIElement element, Vector2 position)
    {
        if (BattleUnit != null)
        {
            // Refuses the order while the up/down charge is below 1 or movement is blocked. Both
            // cases still reach here because the button allows such clicks.
            if ((element as UIButton).FractionComplete < 1.0f || !element.Active)
            {
                m_level.SetInfoBarMessage(BattleUnit.Side, LocalizedStringID.CannotMoveUpDownAlready);
            }
            else
            {
                m_level.PlayUISound(Level.SoundTuningValues2D.DownButtonSound, Level.SoundTuningValues2D.DownButtonSoundVolume);
                BattleUnit.Go(BattleUnit.DownDirection);
                // Passes the row below the current cell. The up handler passes Cell.Y + 1, and go
                // passes the current row.
                BattleUnit.StopBuildingAttack(BattleUnit.Cell.Y - 1);
                // Clearing the unveil request lets the highlight move off the unveil button to the
                // new direction on the next FrameStepUpdate.
                BattleUnit.WantsUncloak = false;
                m_level.PlayerIssuedMovementOrder(MovementOrder.Down);
            }
        }
    }

    void OnUpButtonClicked(UIElement element, Vector2 position)
    {
        if (BattleUnit != null)
        {
            if ((element as UIButton).FractionComplete < 1.0f || !element.Active)
            {
                m_level.SetInfoBarMessage(BattleUnit.Side, LocalizedStringID.CannotMoveUpDownAlready);
            }
            else
            {
                m_level.PlayUISound(Level.SoundTuningValues2D.UpButtonSound, Level.SoundTuningValues2D.UpButtonSoundVolume);
                BattleUnit.Go(BattleUnit.UpDirection);
                BattleUnit.StopBuildingAttack(BattleUnit.Cell.Y + 1);
                BattleUnit.WantsUncloak = false;
                m_level.PlayerIssuedMovementOrder(MovementOrder.Up);
            }
        }
    }

    void OnGoButtonClicked(UIElement element, Vector2 position)
    {
        if (BattleUnit != null)
        {
            m_level.PlayUISound(Level.SoundTuningValues2D.GoButtonSound, Level.SoundTuningValues2D.GoButtonSoundVolume);
            // Unlike up and down, go has no charge or Active check.
            BattleUnit.Go();
            BattleUnit.StopBuildingAttack(BattleUnit.Cell.Y);
            BattleUnit.WantsUncloak = false;
            m_level.PlayerIssuedMovementOrder(MovementOrder.Go);
        }
    }

    void OnStopButtonClicked(UIElement element, Vector2 position)
    {
        if (BattleUnit != null)
        {
            m_level.PlayUISound(Level.SoundTuningValues2D.StopButtonSound, Level.SoundTuningValues2D.StopButtonSoundVolume);
            // Unlike the move orders, stop does not call StopBuildingAttack.
            BattleUnit.Stop();
            BattleUnit.WantsUncloak = false;
            m_level.PlayerIssuedMovementOrder(MovementOrder.Stop);
        }
    }

    void OnUncloakButtonClicked(UIElement element, Vector2 position)
    {
        if (BattleUnit != null)
        {
            m_level.PlayUISound(Level.SoundTuningValues2D.UncloakButtonSound, Level.SoundTuningValues2D.UncloakButtonSoundVolume);
            // Only records the request. FrameStepUpdate highlights unveil while it stays set, and
            // any later move or stop order clears it.
            BattleUnit.WantsUncloak = true;
        }
    }

    void OnSwitchModeButtonClicked(UIElement element, Vector2 position)
    {
        if (BattleUnit != null)
        {
            // Gated by SwitchModeCharge and by the Battle/ContactBuildingAttack check in
            // FrameStepUpdate; a refusal reuses the up/down message.
            if ((element as UIButton).FractionComplete < 1.0f || !element.Active)
            {
                m_level.SetInfoBarMessage(BattleUnit.Side, LocalizedStringID.CannotMoveUpDownAlready);
            }
            else
            {
                m_level.PlayUISound(Level.SoundTuningValues2D.SwitchModeButtonSound, Level.SoundTuningValues2D.SwitchModeButtonSoundVolume);
            	BattleUnit.SwitchMode();
            }
        }
    }

    void OnCloseMenuButtonClicked(UIElement element, Vector2 position)
    {
        m_level.PlayUISound(
           Level.SoundTuningValues2D.MultiPlayerBackButtonSound,
           Level.SoundTuningValues2D.MultiPlayerBackButtonSoundVolume);

        // Clearing Unit makes every EditBattleUnitButton report not clickable, since their
        // Clickable requires a unit.
        Unit = null;
        Dismissed = true;
    }
}
