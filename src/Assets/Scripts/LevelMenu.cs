/*
 * Pause menu with resume, restart and quit buttons stacked around the screen centre, a pulsing
 * selector, and confirm and cancel buttons. Restart and quit only select their option and reveal
 * confirm and cancel; confirm then restarts or quits based on the last choice. Resume and cancel
 * clear the selection. The Enabled setter shows or hides the whole menu and always resets the
 * confirm step.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelMenu
{
  private const float SelectorThickness = 10;
  private const float ButtonWidth = 650;
  private const float ButtonHeight = 82;
  private const float ButtonSpacing = 20;
  private const float IconOffsetX = 30;
  private const float IconOffsetY = 10;

  private readonly Level m_level;
  private readonly UILabel m_backgroundLabel;
  private readonly List<UIButton> m_mainButtons = new List<UIButton>();
  private readonly UIButton m_resumeButton;
  private readonly UIButton m_restartButton;
  private readonly UIButton m_quitButton;
  private readonly UIButton m_confirmButton;
  private readonly UIButton m_cancelButton;
  private readonly UILabel m_highlightLabel;

  private bool m_enabled;
  private bool m_quitting;

  public LevelMenu(Level level)
  {
    m_level = level;

    // Create our buttons
    m_resumeButton = new UIButton(0, 0, 1, ManagedTextureID.levelmenu_resumeBackground, Level.TheLevel.UIManager)
    {
      Text = Level.TheLevel.GetLocalizedString(LocalizedStringID.Resume),
      TextSkin = UISkins.ChineseRocksBigger,
      TextColour = Color.white,
      TextAnchor = TextAnchor.MiddleCenter,
      ClickedSound = Level.SoundTuningValues2D.LevelMenuResumeSound,
      ClickedSoundVolume = Level.SoundTuningValues2D.LevelMenuResumeSoundVolume,
    };
    m_resumeButton.SetSize(ButtonWidth, ButtonHeight);
    m_resumeButton.TextRect = new Rect(0, 0, m_resumeButton.Width, m_resumeButton.Height);
    m_resumeButton.SetScreenCentrePosition();
    // Resume and quit are offset from the centred restart button by one button height plus spacing
    // (82 + 20 = 102) in opposite directions.
    m_resumeButton.Y += m_resumeButton.Height + ButtonSpacing;
    m_resumeButton.OnClicked += OnResumeButtonClicked;
    m_mainButtons.Add(m_resumeButton);

    m_restartButton = new UIButton(0, 0, 1, ManagedTextureID.levelmenu_restartBackground, Level.TheLevel.UIManager)
    {
      Text = Level.TheLevel.GetLocalizedString(LocalizedStringID.Restart),
      TextSkin = UISkins.ChineseRocksBigger,
      TextColour = Color.white,
      TextAnchor = TextAnchor.MiddleCenter,
      ClickedSound = Level.SoundTuningValues2D.LevelMenuRestartSound,
      ClickedSoundVolume = Level.SoundTuningValues2D.LevelMenuRestartSoundVolume,
    };
    m_restartButton.SetSize(ButtonWidth, ButtonHeight);
    m_restartButton.TextRect = new Rect(0, 0, m_restartButton.Width, m_restartButton.Height);
    m_restartButton.SetScreenCentrePosition();
    m_restartButton.OnClicked += OnRestartButtonClicked;
    m_mainButtons.Add(m_restartButton);

    m_quitButton = new UIButton(0, 0, 1, ManagedTextureID.levelmenu_quitBackground, Level.TheLevel.UIManager)
    {
      Text = Level.TheLevel.GetLocalizedString(LocalizedStringID.QuitToMainMenu),
      TextSkin = UISkins.ChineseRocksBigger,
      TextColour = Color.white,
      TextAnchor = TextAnchor.MiddleCenter,
      ClickedSound = Level.SoundTuningValues2D.LevelMenuQuitSound,
      ClickedSoundVolume = Level.SoundTuningValues2D.LevelMenuQuitSoundVolume,
    };
    m_quitButton.SetSize(ButtonWidth, ButtonHeight);
    m_quitButton.TextRect = new Rect(0, 0, m_quitButton.Width, m_quitButton.Height);
    m_quitButton.SetScreenCentrePosition();
    m_quitButton.Y -= m_quitButton.Height + ButtonSpacing;
    m_quitButton.OnClicked += OnQuitButtonClicked;
    m_mainButtons.Add(m_quitButton);

    // The selector is 20 units larger than a button and is placed 10 units up and left of it,
    // leaving a 10-unit border on every side.
    m_highlightLabel = new UILabel(0, 0, 2, ManagedTextureID.levelmenu_selector, true, Level.TheLevel.UIManager)
    {
      Origin = m_quitButton.Origin
    };
    m_highlightLabel.SetSize(m_quitButton.Width + ButtonSpacing, m_quitButton.Height + ButtonSpacing);

    m_cancelButton = new UIButton(8, 8, 0, ManagedTextureID.level_cancel, Level.TheLevel.UIManager)
    {
      ClickedSound = Level.SoundTuningValues2D.LevelMenuCancelSound,
      ClickedSoundVolume = Level.SoundTuningValues2D.LevelMenuCancelSoundVolume,
    };
    m_cancelButton.OnClicked += OnCancelButtonClicked;

    m_confirmButton = new UIButton(8, 8, 0, ManagedTextureID.level_accept, Level.TheLevel.UIManager)
    {
      Origin = OriginType.BottomRight,
      ClickedSound = Level.SoundTuningValues2D.LevelMenuConfirmSound,
      ClickedSoundVolume = Level.SoundTuningValues2D.LevelMenuConfirmSoundVolume,
    };
    m_confirmButton.OnClicked += OnConfirmButtonClicked;

    // Full UI-size label that handles input events, placed behind the buttons.
    m_backgroundLabel = new UILabel(0, 0, 89, Level.TheLevel.UIManager.UIWidth, Level.TheLevel.UIManager.UIHeight,
      Level.TheLevel.UIManager) { HandlesInputEvents = true };
  }

  public bool Enabled
  {
    get
    {
      return m_enabled;
    }

    set
    {
      if (m_enabled != value)
      {
        m_enabled = value;

        m_backgroundLabel.Enabled = value;
        m_resumeButton.Enabled = value;
        m_restartButton.Enabled = value;
        m_quitButton.Enabled = value;

        // Opening or closing the menu always hides the confirm step and the selector, so an
        // earlier half-made choice is not carried over.
        m_cancelButton.Enabled = false;
        m_confirmButton.Enabled = false;
        m_highlightLabel.Enabled = false;
      }
    }
  }

  public void FrameStepUpdate(float deltaGameTime)
  {
    // Clear the tap indicator if it still exists
    m_backgroundLabel.Dragged = true;

    // Fade the marker in and out for the highlight
    float cycleTime = Time.realtimeSinceStartup % 1;
    // cycleTime runs from 0 to 1 each real second, so the grey value falls from 1.0 to 0.15 at
    // half a second and rises back to 1.0. Real time is used, so the pulse continues while game
    // time is paused.
    float colour = 0.15f + 1.7f * Mathf.Abs(cycleTime - 0.50f);
    m_highlightLabel.Colour = new Color(colour, colour, colour, 1);
  }

  public void ForceQuit()
  {
    // Goes through the normal click handler, so this only selects quit and shows the confirm
    // buttons; it does not quit.
    m_quitButton.PerformClick(default(Vector2));
  }

  public void ForceResume()
  {
    m_resumeButton.PerformClick(default(Vector2));
  }

  private void OnRestartButtonClicked(UIElement element, Vector2 position)
  {
    // Indices follow the order buttons were added to m_mainButtons: 0 resume, 1 restart, 2 quit.
    SetSelectedOption(1);

    m_cancelButton.Enabled = true;
    m_confirmButton.Enabled = true;
    m_quitting = false;
  }

  private void OnQuitButtonClicked(UIElement element, Vector2 position)
  {
    SetSelectedOption(2);

    m_confirmButton.Enabled = true;
    m_cancelButton.Enabled = true;
    m_quitting = true;
  }

  private void OnResumeButtonClicked(UIElement element, Vector2 position)
  {
    SetSelectedOption(-1);
    m_level.Resume();
  }

  private void OnConfirmButtonClicked(UIElement element, Vector2 position)
  {
    // The menu is hidden before the level restarts or quits.
    Enabled = false;

    if (m_quitting)
    {
      m_level.QuitLevel();
    }
    else
    {
      m_level.Restart();
    }
  }

  private void OnCancelButtonClicked(UIElement element, Vector2 position)
  {
    SetSelectedOption(-1);

    m_cancelButton.Enabled = false;
    m_confirmButton.Enabled = false;
  }

  private void SetSelectedOption(int optionIndex)
  {
    // A negative index hides the selector. Any other index must be 0, 1 or 2.
    m_highlightLabel.Enabled = optionIndex >= 0;

    if (m_highlightLabel.Enabled)
    {
      UIButton button = m_mainButtons[optionIndex];
      m_highlightLabel.Position = button.Position - new Vector2(SelectorThickness, SelectorThickness);
    }
  }
}
