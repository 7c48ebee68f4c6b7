/*
 * Shows a level-preview overlay with a top bar for the level name, a screenshot, an objective
 * panel and an optional challenge panel, the best score, earned stars, and cancel and confirm
 * buttons. Open fills in and lays out these widgets for one level and restarts the fade-in. Update
 * then runs DoUpdate each frame, which fades every widget in or out over OpenCloseTime seconds and
 * slides the bottom bar and buttons. Cancel starts a timed fade-out and reports null through the
 * OnClosed callback, while confirm hides the screen at once and reports the level name.
 */
using UnityEngine;
using System;

public class LevelPresentationScreen {
    public delegate void OnClosed(string levelNameToLoad);

    protected readonly LanguageManager m_languageManager;
    protected string m_levelName;
    /// <summary>
    /// Zero means no close is in progress; Close stores the realtime clock here, and DoUpdate sets
    /// it back to zero once the fade-out finishes.
    /// </summary>
    private float m_closedTime = 0.0f;
    private bool m_enabled;
    private float m_mapPreviewWidth;
    private float m_mapPreviewHeight;
    private UILabel m_mapPreview;
    protected readonly UILabel m_bottomBar;
    private readonly UILabel m_topBar;
    protected readonly UIButton m_cancelButton;
    private readonly UIButton m_confirmButton;
    private const int CompletionTokenWidth = 44;
    private const int CompletionTokenHeight = 50;
    private const int BottomBarHeight = 120;
    private const int BottomBarScoreHeight = 80;
    private const int BottomBarScoreTextHeight = 40;
    private const float OpenCloseTime = 0.35f;
    private readonly UIManager m_uiManager;
    private readonly UILabel[] m_bestScoreIcons;
    private readonly UILabel m_background;
    private readonly UILabel m_bestScoreText;
    private readonly UILabel m_objectiveLabel;
    private readonly UILabel m_objectiveTitleLabel;
    private readonly UILabel m_objectiveCompletedLabel;
    private readonly UILabel m_challengeLabel;
    private readonly UILabel m_challengeTitleLabel;
    private readonly UILabel m_challengeCompletedLabel;
    private readonly UILabel[] m_ratingTokens = new UILabel[3];
    private readonly LevelPresentationScreen.OnClosed m_onClosed;
    protected bool m_showScoreStars = true;
    protected Difficulty m_difficultySetting = Difficulty.None;
    /// <summary>
    /// -1 marks that the open animation has not started; the next DoUpdate replaces it with the
    /// current realtime clock, so the fade-in is timed from the first update after Open.
    /// </summary>
    private float m_openedTime = -1.0f;
    /// <summary>
    /// Widgets that are enabled and destroyed as a group; the check marks, the challenge widgets
    /// and the rating tokens are kept out of it so their visibility can be set one by one.
    /// </summary>
    private readonly System.Collections.Generic.List<UIElement> m_screenElements = new System.Collections.Generic.List<UIElement>();

    public LevelPresentationScreen(int topBarHeight, UIManager uiManager, LanguageManager languageManager, OnClosed onClosed, LevelPresentationTuningValues tuningValues) {
        m_onClosed = onClosed;
        m_uiManager = uiManager;
        m_languageManager = languageManager;

        m_background = new UILabel(0, 0, 90, ManagedTextureID.Unselectable_shared, uiManager) {
            Colour = Color.clear, Origin = OriginType.TopLeft, HandlesInputEvents = true,
            ScreenPositioningX = true, ScreenPositioningY = true, ScreenScalingX = true, ScreenScalingY = true
        };
        m_background.SetSize(Screen.width, Screen.height);
        m_screenElements.Add(m_background);

        // A non-zero window offset switches the bars to screen positioning and scaling, so they
        // span the full Screen.width instead of UIWidth.
        bool usingScreenSpaceCoords = uiManager.UIWindowRect.x != 0;
        m_topBar = new UILabel(0, 0, 70, ManagedTextureID.UpgradeActionbar, uiManager) {
            Origin = OriginType.TopLeft, TextAnchor = TextAnchor.MiddleCenter, TextSkin = UISkins.ChineseRocksBigger,
            TextColour = Color.white, TextBorder = false, ScreenPositioningX = usingScreenSpaceCoords, ScreenScalingX = usingScreenSpaceCoords
        };
        int barWidth = usingScreenSpaceCoords ? Screen.width : uiManager.UIWidth;
        m_topBar.SetSize(barWidth, topBarHeight);
        m_topBar.TextRect = new Rect(0, 0, m_topBar.Width, m_topBar.Height);
        m_screenElements.Add(m_topBar);

        m_bottomBar = new UILabel(0, 0, 70, ManagedTextureID.UpgradeActionbar, uiManager) {
            TextAnchor = TextAnchor.MiddleRight, TextSkin = UISkins.ChineseRocksNormal, TextColour = Color.white,
            ScreenPositioningX = usingScreenSpaceCoords, ScreenScalingX = usingScreenSpaceCoords
        };
        m_bottomBar.SetSize(barWidth, BottomBarHeight);
        m_screenElements.Add(m_bottomBar);

        // These Y positions are only initial, because the DoUpdate call at the end of the
        // constructor moves both buttons to the bottom bar's vertical centre.
        int yPos = uiManager.UIHeight - uiManager.GetTextureHeight(ManagedTextureID.mapCancel);
        m_cancelButton = new UIButton(0, yPos, 69f, ManagedTextureID.mapCancel, uiManager) {
            ClickedSound = tuningValues.CancelButtonSound, ClickedSoundVolume = tuningValues.CancelButtonSoundVolume
        };
        m_cancelButton.OnClicked += OnCancelClicked;
        m_screenElements.Add(m_cancelButton);

        yPos = uiManager.UIHeight - uiManager.GetTextureHeight(ManagedTextureID.mapAccept);
        m_confirmButton = new UIButton(uiManager.UIWidth - uiManager.GetTextureWidth(ManagedTextureID.mapAccept), yPos, 69f, ManagedTextureID.mapAccept, uiManager) {
            ClickedSound = tuningValues.AcceptButtonSound, ClickedSoundVolume = tuningValues.AcceptButtonSoundVolume
        };
        m_confirmButton.OnClicked += OnConfirmClicked;
        m_screenElements.Add(m_confirmButton);

        for(int rateNum = 0; rateNum < m_ratingTokens.Length; ++rateNum) {
            m_ratingTokens[rateNum] = new UILabel(0f, -100f, 70, ManagedTextureID.mapStar, uiManager);
            m_ratingTokens[rateNum].Y = (0.5f * (m_bottomBar.Height - m_ratingTokens[rateNum].Height));
        }

        Rect textRect = new Rect(8f, 14f, 404f, 34f);

        m_objectiveLabel = new UILabel(0, 0, 70, ManagedTextureID.Objective, true, uiManager) {
            TextRect = textRect, TextAnchor = TextAnchor.MiddleCenter, TextSkin = UISkins.ChineseRocksNormal, TextColour = Color.white,
            TextBorder = false
        };
        m_screenElements.Add(m_objectiveLabel);

        m_objectiveTitleLabel = new UILabel(0, 0, 70, (int)m_objectiveLabel.Width - 75, 54, uiManager) {
            Text = languageManager.GetLocalizedString(LocalizedStringID.Objective), TextAnchor = TextAnchor.MiddleCenter,
            TextSkin = UISkins.ChineseRocksBigger, TextColour = Color.white, TextBorder = false
        };
        m_screenElements.Add(m_objectiveTitleLabel);

        m_objectiveCompletedLabel = new UILabel(0, 0, 69, ManagedTextureID.success, true, uiManager);


        m_challengeLabel = new UILabel(0, 0, 70, ManagedTextureID.Challenge, true, uiManager) {
            TextRect = textRect, TextAnchor = TextAnchor.MiddleCenter, TextSkin = UISkins.ChineseRocksNormal, TextColour = Color.white,
            TextBorder = false
        };

        m_challengeTitleLabel = new UILabel(0, 0, 70, (int)m_challengeLabel.Width - 75, 54, uiManager) {
            Text = languageManager.GetLocalizedString(LocalizedStringID.Challenge), TextAnchor = TextAnchor.MiddleCenter,
            TextSkin = UISkins.ChineseRocksBigger, TextColour = Color.white, TextBorder = false
        };

        m_challengeCompletedLabel = new UILabel(0, 0, 69, ManagedTextureID.success, true, uiManager);

        DoUpdate();
    }

    public virtual bool Enabled {
        protected get {
            return this.m_enabled;
        }
        // Disabling also turns off the widgets outside m_screenElements, but enabling does not
        // turn them back on; Open and DoUpdate decide their visibility.
        set {
            m_enabled = value;
            foreach(var element in m_screenElements) {
                element.Enabled = value;
            }
            if (!value) {
                m_objectiveCompletedLabel.Enabled = false;
                m_challengeLabel.Enabled = false;
                m_challengeTitleLabel.Enabled  = false;
                m_challengeCompletedLabel.Enabled = false;
                foreach(var token in m_ratingTokens) {
                    token.Enabled = false;
                }
            }
        }
    }

    public virtual void Destroy() {
        foreach(var element in m_screenElements) {
            element.Destroy();
        }
        m_objectiveCompletedLabel.Destroy();
        m_challengeLabel.Destroy();
        m_challengeTitleLabel.Destroy();
        m_challengeCompletedLabel.Destroy();
    }

    /// <summary>
    /// m_levelName is set by Open and emptied by DoUpdate when a cancel fade-out finishes.
    /// </summary>
    public bool IsOpen() {
        return !string.IsNullOrEmpty(m_levelName);
    }

    protected virtual string ObjectiveString {
        get {
            // The level name plus "_Objective" must name a LocalizedStringID member, or Enum.Parse
            // throws ArgumentException.
            return m_languageManager.GetLocalizedString((LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), m_levelName + "_Objective"));
        }
    }

    // subclasses may want to use a different formatting scheme for the objective label
    protected void SetObjective() {
        // The localized objective must contain a colon, because only the text between the first
        // and second colon is shown: "Objective: Reach the gate" displays "Reach the gate", and a
        // string without a colon throws IndexOutOfRangeException.
        m_objectiveLabel.Text = ObjectiveString.Split(new char[]{':'})[1].Trim();
    }

    public virtual void Open(string levelName) {
        m_levelName = levelName;

        // Each Open builds a new preview, so the previous one is removed from the group and
        // destroyed; otherwise previews would stack up.
        if(m_mapPreview != null) {
            m_screenElements.Remove(m_mapPreview);
            m_mapPreview.Destroy();
        }
        
        // Requires a ManagedTextureID member named after the level with a "_Screenshot" suffix, or
        // Enum.Parse throws.
        ManagedTextureID managedScreenshotTexture = (ManagedTextureID)Enum.Parse(typeof(ManagedTextureID), string.Format("{0}_Screenshot", levelName));
        m_mapPreview = new UILabel(0, 0, 70, managedScreenshotTexture, true, m_uiManager) {
            Colour = Color.clear, Origin = OriginType.TopLeft
        };
        m_mapPreview.SetScreenCentrePosition();
        // Centres the preview, a 20-unit gap and the objective panel as one block: with UIWidth
        // 1024, a preview 500 wide and a panel 420 wide, X = 0.5 * (1024 - 500 - 20 - 420) = 42,
        // and the panel then starts at 562.
        m_mapPreview.X = 0.5f * (m_uiManager.UIWidth - m_mapPreview.Width - 20f - m_objectiveLabel.Width);
        m_screenElements.Add(m_mapPreview);

        LevelBase.LevelDescription levelDescription = LevelBase.LevelDescriptionForLevel(levelName);
        m_topBar.Text = m_languageManager.GetLocalizedString(levelDescription.LocalizedNameStringID);

        // Levels that do not keep their own score borrow the score, stars and challenge state of
        // the level returned by LastLevelInChapter1Group.
        string levelNameForScoreChecking = levelName;
        if(!LevelSummary.IsScoreLevel(levelName)) {
            levelNameForScoreChecking = LevelSummary.LastLevelInChapter1Group();
        }

        long bestScore = ProfileManager.ApplicationProfile.BestScoreForLevel(levelNameForScoreChecking);
        if(bestScore > 0L) {
            m_bottomBar.Text = string.Format(m_languageManager.GetLocalizedString(LocalizedStringID.BestScore), bestScore);
            // With stars shown, the text is right-aligned and its rect ends at the preview's right
            // edge, so it stays clear of the stars; without stars it is centred across the full UI
            // width. The width is multiplied by UIScale when the bar scales with the screen.
            m_bottomBar.TextAnchor = m_showScoreStars ? TextAnchor.MiddleRight : TextAnchor.MiddleCenter;
            m_bottomBar.TextRect = new UnityEngine.Rect(
                m_uiManager.UIWindowRect.x,
                4f,
                (m_showScoreStars ? m_mapPreview.X + m_mapPreview.Width : (float)m_uiManager.UIWidth) * (m_bottomBar.ScreenScalingX ? m_uiManager.UIScale : 1f),
                m_bottomBar.Height - 8f
            );
        }
        else {
            m_bottomBar.Text = string.Empty;
        }

        int numStars = ProfileManager.StarCount(levelNameForScoreChecking);
        // Stars start 20 units right of the preview and are spaced 1.1 token widths apart, so
        // tokens 44 wide sit at x, x + 48.4 and x + 96.8; only the first StarCount of them are
        // shown.
        float xPos = m_mapPreview.X + m_mapPreview.Width + 20f;
        for(int starNum = 0; starNum < m_ratingTokens.Length; ++starNum) {
            m_ratingTokens[starNum].X = xPos;
            m_ratingTokens[starNum].Enabled = (starNum < numStars) && m_showScoreStars;
            xPos += m_ratingTokens[starNum].Width * 1.1f;
        }

        ChallengeType challengeType = LevelBase.LevelDescriptionForLevel(levelNameForScoreChecking).Challenge;
        // The challenge panel appears only once the level is completed and its description defines
        // a challenge.
        bool hasChallenge = ProfileManager.IsCompletedLevel(levelNameForScoreChecking) && challengeType != ChallengeType.None;

        Vector2 checkMarkOffset = new Vector2(345f, 62f);

        SetObjective();
        m_objectiveLabel.X = m_mapPreview.X + m_mapPreview.Width + 20f;
        // Without a challenge, the objective panel is centred vertically; with one, it sits 20
        // units below the middle and the challenge panel is stacked 40 units above it.
        m_objectiveLabel.Y = 0.5f * m_uiManager.UIHeight + 0.5f * (hasChallenge ? 40f : -m_objectiveLabel.Height);

        m_objectiveTitleLabel.X = m_objectiveLabel.X;
        m_objectiveTitleLabel.Y = m_objectiveLabel.Y + 68f;

        m_objectiveCompletedLabel.Position = m_objectiveLabel.Position + checkMarkOffset;

        m_challengeLabel.Enabled = hasChallenge;
        m_challengeTitleLabel.Enabled = hasChallenge;
        m_challengeCompletedLabel.Enabled = hasChallenge && ProfileManager.IsCompletedChallenge(levelNameForScoreChecking);

        if(hasChallenge) {
            string challengeText = m_languageManager.GetLocalizedString(LevelBase.GetChallengeDescription(challengeType));
            // The challenge description follows the same colon rule as SetObjective.
            challengeText = challengeText.Split(new char[]{':'})[1].Trim();
            m_challengeLabel.Text = challengeText;
            m_challengeLabel.X = m_objectiveLabel.X;
            m_challengeLabel.Y = m_objectiveLabel.Y - m_challengeLabel.Height - 40f;

            m_challengeTitleLabel.X = m_challengeLabel.X;
            m_challengeTitleLabel.Y = m_challengeLabel.Y + 68f;

            m_challengeCompletedLabel.Position = m_challengeLabel.Position + checkMarkOffset;
        }

        m_openedTime = -1f;

        Enabled = true;
    }

    public virtual void Update() {
        if(Enabled) {
            DoUpdate();
        }
    }

    private void DoUpdate() {
        UIButton confirmButton = m_confirmButton;
        // Both buttons stay inactive while a fade-out runs, so neither can fire twice.
        bool closing = m_closedTime != 0f;
        m_cancelButton.Active = !closing;
        confirmButton.Active = !closing;

        if(m_openedTime == -1f) {
            m_openedTime = Time.realtimeSinceStartup;
        }

        float percentOpen;
        // percentOpen rises from 0 to 1 over OpenCloseTime after opening and falls from 1 to 0
        // after closing; 0.175 s into a fade-in gives 0.5.
        if(m_closedTime == 0f) {
            percentOpen = Mathf.Clamp((Time.realtimeSinceStartup - m_openedTime) / OpenCloseTime, 0f, 1f);
        }
        else {
            // closing
            percentOpen = 1f - Mathf.Clamp((Time.realtimeSinceStartup - m_closedTime) / OpenCloseTime, 0f, 1f);
            // Once the screen has fully faded out it returns to its closed state: IsOpen becomes
            // false, the close timer is cleared and every widget is disabled, which also stops
            // Update from calling DoUpdate.
            if (percentOpen == 0f) {
                m_levelName = String.Empty;
                m_closedTime = 0;
                Enabled = false;
            }
        }

        // Slides the bar from -Height to 0; at percentOpen 0.5 with a height of 120, Y is -60.
        m_bottomBar.Y = m_bottomBar.Height * (percentOpen - 1.0f);
        UILabel bottomBar = m_bottomBar;
        Color colour = new Color(1f, 1f, 1f, percentOpen);
        m_challengeCompletedLabel.Colour = colour;
        m_challengeTitleLabel.Colour = colour;
        m_challengeLabel.Colour = colour;
        m_objectiveCompletedLabel.Colour = colour;
        m_objectiveTitleLabel.Colour = colour;
        m_objectiveLabel.Colour = colour;
        m_topBar.Colour = colour;
        bottomBar.Colour = colour;
        foreach(var token in m_ratingTokens) {
            token.Y = m_bottomBar.Y + 0.5f * (m_bottomBar.Height - token.Height);
            token.Colour = m_bottomBar.Colour;
        }

        // The background alpha grows 1.5 times faster than the other widgets, so it reaches 1 at
        // two thirds open.
        m_background.Colour = new Color(1f, 1f, 1f, 1.5f * percentOpen);

        if(m_mapPreview != null) {
            m_mapPreview.Colour = new Color(1f, 1f, 1f, percentOpen);
        }

        // move both buttons vertically together
        float y = m_bottomBar.Y + 0.5f * (m_bottomBar.Height - m_cancelButton.Height);
        m_cancelButton.Y = m_confirmButton.Y = y;

        // This is checked every frame against the level and m_difficultySetting, so the objective
        // check mark follows the profile's completion state.
        m_objectiveCompletedLabel.Enabled = ProfileManager.IsCompletedLevel(m_levelName, m_difficultySetting);
    }

    public void HardwareBackButtonClicked() {
        if(IsOpen()) {
            // Handled exactly like the cancel button, including the fade-out and the null
            // callback.
            OnCancelClicked(null, Vector2.zero);
        }
    }

    private void Close() {
        // Close only starts the fade-out; DoUpdate finishes it and clears the level name.
        m_confirmButton.Active = m_cancelButton.Active = false;
        m_topBar.Enabled = false;
        m_closedTime = Time.realtimeSinceStartup;
    }

    private void OnConfirmClicked(UIElement element, Vector2 position) {
        // Confirm hides everything at once with no fade-out and passes the level to load to the
        // callback.
        Enabled = false;
        m_onClosed(m_levelName);
    }

    private void OnCancelClicked(UIElement element, Vector2 position) {
        Close();
        // A null level name tells the OnClosed handler that no level should be loaded.
        m_onClosed(null);
    }
}
