/*
 * Shows the skirmish level picker: a grid of map thumbnails built from Main.SkirmishLevelNames, a
 * titled bottom bar, and an upgrades/store HUD on top. A shared timer pair, m_openingTime and
 * m_openDirection, drives PositionButtons on every Update. PositionButtons pushes the buttons out
 * from the screen centre and fades them, and the opacity it returns also fades the HUD and the
 * bar. Clicking a thumbnail sends the grid outward and opens the level presentation screen.
 * Closing that screen either loads the chosen level at the chosen difficulty or brings the grid
 * back in, and two nested adapters let the HUD and its upgrades screen call back into this menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkirmishMenu : Menu
{
    private const int InfoBarPositionY = 20;
    /// <summary>
    /// Length of the fly-in and fly-out in seconds, measured on real time so it is not affected by
    /// Unity's time scale.
    /// </summary>
    private const float IntroTime = 0.35f;
    /// <summary>
    /// Outward offset at the far end of the animation: at 2, each button's centre sits three times
    /// as far from the screen centre as it does at rest.
    /// </summary>
    private const float PositionScaleStart = 2.0f;
    private bool m_handleInput;
    private readonly SkirmishLevelPresentation m_levelPresentationScreen;
    private float m_openingTime;
    /// <summary>
    /// A value of -1 moves the buttons in toward their rest positions and 1 moves them out;
    /// PositionButtons reads it together with m_openingTime.
    /// </summary>
    private float m_openDirection;
    private readonly Vector2[] m_buttonPositions;
    private readonly SkirmishMenuHUD m_skirmishMenuHUD;
    private UILabel m_bottomBar;

    /// <summary>
    /// Thumbnail textures indexed by level index, used outside desktop presentation;
    /// m_levelButtonImagesBig is the desktop set in the same order.
    /// </summary>
    private readonly ManagedTextureID[] m_levelButtonImages =
    {
        ManagedTextureID.Sk_01_Village_Screenshot_Thumb,
        ManagedTextureID.Sk_02_Snow_Screenshot_Thumb,
        ManagedTextureID.Sk_03_Mountain_Screenshot_Thumb,
        ManagedTextureID.Sk_04_River_Screenshot_Thumb,
        ManagedTextureID.Sk_05_Forest_Screenshot_Thumb,
        ManagedTextureID.Sk_06_Seaside_Screenshot_Thumb
    };

    private readonly ManagedTextureID[] m_levelButtonImagesBig =
    {
        ManagedTextureID.Sk_01_Village_Screenshot,
        ManagedTextureID.Sk_02_Snow_Screenshot, ManagedTextureID.Sk_03_Mountain_Screenshot,
        ManagedTextureID.Sk_04_River_Screenshot,
        ManagedTextureID.Sk_05_Forest_Screenshot, ManagedTextureID.Sk_06_Seaside_Screenshot
    };

    /// <summary>
    /// Pairs a grid button with the level name it opens and the position it was created at.
    /// PositionButtons offsets from BasePos every frame, because the button's own X and Y keep
    /// changing.
    /// </summary>
    private class LevelButton
    {
        public LevelButton(UIButton button, string levelName)
        {
            Button = button;
            LevelName = levelName;
            BasePos = button.Position;
        }

        public bool Enabled
        {
            set { Button.Enabled = value; }
        }

        public void Destroy()
        {
            Button.Destroy();
        }

        public UIButton Button { get; private set; }

        public Vector2 BasePos { get; private set; }

        public string LevelName { get; private set; }
    }

    private readonly List<LevelButton> m_levelButtons = new List<LevelButton>();

    /// <summary>
    /// Maps a grid slot to a level index: slot 0 (top left) shows level 2, and levels 0 and 1 fill
    /// the last two slots. Both the texture and the level name are looked up through this table.
    /// </summary>
    private readonly int[] m_mapDisplayOrder = {2, 3, 4, 5, 0, 1};

    public SkirmishMenu(MenuController menuController, Menu parentMenu)
        : base(menuController, parentMenu, LocalizedStringID.None)
    {
        EnableBackButton(false);

        // This runs before CreateButtons, so it only stores the flag, because the level button
        // list is still empty.
        HandleInput = true;

        CreateButtons(MenuController.UIManager);

        // The presentation screen starts disabled and calls OnLevelPresentationClosed when it is
        // dismissed.
        m_levelPresentationScreen = new SkirmishLevelPresentation(
            100,
            MenuController.UIManager,
            MenuController.LanguageManager,
            OnLevelPresentationClosed,
            LevelBase.LoadLevelPresentationTuningValues())
            {
                Enabled = false
            };

        m_skirmishMenuHUD = new SkirmishMenuHUD(new MyUpgradesHUDInterface(this))
        {
            Enabled = true
        };

        m_bottomBar = new UILabel(0, 0, 71, ManagedTextureID.MainMenuBottomBar, true, menuController.UIManager)
        {
            Origin = OriginType.BottomLeft,
            Text = MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.Skirmish_title),
            TextSkin = UISkins.ChineseRocksBig,
            TextColour = Color.white,
            Enabled = true,
            ScreenPositioningX = DesktopPresentation,
            ScreenScalingX = DesktopPresentation
        };

        var screenWidth = DesktopPresentation ? Screen.width : menuController.UIManager.UIWidth;
        m_bottomBar.SetSize(screenWidth, 95);
        m_bottomBar.MaximizeTextRectangle();

        // Starts the fly-in from now, so the first PositionButtons call below places the buttons
        // at the full outward offset.
        m_openDirection = -1;
        m_openingTime = Time.realtimeSinceStartup;

        PositionButtons();
    }

    public override void OnEscape()
    {
        // The HUD gets the first chance to handle Escape; the menu goes back only when the HUD
        // reports it did not handle it.
        var escapeHandled = m_skirmishMenuHUD.OnEscape();
        if (escapeHandled)
        {
            return;
        }

        Back();
    }

    /// <summary>
    /// Setter only. It toggles the HUD, the bar and the level buttons, but leaves the presentation
    /// screen as it is.
    /// </summary>
    public override bool Enabled
    {
        set
        {
            m_skirmishMenuHUD.Enabled = value;
            m_bottomBar.Enabled = value;
            foreach (var button in m_levelButtons)
            {
                button.Enabled = value;
            }
        }
    }

    public override void Destroy()
    {
        m_skirmishMenuHUD.Destroy();

        foreach (var button in m_levelButtons)
        {
            button.Destroy();
        }
        m_levelButtons.Clear();

        m_levelPresentationScreen.Destroy();

        m_bottomBar.Destroy();
        m_bottomBar = null;

        base.Destroy();
    }

    /// <summary>
    /// Gates menu actions and switches every level button's input handling with it. The HUD adapter
    /// sets it to false when the upgrades menu opens.
    /// </summary>
    private bool HandleInput
    {
        get { return m_handleInput; }
        set
        {
            m_handleInput = value;
            foreach (var button in m_levelButtons)
            {
                button.Button.HandlesInputEvents = value;
            }
        }
    }

    public override void Update(float deltaTime)
    {
        // The HUD is re-enabled every frame, so disabling it through Enabled lasts only until the
        // next Update.
        m_skirmishMenuHUD.Enabled = true;
        m_skirmishMenuHUD.Update();

        // The returned opacity fades the HUD and bar in step with the buttons. SkirmishMenuHUD
        // accepts input only when this value is exactly 1, which happens once the fly-in has
        // ended.
        var transparency = PositionButtons();

        m_skirmishMenuHUD.Transparency = transparency;
        // The bar is re-shown here every frame unless the upgrades screen is open, which also
        // undoes the hide done in OnLevelButtonClicked.
        m_bottomBar.Enabled = !m_skirmishMenuHUD.IsUpgradesScreenEnabled;
        m_bottomBar.Colour = new Color(1.0f, 1.0f, 1.0f, transparency);
        m_bottomBar.TextColour = new Color(1.0f, 1.0f, 1.0f, transparency);
    }

    public override Menu Copy()
    {
        // Builds a fresh instance from the same controller and parent and starts it disabled.
        return new SkirmishMenu(MenuController, Parent) {Enabled = false};
    }

    #region Button Actions

    private void ExitMenu(UIElement element, Vector2 position)
    {
        // Does nothing while input is blocked; the HUD adapter's Exit arrives here with a null
        // element.
        if (HandleInput)
        {
            OnBackButtonClicked(element, position);
        }
    }

    #endregion

    #region Menu Construction

    private void CreateButtons(UIManager uim)
    {
        var noLevels = Main.SkirmishLevelNames.Length;
        // Rows come from integer division by three, so 6 levels give 2 rows of 3.
        var noRows = noLevels / 3;
        const int noColumns = 3;

        var levelButtonImages = DesktopPresentation ? m_levelButtonImagesBig : m_levelButtonImages;

        float scale = 1.0f;
        // On desktop the large textures shrink on smaller screens. At 1024x768 the height term is
        // 0.5+0.5*168/400 = 0.71 and the width term is 0.5+0.5*224/800 = 0.64, so scale = 0.64.
        // Both terms reach the cap of 1 at 1000 pixels high or 1600 pixels wide.
        if (DesktopPresentation)
        {
            scale = Mathf.Min(1.0f, 0.5f + 0.5f * ((Screen.height - 600)/400.0f));
            scale = Mathf.Min(scale, 0.5f + 0.5f * ((Screen.width - 800)/800.0f));
            // When the UI itself is scaled down, the buttons grow by the inverse: a UIScale of 0.5
            // doubles scale, which can then exceed 1.
            if (uim.UIScale < 1.0f)
            {
                scale *= 1.0f / uim.UIScale;
            }
        }

        // Every button takes the size of the first texture in the set.
        var width = (int) (scale*uim.GetTextureWidth(levelButtonImages[0]));
        var height = (int) (scale*uim.GetTextureHeight(levelButtonImages[0]));
        var xGap = (int) (20.0f*scale);
        var yGap = (int) (40.0f*scale);

        // Centres the grid. With 300x200 buttons at scale 1, totalWidth = 3*300+2*20 = 940 and
        // initialX = (UIWidth-940)/2; the height works the same way with the 40-unit row gap.
        var totalWidth = width*noColumns + xGap*(noColumns - 1);
        var initialX = (uim.UIWidth - totalWidth)/2;
        var totalHeight = height*noRows + yGap*(noRows - 1);
        var initialY = (uim.UIHeight - totalHeight)/2;

        for (var i = 0; i < Main.SkirmishLevelNames.Length; i++)
        {
            // Fills the grid row by row, so slot 4 lands in column 1 of row 1.
            var x = initialX + i%noColumns*(width + xGap);
            var y = initialY + i/noColumns*(height + yGap);

            AudioClip clickedSound;
            float clickedSoundVolume;
            // The click sound is chosen by grid slot i, not by the level shown in that slot.
            GetLevelButtonClickedSound(i, out clickedSound, out clickedSoundVolume);

            var button = new UIButton(x, y, 89, levelButtonImages[m_mapDisplayOrder[i]], true, uim)
            {
                Origin = OriginType.TopLeft,
                Enabled = true,
                ClickedSound = clickedSound,
                ClickedSoundVolume = clickedSoundVolume
            };
            button.OnClicked += OnLevelButtonClicked;
            button.SetSize(width, height);

            // LevelButton records the button's current, unoffset position as its rest position, so
            // this must happen before PositionButtons first moves the button.
            m_levelButtons.Add(new LevelButton(button, Main.SkirmishLevelNames[m_mapDisplayOrder[i]]));
        }
    }

    /// <summary>
    /// Slots 0 to 5 each read their own tuning entry; any other index gives a null clip at volume
    /// 0.
    /// </summary>
    private void GetLevelButtonClickedSound(int levelIndex, out AudioClip clickedSound, out float clickedSoundVolume)
    {
        clickedSound = null;
        clickedSoundVolume = 0.0f;
        switch (levelIndex)
        {
            case 0:
                clickedSound = MenuController.MenuTuningValues.SkirmishMenuLevel1Sound;
                clickedSoundVolume = MenuController.MenuTuningValues.SkirmishMenuLevel1SoundVolume;
                break;
            case 1:
                clickedSound = MenuController.MenuTuningValues.SkirmishMenuLevel2Sound;
                clickedSoundVolume = MenuController.MenuTuningValues.SkirmishMenuLevel2SoundVolume;
                break;
            case 2:
                clickedSound = MenuController.MenuTuningValues.SkirmishMenuLevel3Sound;
                clickedSoundVolume = MenuController.MenuTuningValues.SkirmishMenuLevel3SoundVolume;
                break;
            case 3:
                clickedSound = MenuController.MenuTuningValues.SkirmishMenuLevel4Sound;
                clickedSoundVolume = MenuController.MenuTuningValues.SkirmishMenuLevel4SoundVolume;
                break;

            case 4:
                clickedSound = MenuController.MenuTuningValues.SkirmishMenuLevel5Sound;
                clickedSoundVolume = MenuController.MenuTuningValues.SkirmishMenuLevel5SoundVolume;
                break;

            case 5:
                clickedSound = MenuController.MenuTuningValues.SkirmishMenuLevel6Sound;
                clickedSoundVolume = MenuController.MenuTuningValues.SkirmishMenuLevel6SoundVolume;
                break;
            default:
                break;
        }
    }

    public override void OnGUI()
    {
        base.OnGUI();
        // The presentation screen is driven from the GUI pass, not from Update.
        m_levelPresentationScreen.Update();
    }

    #endregion

    #region Level loading

    private float PositionButtons()
    {
        // y is the outward offset. With m_openDirection at -1 it falls from 2 to 0 over IntroTime;
        // otherwise it rises from 0 to 2, clamped at both ends. For example, 0.175 s into the
        // fly-in the clamp gives 0.5, so y = 2*(1-0.5) = 1.
        var y = m_openDirection < 0 ? PositionScaleStart*(1.0f - Mathf.Clamp((Time.realtimeSinceStartup - m_openingTime)/IntroTime, 0.0f, 1.0f)) : PositionScaleStart*Mathf.Clamp((Time.realtimeSinceStartup - m_openingTime)/IntroTime, 0.0f, 1.0f);
        var uiManager = MenuController.UIManager;
        var center = new Vector2(uiManager.UIWidth*0.5f, uiManager.UIHeight*0.5f);
        var color = Color.white;
        // Opacity is 1-y: it is 1 at rest, 0 at y = 1, and below 0 for larger offsets.
        color.a = 1.0f - y;
        for (var i = 0; i < m_levelButtons.Count; ++i)
        {
            var levelButton = m_levelButtons[i];
            var button = levelButton.Button;
            // Moves the button along the line from the screen centre through its own centre. At y
            // = 1, a button whose centre is 200 units right of the screen centre moves a further
            // 200 units right.
            var pos = levelButton.BasePos + ((levelButton.BasePos + new Vector2(button.Width, button.Height)*0.5f - center)*y);
            button.X = pos.x;
            button.Y = pos.y;
            button.Colour = color;
        }

        // Returns the same opacity so the HUD and bottom bar can use it.
        return 1.0f - y;
    }

    private void OnLevelButtonClicked(UIElement element, Vector2 position)
    {
        // Ignores clicks while input is blocked or while a presentation is already showing.
        if (!HandleInput || m_levelPresentationScreen.IsOpen())
        {
            return;
        }

        // Hides the HUD's store menu and the bottom bar while the presentation is up.
        m_skirmishMenuHUD.StoreMenu().Enabled = false;
        m_bottomBar.Enabled = false;

        var levelButtonIndex = 0;
        for (; levelButtonIndex < m_levelButtons.Count; ++levelButtonIndex)
        {
            // The cast forces a reference comparison to find which grid button raised the click.
            if ((object) m_levelButtons[levelButtonIndex].Button == element)
            {
                break;
            }
        }
        // Starts the fly-out from now, so the grid moves away while the presentation opens.
        m_openDirection = 1;
        m_openingTime = Time.realtimeSinceStartup;
        m_levelPresentationScreen.Open(m_levelButtons[levelButtonIndex].LevelName);
    }

    private void OnLevelPresentationClosed(string levelToLoad)
    {
        // A non-empty name means the player chose to play, so the difficulty picked on the
        // presentation screen is applied before loading. A null or empty name means the
        // presentation was cancelled.
        if (!string.IsNullOrEmpty(levelToLoad))
        {
            Level.Difficulty = m_levelPresentationScreen.Difficulty;
            MenuController.LoadLevel(levelToLoad);
        }
        else
        {
            foreach (var button in m_levelButtons)
            {
                button.Enabled = true;
            }

            // Restarts the timer with direction -1 so the grid flies back in; the bottom bar comes
            // back through Update.
            m_openDirection = -1;
            m_openingTime = Time.realtimeSinceStartup;
        }
    }
    #endregion

    /// <summary>
    /// Adapter the HUD uses to reach this menu. It blocks or unblocks the menu's input, exits
    /// through ExitMenu, and reads button sounds from the menu tuning values.
    /// </summary>
    private class MyUpgradesHUDInterface : UpgradesHUDAbstractInterface
    {
        private readonly SkirmishMenu m_skirmishMenu;

        public MyUpgradesHUDInterface(SkirmishMenu skirmishMenu)
        {
            m_skirmishMenu = skirmishMenu;
        }

        public override bool ForceAlpha
        {
            get { return true; }
        }

        public override bool HandleInput
        {
            set { m_skirmishMenu.HandleInput = value; }
        }

        public override void Exit()
        {
            m_skirmishMenu.ExitMenu(null, Vector2.zero);
        }

        public override UpgradesScreenAbstractInterface UpgradesScreenInterface()
        {
            // Each call returns a new screen adapter.
            return new MyUpgradesScreenInterface(m_skirmishMenu);
        }

        public override void ShowInformationDialog(UIDialogs.InformationDialogType dialogType, UIDialogs.DialogResponse onDismissed, UIDialogs.DialogResponse onAccepted, string additionalInfo)
        {
            UIDialogs.DialogDisplay.Instance().OpenDialog(dialogType, onDismissed, onAccepted, additionalInfo);
        }

        public override void UpgradesMenuOpened()
        {
            // The base call raises the static OnUpgradesMenuOpened event; after that, the menu
            // stops taking input.
            base.UpgradesMenuOpened();
            m_skirmishMenu.HandleInput = false;
        }

        public override UIManager UIManager
        {
            get { return m_skirmishMenu.MenuController.UIManager; }
        }

        public override AudioClip UpgradesScreenButtonSound
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.UpgradesScreenButtonSound; }
        }

        public override float UpgradesScreenButtonSoundVolume
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.UpgradesScreenButtonSoundVolume; }
        }

        public override AudioClip StoreScreenButtonSound
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.StoreScreenButtonSound; }
        }

        public override float StoreScreenButtonSoundVolume
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.StoreScreenButtonSoundVolume; }
        }

        public override AudioClip BackToMainMenuButtonSound
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.BackToMainMenuButtonSound; }
        }

        public override float BackToMainMenuButtonSoundVolume
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.BackToMainMenuButtonSoundVolume; }
        }

        public override AudioClip StoreScreenBuyButtonSound
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.StoreScreenBuyButtonSound; }
        }

        public override float StoreScreenBuyButtonSoundVolume
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.StoreScreenBuyButtonSoundVolume; }
        }
    }

    /// <summary>
    /// Adapter for the upgrades screen that forwards most calls to the enclosing menu's private HUD
    /// field.
    /// </summary>
    private class MyUpgradesScreenInterface : UpgradesScreenAbstractInterface
    {
        private readonly SkirmishMenu m_skirmishMenu;

        public MyUpgradesScreenInterface(SkirmishMenu skirmishMenu)
        {
            m_skirmishMenu = skirmishMenu;
        }

        public override int UpgradesDisplayAreaY()
        {
            return m_skirmishMenu.m_skirmishMenuHUD.UpgradesDisplayAreaY();
        }

        public override void TransactionResultReport(TransactionResult result, UIDialogs.DialogResponse onAccepted, string additionalInfo)
        {
            m_skirmishMenu.m_skirmishMenuHUD.TransactionResultReport(result, onAccepted, additionalInfo);
        }

        /// <summary>
        /// The three-argument dialog goes through the HUD, which in SkirmishMenuHUD hides the store
        /// first; the four-argument overload below opens the dialog directly.
        /// </summary>
        public override void ShowInformationDialog(UIDialogs.InformationDialogType dialogType, UIDialogs.DialogResponse onAccepted, string additionalInfo)
        {
            m_skirmishMenu.m_skirmishMenuHUD.ShowInformationDialog(dialogType, onAccepted, additionalInfo);
        }

        public override void ShowInformationDialog(UIDialogs.InformationDialogType dialogType, UIDialogs.DialogResponse onDismissed, UIDialogs.DialogResponse onAccepted, string additionalInfo)
        {
            UIDialogs.DialogDisplay.Instance().OpenDialog(dialogType, onDismissed, onAccepted, additionalInfo);
        }

        public override void RefreshExperience()
        {
            m_skirmishMenu.m_skirmishMenuHUD.RefreshExperience();
        }

        public override StoreMenu StoreMenu()
        {
            return m_skirmishMenu.m_skirmishMenuHUD.StoreMenu();
        }

        public override void OnUpgradesScreenExited()
        {
            m_skirmishMenu.m_skirmishMenuHUD.OnUpgradesScreenExited();
        }

        public override UIManager UIManager
        {
            get { return m_skirmishMenu.MenuController.UIManager; }
        }

        public override AudioClip UpgradesScreenGetUpgradeButtonSound
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.UpgradesScreenGetUpgradeButtonSound; }
        }

        public override float UpgradesScreenGetUpgradeButtonSoundVolume
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.UpgradesScreenGetUpgradeButtonSoundVolume; }
        }

        public override AudioClip UpgradesScreenUpgradeButtonSound
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.UpgradesScreenUpgradeButtonSound; }
        }

        public override float UpgradesScreenUpgradeButtonSoundVolume
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.UpgradesScreenUpgradeButtonSoundVolume; }
        }

        public override AudioClip UpgradesScreenCategoryButtonSound
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.UpgradesScreenCategoryButtonSound; }
        }

        public override float UpgradesScreenCategoryButtonSoundVolume
        {
            get { return m_skirmishMenu.MenuController.MenuTuningValues.UpgradesScreenCategoryButtonSoundVolume; }
        }
    }
}
