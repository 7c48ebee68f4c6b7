using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI component that displays the state of rounds in multiplayer.
/// </summary>
public class RoundsDisplay
{
    /// <summary>
    /// List of UI elements to remove.
    /// </summary>
    private List<UILabel> m_elements = new List<UILabel>();

    /// <summary>
    /// Constructor for UI element placed between the slots of the units menu.
    /// </summary>
    /// <param name="menuBar">Menu bar the display is placed on.</param>
    public RoundsDisplay(UnitsMenuBar menuBar)
    {
        int height = Level.TheLevel.UIManager.GetTextureHeight(ManagedTextureID.mp_filledCounterRed);
        // The counters are centred vertically on the right-centre point of slot 2.
        float y = menuBar.GetSlotRightCentre(2).y - height * 0.5f;

        float x = menuBar.GetSlotRightCentre(2).x; 
		float areaRight = 0f;
		float areaWidth = 0f;

		areaRight = menuBar.GetSlotLeftCentre(3).x; 

        // The area runs from the right centre of slot 2 to the left centre of slot 3, minus 4.
        areaWidth = areaRight - x - 4/*mmmm tuned number*/;

        // This display starts 2 in from slot 2 and uses UI group mask 1.
        BuildRoundsDisplay(menuBar, menuBar.GetSlotRightCentre(2).x + 2, y, areaWidth, 1u);
    }

    /// <summary>
    /// Constructor for UI element attached to the flag on the units menu.
    /// </summary>
    /// <param name="menuBar">Menu bar the display is placed on.</param>
    /// <param name="flag">Flag element on the menu.</param>
    public RoundsDisplay(UnitsMenuBar menuBar, UIElement flag)
    {
        float y = flag.Y + flag.Height;

		float areaWidth = 0f;

		areaWidth = flag.Width - 4/*mmmm tuned number*/;

        // This display sits under the flag, 2 in from its left edge, and uses UI group mask 0.
        BuildRoundsDisplay(menuBar, flag.X + 2, y, areaWidth, 0u);
    }

    /// <summary>
    /// Request termination of the UIElements associated with this display.
    /// </summary>
    public void Destroy()
    {
        foreach (UILabel element in m_elements)
        {
            element.Destroy();
        }
        m_elements = null;
    }

    /// <summary>
    /// Set this entire object to be enable / disable.
    /// </summary>
    public bool Enabled
    {
        set
        {
            foreach (UILabel element in m_elements)
            {
                element.Enabled = value;
            }
        }
    }

    /// <summary>
    /// Builds the UI elements for the display, with the left hand side of the display at x,y and
    /// the total width of the display limited to <paramref name="areaWidth"/>.
    /// </summary>
    private void BuildRoundsDisplay (UnitsMenuBar menuBar, float x, float y, float areaWidth, uint groupMask)
    {
		UIManager m_uiManager = Level.TheLevel.UIManager;

		int width = m_uiManager.GetTextureWidth(ManagedTextureID.mp_filledCounterRed);

        // Rounds 5 gives 3 counters, Rounds 4 gives 2, and Rounds 1 gives 1.
        int numRounds = (Level.MultiplayerGameInfo.Rounds + 1) / 2;
        // Leftover width is shared between the gaps. For example, areaWidth 100, counter width 20
        // and 3 counters give (100 - 60) / 2 = 20.
        float padding = Level.MultiplayerGameInfo.Rounds > 1 ? Mathf.Max(0f, areaWidth - width * numRounds) / (numRounds - 1) : 0f;

		float initialPad = 0.0f;
        // Gaps are capped at 8 and the excess centres the row. A padding of 20 with 3 counters
        // gives initialPad (12 * 2) / 2 = 12 and padding 8.
        if (padding > 8f)
        {
            initialPad = (padding - 8f) * (numRounds - 1) * 0.5f;
            padding = 8f;
        }

        int numRoundsWon = menuBar.Side == Side.Left ? Level.MultiplayerGameInfo.RoundsWonPlayer1 : Level.MultiplayerGameInfo.RoundsWonPlayer2;

        for (int i = 0; i < numRounds; ++i)
        {
            // The first numRoundsWon counters are drawn filled and the rest empty.
            bool won = i < numRoundsWon;
            ManagedTextureID managedTextureId = won ? (menuBar.Side == Side.Left ? ManagedTextureID.mp_filledCounterRed : ManagedTextureID.mp_filledCounterBlue) : (menuBar.Side == Side.Left ? ManagedTextureID.mp_counterRed : ManagedTextureID.mp_counterBlue);

            // With a single round, the one counter is centred in the area.
            float ox = Level.MultiplayerGameInfo.Rounds > 1 ? x + initialPad + (width + padding) * i : x + areaWidth * 0.5f - width * 0.5f;

			// Right-side counters pass true as the extra constructor argument and use a TopRight
			// origin. Left-side counters use BottomLeft.
			UILabel roundDisplayLabel = new UILabel ( ox, y, 89f, managedTextureId, Level.TheLevel.UIManager, menuBar.Side == Side.Right ) 
			{ 
                Origin = (menuBar.Side == Side.Left ? OriginType.BottomLeft : OriginType.TopRight),
                UIGroupMask = groupMask,
                Enabled = true
			};

            m_elements.Add(roundDisplayLabel);
        }
    }
}
