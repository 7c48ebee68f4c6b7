/*
 * Builds and runs a full-screen multiplayer setup screen where the player picks a map, a mode and
 * a round count, then starts a level. The constructor restores the last saved choices from the
 * application profile and lays out three columns of buttons. Each button is made by a small
 * creator object that keeps it and, when it is clicked, writes its choice back into the menu's
 * private selection properties. Those properties refresh a top info bar, which shows either
 * localized text or, for a mode, a row of unit icons. Update pulses the highlight overlays and,
 * half a second after Go is pressed, saves the choices and loads the chosen level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerMenu : Menu
{
    /// <summary>
    /// Matches the 8-pixel overlay margin in MultiplayerMenuButton; the layout adds it to one
    /// button height when sizing a column.
    /// </summary>
    private const int SelectorThickness = 8;
    /// <summary>
    /// Seconds left before the chosen level loads. The constructor sets -1, meaning no countdown.
    /// OnStartClicked sets 0.5 and Update counts it down.
    /// </summary>
    private float m_delayBeforeStarting;
    private bool m_highlightColourIncrease;
    private float m_highlightColourValue;
    /// <summary>
    /// One localized description per map, read by SelectedLevelIndex, so a level index must be 0 to
    /// 2.
    /// </summary>
    private LocalizedStringID[] m_levelDescriptionsLocasizationLabels;
    private List<MultiplayerMenuButton> m_levelButtons;
    private readonly List<string> m_levelList;
    private List<MultiplayerMenuButton> m_modeButtons;
    private readonly List<string> m_modeDescriptions;
    private UILabel m_infoBarLabel;
    private UIButton m_multiplayerBackButton;
    private List<MultiplayerMenuButton> m_roundsButtons;
    private readonly List<string> m_roundsDescriptions;
    /// <summary>
    /// One localized description per rounds choice, indexed by SelectedRoundsIndex in the range 0
    /// to 2.
    /// </summary>
    private LocalizedStringID[] m_roundDescriptionsLocasizationLabels;
    /// <summary>
    /// Round counts passed to the game, in the same order as the rounds buttons: index 0, 1 and 2
    /// give 1, 3 and 5 rounds.
    /// </summary>
    private readonly List<int> m_roundValues;
    private UIButton m_startButton;
    private int m_selectedLevelIndex;
    private MultiplayerMode m_selectedMode;
    private int m_selectRoundsIndex;
    /// <summary>
    /// Unit icon labels shown in the info bar for the selected mode; every ShowSelectionInfo call
    /// destroys and rebuilds them.
    /// </summary>
    private readonly List<UILabel> m_unitLabels;
    /// <summary>
    /// Units listed for each mode, one row per MultiplayerMode value in its integer order;
    /// ShowSelectionInfo indexes it with the selected mode.
    /// </summary>
    private static readonly UnitType[][] ms_unitsForModes = new UnitType[][]
    {
        new [] {UnitType.Ronin, UnitType.Heimin, UnitType.NaginataMonk, UnitType.EliteNaginataCavalry},
        new [] {UnitType.Ronin, UnitType.Heimin, UnitType.Samurai, UnitType.Archer, UnitType.ArcherMonk},
        new [] {UnitType.Samurai, UnitType.Cavalry, UnitType.Matchlock, UnitType.MatchlockMonk, UnitType.Cannon}
    };

    public MultiplayerMenu(MenuController menuController, Menu parentMenu, List<string> levelList)
        : base(menuController, parentMenu, LocalizedStringID.None)
    {
        m_levelDescriptionsLocasizationLabels = new[]
        {
            LocalizedStringID.Local_Multiplayer_Menu_map1,
            LocalizedStringID.Local_Multiplayer_Menu_map2,
            LocalizedStringID.Local_Multiplayer_Menu_map3
        };
        m_roundDescriptionsLocasizationLabels = new[]
        {
            LocalizedStringID.Local_Multiplayer_Menu_round1,
            LocalizedStringID.Local_Multiplayer_Menu_round2,
            LocalizedStringID.Local_Multiplayer_Menu_round3
        };
        m_roundValues = new List<int> { 1, 3, 5 };
        m_delayBeforeStarting = -1.0f;
        m_modeDescriptions = new List<string>();
        m_roundsDescriptions = new List<string>();
        m_levelList = new List<string>();
        m_levelButtons = new List<MultiplayerMenuButton>();
        m_modeButtons = new List<MultiplayerMenuButton>();
        m_roundsButtons = new List<MultiplayerMenuButton>();
        m_unitLabels = new List<UILabel>();

        // Some text.
        m_modeDescriptions.Add("Mode1 description");
        m_modeDescriptions.Add("Mode2 description");
        m_modeDescriptions.Add("Mode3 description");
        m_roundsDescriptions.Add("Best of 1 round");
        m_roundsDescriptions.Add("Best of 2 rounds");
        m_roundsDescriptions.Add("Best of 3 rounds");

        // Labels.
        m_infoBarLabel = new UILabel(0, 0, 90, ManagedTextureID.MainMenuBottomBar, menuController.UIManager)
        {
            Origin = OriginType.TopLeft,
            TextSkin = UISkins.ChineseRocksNormal,
            TextColour = Color.white
        };
        // The info bar spans the whole UI width and is 98 pixels tall. The layout below reuses 98
        // as the top offset of the button columns, and ShowSelectionInfo uses the bar's height to
        // center unit icons.
        m_infoBarLabel.SetSize(menuController.UIManager.UIWidth, 98f);
        m_infoBarLabel.TextRect = new Rect(0, 0, m_infoBarLabel.Width, m_infoBarLabel.Height);

        // Level selection.
        m_levelList = levelList;

        // Mode selection.
        SelectedMode = ProfileManager.ApplicationProfile.PreviousMultiplayerMode;
        // Each setter calls ShowSelectionInfo, so the info bar must exist before these lines. The
        // last call wins: after construction the bar shows the saved level's description, not the
        // mode's unit icons.
        SelectedRoundsIndex = ProfileManager.ApplicationProfile.PreviousMultiplayerRoundsIndex;
        SelectedLevelIndex = ProfileManager.ApplicationProfile.PreviousMultiplayerLevelIndex;

        // Creators are added in column order: levels, then modes, then rounds. The layout loop
        // below walks them with one running index and takes levelList.Count, 3 and 3 of them per
        // column, so both orders must match.
        var buttonCreators = new List<ButtonCreator>();
        for (int i = 0; i < levelList.Count; i += 1)
            buttonCreators.Add(new LevelButtonCreator(this, m_levelButtons, menuController.UIManager, i));
        for (int i = 0; i < 3; i += 1)
            buttonCreators.Add(new ModeButtonCreator(this, m_modeButtons, menuController.UIManager, (MultiplayerMode)i));
        for (int i = 0; i < 3; i += 1)
            buttonCreators.Add(new RoundsButtonCreator(this, m_roundsButtons, menuController.UIManager, i));

        // Arrange buttons.
        long height = menuController.UIManager.GetTextureHeight(ManagedTextureID.round1);
        // Worked example with a 150-pixel round texture: singleButtonSpace is 158, the half
        // difference is 4 whatever the height, and the column height is 150 * 2 + 158 = 458.
        long singleButtonSpace = height + SelectorThickness;
        long selectorThickness_halfDifference = Mathf.FloorToInt((singleButtonSpace - height) / 2.0f);
        long totalColumnHeight = height * 2 + singleButtonSpace;

        float totalVerticalSpace = menuController.UIManager.UIHeight - totalColumnHeight - 98f;
        // The gap between buttons is a third of the height left below the 98-pixel bar, capped at
        // 30 and floored. With a 768-pixel UI and the numbers above, the leftover is 768 - 458 -
        // 98 = 212; a third is about 70.7, so the gap is 30. The next line keeps it at least 4
        // when space runs short or goes negative.
        long verticalSpaceBetweenLabels = (int)Math.Floor(Math.Min(totalVerticalSpace / 3.0f, 30));
        verticalSpaceBetweenLabels = Math.Max(verticalSpaceBetweenLabels, selectorThickness_halfDifference);
        float y = 98f + verticalSpaceBetweenLabels;

        const int leftmostX = 60;
        // Starting x centers the three columns by splitting the free width evenly, using the first
        // texture of each column as that column's width. The 60 equals the two 30-pixel gaps added
        // between columns below. For a 1024-wide UI and widths 300, 250 and 150, x = 0.5 * (1024 -
        // 60 - 700) = 132.
        float x = 0.5f * (menuController.UIManager.UIWidth - leftmostX - menuController.UIManager.GetTextureWidth(ManagedTextureID.map1) -
                          menuController.UIManager.GetTextureWidth(ManagedTextureID.gempei) - menuController.UIManager.GetTextureWidth(ManagedTextureID.round1));

        // Display all columns of buttons
        int createIndex = 0;
        for (int group = 0; group < 3; group += 1)
        {
            int count = group == 0 ? levelList.Count : 3;
            float maxWidth = 0.0f;
            for (int i = 0; i < count; i += 1)
            {
                // A button starts highlighted when its index matches the restored selection for
                // its column.
                bool highlight =
                    group == 0
                        ? i == SelectedLevelIndex
                        : group == 1
                            ? i == (int) SelectedMode
                            : i == SelectedRoundsIndex;
                // Map buttons use the map sound by default; the mode and rounds columns override
                // it.
                AudioClip clickSound = menuController.MenuTuningValues.MultiplayerMapButtonSound;
                float clickSoundVolume = menuController.MenuTuningValues.MultiplayerMapButtonSoundVolume;
                if (group == 1)
                {
                    clickSound = menuController.MenuTuningValues.MultiplayerTypeButtonSound;
                    clickSoundVolume = menuController.MenuTuningValues.MultiplayerTypeButtonSoundVolume;
                }
                else if (group == 2)
                {
                    clickSound = menuController.MenuTuningValues.MultiplayerRoundsButtonSound;
                    clickSoundVolume = menuController.MenuTuningValues.MultiplayerRoundsButtonSoundVolume;
                }
                // Create builds the button at (x, y), adds it to its column's list and returns it,
                // so the column can advance by its height.
                UIButton button = buttonCreators[createIndex++].Create(x, y, highlight, clickSound, clickSoundVolume);
                y += button.Height + verticalSpaceBetweenLabels;
                // Track the max width of the default mode buttons.
                if (maxWidth < button.Width) 
                    maxWidth = button.Width;
            }
            // Each new column starts back at the top and moves right by its widest button plus the
            // 30-pixel gap.
            y = 98f + verticalSpaceBetweenLabels;
            x += maxWidth + 30;
        }

        // Add the 'multiplayer back' button.
        float multiplayerBackButtonPositionX = 8.0f;
        float multiplayerBackButtonPositionY = 8.0f;
        // The menu's own back button sits in the top-left corner, 8 pixels in, and is wired to
        // OnBackButtonClicked.
        m_multiplayerBackButton = new UIButton(multiplayerBackButtonPositionX, multiplayerBackButtonPositionY, 10, ManagedTextureID.menu_back, menuController.UIManager)
        {
            Origin = OriginType.TopLeft,
            Enabled = true,
            ClickedSound = menuController.MenuTuningValues.MultiplayerBackButtonSound,
            ClickedSoundVolume = menuController.MenuTuningValues.MultiplayerBackButtonSoundVolume
        };
        m_multiplayerBackButton.OnClicked += OnBackButtonClicked;

        // The Go button uses a bottom-right origin; clicking it only starts the half-second
        // countdown in OnStartClicked.
        this.m_startButton = new UIButton(10f, 10f, 10, ManagedTextureID.go, menuController.UIManager)
        {
            Enabled = true,
            Origin = OriginType.BottomRight,
            ClickedSound = menuController.MenuTuningValues.MultiplayerGoButtonSound,
            ClickedSoundVolume = menuController.MenuTuningValues.MultiplayerGoButtonSoundVolume
        };
        this.m_startButton.OnClicked += OnStartClicked;
    }

    /// <summary>
    /// Releases every label and button this menu created, then calls the base menu's Destroy last.
    /// The button lists are set to null afterwards, so Enabled would throw on a destroyed menu.
    /// </summary>
    public override void Destroy()
    {
        m_infoBarLabel.Destroy();
        m_infoBarLabel = null;

        foreach (UILabel label in m_unitLabels)
            label.Destroy();

        foreach (MultiplayerMenuButton button in m_levelButtons)
            button.Destroy();
        m_levelButtons = null;

        foreach (MultiplayerMenuButton button in m_modeButtons)
            button.Destroy();
        m_modeButtons = null;

        foreach (MultiplayerMenuButton button in m_roundsButtons)
            button.Destroy();
        m_roundsButtons = null;

        this.m_multiplayerBackButton.Destroy();
        this.m_multiplayerBackButton = null;

        this.m_startButton.Destroy();
        this.m_startButton = null;

        base.Destroy();
    }

    /// <summary>
    /// Setting Enabled pushes the value to every owned label and button. The trailing
    /// EnableBackButton(false) call runs for both true and false.
    /// </summary>
    public override bool Enabled
    {
        set
        {
            base.Enabled = value;
            m_infoBarLabel.Enabled = value;

            foreach (UILabel label in m_unitLabels)
                label.Enabled = value;
            foreach (MultiplayerMenuButton button in m_levelButtons)
                button.Enabled = value;
            foreach (MultiplayerMenuButton button in m_modeButtons)
                button.Enabled = value;
            foreach (MultiplayerMenuButton button in m_roundsButtons)
                button.Enabled = value;
            this.m_startButton.Enabled = value;
            this.m_multiplayerBackButton.Enabled = value;

            EnableBackButton(false);
        }
    }

    /// <summary>
    /// Setting the level also replaces the info bar with that map's localized description; the
    /// value must stay within the three-entry description array.
    /// </summary>
    private int SelectedLevelIndex
    {
        get { return m_selectedLevelIndex; }
        set
        {
            m_selectedLevelIndex = value;

            string locString = MenuController.LanguageManager.GetLocalizedString(m_levelDescriptionsLocasizationLabels[m_selectedLevelIndex]);
            ShowSelectionInfo(locString);
        }
    }

    private MultiplayerMode SelectedMode
    {
        get { return m_selectedMode; }
        set
        {
            m_selectedMode = value;
            // An empty string makes ShowSelectionInfo draw the mode's unit icons instead of text.
            ShowSelectionInfo(string.Empty);
        }
    }

    /// <summary>
    /// Will set the Multiplayer menu Rounds setting to the the supplied value. 0 = 1 rounds,
    /// 1 = 3 rounds, 2 = 5 rounds.
    /// </summary>
    private int SelectedRoundsIndex
    {
        get { return m_selectRoundsIndex; }
        set
        {
            m_selectRoundsIndex = value;

            string locString = MenuController.LanguageManager.GetLocalizedString(m_roundDescriptionsLocasizationLabels[m_selectRoundsIndex]);
            ShowSelectionInfo(locString);
        }
    }

    /// <summary>
    /// Replaces the info bar contents. Old unit icons are destroyed first. Then either the text is
    /// shown or, when the text is null or empty, a centered row of the selected mode's unit icons
    /// is built.
    /// </summary>
    private void ShowSelectionInfo(string text)
    {
        // Clean old stuff.
        foreach (UILabel label in m_unitLabels)
            label.Destroy();
        m_unitLabels.Clear();

        m_infoBarLabel.Text = text;

        if (string.IsNullOrEmpty(text))
        {
            int unitSpacesOnTheSide = 10;
            // Every icon is taken to share the size of the first unit's action texture from the
            // first mode.
            int w = MenuController.UIManager.GetTextureWidth(TextureIDPicker.UnitAction(ms_unitsForModes[0][0]));
            int h = MenuController.UIManager.GetTextureHeight(TextureIDPicker.UnitAction(ms_unitsForModes[0][0]));
            // Row width is the icon widths plus 10-pixel gaps between them. For the five-unit
            // second mode with 64-pixel icons that is 5 * 64 + 4 * 10 = 360, starting at x = (1024
            // - 360) / 2 = 332 on a 1024-wide UI.
            int width = w * ms_unitsForModes[(int)this.SelectedMode].Length + (unitSpacesOnTheSide * (ms_unitsForModes[(int) this.SelectedMode].Length - 1));
            float x = (MenuController.UIManager.UIWidth - width) * 0.5f;
            // Icons are centered vertically within the info bar's height.
            float y = (m_infoBarLabel.Height - h) * 0.5f;
            foreach (UnitType unit in ms_unitsForModes[(int)this.SelectedMode])
            {
                ManagedTextureID icon = TextureIDPicker.UnitAction(unit);
                var unitLabel = new UILabel(x, y, 59f, icon, MenuController.UIManager)
                {
                    Origin = OriginType.TopLeft,
                    Enabled = true
                };
                m_unitLabels.Add(unitLabel);
                x += w + unitSpacesOnTheSide;
            }
        }
    }

    public override void Update(float deltaTime)
    {
        // Clamping the step to 0.1 seconds keeps one long frame from consuming most of the start
        // countdown at once.
        if (deltaTime > 0.1f)
            deltaTime = 0.1f;

        // Let selections light up with different levels of intensity.
        float colorValue = 0.15f + (1.7f * Mathf.Abs((Time.realtimeSinceStartup % 1) - 0.5f));
        var highlightColor = new Color(colorValue, colorValue, colorValue, 1);
        foreach (MultiplayerMenuButton button in m_levelButtons)
            button.SetHighlightColour(highlightColor);
        foreach (MultiplayerMenuButton button in m_modeButtons)
            button.SetHighlightColour(highlightColor);
        foreach (MultiplayerMenuButton button in m_roundsButtons)
            button.SetHighlightColour(highlightColor);

        // A non-positive value means idle. This block runs only during a countdown, and the load
        // fires once per press, as the value crosses zero.
        if (m_delayBeforeStarting > 0.0f)
        {
            m_delayBeforeStarting -= deltaTime;
            if (m_delayBeforeStarting <= 0.0f)
            {
                // Init the game.
                Level.MultiplayerGameInfo = new MultiplayerGameInfo(SelectedMode, m_roundValues[SelectedRoundsIndex]);
                // Choices are stored and flushed before the level loads, so the next construction
                // of this menu restores them.
                ProfileManager.ApplicationProfile.StoreMultiplayerSettings(this.SelectedMode, this.SelectedRoundsIndex, this.SelectedLevelIndex);
                ProfileManager.FlushApplicationProfile();
                MenuController.LoadLevel(m_levelList[SelectedLevelIndex]);
            }
        }
    }

    /// <summary>
    /// Builds a fresh menu with the same controller, parent and level list. The initializer sets
    /// Enabled to false, which runs the override and hides all its elements.
    /// </summary>
    public override Menu Copy()
    {
        return new MultiplayerMenu(MenuController, Parent, m_levelList)
        {
            Enabled = false
        };
    }

    private void OnStartClicked(UIElement element, Vector2 position)
    {
        // Pressing Go again during the countdown restarts it at half a second.
        m_delayBeforeStarting = 0.5f;
    }

    /// <summary>
    /// A button with a selector overlay label at depth + 1, drawn 8 pixels larger on every side and
    /// shown only while the button is highlighted.
    /// </summary>
    private class MultiplayerMenuButton : UIButton
    {
        private bool m_highlighted;
        private readonly UILabel m_highlightLabel;

        public MultiplayerMenuButton(float x, float y, float depth, ManagedTextureID backgroundTexture, ManagedTextureID highlightOverlay, UIManager manager)
            : base(x, y, depth, backgroundTexture, manager)
        {
            m_highlightLabel = new UILabel(x - 8f, y - 8f, depth + 1, highlightOverlay, true, manager)
            {
                Origin = OriginType.TopLeft
            };
            m_highlightLabel.SetSize(this.Width + 16f, this.Height + 16f);
        }

        public override bool Enabled
        {
            set
            {
                base.Enabled = value;
                // Enabling a button that is not highlighted leaves its overlay hidden.
                m_highlightLabel.Enabled = value && m_highlighted;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            m_highlightLabel.Destroy();
        }

        public override void DestroyWithoutRemoving()
        {
            base.DestroyWithoutRemoving();
            m_highlightLabel.DestroyWithoutRemoving();
        }

        public bool Highlighted
        {
            set
            {
                m_highlighted = value;
                // Unlike Enabled, this shows the overlay even if the button itself is disabled.
                m_highlightLabel.Enabled = value;
            }
        }

        public void SetHighlightColour(Color colour)
        {
            if (m_highlightLabel != null)
                m_highlightLabel.Colour = colour;
        }
    }

    /// <summary>
    /// Each creator makes one button for one column and keeps it. Its click handler therefore knows
    /// which button to highlight and which value to write back to the menu. All creators of a
    /// column share that column's button list.
    /// </summary>
    private abstract class ButtonCreator
    {
        protected readonly List<MultiplayerMenuButton> m_buttonGroup;
        protected readonly MultiplayerMenu m_menu;
        protected readonly UIManager m_uiManager;

        protected ButtonCreator(MultiplayerMenu menu, List<MultiplayerMenuButton> buttonGroup, UIManager uiManager)
        {
            m_menu = menu;
            m_uiManager = uiManager;
            m_buttonGroup = buttonGroup;
        }

        public abstract UIButton Create(float x, float y, bool highlighted, AudioClip clickedSound, float clickedSoundVolume);
        public abstract void OnButtonClicked(UIElement element, Vector2 position);

        /// <summary>
        /// Makes sure that only the currently seleceted button have a selected state.
        /// </summary>
        /// <param name="selected">Currently selected button.</param>
        protected void SyncButtonGroupSelection(MultiplayerMenuButton selected)
        {
            // Clearing every button first leaves exactly one highlighted button per column, even
            // when the clicked one was already selected.
            foreach (MultiplayerMenuButton button in m_buttonGroup)
                button.Highlighted = false;
            selected.Highlighted = true;
        }
    }

    private class LevelButtonCreator : ButtonCreator
    {
        private MultiplayerMenuButton m_button;
        private readonly int m_level;

        public LevelButtonCreator(MultiplayerMenu menu, List<MultiplayerMenuButton> buttonGroup, UIManager uiManager, int level)
            : base(menu, buttonGroup, uiManager)
        {
            m_level = level;
        }

        public override UIButton Create(float x, float y, bool highlighted, AudioClip clickedSound, float clickedSoundVolume)
        {
            // Level indexes 0 to 2 map to the three map textures; any other index falls back to
            // Unselectable_shared.
            ManagedTextureID managedTextureID = ManagedTextureID.Unselectable_shared;
            switch (m_level)
            {
                case 0: managedTextureID = ManagedTextureID.map1; break;
                case 1: managedTextureID = ManagedTextureID.map2; break;
                case 2: managedTextureID = ManagedTextureID.map3; break;
            }
            m_button = new MultiplayerMenuButton(x, y, 10f, managedTextureID, ManagedTextureID.menu_selector, m_uiManager)
            {
                Enabled = true,
                Origin = OriginType.TopLeft,
                ClickedSound = clickedSound,
                ClickedSoundVolume = clickedSoundVolume
            };
            m_button.OnClicked += this.OnButtonClicked;
            m_button.Highlighted = highlighted;
            m_buttonGroup.Add(m_button);
            return m_button;
        }

        public override void OnButtonClicked(UIElement element, Vector2 position)
        {
            // The menu's setter updates the info bar; the group sync then moves the highlight to
            // this button.
            m_menu.SelectedLevelIndex = m_level;
            SyncButtonGroupSelection(m_button);
        }
    }

    private class ModeButtonCreator : ButtonCreator
    {
        private MultiplayerMenuButton m_button;
        private readonly MultiplayerMode m_mode;

        public ModeButtonCreator(MultiplayerMenu menu, List<MultiplayerMenuButton> buttonGroup, UIManager uiManager, MultiplayerMode mode)
            : base(menu, buttonGroup, uiManager)
        {
            m_mode = mode;
        }

        public override UIButton Create(float x, float y, bool highlighted, AudioClip clickedSound, float clickedSoundVolume)
        {
            ManagedTextureID managedTextureID = ManagedTextureID.Unselectable_shared;
            // Mode1, Mode2 and Mode3 get their own artwork; any other value keeps the fallback
            // texture.
            switch (m_mode)
            {
                case MultiplayerMode.Mode1:
                    managedTextureID = ManagedTextureID.gempei;
                    break;
                case MultiplayerMode.Mode2:
                    managedTextureID = ManagedTextureID.shogun;
                    break;
                case MultiplayerMode.Mode3:
                    managedTextureID = ManagedTextureID.boshin;
                    break;
            }
            m_button = new MultiplayerMenuButton(x, y, 10f, managedTextureID, ManagedTextureID.menu_selector, m_uiManager)
            {
                Enabled = true,
                Origin = OriginType.TopLeft,
                ClickedSound = clickedSound,
                ClickedSoundVolume = clickedSoundVolume
            };
            m_button.OnClicked += this.OnButtonClicked;
            m_button.Highlighted = highlighted;
            m_buttonGroup.Add(m_button);
            return m_button;
        }

        public override void OnButtonClicked(UIElement element, Vector2 position)
        {
            // Setting SelectedMode clears the info text and shows this mode's unit icons.
            m_menu.SelectedMode = m_mode;
            SyncButtonGroupSelection(m_button);
        }
    }

    private class RoundsButtonCreator : ButtonCreator
    {
        private MultiplayerMenuButton m_button;
        /// <summary>
        /// This is the rounds index from 0 to 2, not the round count; m_roundValues converts it
        /// when the game starts.
        /// </summary>
        private readonly int m_rounds;

        public RoundsButtonCreator(MultiplayerMenu menu, List<MultiplayerMenuButton> buttonGroup, UIManager uiManager, int rounds)
            : base(menu, buttonGroup, uiManager)
        {
            m_rounds = rounds;
        }

        public override UIButton Create(float x, float y, bool highlighted, AudioClip clickedSound, float clickedSoundVolume)
        {
            ManagedTextureID managedTextureID = ManagedTextureID.Unselectable_shared;
            switch (m_rounds)
            {
                // Indexes 0, 1 and 2 show the 1, 3 and 5 round artwork, matching m_roundValues.
                case 0: managedTextureID = ManagedTextureID.round1; break;
                case 1: managedTextureID = ManagedTextureID.round3; break;
                case 2: managedTextureID = ManagedTextureID.round5; break;
            }
            m_button = new MultiplayerMenuButton(x, y, 10f, managedTextureID, ManagedTextureID.menu_selector, m_uiManager)
            {
                Enabled = true,
                Origin = OriginType.TopLeft,
                ClickedSound = clickedSound,
                ClickedSoundVolume = clickedSoundVolume
            };
            m_button.OnClicked += this.OnButtonClicked;
            m_button.Highlighted = highlighted;
            m_buttonGroup.Add(m_button);
            return m_button;
        }

        public override void OnButtonClicked(UIElement element, Vector2 position)
        {
            m_menu.SelectedRoundsIndex = m_rounds;
            SyncButtonGroupSelection(m_button);
        }
    }
}
