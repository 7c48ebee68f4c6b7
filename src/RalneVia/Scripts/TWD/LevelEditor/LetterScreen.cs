/*
 * Shows a localized letter as scrolling text with a voice-over that scrolls it automatically until
 * the player takes over. Awake fits the UI scale to the letter background outside mobile mode, and
 * Start builds the text label, the Next button, the scroll arrows and the audio. Update drives the
 * voice-over scroll, reveals Next after 3 seconds and applies drag inertia. On its first call
 * OnGUI measures the text height to set the lowest scroll position, then draws the top art, masks
 * and player picture over the text. Next loads LevelToLoadAfterLetter.
 */
using System.IO;
using UnityEngine;

public class LetterScreen : LevelBase {
  public const string LetterLevelName = "EmptyLetter";
  public static LocalizedStoryStringID LetterTextStringID = LocalizedStoryStringID.Chap1_10_letter;
  public static string VoiceOverResourceName = "Audio/LetterVoiceOvers/Chap1_10_voiceover";
  public static string AmbienceResourceName = "Audio/Ambiences/TWD_AMBIENCE_01_MXD";
  public Texture PlayerMonTexture;
  public Texture LetterMaskTexture;
  public Texture LetterTopTextureNonPC;
  public AudioClip AcceptButtonSound;
  public float AcceptButtonSoundVolume;
  /// <summary>
  /// Level loaded by the Next button, also used to show that level's localized name.
  /// </summary>
  public static string LevelToLoadAfterLetter;

  UILabel m_letterBackgroundLabel;
  UILabel m_upLabel;
  UILabel m_downLabel;
  UIButton m_nextButton;
  /// <summary>
  /// Last primary-finger position, used to turn the next move into a scroll distance.
  /// </summary>
  Vector2 m_previousFingerPosition;
  /// <summary>
  /// Speed of the last input scroll in UI units per second, the starting speed for inertia.
  /// </summary>
  float m_scrollSpeed;
  /// <summary>
  /// Inertia progress from 0 to 1: each input resets it to 0 and it grows by 2 per second, so
  /// inertia lasts half a second.
  /// </summary>
  float m_inertiaTime;
  /// <summary>
  /// Text rect Y when scrolled to the top, just below the top texture and stretched mask; scrolling
  /// lowers Y toward the minimum.
  /// </summary>
  float m_maximumYPositionTextRect;
  /// <summary>
  /// Text rect Y when scrolled to the end, set on the first OnGUI from the measured text height.
  /// </summary>
  float m_minimumYPositionTextRect;
  bool m_nextButtonClicked;
  float m_showContinueButtonDelay = 3.0f;
  /// <summary>
  /// Height of the bottom mask after stretching by 1.3 and rounding.
  /// </summary>
  int m_stretchedMaskTextureHeight;

  AudioClip m_voiceover;
  AudioClip m_ambience;
  AudioSource m_voiceoverAudioSource;
  float m_timeIntoVoiceOver;
  bool m_automaticScroll;
  bool m_calculatedHeight;
  Texture m_letterTopTexture;
  PCAssetValues m_pcAssetValues;

  /// <summary>
  /// True in every run mode except Mobile, selecting the fixed-width PC layout.
  /// </summary>
  static bool NarrowPresentation {
    get { return !(LevelBase.RunMode == RunMode.Mobile); }
  }

  protected override void Awake() {
    try {
      base.Awake();
      m_pcAssetValues = GameTuningValues.PCAssetValues.GetComponent<PCAssetValues>();

      // E.g. a 1024-wide letter on an 800-wide screen gives scale 0.78125, while wider screens
      // keep 1.
      if (NarrowPresentation) {
        m_uiScale = 1f;
        float letterWidth = m_pcAssetValues.LetterBackgroundPC.width;
        if (Screen.width < letterWidth) {
          m_uiScale = (float)Screen.width / letterWidth;
        }
      }

      m_inputCollector.AddHandler(InputHandler, 0);
    } catch (System.Exception exception) {
      SaveException(exception);
      throw;
    }
  }

  protected override void Start() {
    try {
      base.Start();
      // Ambience starts silent; Update sets its volume to AmbientVolume every frame.
      MasterVolume = 1.0f;
      if (m_ambientAudioSource != null) {
        m_ambientAudioSource.volume = 0.0f;
      }
      m_nextButtonClicked = false;
      string localisedLetterTextWithPadding = AddSpacingToParagraphs(LanguageManager.GetLocalizedString(LetterTextStringID));

      m_stretchedMaskTextureHeight = Mathf.RoundToInt(LetterMaskTexture.height * 1.3f);

      if (NarrowPresentation) {
        m_letterBackgroundLabel = new UILabel(0, 0, 90.0f, m_pcAssetValues.LetterBackgroundPC, false, UIManager);
        m_letterTopTexture = m_pcAssetValues.LetterTopTexturePC;
      } else {
        m_letterBackgroundLabel = new UILabel(0, 0, 90.0f, ManagedTextureID.letter_background, UIManager);
        m_letterTopTexture = LetterTopTextureNonPC;
      }
      m_letterBackgroundLabel.Origin = OriginType.TopLeft;
      m_letterBackgroundLabel.Text = localisedLetterTextWithPadding;
      m_letterBackgroundLabel.TextSkin = UISkins.LetterSkin;
      m_letterBackgroundLabel.TextColour = Color.black;
      m_letterBackgroundLabel.TextAnchor = TextAnchor.UpperLeft;
      m_letterBackgroundLabel.Enabled = true;
      m_letterBackgroundLabel.ScaleAxisPriority = global::UIManager.ScaleAxisPriority.X;

      // For UIWidth 1000, the narrow layout gives x=150 and width 1000−300=700, while mobile gives
      // x=50 and width 1000−150=850.
      float sidewaysBorderPercentage = NarrowPresentation ? 0.15f : 0.05f;
      m_maximumYPositionTextRect = m_letterTopTexture.height + m_stretchedMaskTextureHeight;
      float x = UIManager.UIWidth * sidewaysBorderPercentage;
      float width = UIManager.UIWidth - x * (NarrowPresentation ? 2 : 3f);
      if (!NarrowPresentation || Screen.height > m_letterBackgroundLabel.Height) {
        m_letterBackgroundLabel.SetSize(UIManager.UIWidth, UIManager.UIHeight);
      }

      // Height 5×UIHeight holds until OnGUI replaces it with the measured text height.
      m_letterBackgroundLabel.TextRect = new Rect(x, m_maximumYPositionTextRect, width, UIManager.UIHeight * 5f);

      int buttonX = NarrowPresentation ? 80 : 0;
      m_nextButton = new UIButton(buttonX, 10, 80, ManagedTextureID.letter_next, UIManager);
      m_nextButton.Origin = OriginType.BottomRight;
      m_nextButton.ClickedSound = AcceptButtonSound;
      m_nextButton.ClickedSoundVolume = AcceptButtonSoundVolume;
      m_nextButton.OnClicked += OnNextButtonClicked;

      // The up arrow sits at the text's start and starts hidden because the text begins scrolled
      // to the top.
      float arrowY = m_maximumYPositionTextRect;

      int arrowX = NarrowPresentation ? 95 : 5;
      m_upLabel = new UILabel(arrowX, arrowY, 80, ManagedTextureID.Letter_scrollUp, UIManager);

      m_upLabel.Origin = OriginType.TopRight;
      m_upLabel.Enabled = false;
      m_downLabel = new UILabel(arrowX, m_nextButton.Height + 30, 80, ManagedTextureID.letter_scrollDown, UIManager);
      m_downLabel.Origin = OriginType.BottomRight;
      m_downLabel.Enabled = true;

      if (AmbienceResourceName != null) {
        m_ambience = (AudioClip)Resources.Load(AmbienceResourceName, typeof(AudioClip));
        if (m_ambience != null) {
          m_ambientAudioSource.clip = m_ambience;
          m_ambientAudioSource.Play();
        }
      }


      // Voice-over plays only if a scene object with this name exists and the clip loads; it
      // starts at volume 0 and Update sets the real volume.
      GameObject voiceOverPlayer = GameObject.Find("VoiceOverPlayer");
      if (voiceOverPlayer != null) {
        m_voiceoverAudioSource = voiceOverPlayer.audio;
        m_voiceoverAudioSource.volume = 0.0f;
        m_voiceoverAudioSource.priority = 0;
        m_voiceover = (AudioClip)Resources.Load(VoiceOverResourceName, typeof(AudioClip));
        if (m_voiceover != null) {
          m_voiceoverAudioSource.clip = m_voiceover;
          m_voiceoverAudioSource.Play();
          m_automaticScroll = true;
        }
      }
    } catch (System.Exception exception) {
      SaveException(exception);
      throw;
    }
  }

  protected override void Update() {
    try {
      base.Update();

      if (m_ambientAudioSource != null) {
        m_ambientAudioSource.volume = AmbientVolume;
      }
      if (m_voiceoverAudioSource != null) {
        m_voiceoverAudioSource.volume = VoiceOverVolume;
      }

      float deltaTime = Time.deltaTime;

      // If we just returned to the game, prevent the scrolling jumping forward in time by limiting the delta to 1/30th of a second
      if (deltaTime > 0.1f) {
        deltaTime = 1.0f / 30.0f;
      }
      if (m_voiceover != null && m_automaticScroll) {
        // Scroll follows playback, e.g. 15 s into a 60 s clip gives 0.25, a quarter of the way
        // from top to end.
        SetTextScroll(m_timeIntoVoiceOver / m_voiceover.length);
        m_timeIntoVoiceOver += deltaTime;
      }

      if (m_showContinueButtonDelay > 0) {
        m_showContinueButtonDelay -= deltaTime;
        if (m_showContinueButtonDelay <= 0) {
          m_nextButton.Enabled = true;
        }
      }

      // Inertia
      if (m_inertiaTime > 0.0f) {
        // Speed falls linearly from the last input speed to zero as m_inertiaTime goes from 0 to
        // 1.
        float speed = Mathf.Lerp(m_scrollSpeed, 0.0f, m_inertiaTime);
        float delta = speed * deltaTime;
        ScrollText(delta);
      }
      // This runs every frame, so inertia stops half a second after the last input.
      m_inertiaTime += deltaTime * 2.0f;
    } catch (System.Exception exception) {
      SaveException(exception);
      throw;
    }
  }

  protected override void OnGUI() {
    base.OnGUI();
    // Done once, on the first OnGUI: minimum Y = maximum Y − height / UIScale, e.g. 300 − 2000/0.5
    // gives −3700.
    if (!m_calculatedHeight) {
      Vector2 textDetails = m_letterBackgroundLabel.DrawTextDetails();
      float height = textDetails.y;
      m_letterBackgroundLabel.TextRect = new Rect(m_letterBackgroundLabel.TextRect.x, m_letterBackgroundLabel.TextRect.y, m_letterBackgroundLabel.TextRect.width, height);
      m_minimumYPositionTextRect = m_maximumYPositionTextRect - (height / UIManager.UIScale);
      m_calculatedHeight = true;
    }

    // The overlay is drawn only until Next is clicked: top art, bottom mask, centred player
    // picture, then the mask again flipped under the top art.
    if (LetterMaskTexture != null && m_letterTopTexture != null && !m_nextButtonClicked) {
      int topHeight = Mathf.RoundToInt(m_letterTopTexture.height * UIManager.UIScale);
      float topX = 0f;
      float topWidth;
      if (NarrowPresentation) {
        topX = UIManager.UIWindowRect.x * UIManager.UIScale;
        topWidth = m_letterTopTexture.width * UIManager.UIScale;
      } else {
        topWidth = Screen.width + 1f;
      }

      // In narrow layout the mask lines up with the text rect in screen pixels, widened 2 pixels
      // on each side; otherwise it starts at 2% of screen width.
      float maskX = NarrowPresentation ? (UIManager.UIWindowRect.x + m_letterBackgroundLabel.X + m_letterBackgroundLabel.TextRect.x) * UIManager.UIScale - 2f : Screen.width * 0.02f;
      float xOffset = Screen.width * 0.1f;
      float maskWidth = NarrowPresentation ? m_letterBackgroundLabel.TextRect.width * UIManager.UIScale + 4f : Screen.width - xOffset;
      int maskHeight = Mathf.RoundToInt(m_stretchedMaskTextureHeight * UIManager.UIScale);
      GUI.DrawTexture(new Rect(topX, 0f, topWidth, topHeight), m_letterTopTexture);
      GUI.DrawTexture(new Rect(maskX, Screen.height - maskHeight, maskWidth, maskHeight), LetterMaskTexture);
      Texture texture = PlayerMonTexture;
      float topCenterY = (topHeight - PlayerMonTexture.height * UIManager.UIScale) / 2f;
      float topCenterX = (Screen.width - xOffset) / 2f;
      float centerOffset = NarrowPresentation ? 0.5f * (Screen.width - texture.width) : topCenterX - ((texture.width * UIManager.UIScale) / 2f);

      GUI.DrawTexture(new Rect(centerOffset, topCenterY, texture.width * UIManager.UIScale, texture.height * UIManager.UIScale), texture);

      // The rotation changes GUI.matrix, so it is saved here and restored after the flipped mask
      // is drawn.
      Matrix4x4 oldMatrix = GUI.matrix;
      Vector2 bottomCenter = new Vector2(maskX, topHeight - 5f);
      // The pivot is the mask rect's centre, so turning 180 degrees flips the mask in place.
      Vector2 bottomPivot = new Vector2(bottomCenter.x + 0.5f * maskWidth, bottomCenter.y + 0.5f * maskHeight);
      GUIUtility.RotateAroundPivot(180, bottomPivot);
      GUI.DrawTexture(new Rect(bottomCenter.x, bottomCenter.y, maskWidth, maskHeight), LetterMaskTexture);
      GUI.matrix = oldMatrix;
    }
    if (m_showSoftwareCursor) {
      DrawSoftwareCursor();
    }
  }

  /// <summary>
  /// This screen keeps no saved state to restore.
  /// </summary>
  protected override void LoadState(TextReader reader) {
  }

  /// <summary>
  /// If the screen is wider than the letter, the UI rect becomes a centred letter-wide column, e.g.
  /// a 1920 screen with a 1024 letter starts it at x=448.
  /// </summary>
  protected override void CreateUIRectangle() {
    if (NarrowPresentation) {
      float letterWidth = m_pcAssetValues.LetterBackgroundPC.width;
      if (Screen.width > letterWidth) {
        UIManager.CreateUIRect(new Rect(0.5f * (Screen.width - letterWidth), 0f, letterWidth, Screen.height), false, true);
      }
    }
  }

  /// <summary>
  /// 0 gives the top position and 1 the end, interpolated linearly; unlike ScrollText this neither
  /// clamps nor updates the arrows.
  /// </summary>
  void SetTextScroll(float relativeScrollAmount) {
    Rect textRect = m_letterBackgroundLabel.TextRect;
    textRect.y = (1.0f - relativeScrollAmount) * m_maximumYPositionTextRect + relativeScrollAmount * m_minimumYPositionTextRect;
    m_letterBackgroundLabel.TextRect = textRect;
  }

  /// <summary>
  /// A positive amount lowers the text rect's Y toward the end, clamped to the range; each arrow
  /// shows only while more text lies that way.
  /// </summary>
  void ScrollText(float amount) {
    Rect textRect = m_letterBackgroundLabel.TextRect;
    textRect.y -= amount;
    textRect.y = Mathf.Max(m_minimumYPositionTextRect, textRect.y);
    textRect.y = Mathf.Min(m_maximumYPositionTextRect, textRect.y);
    m_letterBackgroundLabel.TextRect = textRect;
    m_upLabel.Enabled = !(textRect.y >= m_maximumYPositionTextRect);
    m_downLabel.Enabled = !(textRect.y <= m_minimumYPositionTextRect);
  }

  void OnNextButtonClicked(UIElement element, Vector2 position) {
    m_letterBackgroundLabel.Enabled = false;
    m_nextButton.Enabled = false;
    m_nextButtonClicked = true;
    CreateLevelNamePresentation(LevelBase.LocalizedLevelName(LanguageManager, LevelToLoadAfterLetter), true);
    LoadLevel(LevelToLoadAfterLetter, true);
  }

  /// <summary>
  /// Puts 10 spaces at the start and after every newline that begins a non-empty line, e.g. "A\nB"
  /// becomes 10 spaces, "A\n", 10 spaces, "B".
  /// </summary>
  static string AddSpacingToParagraphs(string localisedLetterText) {
    string retStr = null;
    int paddingForEachNewParagraph = 10;
    for (int i = 0; i < paddingForEachNewParagraph; ++i) {
      retStr = retStr + ' ';
    }
    retStr = retStr + localisedLetterText[0];
    for (int i = 1; i < localisedLetterText.Length; i++) {
      if (localisedLetterText[i-1] == '\n' && localisedLetterText[i] != '\n') {
        for (int j = 0; j < paddingForEachNewParagraph; j++) {
          retStr = retStr + ' ';
        }
      }
      retStr = retStr + localisedLetterText[i];
    }
    return retStr;
  }

  /// <summary>
  /// Handles only the primary finger: moves scroll by the finger's Y change in UI units, and zoom
  /// steps scroll a fixed 20 UI units back (in) or forward (out).
  /// </summary>
  bool InputHandler(InputEvent inputEvent, FingerID finger) {
    if (finger != FingerID.Primary) {
      return false;
    }

    bool useInput = false;

    Vector2 fingerPosition = new Vector2(inputEvent.FingerX, inputEvent.FingerY);

    if (inputEvent.Type == InputEvent.EventType.FingerMove) {

      float amount = fingerPosition.y - m_previousFingerPosition.y;
      amount *= 1.0f / UIManager.UIScale;
      // Each input stores its speed and restarts inertia, so release continues at the last speed.
      m_scrollSpeed = amount / Time.deltaTime;
      m_inertiaTime = 0f;
      ScrollText(amount);
      useInput = true;


    } else if (inputEvent.Type == InputEvent.EventType.ZoomIn ||
      inputEvent.Type == InputEvent.EventType.ZoomInStep) {
      float amount = -20f * (1.0f / UIManager.UIScale);
      m_scrollSpeed = amount / Time.deltaTime;
      m_inertiaTime = 0f;
      ScrollText(amount);
      useInput = true;
    } else if (inputEvent.Type == InputEvent.EventType.ZoomOut ||
      inputEvent.Type == InputEvent.EventType.ZoomOutStep) {
      float amount = 20f * (1.0f / UIManager.UIScale);
      m_scrollSpeed = amount / Time.deltaTime;
      m_inertiaTime = 0f;
      ScrollText(amount);
      useInput = true;
    }

    // Every primary-finger event, even an unhandled type, updates the position and turns off
    // voice-over scrolling for good.
    m_previousFingerPosition = fingerPosition;
    m_automaticScroll = false;

    return useInput;
  }
}
