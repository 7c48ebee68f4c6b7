/*
 * Builds and runs the game's main menu: a camera scroll and fade-in intro, a logo, a bottom bar
 * with small corner buttons, a row of mode buttons, and on mobile a slide-up popup of sharing and
 * rating buttons. The constructor creates every element and adds most of them to
 * m_mainMenuElements, so the Enabled setter, Update and Destroy can treat them as one group. While
 * m_doScroll is set, Update moves the camera and sets element alpha. Once the intro ends, Update
 * instead animates the popup and the inherited mini-button slide. A full-screen transparent
 * button, and Escape, skip the intro by feeding Update a sentinel delta of 10000. Escape outside
 * the intro toggles a quit-confirmation dialog.
 */
using System.Collections.Generic;
using UIDialogs;
using UnityEngine;

public class MainMenu : Menu
{
    /// <summary>
    /// Used as the gap between the mode buttons on desktop; mobile uses 20 instead.
    /// </summary>
    private const int TitleYPositionFromTop = 60;
    private const int SpacingBetweenTitleAndFirstOption = 40;
    /// <summary>
    /// Height of the bottom bar; SocialPopup also subtracts it so the opened popup sits just above
    /// the bar.
    /// </summary>
    private const int BottomBarHeight = 95;

    /// <summary>
    /// True while the intro scroll and fade are running; Update clears it once both camera and
    /// alpha reach 1, and it also decides whether the skip background is enabled.
    /// </summary>
    private bool m_doScroll;

    /// <summary>
    /// Cleared whenever the menu goes from disabled to enabled, so the popup comes back closed;
    /// nothing shown here sets it true.
    /// </summary>
    private bool m_showPopupElements;

    /// <summary>
    /// Time accumulated by Update since construction; each normal step adds at most 0.1 s, so a
    /// long frame cannot jump the intro ahead.
    /// </summary>
    private float m_timePassed;

    private readonly float m_scrollStartY;
    private readonly float m_scrollEndY;
    private readonly float m_scrollTime;
    private readonly float m_fadeStartTime;
    private readonly float m_fadeEndTime;

    private readonly UIButton m_background;

    private readonly SocialPopup m_socialPopup;

    // Keep track of all the buttons and elements live on the main menu.
    private List<UIButton> m_devButtons = new List<UIButton>();
    private List<UIElement> m_mainMenuElements = new List<UIElement>();

    /// <summary>
    /// Starts true on every new instance, so the constructor's m_doScroll test comes down to
    /// allowScroll and the device check.
    /// </summary>
    private readonly bool m_firstTime = true;

    // Used to keep track of when to ask whether users wants to exit
    private InformationDialog m_exitDialog;

    /// <summary>
    /// Vertical strip of share and rate buttons that rests just below the bottom edge of the UI (Y
    /// = UIHeight) and slides up above the bottom bar when toggled. Each Update re-places the
    /// buttons under the background so they move together.
    /// </summary>
    private class SocialPopup
    {
        // in pixels. height of background is calculated depending on number of buttons.
        private const float ButtonOffsetX = 15;
        private const float ButtonOffsetY = 8;
        private const float ButtonSpacing = 65;
        private const float BackgroundWidth = 90;
        private const float AnimTime = 0.5f;

        private class SocialButton
        {
            public UIButton Button { get; private set; }

            /// <summary>
            /// Creates a top-left-origin button that plays the given sound and calls onClicked when
            /// clicked.
            /// </summary>
            public SocialButton(float x, float y, ManagedTextureID image, UIButton.Clicked onClicked, AudioClip clickSound, float clickVolume)
            {
                UIManager uiManager = LevelBase.TheLevelBase.UIManager;
                Button = new UIButton(x, y, 71, image, false, uiManager) { Origin = OriginType.TopLeft, ClickedSound = clickSound, ClickedSoundVolume = clickVolume, Enabled = true };
                Button.OnClicked += onClicked;
            }

            public bool Enabled { set { Button.Enabled = value; } }

            public void Destroy()
            {
                Button.Destroy();
            }
        }

        private readonly UILabel m_background;
        private readonly List<SocialButton> m_buttons = new List<SocialButton>();
        private float m_backgroundTargetY;
        private float m_animStartTime;

        public SocialPopup(MainMenu mainMenu)
        {
            // The iPhone gets an extra mail button, so the background height must count it. For
            // example, 4 buttons give 4 × 65 + 2 × 8 = 276 pixels and 3 give 211.
            int numButtons = (Application.platform == RuntimePlatform.IPhonePlayer) ? 4 : 3;

            float backgroundHeight = (numButtons * ButtonSpacing) + (2 * ButtonOffsetY);

            UIManager uiManager = LevelBase.TheLevelBase.UIManager;
            MenuTuningValues menuTuningValues = mainMenu.MenuController.MenuTuningValues;

            // Placed at the UI's right edge and at Y = UIHeight, which is the closed, off-screen
            // position.
            m_background = new UILabel(uiManager.UIWidth - BackgroundWidth, uiManager.UIHeight, 72, ManagedTextureID.MainMenuBottomBar, true, uiManager) { Origin = OriginType.TopLeft, Enabled = true };
            m_background.SetSize(BackgroundWidth, backgroundHeight);

            float buttonX = m_background.X + ButtonOffsetX;
            float buttonY = m_background.Y + ButtonOffsetY;

            // Buttons are stacked top-down, 65 apart, starting 8 below the background's top edge;
            // the order here is the order Update keeps.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                m_buttons.Add(new SocialButton(buttonX, buttonY, ManagedTextureID.mail, mainMenu.OnEmailButtonClicked, menuTuningValues.MainMenuEmailButtonSound, menuTuningValues.MainMenuEmailButtonSoundVolume));
                buttonY += ButtonSpacing;
            }

            m_buttons.Add(new SocialButton(buttonX, buttonY, ManagedTextureID.twitter, OnTwitterButtonClicked, menuTuningValues.MainMenuTwitterButtonSound, menuTuningValues.MainMenuTwitterButtonSoundVolume));
            buttonY += ButtonSpacing;

            m_buttons.Add(new SocialButton(buttonX, buttonY, ManagedTextureID.facebook, OnFacebookButtonClicked, menuTuningValues.MainMenuFacebookButtonSound, menuTuningValues.MainMenuFacebookButtonSoundVolume));
            buttonY += ButtonSpacing;

            m_buttons.Add(new SocialButton(buttonX, buttonY, ManagedTextureID.star, OnRateButtonClicked, menuTuningValues.MainMenuStoreButtonSound, menuTuningValues.MainMenuStoreButtonSoundVolume));

            // A target equal to UIHeight means closed; ToggleOpen relies on that comparison.
            m_backgroundTargetY = uiManager.UIHeight;
        }

        /// <summary>
        /// Enabling only shows the elements. Disabling also snaps the strip back to the closed
        /// position and cancels any running slide, so the next open starts from off screen.
        /// </summary>
        public bool Enabled
        {
            set
            {
                m_background.Enabled = value;

                foreach (SocialButton socialButton in m_buttons)
                {
                    socialButton.Enabled = value;
                }

                UIManager uiManager = LevelBase.TheLevelBase.UIManager;

                if (!value)
                {
                    m_background.Y = m_backgroundTargetY = uiManager.UIHeight;
                    m_animStartTime = 0;
                }
            }
        }

        public void Destroy()
        {
            m_background.Destroy();
            foreach (SocialButton socialButton in m_buttons)
            {
                socialButton.Destroy();
            }
        }

        /// <summary>
        /// If the target is above the bottom edge, the popup is open or opening and is sent back
        /// off screen. Otherwise it is enabled and aimed at UIHeight − background height − 95.
        /// Closing leaves the elements enabled but moves them off screen. Either way the slide
        /// timer restarts.
        /// </summary>
        public void ToggleOpen()
        {
            UIManager uiManager = LevelBase.TheLevelBase.UIManager;
            if (m_backgroundTargetY < uiManager.UIHeight)
            {
                m_backgroundTargetY = uiManager.UIHeight;      // uiManager.UIHeight is the position off screen
            }
            else
            {
                Enabled = true;
                m_backgroundTargetY = uiManager.UIHeight - m_background.Height - BottomBarHeight;    // uiManager.UIHeight is the position of the bottom of the screen, so subtract background height & bottom bar height to position it above the main bottom bar
            }

            m_animStartTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// An m_animStartTime of 0 means no slide is running.
        /// </summary>
        public void Update()
        {
            if (m_animStartTime != 0)
            {
                // Interp rises from 0 to 1 over 0.5 s, but the Lerp starts from the current Y on
                // every frame, so the strip covers most of the distance early and eases into the
                // target. At 0.25 s each frame moves it halfway there. The slide ends exactly when
                // interp reaches 1, which puts Y on the target.
                float interp = Mathf.Clamp((Time.realtimeSinceStartup - m_animStartTime) / AnimTime, 0, 1);
                m_background.Y = Mathf.Lerp(m_background.Y, m_backgroundTargetY, interp);

                if (interp == 1)
                {
                    m_animStartTime = 0;
                }
            }

            // The buttons are re-stacked every frame, not only during a slide, so they always
            // follow the background.
            float buttonY = m_background.Y + ButtonOffsetY;

            foreach (SocialButton socialButton in m_buttons)
            {
                socialButton.Button.Y = buttonY;
                buttonY += ButtonSpacing;
            }
        }
    }

    /// <summary>
    /// Scrolling needs allowScroll and is skipped on the first-generation iPad. With scrolling, the
    /// camera starts at scrollStartY and Update moves it. With scroll allowed but not run, the
    /// camera is put straight at scrollEndY. With allowScroll false the camera is left where it is.
    /// </summary>
    public MainMenu(MenuController menuController, float scrollStartY, float scrollEndY, float scrollTime, float scrollDelay, float fadeStartTime, float fadeEndTime, bool allowScroll) : base(menuController, null, LocalizedStringID.None)
    {
        Main main = menuController.Main;
        m_doScroll = allowScroll && m_firstTime && !main.RunningOniPad1;

        if (allowScroll)
        {
            if (m_doScroll)
            {
                m_firstTime = false;

                m_scrollStartY = scrollStartY;
                m_scrollEndY = scrollEndY;
                m_scrollTime = scrollTime;
                ScrollDelay = scrollDelay;
                m_fadeStartTime = fadeStartTime;
                m_fadeEndTime = fadeEndTime;

                GameObject camera = GameObject.Find("Main Camera");
                Vector3 cameraPos = camera.transform.position;
                cameraPos.y = scrollStartY;
                camera.transform.position = cameraPos;
            }
            else
            {
                GameObject camera = GameObject.Find("Main Camera");
                Vector3 cameraPos = camera.transform.position;
                cameraPos.y = scrollEndY;
                camera.transform.position = cameraPos;
            }
        }
        else
        {
            m_firstTime = false;
        }

        UIManager uiManager = menuController.UIManager;

        // --------------------------- Background

        m_background = new UIButton(0, 0, 0, ManagedTextureID.Unselectable_shared, uiManager) { Colour = Color.clear, Origin = OriginType.TopLeft, HandlesInputEvents = true, Enabled = m_doScroll, ScreenPositioningX = true, ScreenPositioningY = true, ScreenScalingX = true, ScreenScalingY = true };
        m_background.OnClicked += OnBackgroundClicked;
        m_background.SetSize(Screen.width, Screen.height);
        m_mainMenuElements.Add(m_background);

        // Levels whose name contains "night" get the night logo.
        bool logoSmall = Application.loadedLevelName.Contains("night");

        UILabel topLogo;

        // Large screens on desktop get a large logo texture scaled against a 1920-wide reference
        // with a 0.9 margin. For example, Screen.width 1600 gives 0.9 × 1600 / 1920 = 0.75, so a
        // 1000 × 400 logo becomes 750 × 300.
        if (DesktopPresentation && Screen.width >= 1400 && Screen.height >= 800)
        {
            PCAssetValues pcAssetValues = null;
            pcAssetValues = LevelBase.TheLevelBase.GameTuningValues.PCAssetValues.GetComponent<PCAssetValues>();

            Texture logoTexture = logoSmall ? pcAssetValues.MainMenuLargeLogoNight : pcAssetValues.MainMenuLargeLogo;
            float scaleDownRatio = 0.9f * Screen.width / 1920f;

            topLogo = new UILabel(0, 0, 72, logoTexture, true, uiManager) { Origin = OriginType.TopLeft, Enabled = true, ScreenPositioningX = true, ScreenPositioningY = true};
            topLogo.SetSize(Mathf.RoundToInt(topLogo.Width * scaleDownRatio), Mathf.RoundToInt(topLogo.Height * scaleDownRatio));
        }
        else
        {
            ManagedTextureID logoTexture = logoSmall ? ManagedTextureID.MainMenuLogoNight : ManagedTextureID.MainMenuLogo;
            topLogo = new UILabel(0, 0, 72, logoTexture, true, uiManager) { Origin = OriginType.TopLeft, Enabled = true };
        }
        topLogo.SetScreenCentrePosition();
        topLogo.Y = 102;
        
        // Tall desktop screens (height at least 1000) push the logo 65 further down, from 102 to
        // 167.
        if (DesktopPresentation && Screen.width >= 1400 && Screen.height >= 1000)
        {
            topLogo.Y += 65;
        }

        m_mainMenuElements.Add(topLogo);

        // On desktop the bar is screen-positioned and stretched to the real screen width; on
        // mobile it spans the UI width.
        var bottomBar = new UILabel(0, 0, 71, ManagedTextureID.MainMenuBottomBar, true, uiManager) { ScreenPositioningX = DesktopPresentation, ScreenScalingX = DesktopPresentation };
        int width = DesktopPresentation ? Screen.width : menuController.UIManager.UIWidth;
        bottomBar.SetSize(width, BottomBarHeight);
        m_mainMenuElements.Add(bottomBar);

        int buttonSize = uiManager.GetTextureHeight(ManagedTextureID.optionsCog);
        // Centres a mini button of the options icon's height within the bar's height. For example,
        // a 75-high icon in the 95-high bar gives an offset of (95 − 75) / 2 = 10 from the bar's
        // Y.
        m_miniButtonsY = Mathf.RoundToInt(bottomBar.Y + ((bottomBar.Height - buttonSize) / 2.0f));

        // -------------------------- Bottom bar buttons

        if (DesktopPresentation)
        {
            UIButton optionsButton = new UIButton(20, m_miniButtonsY, 70, ManagedTextureID.optionsCog, true, uiManager)
            {
                Origin = OriginType.BottomRight,
                ClickedSound = menuController.MenuTuningValues.MainMenuOptionsButtonSound,
                ClickedSoundVolume = menuController.MenuTuningValues.MainMenuOptionsButtonSoundVolume
            };
            optionsButton.OnClicked += OnOptionsButtonClicked;
            m_mainMenuElements.Add(optionsButton);
            m_miniButtons.Add(optionsButton);
        }

        if (DesktopPresentation)
        {
            UIButton exitButton = new UIButton(20, m_miniButtonsY, 70, ManagedTextureID.exit_pc, true, uiManager)
            {
                Origin = OriginType.BottomLeft,
                ClickedSound = menuController.MenuTuningValues.MainMenuOptionsButtonSound,
                ClickedSoundVolume = menuController.MenuTuningValues.MainMenuOptionsButtonSoundVolume
            };
            exitButton.OnClicked += OnExitButtonClicked;
            m_mainMenuElements.Add(exitButton);
            m_miniButtons.Add(exitButton);
        }
        else
        {
            UIButton optionsButton = new UIButton(20, m_miniButtonsY, 70, ManagedTextureID.optionsCog, true, uiManager)
            {
                Origin = OriginType.BottomLeft,
                ClickedSound = menuController.MenuTuningValues.MainMenuOptionsButtonSound,
                ClickedSoundVolume = menuController.MenuTuningValues.MainMenuOptionsButtonSoundVolume
            };
            optionsButton.OnClicked += OnOptionsButtonClicked;
            m_mainMenuElements.Add(optionsButton);
            m_miniButtons.Add(optionsButton);

            UIButton twitterThumbButton = new UIButton(20, m_miniButtonsY, 70, ManagedTextureID.thumb, true, uiManager)
            {
                Origin = OriginType.BottomRight,
                ClickedSound = menuController.MenuTuningValues.UpgradesScreenCategoryButtonSound,
                ClickedSoundVolume = menuController.MenuTuningValues.UpgradesScreenCategoryButtonSoundVolume
            };
            twitterThumbButton.OnClicked += OnSocialOptionsButtonClicked;
            m_mainMenuElements.Add(twitterThumbButton);
            m_miniButtons.Add(twitterThumbButton);
        }

        float spacing = DesktopPresentation ? TitleYPositionFromTop : 20;

        // Sets the first X of a row of three 204-wide buttons separated by spacing; 306 is half of
        // 3 × 204. With a UI width of 1024 and spacing 20 this gives X = 186, 410 and 634. The
        // last button then ends at 838, which mirrors 186 around 512.
        float buttonCenter = 0.5f * uiManager.UIWidth - 306f - spacing;

        {
            UIButton campaignButton = new UIButton(buttonCenter, 8f, 70f, ManagedTextureID.redMenu, true, uiManager) { ClickedSound = menuController.MenuTuningValues.MainMenuCampaignButtonSound, ClickedSoundVolume = menuController.MenuTuningValues.MainMenuCampaignButtonSoundVolume, Text = MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.Campaign), TextColour = Color.white, TextSkin = UISkins.ChineseRocksNormal };
            campaignButton.SetSize(204f, campaignButton.Height);
            campaignButton.TextRect = new Rect(0f, 0f, campaignButton.Width, campaignButton.Height);
            campaignButton.OnClicked += OnCampaignButtonClicked;
            m_mainMenuElements.Add(campaignButton);
        }

        buttonCenter += 204f + spacing;

        {
            UIButton skirmishButton = new UIButton(buttonCenter, 8f, 70f, ManagedTextureID.blueMenu, true, uiManager) { ClickedSound = menuController.MenuTuningValues.MainMenuSkirmishButtonSound, ClickedSoundVolume = menuController.MenuTuningValues.MainMenuSkirmishButtonSoundVolume, Text = MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.Skirmish), TextColour = Color.white, TextSkin = UISkins.ChineseRocksNormal };
            skirmishButton.SetSize(204f, skirmishButton.Height);
            skirmishButton.TextRect = new Rect(0f, 0f, skirmishButton.Width, skirmishButton.Height);
            skirmishButton.OnClicked += OnSkirmishButtonClicked;
            m_mainMenuElements.Add(skirmishButton);
        }

        buttonCenter += 204f + spacing;

        // Steam builds get a gallery button and mobile builds a multiplayer button in the third
        // slot; other run modes get only two buttons.
        if (LevelBase.RunMode == RunMode.Steam)
        {
            UIButton galleryButton = new UIButton(buttonCenter, 8f, 70f, ManagedTextureID.redMenu, true, uiManager) {ClickedSound = menuController.MenuTuningValues.MainMenuOptionsButtonSound, ClickedSoundVolume = menuController.MenuTuningValues.MainMenuOptionsButtonSoundVolume, Text = MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.Gallery_Text), TextColour = Color.white, TextSkin = UISkins.ChineseRocksNormal };
            galleryButton.SetSize(204f, galleryButton.Height);
            galleryButton.TextRect = new Rect(0f, 0f, galleryButton.Width, galleryButton.Height);
            galleryButton.OnClicked += OnGalleryButtonClicked;
            m_mainMenuElements.Add(galleryButton);
        }
        else if (LevelBase.RunMode == RunMode.Mobile)
        {
            UIButton multiplayerButton = new UIButton(buttonCenter, 8f, 70f, ManagedTextureID.redMenu, true, uiManager) { ClickedSound = menuController.MenuTuningValues.MainMenuMultiplayerButtonSound, ClickedSoundVolume = menuController.MenuTuningValues.MainMenuMultiplayerButtonSoundVolume, Text = MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.Multiplayer), TextColour = Color.white, TextSkin = UISkins.ChineseRocksNormal};
            multiplayerButton.SetSize(204f, multiplayerButton.Height);
            multiplayerButton.TextRect = new Rect(0f, 0f, multiplayerButton.Width, multiplayerButton.Height);
            multiplayerButton.OnClicked += OnMultiplayerButtonClicked;
            m_mainMenuElements.Add(multiplayerButton);
        }

        // Only mobile builds create the popup; every later use checks it for null.
        if (LevelBase.RunMode == RunMode.Mobile)
        {
            m_socialPopup = new SocialPopup(this);
        }
    }

    public float ScrollDelay { private get; set; }

    /// <summary>
    /// On a disabled-to-enabled change, m_showPopupElements is cleared first so the popup stays
    /// hidden. The skip background is enabled only if the intro is still running.
    /// </summary>
    public override bool Enabled
    {
        set
        {
            if (base.Enabled == false && value)
            {
                m_showPopupElements = false;
            }

            base.Enabled = value;

            foreach (UIButton button in m_devButtons)
            {
                button.Enabled = value;
            }

            if (m_socialPopup != null)
            {
                m_socialPopup.Enabled = value && m_showPopupElements;
            }

            foreach (UIElement element in m_mainMenuElements)
            {
                if (element == m_background)
                {
                    element.Enabled = value && m_doScroll;
                }
                else
                {
                    element.Enabled = value;
                }
            }
        }
    }

    /// <summary>
    /// Elements also in m_mainButtons are skipped so that base.Destroy, which destroys that list,
    /// does not destroy them a second time.
    /// </summary>
    public override void Destroy()
    {
        foreach (UIButton button in m_devButtons)
        {
            button.Destroy();
        }

        m_devButtons = null;

        foreach (UIElement element in m_mainMenuElements)
        {
            if (!m_mainButtons.Contains(element))
            {
                element.Destroy();
            }
        }

        m_mainMenuElements = null;

        if (m_socialPopup != null)
        {
            m_socialPopup.Destroy();
        }

        base.Destroy();
    }

    /// <summary>
    /// Passes the current m_doScroll as allowScroll. A copy made after the intro finished therefore
    /// neither scrolls nor moves the camera. The copy starts disabled.
    /// </summary>
    public override Menu Copy()
    {
        return new MainMenu(MenuController, m_scrollStartY, m_scrollEndY, m_scrollTime, ScrollDelay, m_fadeStartTime, m_fadeEndTime, m_doScroll) { Enabled = false };
    }

    /// <summary>
    /// Update with the 10000 sentinel pushes m_timePassed far past every time limit, so camera
    /// alpha and fade alpha both clamp to 1 in one call and the end state is reached at once.
    /// </summary>
    private void OnBackgroundClicked(UIElement element, Vector2 position)
    {
        Update(10000f);
        element.Enabled = false;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        // The 10000 sentinel is added in full. Any other delta is capped at 0.1, so a 0.5 s hitch
        // counts as 0.1 s of intro time.
        m_timePassed += (deltaTime == 10000f) ? deltaTime : Mathf.Min(0.1f, deltaTime);

        if (m_doScroll)
        {
            float elementAlpha = 0.0f;
            float cameraScrollAlpha = 0.0f;

            // Before ScrollDelay has passed, both alphas stay 0, so every element except the
            // background is fully transparent.
            if (m_timePassed >= ScrollDelay)
            {
                GameObject camera = GameObject.Find("Main Camera");
                Vector3 cameraPos = camera.transform.position;

                float scrollTime = m_timePassed - ScrollDelay;

                // Scroll camera from mainmenu start position to top mainmenu. Scroll only if time is bigger than delay.
                // Ease in and out.
                cameraScrollAlpha = ((Mathf.Sin(Mathf.PI * 1.5f + (Mathf.PI * Mathf.Min(1.0f, scrollTime / m_scrollTime))) + 1.0f) / 2.0f);
                cameraPos.y = Mathf.Lerp(m_scrollStartY, m_scrollEndY, cameraScrollAlpha);
                camera.transform.position = cameraPos;

                // The fade is timed from the scroll start and eased with a quarter sine. For
                // example, with fadeStartTime 1 and fadeEndTime 3, a scroll time of 2 gives
                // sin(π/4 × 1), about 0.71.
                elementAlpha = Mathf.Sin((Mathf.PI / 2.0f) * Mathf.Max(0.0f, Mathf.Min(1.0f, (scrollTime - m_fadeStartTime) / (m_fadeEndTime - m_fadeStartTime))));
            }

            foreach (UIElement element in m_mainMenuElements)
            {
                // The invisible background keeps its colour.
                if (element == m_background)
                {
                    continue;
                }

                Color elementColour = element.Colour;
                elementColour.a = elementAlpha;
                element.Colour = elementColour;
            }

            // End state, if camera has moved and alpha is back to 1, so reset m_doScroll and disable the background.
            if (elementAlpha >= 1.0f && cameraScrollAlpha >= 1.0f)
            {
                m_doScroll = false;
                m_background.Enabled = false;
            }
        }
        else
        {
            // The popup and mini-button animations run only after the intro; during the intro the
            // mini buttons stay where the last reset put them.
            if (m_socialPopup != null)
            {
                m_socialPopup.Update();
            }

            UpdateMiniButtonPositions(deltaTime);
        }
    }

    private void OnSkirmishButtonClicked(UIElement element, Vector2 position)
    {
        MenuController.OpenChildMenu(new SkirmishMenu(MenuController, this));
    }

    private void OnOptionsButtonClicked(UIElement element, Vector2 position)
    {
        MenuController.OpenChildMenu(new OptionsMenu(MenuController, this, false));
    }

    private void OnExitButtonClicked(UIElement element, Vector2 position)
    {
        OnEscape();
    }

    /// <summary>
    /// Escape first skips a running intro, then closes an open quit dialog, and only then opens
    /// one. The dialog callbacks clear m_exitDialog, so the next Escape asks again.
    /// </summary>
    public override void OnEscape()
    {
        if (m_doScroll)
        {
            OnBackgroundClicked(m_background, Vector2.zero);
        }
        // If dialog is active, dismiss it.
        else if (m_exitDialog != null)
        {
            m_exitDialog.Dismiss();
            m_exitDialog = null;
        }
        // Open exit dialog
        else
        {
            m_exitDialog = DialogDisplay.Instance().OpenDialog(InformationDialogType.ConfirmApplicationQuit, OnCancelApplicationQuit, OnConfirmApplicationQuit, string.Empty);
        }
    }

    // Function called when the dialog confirm button has been pressed and we want to exit our app
    private void OnConfirmApplicationQuit()
    {
        m_exitDialog = null;
        Application.Quit();
    }

    // Function called when the dialog cancel button has been pressed
    private void OnCancelApplicationQuit()
    {
        m_exitDialog = null;
    }

    private void OnSocialOptionsButtonClicked(UIElement element, Vector2 position)
    {
        if (m_socialPopup != null)
        {
            m_socialPopup.ToggleOpen();
        }
    }

    /// <summary>
    /// Until the last tutorial is completed, the campaign button loads a tutorial instead of the
    /// campaign map. For example, with tutorials [A, B, C] and B as the last completed level it
    /// loads C. If the last completed level is not a tutorial, or there is none, it loads A.
    /// </summary>
    private void OnCampaignButtonClicked(UIElement element, Vector2 position)
    {
        string campaignMapLevel = "japan_map";

        bool anyTutorialsRemaining = !ProfileManager.IsCompletedLevel(Main.TutorialLevelNames[Main.TutorialLevelNames.Length - 1]);
        if (anyTutorialsRemaining)
        {
            campaignMapLevel = Main.TutorialLevelNames[0];
            string lastCompletedLevel = ProfileManager.LastCompletedLevel();
            if (lastCompletedLevel != null)
            {
                for (int n = 0; n < Main.TutorialLevelNames.Length; n++)
                {
                    if (lastCompletedLevel == Main.TutorialLevelNames[n])
                    {
                        campaignMapLevel = Main.TutorialLevelNames[n + 1];
                        break;
                    }
                }
            }
        }

        MenuController.LoadLevel(campaignMapLevel);
    }

    private void OnDevMultiplayerButtonClicked(UIElement element, Vector2 position)
    {
        Level.MultiplayerGameInfo = new MultiplayerGameInfo(MultiplayerMode.Mode1, 1);
        MenuController.LoadLevel("Local_multi_map1");
    }

    private void OnMultiplayerButtonClicked(UIElement element, Vector2 position)
    {
        MenuController.OpenChildMenu(new MultiplayerMenu(MenuController, this, MenuController.MultiplayerLevelList));
    }

    /// <summary>
    /// Logs the event, then opens the Android market listing on Android and a web store link on
    /// every other platform.
    /// </summary>
    private static void OnRateButtonClicked(UIElement element, Vector2 position)
    {
        GameMetricsInterface.LogEvent("Rate button used");

        // Open the store page for the current platform.
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://details?id=com.example.battles");
        }
        else
        {
            Application.OpenURL("http://apps.example/app/battles");
        }
    }

    private static void OnTwitterButtonClicked(UIElement element, Vector2 position)
    {
        // Try to tweet. Tell user there was an error with a dialog.
        TwitterInterface.Tweet(TweetError);
    }

    /// <summary>
    /// An empty error string means the tweet went through; only a non-empty one shows the social
    /// networking error dialog.
    /// </summary>
    private static void TweetError(string error)
    {
        if (error.Length > 0)
        {
            DialogDisplay.Instance().OpenDialog(InformationDialogType.SocialNetworkingError, null, null, string.Empty);
        }
    }

    private static void OnFacebookButtonClicked(UIElement element, Vector2 position)
    {
        FaceBookInterface.PostToWall();
    }

    private void OnEmailButtonClicked(UIElement element, Vector2 position)
    {
        GameMetricsInterface.LogEvent("Email button used");

        // Get recommendation message
        string localizedRecommendationString = MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.SocialRecommendationMessage);
        // Replace spaces, since they are not encoded correctly on iOS...
        string[] recommendationWordList = localizedRecommendationString.Split(' ');
        localizedRecommendationString = string.Empty;
        foreach (var word in recommendationWordList)
        {
            localizedRecommendationString += word + "%20";
        }

        // Open the mail client with the recommendation message and the store link.
        Application.OpenURL("mailto:?subject=Total%20War%20Battles%20Shogun&body=" + localizedRecommendationString + "%20http://apps.example/app/battles");
    }

    private void OnGalleryButtonClicked(UIElement element, Vector2 position)
    {
        MenuController.OpenChildMenu(new GalleryMenu(MenuController, this));
    }


}
