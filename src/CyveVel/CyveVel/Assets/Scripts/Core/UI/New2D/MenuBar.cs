using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A menu bar UI that displays user options to the player.
/// </summary>
public abstract class MenuBar
{
    /// <summary>
    /// Currently selected unit slot.
    /// </summary>
    protected UnitPowerButton m_selectedButton;

    /// <summary>
    /// Reference to the level that owns this menu that receives updates.
    /// </summary>
    protected readonly Level m_level;

    /// <summary>
    /// List of UI element for unit and power slots.
    /// </summary>
    protected readonly List<UIButton> m_buttons;

    /// <summary>
    /// Backing for Enabled.
    /// </summary>
    private bool m_enabled;

    /// <summary>
    /// The number of slots in the menu bar across for all LevelTypes.
    /// </summary>
    public static int SlotCount
    {
        get;
        private set;
    }

    /// <summary>
    /// The unit that has given rise to this menu.
    /// </summary>
    public Unit Unit { get; set; }

    /// <summary>
    /// Whether the menu has been dismissed.
    /// </summary>
    public bool Dismissed { get; set; }

    /// <summary>
    /// The UI group mask for all the UIElements 
    /// in the group / group are associated with this MenuBar.
    /// </summary>
    protected uint UIGroupMask { get; private set; }

    /// <summary>
    /// Inherited classes may want to override to prevent clicking.
    /// </summary>
    /// <param name="screenPosition"></param>
    /// <returns>Result of the click.</returns>
    public abstract ClickedResult Clicked(Vector2 screenPosition);

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="level">Current level.</param>
    /// <param name="uiGroupMask"></param>
    /// <param name="side"></param>
    protected MenuBar(Level level, uint uiGroupMask, Side side)
    {
        UIGroupMask = uiGroupMask;

        // SlotCount is static, so every construction overwrites it for all menu bars: 6 in
        // multiplayer levels, 8 otherwise.
        SlotCount = level.Multiplayer ? 6 : 8;

        Side = side;

        m_level = level;

        m_buttons = new List<UIButton>();
    }

    /// <summary>
    /// All UI Elements in the UI Group are enabled / disabled. By default also enable everything.
    /// </summary>
    public virtual bool Enabled
    {
        get
        {
            return m_enabled;
        }

        set
        {
            m_enabled = value;

            foreach (UIButton button in m_buttons)
            {
                button.Enabled = value;
            }
        }
    }

    /// <summary>
    /// Checks whether the screen position is inside the menu bar.
    /// </summary>
    /// <param name="screenPosition">Screen position to check (ie mouse position or touch position)</param>
    /// <returns>Whether the screenposition is inside the menu bar.</returns>
    public virtual bool IsInside(Vector2 screenPosition)
    {
        // If the UI manager reports the whole group disabled, no button counts as a hit, even one
        // whose own Enabled flag is set.
        if (!m_level.UIManager.UIGroupEnabled(UIGroupMask))
        {
            return false;
        }

        foreach (UIButton button in m_buttons)
        {
            if (button.Enabled && button.Contains(screenPosition))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Does the logic updating for the menu bar.
    /// </summary>
    /// <param name="deltaGameTime">How much the actual game has proceeded.</param>
    /// <param name="deltaRealTime">How much real-time has proceeded.</param>
    public virtual void FrameStepUpdate(float deltaGameTime, float deltaRealTime)
    {

    }

    /// <summary>
    /// Returns the UI element on screen at the point given on the screen, 
    /// if more than one UIButton lies at that position the one at the front of the screen is returned.
    /// </summary>
    /// <param name="screenPosition">Screen position.</param>
    /// <returns>UIElement at location.</returns>
    public UIElement GetFrontUIElement(Vector2 screenPosition)
    {
        UIButton nearestbutton = null;

        foreach (UIButton button in m_buttons)
        {
            if (button.Enabled && button.Contains(screenPosition))
            {
                // A lower Depth is nearer the front. On equal depth the earliest button in
                // m_buttons wins, because only a strictly smaller depth replaces it.
                if (nearestbutton == null || button.Depth < nearestbutton.Depth)
                {
                    nearestbutton = button;
                }
            }
        }

        // This is null when no enabled button contains the point.
        return nearestbutton;
    }

    /// <summary>
    /// Selects (highlights) a given slot within the menu bar.
    /// </summary>
    /// <param name="slotButton">Slot button to select.</param>
    public void SelectSlot(UnitPowerButton slotButton)
    {
        // The previous slot is deselected first, so at most one slot is highlighted. Passing null
        // clears the selection and plays no sound.
        if (m_selectedButton != null)
        {
            m_selectedButton.Selected = false;
        }

        m_selectedButton = slotButton;

        if (m_selectedButton != null)
        {
            m_selectedButton.Selected = true;

            m_level.PlayUISound(AudioHelper2D.UnitPowerButtonSelected(m_selectedButton.UnitType), AudioHelper2D.UnitPowerButtonSelectedVolume(m_selectedButton.UnitType));
        }
    }

    /// <summary>
    /// Side the menu bar displays on.
    /// </summary>
    public Side Side { get; set; }

    /// <summary>
    /// Saves the current state of this menu bar to it's associated <paramref name="writer"/>
    /// </summary>
    /// <param name="writer">StreamWriter to write to.</param>
    public virtual void SaveState(StreamWriter writer)
    {
        writer.WriteLine("menubar start");
        // The unit is stored by ID, with -1 meaning no unit. LoadState parses these three
        // space-separated fields in this order.
        writer.WriteLine($"state {Enabled} {Dismissed} {(Unit != null ? Unit.ID : -1)}");
        // buttons.
        for (int i = 0; i < m_buttons.Count; ++i)
        {
            UIButton button = m_buttons[i];
            // The saved index is the button's position in m_buttons. Loading needs the buttons to
            // be built in the same order and number.
            writer.WriteLine("button " + i);
            button.SaveState(writer);
        }
        writer.WriteLine("menubar end");
    }

    /// <summary>
    /// Reads back what SaveState wrote. The first line is consumed unread. Lines are then processed
    /// until one starts with a word other than "state" or "button", normally "menubar end".
    /// </summary>
    public virtual void LoadState(TextReader reader)
    {
        string first_line = reader.ReadLine();
        bool finished = false;
        while (!finished)
        {
            string[] words = reader.ReadWords(' ');
            switch (words[0])
            {
                case "state":
                    Enabled = bool.Parse(words[1]);
                    Dismissed = bool.Parse(words[2]);
                    int unit_id = int.Parse(words[3]);
                    // A negative ID leaves Unit as it was rather than clearing it.
                    if (unit_id >= 0)
                    {
                        Unit = m_level.BattleField.GetUnit(unit_id);
                    }
                    break;

                case "button":
                    int button_num = int.Parse(words[1]);
                    // An index outside m_buttons throws ArgumentOutOfRangeException.
                    UIButton button = m_buttons[button_num];
                    // The button reads its own lines from the same reader before the next keyword
                    // line is taken.
                    button.LoadState(reader);
                    break;

                default:
                    finished = true;
                    break;
            }
        }
    }
}
