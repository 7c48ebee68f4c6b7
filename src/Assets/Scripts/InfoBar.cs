/*
 * Shows queued text messages one at a time in a bar beside a unit menu bar. Each message stays for
 * five seconds and the bar hides when the queue empties. SetMessage replaces the queue and
 * AddMessage appends to it, while Update counts down and advances. DrawGUI copies the front
 * message into the label.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Defines the small info bar that appears down the side of units' menu bars.
/// </summary>
public class InfoBar
{
  /// <summary>
  /// The public overload always builds the label without transparency.
  /// </summary>
  public InfoBar(BattleUnitMenuBar parentBar, int yOffset, UIManager uiManager, ManagedTextureID textureId, UISkins.GuiSkin textSkin) : this(parentBar, yOffset, uiManager, textureId, textSkin, false) { }

  InfoBar(BattleUnitMenuBar parentBar, int yOffset, UIManager uiManager,
          ManagedTextureID textureId, UISkins.GuiSkin textSkin, bool useTransparency)
  {
    m_parentBar = parentBar;
    // A right-side parent bar uses right-to-left text layout. A left-side bar anchors bottom-left
    // in multiplayer and top-left otherwise. A right-side bar or no parent anchors bottom-right.
    bool rtlTextLayout = (m_parentBar != null) && (m_parentBar.Side == Side.Right);
    m_barLabel = new UILabel(0, yOffset, 60, textureId, useTransparency, uiManager, rtlTextLayout)
    {
      Origin = ((m_parentBar != null) && (m_parentBar.Side == Side.Left)) ? (Level.TheLevel.Multiplayer ? OriginType.BottomLeft : OriginType.TopLeft)
                                                                          : OriginType.BottomRight,
      TextSkin = textSkin,
      TextColour = Color.white,
      TextAnchor = TextAnchor.MiddleCenter,
      UIGroupMask = 1
    };
    m_barLabel.SetSize(new Vector2(uiManager.UIWidth, m_barLabel.Height));

    Rect textRect = new Rect(0, 0, m_barLabel.Width, m_barLabel.Height);
    m_barLabel.TextRect = textRect;

    Enabled = false;

    if (m_parentBar != null)
    {
      // Starts one bar height above the parent's info bar position. Update later follows
      // PositionForInfoBar without that offset.
      PositionY = Mathf.RoundToInt(m_parentBar.PositionForInfoBar() - m_barLabel.Height);
    }
  }

  public bool Enabled
  {
    get
    {
      return m_barLabel.Enabled;
    }
    set
    {
      if (value)
      {
        // Enabling has no effect while the queue is empty, so the bar never shows with nothing to
        // display.
        m_barLabel.Enabled = (m_playerMessages.Count > 0);
      }
      else
      {
        m_barLabel.Enabled = false;
      }
    }
  }

  public int PositionY { set { m_barLabel.Y = value; } }

  public void Update(float deltaTime)
  {
    if (Enabled)
    {
      if (m_parentBar != null)
      {
        PositionY = Mathf.RoundToInt(m_parentBar.PositionForInfoBar());
      }

      m_playerMessageShowTimeRemaining -= deltaTime;
      if (m_playerMessageShowTimeRemaining <= 0)
      {
        // When the timer runs out, the front message is dropped. For example, after AddMessage of
        // A and then B, A shows for 5 s, then B for 5 s, then the bar hides.
        m_playerMessages.RemoveAt(0);
        if (m_playerMessages.Count == 0)
        {
          Enabled = false;
        }
        else
        {
          m_playerMessageShowTimeRemaining = DefaultBarShowTime;
        }
      }
    }
  }

  public void DrawGUI()
  {
    if (Enabled)
    {
      m_barLabel.Text = m_playerMessages[0];
    }
  }

  public void SetMessage(string message)
  {
    m_playerMessages.Clear();
    m_playerMessages.Add(message);
    m_playerMessageShowTimeRemaining = DefaultBarShowTime;
    Enabled = true;
  }

  public void AddMessage(string message)
  {
    m_playerMessages.Add(message);
    // The timer only restarts when this message is the only one. Otherwise the message waits its
    // turn in the queue.
    if (m_playerMessages.Count == 1)
    {
      m_playerMessageShowTimeRemaining = DefaultBarShowTime;
      Enabled = true;
    }
  }

  BattleUnitMenuBar m_parentBar;
  UILabel m_barLabel;
  const int DefaultBarShowTime = 5;
  List<string> m_playerMessages = new List<string>();
  float m_playerMessageShowTimeRemaining;
}
