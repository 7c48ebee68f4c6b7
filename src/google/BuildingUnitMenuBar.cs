/*
 * Runs the left-side production bar for a selected building: a pack-up button followed by a fixed
 * array of build buttons. The buttons sit over one black background when the bar is horizontal, or
 * over top, middle and bottom strips when it is vertical. Each frame, UpdateButtons fills the
 * slots with the building's unit types, or with its powers when it makes no units, and sets costs,
 * stars and Active state. EnableAndSetButtonPositions then lays the bar out again. Clicked
 * hit-tests the front element and either starts pack-up, starts unit or power production, or posts
 * an info-bar message explaining the refusal.
 */
using System;
using UnityEngine;

public class BuildingUnitMenuBar : MenuBar
{
    /// <summary>
    /// Padding in UI units between the horizontal background's edge and the outermost button.
    /// </summary>
    const int SmallUnitsBarX = 2;
    const int SmallUnitsBarButtonsMargin = 4;
    const int SlotWidth = 122;

    readonly UnitsMenuBar m_unitsBar;
    readonly UIButton m_packButton;
    readonly UILabel m_buildButtonsBackground;
    readonly UILabel m_buildButtonsBackgroundTop;
    readonly UILabel m_buildButtonsBackgroundBottom;
    readonly UILabel m_buildButtonsBackgroundMiddle;

    /// <summary>
    /// Number of build slots shown: the unit-type count, or the power count when the building makes
    /// no units. Written by EnableAndSetButtonPositions; read by GetMenuBarSlotBottomCentre, and by
    /// UpdateButtons through each button's Enabled flag.
    /// </summary>
    int m_numSlotsForBuildingType;
    /// <summary>
    /// Slot i shows unit type i, and power slots follow the unit types. The array length is fixed
    /// while the used count varies.
    /// </summary>
    readonly UnitPowerButton[] m_buildButtons = new UnitPowerButton[SlotCount];

    public BuildingUnitMenuBar(Level level, UnitsMenuBar unitsBar, uint uiGroupMask)
        : base(level, uiGroupMask, Side.Left)
    {
        m_unitsBar = unitsBar;
        // Added to m_buttons before the build buttons. It accepts inactive clicks so that Clicked
        // can respond when packing is refused.
        m_packButton = new UIButton(0f, 0f, 62f, ManagedTextureID.Pack, m_level.UIManager)
        {
            Tooltip = new AspectsStyleUITooltip("Packup"),
            UIGroupMask = uiGroupMask,
            AllowClickingWhenInActive = true,
            InputEventsFallThrough = true
        };
        m_buttons.Add(m_packButton);

        if (Level.HorizontalBuildingUnitMenuBar)
        {
            m_buildButtonsBackground = new UILabel(0f, 0f, 63f, ManagedTextureID.Black, m_level.UIManager) { UIGroupMask = uiGroupMask };
        }
        else
        {
            m_buildButtonsBackgroundTop = new UILabel(0f, 0f, 63f, ManagedTextureID.shopBar_topbottom, m_level.UIManager) { UIGroupMask = uiGroupMask };
            m_buildButtonsBackgroundBottom = new UILabel(0f, 0f, 63f, ManagedTextureID.shopBar_topbottom, m_level.UIManager) { UIGroupMask = uiGroupMask };
            m_buildButtonsBackgroundMiddle = new UILabel(0f, 0f, 63f, ManagedTextureID.shopBar_middle, m_level.UIManager) { UIGroupMask = uiGroupMask };
        }

        // Content and position are filled in later by UpdateButtons and
        // EnableAndSetButtonPositions.
        for (int slot = 0; slot < m_buildButtons.Length; slot++)
        {
            m_buildButtons[slot] = new UnitPowerButton(0.0f, 9.0f, 61.0f, ManagedTextureID.blankCost, m_level.UIManager, true, uiGroupMask, Side.Left)
            { StarInLeftCorner = true, HandlesInputEvents = true, InputEventsFallThrough = true };
            m_buttons.Add(m_buildButtons[slot]);
        }

        // Only the buttons shrink to 75%. The horizontal background is sized from their measured
        // width at layout time.
        if (Level.HorizontalBuildingUnitMenuBar)
        {
            foreach (UIButton button in m_buttons)
            {
                button.SetNewSize(0.75f);
            }
        }
    }

    public override bool Enabled
    {
        set
        {
            // Enabling refreshes slot content before the layout runs. Disabling hides the pack
            // button, the backgrounds and every build button.
            if (value)
            {
                UpdateButtons();
            }

            EnableAndSetButtonPositions(value);

            base.Enabled = value;
        }
    }

    /// <summary>
    /// Rebuilds every slot and the layout each frame, so the content keeps up with costs, resources
    /// and the units bar.
    /// </summary>
    public override void FrameStepUpdate(float deltaGameTime, float deltaRealTime)
    {
        UpdateButtons();
    }

    void UpdateButtons()
    {
        // Assumes Unit is a BuildingUnit. Which slots get refreshed depends on the Enabled flags
        // from the previous layout, and the layout is redone at the end.
        BuildingUnit buildingUnit = Unit as BuildingUnit;
        UnitType[] producableUnitTypes = buildingUnit.CurrentlyProduceableUnits;
        UnitType[] allPossibleUnitTypes = buildingUnit.AllUnitsProducedByBuildingType;

        PowerType[] producablePowerTypes = buildingUnit.CurrentlyProduceablePowers;
        PowerType[] allPossiblePowerTypes = buildingUnit.AllPowersProducedByBuildingType;

        for (int slot = 0; slot < m_buildButtons.Length; slot++)
        {
            UnitPowerButton button = m_buildButtons[slot];
            if (!button.Enabled)
            {
                continue;
            }
            UnitType[] availableToPlayerUnitTypes = Level.GamePlaySetup.UnitsAvailableToPlayer;
            UnitType[] availableToPlayerBuildingTypes = Level.GamePlaySetup.BuildingsAvailableToPlayer;

            if (slot < allPossibleUnitTypes.Length)
            {
                // A unit slot is filled only if the type is in the player's unit or building list;
                // otherwise the slot is blanked.
                if (availableToPlayerUnitTypes.Contains(allPossibleUnitTypes[slot]) || availableToPlayerBuildingTypes.Contains(allPossibleUnitTypes[slot]))
                {
                    // unit
                    UnitCost buildCost = BuildingUnit.GetBuildCost(allPossibleUnitTypes[slot]);
                    button.MakeUnitButton(allPossibleUnitTypes[slot], buildCost, true, 1);
                    button.BackgroundTextureID = TextureIDPicker.UnitCostIcon(allPossibleUnitTypes[slot]);
                    var unitType = button.UnitType;
                    int starCount = m_level.RemainingEliteUpgrades(unitType);
                    button.StarCount = starCount;
                    button.StarInLeftCorner = Side == Side.Left;
                    
                    // Active only if the building can produce the unit now and is not orphaned,
                    // and the level allows another one. Its production must also be able to
                    // finish, the player must afford it and the units bar must have room. An
                    // inactive slot still takes clicks, so Clicked can name the reason.
                    button.Active = producableUnitTypes.Contains(allPossibleUnitTypes[slot]) &&
                        !buildingUnit.IsOrphaned && m_level.CanProduceUnit(allPossibleUnitTypes[slot], Side.Left) &&
                        m_level.UnitProductionCanBeCompleted(allPossibleUnitTypes[slot]) && m_level.CanPlayerAfford(buildCost) &&
                        !m_unitsBar.IsFull();
                }
                else
                {
                    EmptyButton(button);
                }
            }
            else if (slot < allPossibleUnitTypes.Length + allPossiblePowerTypes.Length)
            {
                // power
                int powerIndex = slot - allPossibleUnitTypes.Length;
                // Powers follow the unit types, so with two unit types, slot 3 reads power index
                // 1. A producible power is swapped for the level's best version before it is
                // shown.
                var powerType = allPossiblePowerTypes[powerIndex];
                if (producablePowerTypes.Contains(powerType))
                {
                    powerType = m_level.GetBestPowerType(powerType);
                    button.MakePowerButton(powerType, 1.0f);
                    button.BackgroundTextureID = TextureIDPicker.PowerCost(powerType);
                    // A power only needs room on the units bar; no cost is checked here.
                    button.Active = !m_unitsBar.IsFull();
                    button.StarCount = 0;
                }
                else
                {
                    EmptyButton(button);
                }
            }
        }

        m_packButton.Enabled = buildingUnit.CanBePackedEver;
        m_packButton.Active = buildingUnit.CanBePackedNow && !m_unitsBar.IsFull();

        EnableAndSetButtonPositions(true);
    }

    static void EmptyButton(UnitPowerButton button)
    {
        // Clicked recognises a blank slot by its blankCost background and ignores it.
        button.Clear();
        button.BackgroundTextureID = ManagedTextureID.blankCost;
        button.StarCount = 0;
        button.Active = true;
    }

    public override ClickedResult Clicked(Vector2 screenPosition)
    {
        // Only a successful pack-up returns Close; every other path, including started production,
        // returns None.
        UIElement element = GetFrontUIElement(screenPosition);
        if (element is UIButton)
        {
            UIButton button = element as UIButton;
            BuildingUnit buildingUnit = Unit as BuildingUnit;

            if (button.Enabled)
            {
                // Clickable is an extra gate that only the pack button goes through.
                if (button == m_packButton && button.Clickable)
                {
                    if (m_unitsBar.IsFull())
                    {
                        m_level.SetInfoBarMessage(Side.Left, LocalizedStringID.UnitsBarFull);
                    }
                    else if (!buildingUnit.CanBePackedNow)
                    {
                        // When packing is blocked for a reason other than being attacked, the
                        // click is ignored without a message.
                        if (buildingUnit.IsTarget)
                        {
                            m_level.SetInfoBarMessage(Side.Left, LocalizedStringID.NoPackAttack);
                        }
                    }
                    else
                    {
                        m_level.PlayUISound(Level.SoundTuningValues2D.PackupButtonSound, Level.SoundTuningValues2D.PackupButtonSoundVolume);
                        buildingUnit.StartPackUp();
                        return ClickedResult.Close;
                    }
                }
                else
                {
                    UnitType[] unitTypes = buildingUnit.AllUnitsProducedByBuildingType;
                    for (int i = 0; i < unitTypes.Length; i++)
                    {
                        // Unit slots are matched by index against the full unit-type list. Blank
                        // slots are skipped, and the loop stops at the slot that starts
                        // production.
                        if (m_buildButtons[i].Contains(screenPosition) && m_buildButtons[i].BackgroundTextureID != ManagedTextureID.blankCost)
                        {
                            var unitType = unitTypes[i];
                            UnitCost cost = BuildingUnit.GetBuildCost(unitType);
                            // For an inactive slot, the first failing check is reported, in this
                            // order: missing prerequisite unit, unique limit, cost, full units
                            // bar, orphaned building.
                            if (!m_buildButtons[i].Active && unitType != UnitType.None)
                            {
                                UnitType dependentUnitType = BattleField.GetProductionDependency(unitType);
                                bool isBuildingUnitType = Unit.IsBuildingUnit(unitType);
                                if (dependentUnitType != UnitType.None && !m_level.PlayerHasUnitOfType(dependentUnitType, isBuildingUnitType))
                                {
                                    m_level.SetInfoBarProductionDependencyMessage(Side.Left, dependentUnitType, !isBuildingUnitType);
                                }
                                else if (!m_level.CanProduceUnit(unitType, Side.Left))
                                {
                                    m_level.SetInfoBarMessage(Side.Left, LocalizedStringID.UnitIsUnique);
                                }
                                else if (!m_level.CanPlayerAfford(cost))
                                {
                                    m_level.AddInfoBarInsufficientResourcesMessage(Side.Left, cost);
                                }
                                else if (m_unitsBar.IsFull())
                                {
                                    m_level.SetInfoBarMessage(Side.Left, LocalizedStringID.UnitsBarFull);
                                }
                                else if (buildingUnit.IsOrphaned)
                                {
                                    m_level.SetInfoBarMessage(Side.Left, LocalizedStringID.NoBuildDisrupt);
                                }
                            }
                            else
                            {
                                // With testing features on, production starts without subtracting
                                // either resource amount.
                                if (!m_level.EnableTestingFeatures)
                                {
                                    m_level.TrySubtractResourceAmount(Side.Left, cost.ResourceType1, cost.ResourceAmount1);
                                    m_level.TrySubtractResourceAmount(Side.Left, cost.ResourceType2, cost.ResourceAmount2);
                                }
                                m_level.StartUnitProduction(unitType, 0.0f, cost, false, -1.0f);
                                break;
                            }
                        }
                    }

                    PowerType[] allPowerTypes = buildingUnit.AllPowersProducedByBuildingType;
                    PowerType[] currentPowerTypes = buildingUnit.CurrentlyProduceablePowers;
                    // Power slots sit after the unit slots. The hit slot ends the loop whether or
                    // not production starts, and nothing is charged here.
                    for (int i = unitTypes.Length; i < unitTypes.Length + allPowerTypes.Length; i++)
                    {
                        if (m_buildButtons[i].Contains(screenPosition))
                        {
                            var powerType = allPowerTypes[i - unitTypes.Length];
                            if (currentPowerTypes.Contains(powerType))
                            {
                                if (m_unitsBar.IsFull())
                                {
                                    m_level.SetInfoBarMessage(Side.Left, LocalizedStringID.UnitsBarFull);
                                }
                                else
                                {
                                    m_level.StartPowerProduction(powerType, 0.0f, false, -1.0f);
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }
        return ClickedResult.None;
    }

    public Vector2 GetMenuBarSlotRightCentre(int slotIndex)
    {
        UIButton slot = m_buildButtons[slotIndex];
        // Converts the slot's right-edge midpoint from its own origin space to bottom-left UI
        // space, so callers get one coordinate space however the slot is anchored.
        Vector2 screenPosition = slot.Position + new Vector2(slot.Width, 0.5f * slot.Height);

        UIManager uiManager = Level.TheLevel.UIManager;
        screenPosition = uiManager.UIToScreen(slot.Origin, screenPosition);
        screenPosition = uiManager.ScreenToUI(OriginType.BottomLeft, screenPosition);

        return screenPosition;
    }

    public Vector2 GetMenuBarSlotBottomCentre(int slotIndex)
    {
        // Indices past the shown slots return the pack button: with three slots, index 3 gives the
        // pack button. For top-anchored slots the code adds Height to reach the bottom edge;
        // otherwise it uses Position.y as it is.
        UIButton slot = slotIndex < m_numSlotsForBuildingType ? m_buildButtons[slotIndex] : m_packButton;
        Vector2 screenPosition = slot.Position + new Vector2(0.5f * slot.Width, slot.Origin == OriginType.TopLeft ||
                                                                                slot.Origin == OriginType.TopRight ? slot.Height : 0.0f);

        UIManager uiManager = Level.TheLevel.UIManager;
        screenPosition = uiManager.UIToScreen(slot.Origin, screenPosition);
        screenPosition = uiManager.ScreenToUI(OriginType.BottomLeft, screenPosition);

        return screenPosition;
    }

    void EnableAndSetButtonPositions(bool enable)
    {
        // Shows or hides every part of the bar. When showing, it recomputes positions from the
        // building's current unit and power counts.
        BuildingUnit buildingUnit = Unit as BuildingUnit;

        m_packButton.Enabled = buildingUnit.CanBePackedEver && enable;
        if (Level.HorizontalBuildingUnitMenuBar)
        {
            m_buildButtonsBackground.Enabled = enable;
        }
        else
        {
            m_buildButtonsBackgroundTop.Enabled = enable;
            m_buildButtonsBackgroundMiddle.Enabled = enable;
            m_buildButtonsBackgroundBottom.Enabled = enable;
        }

        int numPowers = buildingUnit.AllPowersProducedByBuildingType.Length;
        // A building that makes units shows only unit slots; a power-only building shows one slot
        // per power.
        m_numSlotsForBuildingType = buildingUnit.AllUnitsProducedByBuildingType.Length > 0 ?
            buildingUnit.AllUnitsProducedByBuildingType.Length : numPowers;

        for (int i = 0; i < m_buildButtons.Length; i++)
        {
            m_buildButtons[i].Enabled = (i < m_numSlotsForBuildingType) && enable;
        }


        if (enable)
        {
            // The pack button counts as one more slot when the building can ever be packed.
            int numButtons = m_numSlotsForBuildingType + (buildingUnit.CanBePackedEver ? 1 : 0);
            int buttonHeight = (int) m_packButton.Height;
            if (Level.HorizontalBuildingUnitMenuBar)
            {
                UIManager uiManager = m_level.UIManager;
                float buttonY = uiManager.UIHeight * 0.9f - buttonHeight;
                int buttonWidth = Mathf.RoundToInt(m_packButton.Width);
                // Buttons are spaced 2 apart. Example: UIWidth 1024 and four buttons 46 wide give
                // a width of 190 and centreBarX 417. The background then starts at 414 and is 196
                // wide, one unit beyond the 2-unit padding on each side.
                int buttonsWidth = numButtons * buttonWidth + (numButtons - 1) * 2;
                var centreBarX =
                    Mathf.RoundToInt(0.5f * (m_level.UIManager.UIWidth - buttonsWidth));

                m_buildButtonsBackground.X = centreBarX - SmallUnitsBarX - 1;
                m_buildButtonsBackground.Width = buttonsWidth + SmallUnitsBarX * 2 + 2;
                m_buildButtonsBackground.Y = buttonY - 1f;
                m_buildButtonsBackground.Height = buttonHeight + 2;

                float buttonX = centreBarX;
                // Power-less buildings fill right to left. With three slots plus pack and
                // centreBarX 417, the start moves to 369, and build buttons 3, 2, 1 and 0 land at
                // 369, 417, 465 and 513. The pack button takes the next position, 561. Build
                // button 3 lies past the shown slots and is disabled.
                if (numPowers == 0)
                {
                    if(buildingUnit.CanBePackedEver)
                    {
                        buttonX = buttonX - (buttonWidth + 2);
                    }
                    // Right to left - to preserve layering of buttons next to each other on the bar.
                    for (int button = 0; button < numButtons; button++)
                    {
                        m_buildButtons[numButtons - 1 - button].X = buttonX;
                        m_buildButtons[numButtons - 1 - button].Y = buttonY;
                        buttonX += buttonWidth + 2;
                    }
                    // If production bar can be packed then Pack button is placed at the end of the bar.
                    if(buildingUnit.CanBePackedEver)
                    {
                        m_packButton.X = buttonX;
                        m_packButton.Y = buttonY;
                    }
                }
                else
                {
                    for (int button = 0; button < numButtons; button++)
                    {
                        m_buildButtons[button].X = buttonX;
                        m_buildButtons[button].Y = buttonY;
                        buttonX += buttonWidth + 2;
                    }
                }
            }
            else
            {
                // Vertical bar layout
                // From top of the menu bar sprites after accounting for mobile bezel
                const float buttonOffset = 35.0f;
                // Example: UIHeight 768 and three 62-high buttons give a 190-high block. buttonY
                // is then 35 + 479 = 514: the top edge of a vertically centred block, raised by
                // 35.
                int buttonsHeight = numButtons * buttonHeight + (numButtons - 1) * 2;
                int buttonY = (int) (buttonOffset + 0.5f * (m_level.UIManager.UIHeight + buttonsHeight));

                // The top cap sits just below buttonY, and the middle and bottom strips stack
                // downward beneath it. The middle strip is 4 taller than the button block.
                m_buildButtonsBackgroundTop.Y = buttonY - m_buildButtonsBackgroundTop.Height;
                m_buildButtonsBackgroundMiddle.Height = buttonsHeight + 4;
                m_buildButtonsBackgroundMiddle.Y = m_buildButtonsBackgroundTop.Y - m_buildButtonsBackgroundMiddle.Height;
                m_buildButtonsBackgroundBottom.Y = m_buildButtonsBackgroundMiddle.Y - m_buildButtonsBackgroundBottom.Height;

                // The first button sits one step plus the top cap's height below buttonY, and each
                // further button one step lower.
                buttonY -= buttonHeight + 2 + (int) m_buildButtonsBackgroundTop.Height;
                for (int button = 0; button < numButtons; button++)
                {
                    m_buildButtons[button].Y = buttonY;
                    buttonY -= buttonHeight + 2;
                }

                if (buildingUnit.CanBePackedEver)
                {
                    // Undoing the last loop step puts the pack button at the final slot position,
                    // the one the loop gave to build button m_numSlotsForBuildingType.
                    buttonY += buttonHeight + 2;
                    m_packButton.Y = buttonY;
                }
            }
        }
    }
}
