/*
 * Shared base for game menus. It builds the optional dark overlay, back button and title bar for a
 * menu. It lays out big main buttons in a two-column grid and slides the small mini buttons into
 * place after a short delay. The Enabled setter switches all of these together and restarts the
 * mini-button slide each time a menu turns back on. Escape and Back close the menu through
 * MenuController using Parent.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Menu
{
    public enum MainButtonType
    {
        MainButtonRed,
        MainButtonBlue,
        MainButtonBrown
    }

    protected MenuController MenuController { get; private set; }

    //The 3 button types.
    protected readonly List<UILabel> m_miniButtons = new List<UILabel>();
    /// <summary>
    /// Iterated as UIButton by the Enabled setter and Destroy.
    /// </summary>
    protected List<UIElement> m_mainButtons = new List<UIElement>();
    protected UIButton m_backButton;
    /// <summary>
    /// Resting Y of the mini buttons; the slide starts 100 away from it.
    /// </summary>
    protected float m_miniButtonsY = 6;

    private const float MiniButtonsOffset = 100f;
    private const float MiniButtonsAppearDelay = 0.5f;
    private const float MiniButtonsOutsideAppearTime = 0.25f;
    private float m_miniButtonsAppearDelay = MiniButtonsAppearDelay;
    private float m_miniButtonTime;

    public static bool DarkenMenus = true;

    private UILabel m_darkeningBackground;

    public Menu Parent { get; set; }

    /// <summary>
    /// Only a false-to-true change resets the mini-button delay and timer and puts the buttons at
    /// the start of their slide. Repeated enables therefore do not restart the animation. The title
    /// bar shows only when both this and EnableTitleBar are true.
    /// </summary>
    public virtual bool Enabled
    {
        protected get { return m_enabled; }
        set
        {
            if (!m_enabled && value)
            {
                m_miniButtonTime = 0f;
                m_miniButtonsAppearDelay = MiniButtonsAppearDelay;
                UpdateMiniButtonPositions(0.0f);
            }

            m_enabled = value;
            
            foreach (UIButton button in m_mainButtons)
            {
                button.Enabled = value;
            }
            
            if (m_darkeningBackground != null)
            {
                m_darkeningBackground.Enabled = value;
            }
            
            if (m_backButton != null)
            {
                EnableBackButton(value);
            }

            if (m_titleBarLabel != null)
            {
                m_titleBarLabel.Enabled = value && m_titleBarEnabled;
            }
        }
    }

    public void Back()
    {
        MenuController.CloseMenu(Parent);
    }

    protected void EnableBackButton(bool enable)
    {
        if (m_backButton != null)
        {
            m_backButton.Enabled = enable;
        }
    }
    
    private bool m_enabled;

    /// <summary>
    /// Waits 0.5 s of accumulated delta, then slides over 0.25 s with a cosine ease. The offset 100
    /// × cos(π/2 × t) goes from 100 to 0. For example, t = 0.5 gives an offset of about 70.7, so
    /// the buttons sit at m_miniButtonsY − 70.7.
    /// </summary>
    protected void UpdateMiniButtonPositions(float deltaTime)
    {
        if (m_miniButtonsAppearDelay > 0.0f)
        {
            m_miniButtonsAppearDelay -= deltaTime;
        }
        else
        {
            m_miniButtonTime += deltaTime;
        }

        float t = m_miniButtonsAppearDelay <= 0.0f ? Mathf.Clamp(m_miniButtonTime / MiniButtonsOutsideAppearTime, 0, 1) : 0;
        float y = MiniButtonsOffset * Mathf.Cos((Mathf.PI / 2) * t);

        foreach (UILabel miniButton in m_miniButtons)
        {
            miniButton.Y = m_miniButtonsY - y;
        }
    }

    protected void OnBackButtonClicked(UIElement element, Vector2 position)
    {
        Back();
    }

    protected Menu(MenuController menuController, Menu parentMenu, LocalizedStringID titleStringID) : 
        this(menuController, parentMenu, titleStringID, false) {}

    /// <summary>
    /// Red and blue map to their textures and any other type uses brown; every button is 320 wide
    /// with its text rectangle maximised.
    /// </summary>
    public UIButton CreateMainButton(MainButtonType buttonType, UIManager uiManager, UIButton.Clicked clickFunc, AudioClip clickedSound, float clickedSoundVolume, string text, Color textColor, UISkins.GuiSkin textSkin, bool textBorder, bool forceTransparent)
    {
        ManagedTextureID mainButtonTexture = (buttonType == MainButtonType.MainButtonRed) ? ManagedTextureID.redMenu : (buttonType == MainButtonType.MainButtonBlue) ? ManagedTextureID.blueMenu : ManagedTextureID.brownMenu;
        UIButton mainButton = new UIButton(0, 0, 70, mainButtonTexture, forceTransparent, uiManager) { Text = text, TextSkin = textSkin, TextColour = textColor, TextBorder = textBorder, Origin = OriginType.TopLeft, Enabled = true, ClickedSound = clickedSound, ClickedSoundVolume = clickedSoundVolume, Width = 320 };
        mainButton.MaximizeTextRectangle();
        if (clickFunc != null)
        {
            mainButton.OnClicked += clickFunc;
        }
        return mainButton;
    }

    /// <summary>
    /// Rebuilds the whole grid each time a button is added: even indices go left of centre, odd
    /// ones right, with row x &gt;&gt; 1. The new button's height sets the spacing for all rows.
    /// For example, a UI width of 1024 and height 80 give spacing 40 and gap 20, X = 172 or 532,
    /// and Y = startY + 100 × row.
    /// </summary>
    protected UIButton AddMainButton(MainButtonType buttonType, UIManager uiManager, UIButton.Clicked clickFunc, AudioClip clickedSound, float clickedSoundVolume, string text, Color textColor, UISkins.GuiSkin textSkin, bool textBorder, float startY, bool forceTransparent)
    {
        UIButton mainButton = CreateMainButton(buttonType, uiManager, clickFunc, clickedSound, clickedSoundVolume, text, textColor, textSkin, textBorder, forceTransparent);
        mainButton.SetScreenCentrePosition();

        m_mainButtons.Add(mainButton);
        float spacing = 0.5f * mainButton.Height;
        float gap = spacing * 0.5f;

        for (int x = 0; x < m_mainButtons.Count; x++)
        {
            m_mainButtons[x].X = (x % 2 == 0) ? 0.5f * (uiManager.UIWidth - spacing) - m_mainButtons[x].Width : 0.5f * (uiManager.UIWidth + spacing);
            m_mainButtons[x].Y = Mathf.RoundToInt(startY + (mainButton.Height + gap) * (x >> 1));
        }

        return mainButton;
    }

    public virtual void Destroy()
    {
        foreach (UIButton mainButton in m_mainButtons)
        {
            mainButton.Destroy();
        }

        m_mainButtons = null;

        if (m_darkeningBackground != null)
        {
            m_darkeningBackground.Destroy();
            m_darkeningBackground = null;
        }

        if (m_backButton != null)
        {
            m_backButton.Destroy();
            m_backButton = null;
        }

        if (m_titleBarLabel != null)
        {
            m_titleBarLabel.Destroy();
            m_titleBarLabel = null;
        }
    }

    /// <summary>
    /// Must be used only to copy parent menus whose copy refreshes their children
    /// </summary>
    public abstract Menu Copy();

    public virtual void Update(float deltaTime) {}

    public virtual void OnGUI() {}

    protected UIButton BackButton { get { return m_backButton; } }

    protected static bool DesktopPresentation { get { return (LevelBase.RunMode != RunMode.Mobile); } }

    protected const float TitleBarHeight = 98;
    private UILabel m_titleBarLabel;
    private bool m_titleBarEnabled = true;

    protected bool EnableTitleBar
    {
        set
        {
            m_titleBarEnabled = value;
            if (m_titleBarLabel != null)
            {
                m_titleBarLabel.Enabled = value && Enabled;
            }
        }
    }

    protected Menu(MenuController menuController, Menu parentMenu, LocalizedStringID titleStringID, bool forceShowBackButton)
    {
        Parent = parentMenu;
        MenuController = menuController;
        bool desktopPresentation = DesktopPresentation;

        // The overlay covers the real screen with screen scaling on desktop, or the UI area on
        // mobile. It appears only for child menus while DarkenMenus is set.
        if (Parent != null && DarkenMenus)
        {
            m_darkeningBackground = new UILabel(0f, 0f, 90, ManagedTextureID.Unselectable_shared, menuController.UIManager) { Origin = OriginType.TopLeft, HandlesInputEvents = false, Enabled = true };
            m_darkeningBackground.ScreenPositioningX = m_darkeningBackground.ScreenPositioningY = m_darkeningBackground.ScreenScalingX = m_darkeningBackground.ScreenScalingY = desktopPresentation;
            m_darkeningBackground.SetSize(desktopPresentation ? Screen.width : menuController.UIManager.UIWidth, (desktopPresentation ? Screen.height : menuController.UIManager.UIHeight));
        }

        if (Parent != null || forceShowBackButton)
        {
            // Offset by the UI window's top so the back button stays inside the visible UI
            // rectangle.
            var backButton = new UIButton(10.0f, 10.0f + menuController.UIManager.UIWindowRect.yMin, 70, ManagedTextureID.menu_next, menuController.UIManager) { Enabled = true, Origin = OriginType.BottomRight, ClickedSound = menuController.MenuTuningValues.AnyMenuBackButton, ClickedSoundVolume = menuController.MenuTuningValues.AnyMenuBackButtonVolume };
            m_backButton = backButton;
            m_backButton.OnClicked += OnBackButtonClicked;
        }

        if (titleStringID != LocalizedStringID.None)
        {
            m_titleBarLabel = new UILabel(0f, 0f, 89, ManagedTextureID.MainMenuBottomBar, menuController.UIManager)
            {
                Origin = OriginType.TopLeft,
                Text = MenuController.LanguageManager.GetLocalizedString(titleStringID),
                TextSkin = UISkins.HugeSkin,
                TextColour = Color.white,
                Enabled = true,
                ScreenPositioningX = desktopPresentation,
                ScreenScalingX = desktopPresentation
            };

            var width = (desktopPresentation ? Screen.width : menuController.UIManager.UIWidth);
            m_titleBarLabel.SetSize(width, TitleBarHeight);
            m_titleBarLabel.TextRect = new Rect(0f, 0f, m_titleBarLabel.Width, m_titleBarLabel.Height);
        }
    }

    /// <summary>
    /// An active dialog takes Escape first; Back only runs when no dialog is showing.
    /// </summary>
    public virtual void OnEscape()
    {
        if (UIDialogs.DialogDisplay.Instance().DialogActive())
        {
            UIDialogs.DialogDisplay.Instance().DismissDialog();
        }
        else
        {
            Back();
        }
    }
}
