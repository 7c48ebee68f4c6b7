/*
 * Runs a menu where the player types a new profile name, checks it, then creates and activates
 * that profile. The constructor builds a title bar, a centred input background with a prompt, and
 * OK and cancel buttons. OnGUI draws an immediate-mode text field over the background each frame
 * and keeps m_profileName upper-cased and at most 12 characters. OK runs IsValidProfileName: a
 * failure puts a localized error in the title bar, and Update hides it after 4 seconds. A success
 * either loads the title menu, goes back, or loads the first tutorial level.
 */
using System.Text.RegularExpressions;
using UnityEngine;

class CreateProfileMenu : Menu {
  UIButton m_inputBox;
  UIButton m_okButton;
  UIButton m_cancelButton;
  UILabel m_titleBar;
  UILabel m_inputBoxBackground;

  string m_profileName;
  readonly string m_createProfileString;

  /// <summary>
  /// Seconds the error message stays in the title bar; OK sets it to 4, Update counts it down and
  /// restores the normal title once it reaches zero.
  /// </summary>
  float m_timeLeftToShowMessage;

  public CreateProfileMenu(MenuController menuController, Menu parentMenu)
      : base(menuController, parentMenu, LocalizedStringID.Profiles) {
    m_profileName = string.Empty;
    m_createProfileString = MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.Enter_Name);

    m_titleBar = new UILabel(0, 0, 90, ManagedTextureID.MainMenuBottomBar, menuController.UIManager);
    m_titleBar.Origin = OriginType.TopLeft;
    m_titleBar.TextSkin = UISkins.ChineseRocksNormal;
    m_titleBar.TextColour = Color.grey;
    m_titleBar.Enabled = true;
    m_titleBar.SetSize(menuController.UIManager.UIWidth, 98);
    m_titleBar.TextRect = new Rect(0.0f, 0.0f, m_titleBar.Width, m_titleBar.Height);

    m_inputBoxBackground = new UILabel(0, 0, 72, ManagedTextureID.enterNameBackground, MenuController.UIManager);
    m_inputBoxBackground.Origin = OriginType.TopLeft;
    m_inputBoxBackground.Enabled = true;
    m_inputBoxBackground.SetSize(menuController.UIManager.UIWidth, m_inputBoxBackground.Height);
    m_inputBoxBackground.SetScreenCentrePosition();

    m_inputBox = new UIButton(0, 0, 70, ManagedTextureID.enterName, MenuController.UIManager);
    m_inputBox.Origin = OriginType.TopLeft;
    m_inputBox.Text = m_createProfileString;
    m_inputBox.TextSkin = UISkins.BigSkin;
    m_inputBox.TextColour = Color.white;
    m_inputBox.TextBorder = true;
    m_inputBox.Enabled = true;
    m_inputBox.SetScreenCentrePosition();
    // Centres the input box vertically inside its background, e.g. a background 100 tall with a
    // box 60 tall puts the box 20 below the background's top.
    m_inputBox.Y = m_inputBoxBackground.Y + (m_inputBoxBackground.Height - m_inputBox.Height) * 0.5f;

    // With no parent menu a successful OK loads the first tutorial level, so the button shows the
    // go texture instead of ok.
    ManagedTextureID okButtonTexture = Parent != null ? ManagedTextureID.menu_ok : ManagedTextureID.menu_go;

    m_okButton = new UIButton(0, 0 + menuController.UIManager.UIWindowRect.yMin, 70, okButtonTexture, MenuController.UIManager);
    m_okButton.Origin = OriginType.BottomRight;
    m_okButton.Enabled = false;
    m_okButton.ClickedSound = menuController.MenuTuningValues.AnyMenuAcceptButtonSound;
    m_okButton.ClickedSoundVolume = menuController.MenuTuningValues.AnyMenuAcceptButtonSoundVolume;
    m_okButton.OnClicked += OnOKButtonClicked;

    m_cancelButton = new UIButton(0, 0, 70, ManagedTextureID.menu_cancel, MenuController.UIManager);
    m_cancelButton.Origin = OriginType.BottomLeft;
    m_cancelButton.Enabled = false;
    m_cancelButton.ClickedSound = menuController.MenuTuningValues.AnyMenuCancelButtonSound;
    m_cancelButton.ClickedSoundVolume = menuController.MenuTuningValues.AnyMenuCancelButtonSoundVolume;
    m_cancelButton.OnClicked += OnCancelButtonClicked;
  }

  /// <summary>
  /// Escape only leaves this menu once at least one profile exists, so the player cannot back out
  /// without making one.
  /// </summary>
  public override void OnEscape() {
    if (ProfileManager.HasProfiles) {
      base.OnEscape();
    }
  }

  /// <summary>
  /// The error title bar is always hidden here and only OK failures show it; cancel appears only
  /// when an active profile exists to return to.
  /// </summary>
  public override bool Enabled {
    set {
      base.Enabled = value;
      m_inputBox.Enabled = value;
      m_inputBoxBackground.Enabled = value;
      m_okButton.Enabled = value;
      m_titleBar.Enabled = false;
      m_cancelButton.Enabled = value && ProfileManager.ActivePlayerProfile != null;
      EnableBackButton(false);
    }
  }

  public override void Destroy() {
    m_inputBox.Destroy();
    m_inputBox = null;
    m_inputBoxBackground.Destroy();
    m_inputBoxBackground = null;
    m_okButton.Destroy();
    m_okButton = null;
    m_cancelButton.Destroy();
    m_cancelButton = null;
    m_titleBar.Destroy();
    m_titleBar = null;
    base.Destroy();
  }

  public override Menu Copy() {
    CreateProfileMenu menu = new CreateProfileMenu(MenuController, Parent);
    menu.Enabled = false;
    return menu;
  }

  /// <summary>
  /// In Steam run mode, releasing Return or keypad Enter submits the name and skips drawing the
  /// field for that event.
  /// </summary>
  public override void OnGUI() {
    if (LevelBase.RunMode == RunMode.Steam) {
      if (Event.current.type == EventType.KeyUp &&
          (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter)) {
        OnOKButtonClicked(null, Vector2.zero);            
        return;
      }
    }

    GUI.skin = UISkins.BigSkin.Skin;
    GUI.SetNextControlName("ProfileNameField");
    Rect textBoxPosition = new Rect(MenuController.UIManager.UIWindowRect.x + m_inputBoxBackground.X,
      MenuController.UIManager.UIWindowRect.y + m_inputBoxBackground.Y, m_inputBoxBackground.Width, m_inputBoxBackground.Height);

    textBoxPosition = textBoxPosition.Scale(MenuController.UIManager.UIScale);
    // The field accepts at most 12 characters and the result is upper-cased, so the stored name
    // never holds lower-case letters.
    string newProfileName = GUI.TextField(textBoxPosition, m_profileName, 12).ToUpper();
    // Once the field has focus the prompt text is cleared so it does not show behind typed input.
    if (GUI.GetNameOfFocusedControl() != string.Empty) {
      m_inputBox.Text = string.Empty;
    }
    // Any edit clears both the prompt and any error text in the title bar.
    if (newProfileName != m_profileName) {
      m_titleBar.Text = m_inputBox.Text = string.Empty;
      m_profileName = newProfileName;
    }
  }

  /// <summary>
  /// Checks in order: empty, only spaces, any character outside ASCII letters, digits and space,
  /// then an existing profile of that name; the first failure sets its message ID and returns
  /// false.
  /// </summary>
  static bool IsValidProfileName(string name, out LocalizedStringID errorMessageID) {
    errorMessageID = LocalizedStringID.None;

    if (name.Length == 0) {
      errorMessageID = LocalizedStringID.WrongCharactersProfile;
      return false;
    }

    int spaceCount = 0;
    foreach (char c in name) {
      if (c == ' ') spaceCount++;
    }
    // E.g. "   " counts 3 spaces against length 3 and is rejected, while "A B" passes this check.
    if (spaceCount == name.Length) {
      errorMessageID = LocalizedStringID.WrongCharactersProfile;
      return false;
    }

    Match match = Regex.Match(name, @"[^a-zA-Z0-9\ ]");
    if (match.Success) {
      errorMessageID = LocalizedStringID.WrongCharactersProfile;
      return false;
    }

    if (ProfileManager.ProfileExists(name)) {
      errorMessageID = LocalizedStringID.SameProfileName;
      return false;
    }

    return true;
  }

  void OnOKButtonClicked(UIElement element, Vector2 position) {
    LocalizedStringID errorMessageID;
    if (!IsValidProfileName(m_profileName, out errorMessageID)) {
      if (errorMessageID != LocalizedStringID.None) {
        m_titleBar.Text = MenuController.LanguageManager.GetLocalizedString(errorMessageID);
        m_titleBar.Enabled = true;
        // Swaps the menu's normal title out for the 4-second error shown in m_titleBar.
        EnableTitleBar = false;
        m_timeLeftToShowMessage = 4.0f;
      }
      return;
    }

    // The profile is created first and then activated under the same name.
    ProfileManager.CreateProfile(m_profileName);
    ProfileManager.ActivateProfile(m_profileName);

    // A parent menu in the first-time setup level goes to the title menu, any other parent just
    // goes back, and with no parent the game starts the first tutorial level.
    if (Parent != null && Application.loadedLevelName == "kindle_first_time_setup") {
      MenuController.LoadLevel("title_menu");
    } else if (Parent != null) {
      Back();
    } else {
      MenuController.LoadLevel(Main.TutorialLevelNames[0]);
    }
  }

  void OnCancelButtonClicked(UIElement element, Vector2 position) {
    Back();
  }

  /// <summary>
  /// Counts down the error display and, when it runs out, hides the error and brings back the
  /// normal title.
  /// </summary>
  public override void Update(float deltaTime) {
    if (m_timeLeftToShowMessage > 0) {
      m_timeLeftToShowMessage -= deltaTime;
      if (m_timeLeftToShowMessage <= 0) {
        m_titleBar.Enabled = false;
        EnableTitleBar = true;
      }
    }
    base.Update(deltaTime);
  }
}
