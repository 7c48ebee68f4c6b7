/*
 * Runs a bar of SlotCount production slots, each a UnitPowerButton paired by index with a
 * ButtonShadow, set over a flat multiplayer strip or an instantiated 3D shelf model in single
 * player. AddUnit and AddPower fill the first empty slot. In single player, SortSlotPlacements
 * then reorders the slot array with SlotComparison, lays the slots out again and copies the new
 * order into the base m_buttons list. FrameStepUpdate recomputes each slot's visibility,
 * placeability, activity, texture and height every frame. TimeStepUpdate advances only auto-build
 * progress, and m_selectedButton from the base class decides which slot is drawn raised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UnitsMenuBar : MenuBar
{
    /// <summary>
    /// Converts the shelf model's renderer width into UI units. It is used both to centre the shelf
    /// on screen and as the mesh label's scale, so the two stay consistent.
    /// </summary>
    private const float ShelfModelScale = 63.0f;

    // These are Model space offsets from the top left of the shelf to the action bar buttons
    // This gives us a well defined area between left and right sides of the shelf
    private const int ShelfButtonsOffsetX = 23;
    private const int ShelfButtonsOffsetY = -17;
    private const int ButtonX = 20;
    private const int SlotHeight = 101;

    /// <summary>
    /// Bottom offsets for a slot button; the Selected value is the raised height used for
    /// m_selectedButton.
    /// </summary>
    private const int MultiPlayerButtonY = 0;
    private const int MultiPlayerButtonSelectedY = 4;
    /// <summary>
    /// Readonly, but the constructor raises both single-player values by 5 in letterbox mode, so
    /// they can only change there.
    /// </summary>
    private readonly int m_singlePlayerButtonY = 14;
    private readonly int m_singlePlayerButtonSelectedY = 34;

    /// <summary>
    /// Set only in single player; in multiplayer it stays 0 and PositionButtons does not read it.
    /// </summary>
    private readonly float m_shelfX;
    /// <summary>
    /// Index order is display order; sorting and Compact reorder these entries, while shadows stay
    /// bound to indexes.
    /// </summary>
    private readonly UnitPowerButton[] m_unitPowerButtons;
    private readonly ButtonShadow[] m_buttonShadows;
    private readonly UILabel m_shelfBackground;
    private readonly Transform m_shelfBackgroundModel;

    public UnitsMenuBar(Level level, uint uiGroupMask, Side side) : base(level, uiGroupMask, side)
    {
        UIManager uiManager = Level.TheLevel.UIManager;
        UITuningValues uiTuningValues = Level.TheLevel.UITuningValues;

        m_unitPowerButtons = new UnitPowerButton[SlotCount];
        m_buttonShadows = new ButtonShadow[SlotCount];

        // Rolls the shelf and shadow models 180 degrees about Z for the right-hand side, mirroring
        // them.
        float flipY = side == Side.Left ? 0 : 180;

        if (m_level.Multiplayer)
        {
            m_shelfBackground = new UILabel(0.0f,
                                            15f,
                                            89f,
                                            ManagedTextureID.multiplayer_actionBar,
                                            uiManager)
                                {
                                    Origin = side == Side.Left ? OriginType.BottomLeft : OriginType.BottomRight,
                                    UIGroupMask = 1,
                                    Enabled = true
                                };
            // Stretches the strip across the full UI width while keeping the texture's height.
            m_shelfBackground.SetSize(uiManager.UIWidth, m_shelfBackground.Height);
        }
        else
        {
            m_shelfBackgroundModel = UnityEngine.Object.Instantiate(uiTuningValues.UnitsBarShelfBackground) as Transform;
            m_shelfBackgroundModel.parent = uiManager.UIGroup.transform;

            // With the UI centred on the origin, -0.5 * UIHeight is the bottom edge. For example,
            // UIHeight 768 gives -384 + 14 - 17 = -387, or -383.5 in letterbox mode.
            float y = -0.5f * uiManager.UIHeight + m_singlePlayerButtonY + ShelfButtonsOffsetY;
            if (LevelBase.LetterBoxMode)
            {
                y = -0.5f * uiManager.UIHeight + 0.5f;
                m_singlePlayerButtonY += 5;
                m_singlePlayerButtonSelectedY += 5;
            }

            // Screen pixel where the scaled shelf must start to be centred. For example, a width
            // of 1024 with UIScale 1 and a model width of 10 gives (1024 - 630) * 0.5 = 197.
            float uiStart = (Screen.width - uiManager.UIScale * ShelfModelScale * m_shelfBackgroundModel.renderer.bounds.size.x) * 0.5f;
            Vector2 uiScreenPosition =
                uiManager.ScreenToUI(OriginType.BottomLeft, new Vector2(uiStart, 0.0f));
            // Rounded so that every slot X computed from it lands on a whole UI unit.
            m_shelfX = Mathf.RoundToInt(uiScreenPosition.x);

            // Negative half of the scaled model width, so the mesh is centred on the UI origin.
            m_shelfBackground = new UILabelMesh(-ShelfModelScale * m_shelfBackgroundModel.renderer.bounds.size.x * 0.5f,
                                    y,
                                    72.0f,
                                    ShelfModelScale,
                                    uiManager,
                                    m_shelfBackgroundModel,
                                    Quaternion.Euler(0.0f, 180, flipY))
                                {
                                    UIGroupMask = 1,
                                    Enabled = true
                                };
        }

        // Each slot gets its own up and down shadow models, so both tuning arrays need at least
        // SlotCount entries.
        for (int i = 0; i < SlotCount; ++i)
        {
            Transform shadowModel = UnityEngine.Object.Instantiate(uiTuningValues.UnitsBarShelfShadowsUp[i]) as Transform;
            shadowModel.parent = uiManager.UIGroup.transform;
            UILabelShadowMesh spriteShadow = new UILabelShadowMesh(m_shelfBackground.X,
                                                                   m_shelfBackground.Y,
                                                                   71.0f,
                                                                   ShelfModelScale,
                                                                   uiManager,
                                                                   shadowModel,
                                                                   Quaternion.Euler(0.0f, 180, flipY))
                                {
                                    UIGroupMask = 1
                                };

            Transform shadowModel2 = UnityEngine.Object.Instantiate(uiTuningValues.UnitsBarShelfShadowsDown[i]) as Transform;
            shadowModel2.parent = uiManager.UIGroup.transform;
            UILabelShadowMesh spriteShadow2 = new UILabelShadowMesh(m_shelfBackground.X,
                                                                    m_shelfBackground.Y,
                                                                    71.0f,
                                                                    ShelfModelScale,
                                                                    uiManager,
                                                                    shadowModel2,
                                                                    Quaternion.Euler(0.0f, 180, flipY))
                                {
                                    UIGroupMask = 1
                                };

            m_buttonShadows[i] = new ButtonShadow(spriteShadow, spriteShadow2);
            // Single-player shadows start in the state chosen by true; multiplayer shadows start
            // in the other state.
            m_buttonShadows[i].SetState(!m_level.Multiplayer, selected: false);

            UnitPowerButton button = 
                new UnitPowerButton(0.0f,
                                    0,
                                    70.0f,
                                    ManagedTextureID.ArcherAction,
                                    uiManager,
                                    allowTooltip: true,
                                    uiGroupMask: uiGroupMask,
                                    buttonShadow: m_buttonShadows[i],
                                    side: side)
                                {
                                    Origin = side == Side.Left ? OriginType.BottomLeft : OriginType.TopRight,
                                    StarInLeftCorner = false,
                                    InputEventsFallThrough = true,
                                    UseCustomHitBox = true
                                };

            // Extends the hit area 20 units past the button's lower edge, so the height grows by
            // 20 while the width stays the same.
            button.CustomHitBox = new Rect(0.0f, -20.0f, button.Width, button.Height + 20.0f);
            // Every slot shares the same click handler, which only cancels unfinished production
            // in single player.
            button.OnClicked += OnCancelButtonClicked;

            m_unitPowerButtons[i] = button;
            // SortSlotPlacements later overwrites m_buttons by slot index, so these entries are
            // expected at indexes matching the array.
            m_buttons.Add(button);
        }

        // Only X and shadows are set here; Y is assigned every frame by UpdatePowerButtonPosition.
        PositionButtons();
    }

    /// <summary>
    /// Acts only on a real change. Enabling clears the selection, and in multiplayer the background
    /// stays visible even while the bar is disabled.
    /// </summary>
    public override bool Enabled
    {
        set
        {
            if (Enabled != value)
            {
                base.Enabled = value;
                if (Enabled)
                {
                    m_selectedButton = null;
                }

                m_shelfBackground.Enabled = Level.TheLevel.Multiplayer || value;

                if (Level.TheLevel.Multiplayer)
                {
                    Level.TheLevel.ShowMultiplayerPauseButtons(Side, value);
                }
            }
        }
    }

    public override ClickedResult Clicked(Vector2 screenPosition)
    {
        return ClickedResult.None;
    }

    public override void FrameStepUpdate(float deltaGameTime, float deltaRealTime)
    {
        if (!Enabled)
        {
            return;
        }

        foreach(UnitPowerButton button in m_unitPowerButtons)
        {
            // In multiplayer, empty slots stay enabled to show the blank texture; in single player
            // they are hidden.
            button.Enabled = (m_level.Multiplayer || !button.Empty);
            if (!button.Enabled)
            {
                continue;
            }

            // The cross marks unfinished single-player items, the same ones OnCancelButtonClicked
            // will cancel.
            button.ShowCross = (!m_level.Multiplayer && !button.Empty && button.FractionComplete < 1.0f);

            // Placeable is reset to true each frame, then revoked by the type-specific checks
            // below.
            button.Placeable = true;

            if (Unit.IsBattleUnit(button.UnitType))
            {
                // A battle unit cannot be placed once command power is used up, unless it has the
                // NoCommand skill.
                if (m_level.PlayerCommandPowerRemaining <= 0 && !BattleUnit.HasSkill(button.UnitType, SkillType.NoCommand))
                {
                    button.Placeable = false;
                }
            }
            else if (Unit.IsBuildingUnit(button.UnitType))
            {
                if (!m_level.BuildingIsPlaceable(button.UnitType, Side))
                {
                    button.Placeable = false;
                }
            }

            button.StarCount = (button.UnitType != UnitType.None && Unit.IsEliteBattleUnit(button.UnitType)) ? 1 : 0;
            // For example, a finished battle unit (1.0) with no command power left is not
            // placeable, so it is inactive; a frozen slot is never active.
            button.Active = ((button.FractionComplete < 1.0f || button.Placeable) && !button.Frozen);

            if (m_level.Multiplayer)
            {
                UpdateMultiplayerPowerButtonTexture(button);
            }
            else
            {
                // Unit slots take their unit's action texture; slots without a unit use the
                // power's texture.
                button.BackgroundTextureID = (button.UnitType == UnitType.None) ? TextureIDPicker.PowerAction(button.PowerType) : TextureIDPicker.UnitAction(button.UnitType);
            }

            // Runs after the texture update, so in multiplayer UpdateMultiplayerPowerButtonTexture
            // has already resized the button.
            UpdatePowerButtonPosition(button);
        }
    }

    /// <summary>
    /// These slot-edge helpers index the current sorted order and return UI coordinates, with
    /// Position at the bottom-left and Y increasing upward.
    /// </summary>
    public Vector2 GetSlotTopCentre(int slotIndex)
    {
        UnitPowerButton button = m_unitPowerButtons[slotIndex];
        return button.Position + new Vector2(0.5f * button.Width, button.Height);
    }

    public Vector2 GetSlotRightCentre(int slotIndex)
    {
        UnitPowerButton button = m_unitPowerButtons[slotIndex];
        return button.Position + new Vector2(button.Width, button.Height * 0.5f);
    }

    public Vector2 GetSlotLeftCentre(int slotIndex)
    {
        UnitPowerButton button = m_unitPowerButtons[slotIndex];
        return button.Position + new Vector2(0.0f, button.Height * 0.5f);
    }

    /// <summary>
    /// With finishedOnly set, slots still in production do not count as a match.
    /// </summary>
    public bool ContainsUnitType(UnitType unitType, bool finishedOnly)
    {
        foreach (UnitPowerButton button in m_unitPowerButtons)
        {
            if (button.UnitType == unitType)
            {
                if (!finishedOnly || button.FractionComplete >= 1.0f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Full means no slot reports Empty.
    /// </summary>
    public bool IsFull()
    {
        return GetFirstEmptySlotIndex() < 0;
    }

    public void Clear()
    {
        foreach (UnitPowerButton button in m_unitPowerButtons)
        {
            button.Clear();
        }
    }

    /// <summary>
    /// Moves filled slots to the front without changing their order. For example, [E, A, E, B]
    /// becomes [A, E, E, B] and then [A, B, E, E]. Shadows are not swapped because PositionButtons
    /// reassigns them by index.
    /// </summary>
    public void Compact()
    {
        for (int i = 0; i < m_unitPowerButtons.Length - 1; ++i)
        {
            if (m_unitPowerButtons[i].Empty)
            {
                int j;
                for (j = i + 1; j < m_unitPowerButtons.Length && m_unitPowerButtons[j].Empty; ++j) {}

                if (j >= m_unitPowerButtons.Length)
                {
                    break; // No longer any filled buttons to swap
                }

                SwapSlots(i, j);
            }
        }

        PositionButtons();
    }

    public UnitPowerButton AddPower(PowerType powerType, float fractionComplete)
    {
        return AddPower(powerType, fractionComplete, false, -1.0f);
    }

    /// <summary>
    /// Returns null for PowerType.None or when every slot is filled; otherwise returns the filled
    /// slot, whose index may change after sorting.
    /// </summary>
    public UnitPowerButton AddPower(PowerType powerType, float fractionComplete, bool autoBuild, float autoBuildProductionTime)
    {
        if (powerType == PowerType.None)
        {
            return null;
        }

        UnitPowerButton slot = GetFirstEmptySlot();
        if (slot != null)
        {
            slot.MakePowerButton(powerType, fractionComplete, true, autoBuild, autoBuildProductionTime);
            SortSlotPlacements();

            return slot;
        }

        return null;
    }

    public UnitPowerButton AddUnit(UnitType unitType, UnitCost buildCost)
    {
        // Defaults to a finished, full-health unit with no auto-build.
        return AddUnit(unitType, 1.0f, 1.0f, buildCost, false, -1.0f);
    }

    public UnitPowerButton AddUnit(UnitType unitType,
                                   float fractionComplete,
                                   float healthAmount,
                                   UnitCost buildCost,
                                   bool autoBuild,
                                   float autoBuildProductionTime = -1.0f)
    {
        if (unitType == UnitType.None)
        {
            return null;
        }

        UnitPowerButton slot = GetFirstEmptySlot();
        if (slot != null)
        {
            // Returns the same button object, which SortSlotPlacements may move to another index.
            slot.MakeUnitButton(unitType, buildCost, false, fractionComplete, healthAmount, true, autoBuild, autoBuildProductionTime);
            SortSlotPlacements();

            return slot;
        }

        return null;
    }

    public bool IsSlotSelected(int slotIndex)
    {
        return m_selectedButton == m_unitPowerButtons[slotIndex];
    }

    public bool IsSlotSelected(UnitPowerButton slotButton)
    {
        return m_selectedButton == slotButton;
    }

    /// <summary>
    /// FrameStepUpdate rewrites Placeable every frame while the bar is enabled, so this holds only
    /// until the next update.
    /// </summary>
    public void EnableSlot(int slotIndex, bool enable)
    {
        m_unitPowerButtons[slotIndex].Placeable = enable;
    }

    /// <summary>
    /// Returns the first slot in array order whose area contains the point, or null.
    /// </summary>
    public UnitPowerButton GetSlot(Vector2 screenPosition)
    {
        foreach (UnitPowerButton button in m_unitPowerButtons)
        {
            if (button.Contains(screenPosition))
            {
                return button;
            }
        }

        return null;
    }

    /// <summary>
    /// Among unfinished, non-auto, uncontributed unit slots of the filtered types, picks the oldest
    /// by AddedAt, with ties kept by array order. Slots whose unit has SlowProd are chosen only
    /// when no other match exists.
    /// </summary>
    public UnitPowerButton GetFirstPendingUnitBuild(IEnumerable<UnitType> filterTypes)
    {
        UnitPowerButton buildButton = null, slowBuildButton = null;
        foreach (UnitPowerButton button in m_unitPowerButtons)
        {
            if (button != null && button.FractionComplete < 1.0f && button.BuildContributor == null && !button.AutoBuild &&
                button.UnitType != UnitType.None && filterTypes.Contains(button.UnitType))
            {
                bool slow = Unit.IsBattleUnit(button.UnitType) && BattleUnit.HasSkill(button.UnitType, SkillType.SlowProd);
                if (slow)
                {
                    if (slowBuildButton == null || slowBuildButton.AddedAt > button.AddedAt)
                    {
                        slowBuildButton = button;
                    }
                }
                else if (buildButton == null || buildButton.AddedAt > button.AddedAt)
                {
                    buildButton = button;
                }
            }
        }

        return buildButton ?? slowBuildButton;
    }

    /// <summary>
    /// Returns the first match in array order rather than the oldest by AddedAt.
    /// </summary>
    public UnitPowerButton GetFirstPendingPowerBuild()
    {
        foreach (UnitPowerButton button in m_unitPowerButtons)
        {
            if (button != null && button.FractionComplete < 1.0f && button.BuildContributor == null && !button.AutoBuild &&
                button.PowerType != PowerType.None)
            {
                return button;
            }
        }

        return null;
    }

    /// <summary>
    /// Only auto-build slots advance here, at their own production time and without the SlowProd
    /// skill.
    /// </summary>
    public void TimeStepUpdate(float deltaTime)
    {
        foreach (UnitPowerButton button in m_unitPowerButtons)
        {
            if ((button.UnitType != UnitType.None || button.PowerType != PowerType.None)
                && button.FractionComplete < 1.0f && button.AutoBuild)
            {
                button.UpdateFractionComplete(deltaTime, button.AutoBuildProductionTime, allowSlowProdSkill: false);
            }
        }
    }

    /// <summary>
    /// The index does not advance after a cancel, so slot i is checked again. The loop only moves
    /// on once slot i holds something other than an unfinished power.
    /// </summary>
    public void RemoveUnfinishedPowers()
    {
        for (int i = 0; i < m_unitPowerButtons.Length; )
        {
            UnitPowerButton button = m_unitPowerButtons[i];

            if (button.PowerType != PowerType.None && button.FractionComplete < 1.0f)
            {
                m_level.CancelUnitsBarProduction(button);
            }
            else
            {
                ++i;
            }
        }
    }

    /// <summary>
    /// Multiplayer spacing is 120; single-player shelf spacing is 118.
    /// </summary>
    private static int SlotWidth
    {
        get { return Level.TheLevel.Multiplayer ? 120 : 118; }
    }

    /// <summary>
    /// In multiplayer, clicks do nothing here. Any build contributor is cancelled before the level
    /// cancels the bar entry.
    /// </summary>
    private void OnCancelButtonClicked(UIElement element, Vector2 position)
    {
        if (!m_level.Multiplayer)
        {
            foreach (UnitPowerButton button in m_unitPowerButtons)
            {
                if (button == element)
                {
                    if (button.FractionComplete < 1.0f)
                    {
                        m_level.PlayUISound(Level.SoundTuningValues2D.CancelProductionSound,
                                            Level.SoundTuningValues2D.CancelProductionSoundVolume);

                        if (button.BuildContributor != null)
                        {
                            button.BuildContributor.CancelProduction();
                        }

                        m_level.CancelUnitsBarProduction(button);
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sort order: filled before empty, units before powers, units by enum value, powers oldest
    /// first, then higher FractionComplete first, then earlier AddedAt. For example, two archers at
    /// 0.5 and 1.0 put the finished one first.
    /// </summary>
    private static int SlotComparison(UnitPowerButton slot1, UnitPowerButton slot2)
    {
        if (!slot1.Empty && slot2.Empty)
        {
            return -1;
        }
        if (slot1.Empty && !slot2.Empty)
        {
            return 1;
        }
        if (slot1.UnitType != UnitType.None && slot2.PowerType != PowerType.None)
        {
            return -1;
        }
        if (slot1.PowerType != PowerType.None && slot2.UnitType != UnitType.None)
        {
            return 1;
        }
        if (slot1.UnitType != UnitType.None && slot2.UnitType != UnitType.None && slot1.UnitType != slot2.UnitType)
        {
            // The difference of enum values gives the sign, so lower unit types sort first.
            return slot1.UnitType - slot2.UnitType;
        }
        if (slot1.PowerType != PowerType.None && slot2.PowerType != PowerType.None)
        {
            return slot1.AddedAt < slot2.AddedAt ? -1 : 1;
        }
        if (slot1.FractionComplete > slot2.FractionComplete)
        {
            return -1;
        }
        if (slot2.FractionComplete > slot1.FractionComplete)
        {
            return 1;
        }
        if (slot1.AddedAt > slot2.AddedAt)
        {
            return 1;
        }
        if (slot1.AddedAt < slot2.AddedAt)
        {
            return -1;
        }

        return 0;
    }

    private void SwapSlots(int index1, int index2)
    {
        UnitPowerButton temp = m_unitPowerButtons[index1];
        m_unitPowerButtons[index1] = m_unitPowerButtons[index2];
        m_unitPowerButtons[index2] = temp;
    }

    /// <summary>
    /// Multiplayer skips sorting, so items stay in the slot where they were added.
    /// </summary>
    private void SortSlotPlacements()
    {
        if (!m_level.Multiplayer)
        {
            Array.Sort(m_unitPowerButtons, SlotComparison);
            PositionButtons();

            for (int i = 0; i < m_unitPowerButtons.Length; ++i)
            {
                // Keeps the base class's button list in the same order as the sorted slots.
                m_buttons[i] = m_unitPowerButtons[i];
            }
        }
    }

    private UnitPowerButton GetFirstEmptySlot()
    {
        int slotIndex = GetFirstEmptySlotIndex();
        if (slotIndex >= 0)
        {
            return m_unitPowerButtons[slotIndex];
        }

        return null;
    }

    private int GetFirstEmptySlotIndex()
    {
        for (int i = 0; i < m_unitPowerButtons.Length; ++i)
        {
            if (m_unitPowerButtons[i].Empty)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// In multiplayer, six slots are laid out as two groups of three, each centred in one half. For
    /// example, with UIWidth 1280, X = (640 - 360) * 0.5 = 140, giving 140, 260, 380, then 780,
    /// 900, 1020.
    /// </summary>
    private void PositionButtons()
    {
        if (Level.TheLevel.Multiplayer)
        {
            float x = (Level.TheLevel.UIManager.UIWidth * 0.5f - SlotWidth * 3) * 0.5f;
            for (int i = 0; i < 3; ++i)
            {
                m_unitPowerButtons[i].X = x;
                // Shadows are assigned by index, so each shadow follows a position rather than the
                // item in it.
                m_unitPowerButtons[i].Shadow = m_buttonShadows[i];
                x += SlotWidth;
            }

            x = (Level.TheLevel.UIManager.UIWidth * 0.5f - SlotWidth * 3) * 0.5f + Level.TheLevel.UIManager.UIWidth * 0.5f;
            for (int i = 0; i < 3; ++i)
            {
                m_unitPowerButtons[i + 3].X = x;
                m_unitPowerButtons[i + 3].Shadow = m_buttonShadows[i + 3];
                x += SlotWidth;
            }
        }
        else
        {
            for (int i = 0; i < m_unitPowerButtons.Length; ++i)
            {
                // For example, with m_shelfX at 100, the slots sit at 123, 241, 359 and so on.
                m_unitPowerButtons[i].X = m_shelfX + ShelfButtonsOffsetX + i * SlotWidth;
                m_unitPowerButtons[i].Shadow = m_buttonShadows[i];
            }
        }
    }

    private void UpdatePowerButtonPosition(UnitPowerButton button)
    {
        if (button.UnitType == UnitType.None && button.PowerType == PowerType.None)
        {
            // Adjust the blank action button to center in the slot
            float textureHeight = Level.TheLevel.UIManager.GetTextureHeight(ManagedTextureID.multiplayer_blankAction);
            float textureWidth = Level.TheLevel.UIManager.GetTextureWidth(ManagedTextureID.ArcherAction);
            // For example, an action texture 128 wide and a blank texture 64 high give Y = (128 -
            // 64) * 0.25 = 16.
            button.Y = (textureWidth - textureHeight) * 0.25f;
        }
        else
        {
            int normalY = m_level.Multiplayer ? MultiPlayerButtonY : m_singlePlayerButtonY;
            int selectedY = m_level.Multiplayer ? MultiPlayerButtonSelectedY : m_singlePlayerButtonSelectedY;
            // Only the selected slot uses the raised height.
            button.Y = button == m_selectedButton ? selectedY : normalY;
        }
    }

    /// <summary>
    /// Also resizes the button to its texture every frame. Blank slots drop the progress background
    /// that filled slots show.
    /// </summary>
    private static void UpdateMultiplayerPowerButtonTexture(UnitPowerButton button)
    {
        if (button.UnitType == UnitType.None && button.PowerType == PowerType.None)
        {
            float width = Level.TheLevel.UIManager.GetTextureWidth(ManagedTextureID.multiplayer_blankAction);
            float height = Level.TheLevel.UIManager.GetTextureHeight(ManagedTextureID.multiplayer_blankAction);

            button.BackgroundTextureID = ManagedTextureID.multiplayer_blankAction;
            button.SetSize(width, height);
            button.ShowProgressBackground = false;
        }
        else
        {
            button.BackgroundTextureID = (button.UnitType == UnitType.None) ? TextureIDPicker.PowerAction(button.PowerType) : TextureIDPicker.UnitAction(button.UnitType);
            float width = Level.TheLevel.UIManager.GetTextureWidth(button.BackgroundTextureID);
            float height = Level.TheLevel.UIManager.GetTextureHeight(button.BackgroundTextureID);
            button.SetSize(width, height);
            button.ShowProgressBackground = true;
        }
    }

    /// <summary>
    /// Writes an empty marker block before the base state, matching what LoadState consumes.
    /// </summary>
    public override void SaveState(StreamWriter writer)
    {
        writer.WriteLine("unitsmenubar start");
        writer.WriteLine("unitsmenubar end");
        base.SaveState(writer);
    }

    /// <summary>
    /// Reads the start marker, then one word line; every word goes to the default case, so exactly
    /// the end marker is consumed before the base state.
    /// </summary>
    public override void LoadState(TextReader reader)
    {
        string line = reader.ReadLine();
        bool done = false;
        while (!done)
        {
            string[] words = reader.ReadWords(' ');
            switch (words[0])
            {
                default:
                    done = true;
                    break;
            }
        }

        base.LoadState(reader);
    }
}
