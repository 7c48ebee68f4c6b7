/*
 * Runs a scripted sequence of commands, such as cutscenes and tutorial text, one after another,
 * and owns the UI it creates along the way. Update calls Execute on the current command until one
 * returns false or a command sets a wait through Wait. Commands call back into ShowText,
 * ShowBitmap, StartCutscene and EndCutscene to build and remove on-screen elements. Those elements
 * are drawn by DrawGUI rather than by the UI manager. The command index, the countdown and the
 * indices of executed UI commands are the shared state that SaveState and LoadState write and
 * restore.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameFlowController
{
  /// <summary>
  /// Sentinel unit ID: GetUnit replaces it with the level's most recently deployed unit ID.
  /// </summary>
  public const int LastCreatedUnitIndicator = 99999;

  /// <summary>
  /// Called every Update for each animated bitmap registered through ShowBitmap, with the command
  /// that created the bitmap.
  /// </summary>
  public delegate void BitmapAnimationFrameStepCallback(float deltaTime, UIElement bitmap, Command command);

  private GameFlowController( LevelBase levelBase, GameFlowDescription description
                            , LanguageManager languageManager
                            , AudioClip skipGameFlowTextButtonSound, float skipGameFlowTextButtonSoundVolume
                            , AudioClip skipRestOfCutsceneButtonSound, float skipRestOfCutsceneButtonSoundVolume)
  {
    // The start indices and timer are reset again in Start, which CreateGameFlowController calls
    // straight after construction.
    m_levelBase = levelBase;
    m_commands = description.Commands;
    m_languageManager = languageManager;
    m_currentCommandIndex = 0;
    m_timeToNextCommand = 0;

    m_skipGameFlowTextButtonSound = skipGameFlowTextButtonSound;
    m_skipGameFlowTextButtonSoundVolume = skipGameFlowTextButtonSoundVolume;
    m_skipRestOfCutsceneButtonSound = skipRestOfCutsceneButtonSound;
    m_skipRestOfCutsceneButtonSoundVolume = skipRestOfCutsceneButtonSoundVolume;
  }

  /// <summary>
  /// If true, switches to a mode where only highlighted ui elements are fully visible, 
  /// with the rest of the UI coloured greyscale.
  /// </summary>
  public bool UseHighlighting { get; set; }

  /// <summary>
  /// Add element to the list of highlighted ui elements
  /// </summary>
  public void AddHighlightedItems(IEnumerable<UIElement> elements)
  {
    foreach (UIElement element in elements)
    {
      if (!m_highlightedItems.Contains(element))
      {
        m_highlightedItems.Add(element);
        // Highlighted elements are hidden from normal rendering because DrawGUI draws them itself,
        // on top of the highlight background.
        element.Render = false;
      }
    }
  }

  /// <summary>
  /// Remove element to the list of highlighted ui elements
  /// </summary>
  public void RemoveHighlightedItems(IEnumerable<UIElement> elements)
  {
    foreach (UIElement element in elements)
    {
      if (m_highlightedItems.Contains(element))
      {
        m_highlightedItems.Remove(element);
        // Restores the normal rendering that AddHighlightedItems turned off.
        element.Render = true;
      }
    }
  }

  public bool InCutscene { get; private set; }

  /// <summary>
  /// Battlefield that holds the grid used for manipulating units etc
  /// </summary>
  public BattleField BattleField { get; set; }

  /// <summary>
  /// The only way to build a controller, because the constructor is private; the returned object is
  /// already started at command 0.
  /// </summary>
  public static GameFlowController CreateGameFlowController( LevelBase levelBase, GameFlowDescription description
                                                           , LanguageManager languageManager
                                                           , AudioClip skipGameFlowTextButtonSound, float skipGameFlowTextButtonSoundVolume
                                                           , AudioClip skipRestOfCutsceneButtonSound, float skipRestOfCutsceneButtonSoundVolume)
  {
    GameFlowController gameFlowController = new GameFlowController(levelBase, description, languageManager
      , skipGameFlowTextButtonSound, skipGameFlowTextButtonSoundVolume
      , skipRestOfCutsceneButtonSound, skipRestOfCutsceneButtonSoundVolume);

    gameFlowController.Start();
    return gameFlowController;
  }

  public void DrawGUI()
  {
    UIManager uiManager = LevelBase.TheLevelBase.UIManager;

    if (UseHighlighting)
    {
      // The full-screen background is created lazily on the first frame that highlighting is on.
      // It has Render off so that only this method draws it, beneath the highlighted items.
      if (m_background == null)
      {
        m_background = new UILabel(0, 0, 1, ManagedTextureID.Unselectable_shared, uiManager)
        {
          Origin = OriginType.TopLeft,
          Enabled = true,
          Render = false,
          ScreenPositioningX = true,
          ScreenPositioningY = true,
          ScreenScalingX = true,
          ScreenScalingY = true
        };
        m_background.SetSize(Screen.width, Screen.height);
      }

      if (uiManager.AllGroupsEnabled(m_background))
      {
        m_background.DrawNow();
        foreach (UIElement element in m_highlightedItems)
        {
          if (element.Enabled && uiManager.AllGroupsEnabled(element))
          {
            element.DrawNow();
            element.DrawText();
          }
        }
      }
    }
    else if (m_background != null)
    {
      // When highlighting is turned off, the background is destroyed so that it is rebuilt at the
      // current screen size next time.
      m_background.Destroy();
      m_background = null;
    }

    // Works on a copy so that the current bitmap can be taken out and drawn last, on top of every
    // other game flow element.
    List<UIElement> elements = new List<UIElement>(m_uiElements);
    // Remove  the bitmap from this list as it is drawn in a second pass below
    if ((m_currentBitmap != null) && elements.Contains(m_currentBitmap))
    {
      elements.Remove(m_currentBitmap);
    }

    foreach (UIElement element in elements)
    {
      if (element.Enabled && uiManager.AllGroupsEnabled(element))
      {
        element.DrawNow();
        element.DrawText();
      }
    }

    if ((m_currentBitmap != null) && m_currentBitmap.Enabled && uiManager.AllGroupsEnabled(m_currentBitmap))
    {
      m_currentBitmap.DrawNow();
      m_currentBitmap.DrawText();
    }
  }

  /// <summary>
  /// Work out a position for the game flow text button to avoid overlapping the active level buttons
  /// </summary>
  private void PositionTextButton()
  {
    // Moves the text bar away from any other active button it overlaps. The bar's rect is padded
    // by 4 units, and it is shifted by the overlap each time a hit is found. For example, if the
    // padded bar spans y 100 to 144 and a button starts at y 130, the bar moves 14 units. The test
    // rect moves as well, so later buttons are checked against the new spot.
    if (m_textButton != null)
    {
      UIManager uiManager = LevelBase.TheLevelBase.UIManager;
      Rect textButtonRect = m_textButton.DisplayRect();
      textButtonRect.height += 4; // for blank space between bar and button

      List<UIButton> activeButtons = uiManager.ActiveButtons();
      foreach (UIButton button in activeButtons)
      {
        if (button != m_textButton)
        {
          Rect buttonRect = button.DisplayRect();

          // check for intersection
          if (  (textButtonRect.yMax > buttonRect.yMin && textButtonRect.Contains(new Vector2(buttonRect.xMin, buttonRect.yMin)))
             || textButtonRect.Contains(new Vector2(buttonRect.xMax, buttonRect.yMin))
             || textButtonRect.Contains(new Vector2(buttonRect.xMin, buttonRect.yMax))
             || textButtonRect.Contains(new Vector2(buttonRect.xMax, buttonRect.yMax)))
          {
            float movement = textButtonRect.y + textButtonRect.height - buttonRect.y;
            textButtonRect.y -= movement;      // move our rect for the next comparison
            // With bottom origins, Y counts upward from the bottom edge, so the same move is made
            // by adding.
            if (m_textButton.Origin == OriginType.BottomLeft || m_textButton.Origin == OriginType.BottomRight)
            {
              m_textButton.Y += movement;  // position the actual button
            }
            else
            {
              m_textButton.Y -= movement; // we're aligned on the object's top, so need to change the opposite way
            }
          }
        }
      }

      if (m_skipLabel != null)
      {
        SetSkipLabelPosition();
      }
    }
  }

  private void SetSkipLabelPosition()
  {
    // Places the skip icon 24 units in from the far edge: left-origin bars measure from the bar's
    // left edge, and right-origin bars measure 24 units from their origin side.
    m_skipLabel.X = m_textButton.Origin == OriginType.BottomLeft || m_textButton.Origin == OriginType.TopLeft
                  ? m_textButton.X + m_textButton.Width - m_skipLabel.Width - 24 : 24;

    // Keeps the icon 8 units inside the bar's edge nearest the origin side.
    m_skipLabel.Y = (m_textButton.Origin == OriginType.BottomLeft || m_textButton.Origin == OriginType.BottomRight)
                  ? m_textButton.Y + 8
                  : m_textButton.Y + m_textButton.Height - m_skipLabel.Height - 8;
  }

  /// <summary>
  /// Updates the GameFlowController. Amount of seconds elapsed since last step is specified by deltaTime.
  /// </summary>
  public UpdateResult Update(float deltaTime)
  {
    // A pause stops the flow except while a tooltip wait is the current command, so tooltip steps
    // can still advance while the game is paused.
    bool isTooltip = (m_currentCommandIndex < m_commands.Length) && (m_commands[m_currentCommandIndex] is WaitUntilTooltipDisplayedCommand);
    if (LevelBase.Paused && (!isTooltip))
    {
      return UpdateResult.KeepMe;
    }
    else if (m_stopped)
    {
      return UpdateResult.DestroyMe;
    }

    // The cutscene skip button is created disabled and only appears once its delay has counted
    // down.
    if ((m_cutsceneSkipButton != null) && (!m_cutsceneSkipButton.Enabled))
    {
      m_delayToShowCutsceneSkipButton -= deltaTime;
      if (m_delayToShowCutsceneSkipButton <= 0)
      {
        m_cutsceneSkipButton.Enabled = true;
      }
    }

    // Execute commands until one of them returns false or no commands left.
    m_timeToNextCommand -= deltaTime;
    // The leftover timer is carried forward. A command that returns true advances the index, and a
    // command that calls Wait ends the loop by making the timer positive. For example, after
    // Wait(0.5) and frames of 0.2 s, the timer goes to 0.3, then 0.1, then -0.1, and the next
    // command runs on the third frame. A command that returns false is retried next frame.
    while (m_timeToNextCommand <= 0)
    {
      // Running past the final command clears all UI and asks the owner to destroy this
      // controller.
      if (m_currentCommandIndex >= m_commands.Length)
      {
        Stop();
        return UpdateResult.DestroyMe;
      }
      Command currentCommand = m_commands[m_currentCommandIndex];
      if (currentCommand.Execute(this, deltaTime))
      {
        if (currentCommand is UICommand)
        {
          // Indices of executed UI commands are kept so that LoadState can re-execute them and
          // rebuild the on-screen elements.
          m_activeUICommandIndices.Add(m_currentCommandIndex);
        }
        m_currentCommandIndex++;
      }
      else
      {
        break;
      }
    }

    // If some bitmaps are animated, invoke the callback for them:
    foreach (BitmapAnimationInfo bitmapAnimationInfo in m_bitmapAnimationInfos)
    {
      bitmapAnimationInfo.Callback(deltaTime, bitmapAnimationInfo.Bitmap, bitmapAnimationInfo.InvokingCommand);
    }

    // Letterbox bars can move other buttons, so the text bar's position is rechecked every frame.
    if (LevelBase.LetterBoxMode)
    {
      PositionTextButton();
    }

    return UpdateResult.KeepMe;
  } // Update

  /// <summary>
  /// The text button, skip label and bitmaps are also in m_uiElements, so they are destroyed in the
  /// loop below. Only their references are dropped here. Highlighted items are not touched.
  /// </summary>
  public void ClearUIElements()
  {
    m_textButton = null;
    m_skipLabel = null;
    m_currentBitmap = m_currentNonAnimatedBitmap = null;

    if (m_background != null)
    {
      m_background.Destroy();
      m_background = null;
    }

    foreach (UIElement element in m_uiElements)
    {
      element.Destroy();
    }

    m_uiElements.Clear();
    m_bitmapAnimationInfos.Clear();
    m_activeUICommandIndices.Clear();
  }

  /// <summary>
  /// Makes Update stop executing commands until this many seconds of game time have passed.
  /// </summary>
  public void Wait(float delay)
  {
    m_timeToNextCommand = delay;
  }

  public void ShowBitmap(ManagedTextureID textureID, OriginType origin, int x, int y,
    BitmapAnimationFrameStepCallback callback, Command invokingCommand, bool animated)
  {
    // y is in 640-unit layout space, scaled by PositionYScale and offset below the letterbox
    // border. Render is off because DrawGUI draws it.
    m_currentBitmap = new UILabel(x, m_levelBase.BorderHeight + PositionYScale * y, 50,
      textureID, m_levelBase.UIManager)
    {
      Origin = origin,
      UIGroupMask = 32,
      Enabled = true, Render = false
    };
    // Only non-animated bitmaps count when ShowText moves the text bar away from a bitmap.
    if (!animated)
    {
      m_currentNonAnimatedBitmap = m_currentBitmap;
    }

    m_uiElements.Add(m_currentBitmap);

    if (callback != null)
    {
      m_bitmapAnimationInfos.Add(
        new BitmapAnimationInfo()
        {
          Bitmap = m_currentBitmap,
          Callback = callback,
          InvokingCommand = invokingCommand
        });
    }
  }

  /// <summary>
  /// Shows one or two localized strings, joined by a newline, in a full-width bar and returns how
  /// many seconds the player needs to read them. Passing DUMMY as the second ID shows one line
  /// only. A skippable bar takes clicks, which end the current wait, and shows a skip icon.
  /// </summary>
  public float ShowText(LocalizedStringID stringID1, LocalizedStringID stringID2, OriginType origin, int y, bool skippable)
  {
    string text = m_languageManager.GetLocalizedString(stringID1);
    if (stringID2 != LocalizedStringID.DUMMY)
    {
      text += "\n" + m_languageManager.GetLocalizedString(stringID2);
    }

    m_textButton = new UIButton(0, m_levelBase.BorderHeight + PositionYScale * y, 50,
      ManagedTextureID.InfoBarStrip, m_levelBase.UIManager)
    {
      Origin = origin,
      Text = text,
      TextSkin = UISkins.SmallSkin,
      TextColour = Level.DefaultTextColour,
      UIGroupMask = 32,
      DarkenWhenInactive = false,
      ClickedSound = m_skipGameFlowTextButtonSound,
      ClickedSoundVolume = m_skipGameFlowTextButtonSoundVolume,
      HandlesInputEvents = skippable,
      Render = false
    };
    m_textButton.SetSize(new Vector2(m_levelBase.UIManager.UIWidth, m_textButton.Height));

    // Calculate where to position any current pointer
    m_textBarY = origin == OriginType.TopLeft || origin == OriginType.TopRight
               ? m_textButton.Y : m_levelBase.UIManager.UIHeight - (m_textButton.Y + m_textButton.Height);

    // If there's a bitmap, avoid overlapping the text bar
    if (m_currentNonAnimatedBitmap != null)
    {
      // If the bitmap's top lies below the text bar's distance from the top, the bar is moved by
      // the difference so the two do not overlap.
      float bitmapTopY = m_levelBase.UIManager.UIHeight - m_currentNonAnimatedBitmap.Y;
      float movement = bitmapTopY - m_textBarY;
      if (movement > 0)
      {
        m_textButton.Y -= movement;
      }
    }

    m_textButton.TextRect = new Rect(10, 0, m_textButton.Width - 20, m_textButton.Height);

    m_textButton.OnClicked += OnTextSkipButtonClicked;
    m_textButton.Active = skippable;
    m_textButton.Enabled = true;
    m_uiElements.Add(m_textButton);

    if (skippable)
    {
      m_skipLabel = new UILabel(0, 0, m_textButton.Depth - 1, ManagedTextureID.skip_icon, m_levelBase.UIManager)
      {
        Origin = m_textButton.Origin,
        Enabled = true,
        HandlesInputEvents = false,
        UIGroupMask = 32,
        Render = false
      };
      SetSkipLabelPosition();
      m_uiElements.Add(m_skipLabel);
    }

    if ((m_currentNonAnimatedBitmap == null) && LevelBase.LetterBoxMode)
    {
      PositionTextButton();
    }

    // Counts characters of both strings. For example, 30 plus 20 characters at 0.05 s per
    // character gives 2.5 s.
    int timeStringLength = m_levelBase.GetLocalizedString(stringID1).Length;
    int totalLength = timeStringLength + (stringID2 == LocalizedStringID.DUMMY ? 0 : m_levelBase.GetLocalizedString(stringID2).Length);

    return m_levelBase.GameTuningValues.ReadTimePerCharacter * totalLength; // Return the amount of time it takes to read the string
  }

  public void ResetIndicatedGridCells(bool allowUnitPlacement)
  {
    BattleField.SetAllowUnitPlacementOnGrid(allowUnitPlacement);
    BattleField.ClearIndicatedGridCells();
  }

  /// <summary>
  /// Resolves the sentinel LastCreatedUnitIndicator before looking the unit up on the battlefield.
  /// </summary>
  public Unit GetUnit(int unitID)
  {
    int idToUse = (unitID == LastCreatedUnitIndicator // If referring to "last created unit"...
                  ? Level.TheLevel.LatestDeployedUnitID // ...get its unit id as recorded within level itself.
                  : unitID);  // Otherwise, just proceed as normal
    return BattleField.GetUnit(idToUse);
  }

  public void StartCutscene()
  {
    // No skip button is made only when an active profile exists and has not completed this level's
    // cutscene. With no profile, the button is made.
    bool firstTimeCutsceneWatched
      = ProfileManager.ActivePlayerProfile != null && !(ProfileManager.ActivePlayerProfile.CompletedCutscenes().Contains(Application.loadedLevelName));

    if (!firstTimeCutsceneWatched)
    {
      // No skip button the first time the cutscene is watched.
      m_cutsceneSkipButton = new UIButton(0, Level.TheLevel.BorderHeight + PositionYScale * 50, 50,
        ManagedTextureID.skipBar, Level.TheLevel.UIManager)
      {
        Origin = OriginType.BottomLeft,
        Text = m_languageManager.GetLocalizedString(LocalizedStringID.Taptoskip),
        TextSkin = UISkins.NormalSkin,
        TextColour = Color.white,
        TextBorder = true,
        UIGroupMask = 32,
        ClickedSound = m_skipRestOfCutsceneButtonSound,
        ClickedSoundVolume = m_skipRestOfCutsceneButtonSoundVolume
      };
      m_cutsceneSkipButton.SetSize(new Vector2(Level.TheLevel.UIManager.UIWidth, m_cutsceneSkipButton.Height));

      m_cutsceneSkipButton.TextRect = new Rect(10, 0, m_cutsceneSkipButton.Width - 20, m_cutsceneSkipButton.Height);

      // Taps on the skip button are detected by CutsceneInputHandler rather than by the button
      // itself. Update enables it after 3 seconds.
      m_cutsceneSkipButton.HandlesInputEvents = false;
      m_delayToShowCutsceneSkipButton = 3;
    }

    Level.TheLevel.AddInputHandler(new InputHandler(CutsceneInputHandler), InputHandlerOrder.CutsceneOrder);

    // Hides UI group 1, which includes the info bars, for the length of the cutscene. The game
    // flow's own elements use group 32 and stay visible.
    Level.TheLevel.UIManager.EnableUIGroup(1, false);
    InCutscene = true;
  }

  public void EndCutscene()
  {
    if (m_cutsceneSkipButton != null)
    {
      m_cutsceneSkipButton.Destroy();
      m_cutsceneSkipButton = null;
    }

    Level.TheLevel.UIManager.EnableUIGroup(1, true);

    // A new delegate for the same instance method compares equal to the one registered in
    // StartCutscene.
    Level.TheLevel.RemoveInputHandler(new InputHandler(CutsceneInputHandler));

    ClearUIElements();
    Level.TheLevel.CutsceneEnded();
    InCutscene = false;
  }

  /// <summary>
  /// Writes a start line, a "uicommands" line of executed UI command indices, one "state" line, and
  /// an end line. LoadState expects this format.
  /// </summary>
  public void SaveState(StreamWriter writer)
  {
    writer.WriteLine("gameflowcontroller start");
    writer.Write("uicommands");
    foreach (int index in m_activeUICommandIndices)
    {
      writer.Write(" " + index);
    }
    writer.WriteLine();
    writer.WriteLine(string.Format("{0} {1} {2} {3} {4} {5}", "state", m_currentCommandIndex, InCutscene, m_timeToNextCommand, m_delayToShowCutsceneSkipButton, m_stopped));
    writer.WriteLine("gameflowcontroller end");
  }

  /// <summary>
  /// Reads the header, then reads lines until one starts with an unknown label, which consumes the
  /// end line. UI commands are re-executed with zero delta to rebuild the UI. The state line must
  /// follow them.
  /// </summary>
  public void LoadState(TextReader reader)
  {
    string header = reader.ReadLine(); // read header

    bool gameflowcontrollerParsingIncomplete = true;
    while (gameflowcontrollerParsingIncomplete)
    {
      string[] words = reader.ReadWords(' ');

      string nextLabel = words[0];
      switch (nextLabel)
      {
        case "uicommands":
          for (int i = 1; i < words.Length; ++i)
          {
            int index = int.Parse(words[i]);
            m_commands[index].Execute(this, 0);
          }
          break;

        case "state":
          m_currentCommandIndex = int.Parse(words[1]);
          bool inCutscene = bool.Parse(words[2]);
          if (inCutscene)
          {
            // StartCutscene resets the skip-button delay to 3, so it must run before the saved
            // delay is read back below.
            StartCutscene();
          }
          m_timeToNextCommand = float.Parse(words[3]);
          m_delayToShowCutsceneSkipButton = float.Parse(words[4]);
          m_stopped = bool.Parse(words[5]);

          // If the saved timer had already run out, the current command is executed once so its UI
          // or effect exists again after loading.
          if ((m_timeToNextCommand <= 0) && (m_currentCommandIndex < m_commands.Length))
          {
            m_commands[m_currentCommandIndex].Execute(this, 0);
          }
          break;

        default:
          gameflowcontrollerParsingIncomplete = false;
          break;
      }
    }
  }

  /// <summary>
  /// Converts 640-unit layout coordinates to UI units. For example, a 1280-pixel camera at UI scale
  /// 1 gives 2, so y = 66 becomes 132.
  /// </summary>
  private float PositionYScale { get { return (m_levelBase.Camera.pixelHeight) / (640f * m_levelBase.UIManager.UIScale); } }

  private void Start()
  {
    m_currentCommandIndex = 0;
    m_timeToNextCommand = 0;
    m_stopped = false;
  }

  public void Stop()
  {
    ClearUIElements();
    m_stopped = true;
  }

  /// <summary>
  /// When a finger is lifted over the enabled skip button, jumps the command index forward to the
  /// EndCutsceneCommand and zeroes the timer, so the next Update ends the cutscene. Always returns
  /// true, so other input handling still runs.
  /// </summary>
  private bool CutsceneInputHandler(InputEvent inputEvent, FingerID finger)
  {
    if (inputEvent.Type == InputEvent.EventType.FingerUp)
    {
      Vector2 position = new Vector2(inputEvent.FingerX, inputEvent.FingerY);
      if ((m_cutsceneSkipButton != null) && m_cutsceneSkipButton.Enabled && m_cutsceneSkipButton.Contains(position))
      {
        Level.TheLevel.PlayUISound(m_skipRestOfCutsceneButtonSound, m_skipRestOfCutsceneButtonSoundVolume);
        while (true) // We skip out of this while loop when we exit the loop by finding the EndCutsceneCommand, which we know must exist as we tested for it when loading the level.
        {
          Command currentCommand = m_commands[m_currentCommandIndex];
          if (currentCommand is EndCutsceneCommand)
          {
            m_timeToNextCommand = 0;
            break;
          }
          else
          {
            m_currentCommandIndex += 1;
          }
        }
      }
    }

    return true; // Use default input handling.
  }

  /// <summary>
  /// Zeroing the timer lets the next Update move past the command that is waiting on this text.
  /// </summary>
  private void OnTextSkipButtonClicked(UIElement element, Vector2 position)
  {
    m_timeToNextCommand = 0;
  }

  private class BitmapAnimationInfo
  {
    public Command InvokingCommand;
    public UIElement Bitmap;
    public BitmapAnimationFrameStepCallback Callback;
  }

  LevelBase m_levelBase;

  ///<summary>
  /// List of commands to execute.
  ///</summary>
  Command[] m_commands;
  LanguageManager m_languageManager;

  /// <summary>
  /// Index of the current command to execute.
  /// </summary>
  int m_currentCommandIndex;

  /// <summary>
  /// Every element the game flow created. ClearUIElements destroys them, and DrawGUI draws those
  /// that are enabled.
  /// </summary>
  List<UIElement> m_uiElements = new List<UIElement>();
  List<int> m_activeUICommandIndices = new List<int>();
  List<BitmapAnimationInfo> m_bitmapAnimationInfos = new List<BitmapAnimationInfo>();
  readonly List<UIElement> m_highlightedItems = new List<UIElement>();

  /// <summary>
  /// Amount of game time (in seconds) left until the next command is executed.
  /// </summary>
  float m_timeToNextCommand;

  /// <summary>
  /// Skip button for bursting out of cutscenes, or null if we're not in one.
  /// </summary>
  UIButton m_cutsceneSkipButton;

  /// <summary>
  /// The time to wait before showing the skip button (to ensure player has time to notice it appearing,
  /// and avoid accidental skipping).
  /// </summary>
  float m_delayToShowCutsceneSkipButton;

  bool m_stopped;
  readonly AudioClip m_skipGameFlowTextButtonSound;
  readonly float m_skipGameFlowTextButtonSoundVolume;
  readonly AudioClip m_skipRestOfCutsceneButtonSound;
  readonly float m_skipRestOfCutsceneButtonSoundVolume;
  UIButton m_textButton;
  UILabel m_skipLabel;
  UILabel m_background;
  UILabel m_currentBitmap;
  UILabel m_currentNonAnimatedBitmap;
  float m_textBarY;
}
