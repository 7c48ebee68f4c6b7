/*
 * Builds and drives a horizontal bar at a given Y offset. It shows the profile name, the
 * experience total, an upgrades button, a store button with a pulsing spinner for pending
 * purchases, and a back button. The constructor creates every element, lays them out (back button
 * at the left, the rest packed from the right edge) and publishes the instance through the static
 * field. Update must run each frame: it syncs button states with purchase availability, rebuilds
 * the store menu when availability flips, animates the spinner, rewrites the experience text and
 * forwards to the upgrades screen. Escape, back and button clicks close one open layer at a time,
 * with the dialog first, then the store menu, then the upgrades screen.
 */
using System.Collections.Generic;
using UIDialogs;
using UnityEngine;
using MenuUtils;
public class UpgradesHUD
{
	/// <summary>
	/// Each constructor overwrites this with the newest instance, and Destroy does not clear it.
	/// </summary>
	public static UpgradesHUD TheUpgradesHUD;
	private const int TopMargin = 10;
	private const int LeftMargin = 8;
	private const int RegularButtonSpacing = 16;
	private const int RightMargin = 8;
	private const int RegularButtonY = 4;
	private const int StoreButtonY = 9;	// Slightly different because it has icons around it
	private const int ExperienceButtonY = 6;
	private const int StoreButtonSpacing = 16;

    /// ////////////////////////////////////////////////////////////////////////////////////////////////////

    private UpgradesScreen m_upgradesScreen = null; // This is the upgrades menu that appears when the xp button is pushed
    /// <summary>
    /// Top of the bar. Every element's Y is computed from this offset.
    /// </summary>
    private readonly float m_positionY;

	// HUD components
	public int Height { get; private set; }
	/// <summary>
	/// Update replaces this object whenever store availability changes, so callers should fetch it
	/// through StoreMenu() rather than keep it.
	/// </summary>
	protected StoreMenu m_storeMenu;
	protected readonly UILabel m_xpLabel;
	protected readonly UIButton m_xpButton;
	protected readonly UIButton m_storeButton;
	protected readonly UIButton m_backButton;
    /// <summary>
    /// Visible only while a purchase is pending. Update places it over the store button.
    /// </summary>
    protected readonly UILabel m_transactionIcon;
    protected readonly UILabel m_background;
    protected readonly UILabel m_profileName;
    protected readonly UpgradesHUDAbstractInterface m_upgradesHUDInterface;
    /// <summary>
    /// Gates the three button click handlers. The constructor sets it true.
    /// </summary>
    protected bool HandleInput { get; set; }
    /// <summary>
    /// Write-only. It shows or hides six elements at once; the spinner and the store menu are
    /// driven separately.
    /// </summary>
    public bool Enabled { set { m_background.Enabled = value;
                              m_profileName.Enabled = value;
                              m_xpLabel.Enabled = value;
                              m_xpButton.Enabled = value;
                              m_storeButton.Enabled = value;
                              m_backButton.Enabled = value;  } }

    // System methods ////////////////////////////////////////////////////////////////////////////////////
    protected UpgradesHUD(UpgradesHUDAbstractInterface upgradesHUDInterface, float positionY)
	{
        HandleInput = true;
        m_upgradesHUDInterface = upgradesHUDInterface;
		m_positionY = positionY;

        // Precedence makes this (2 * UIHeight) < 640, so a UI shorter than 320 gets 1 pixel of
        // padding and anything taller gets 10. With a 48-pixel experience texture at UIHeight 480,
        // Height is 58.
        int verticalPadding = 2 * m_upgradesHUDInterface.UIManager.UIHeight < 640 ? 1 : TopMargin;
        Height = m_upgradesHUDInterface.UIManager.GetTextureHeight(ManagedTextureID.exp) + verticalPadding;

        // With no active profile, a localized placeholder is shown instead of a name.
        var profileName = ProfileManager.ActivePlayerProfile != null ? ProfileManager.ActivePlayerProfile.Name : LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(LocalizedStringID.NoProfile);

        // A positive window X means the UI area is offset horizontally. The background then
        // switches to screen-space positioning and scaling and is sized to Screen.width, so it
        // spans the whole screen and not just the UI area.
        bool screenPosition = m_upgradesHUDInterface.UIManager.UIWindowRect.x > 0;

        m_background = new UILabel(0,0,70,ManagedTextureID.UpgradeActionbar,m_upgradesHUDInterface.ForceAlpha,m_upgradesHUDInterface.UIManager) { Origin = OriginType.TopLeft, Enabled = true, ScreenPositioningX = screenPosition,ScreenScalingX = screenPosition };
        int width = screenPosition ? Screen.width : m_upgradesHUDInterface.UIManager.UIWidth;
        m_background.SetSize(width, Height);

        m_profileName = new UILabel(0,0,69,m_upgradesHUDInterface.UIManager.UIWidth,Height,m_upgradesHUDInterface.UIManager) { Origin = OriginType.TopLeft, Text = profileName, TextSkin = UISkins.ChineseRocksBigger, TextColour = Color.white, TextBorder = false, TextAnchor = TextAnchor.MiddleLeft, Enabled = true };
        m_profileName.SetSize(m_upgradesHUDInterface.UIManager.UIWidth, Height);

        // Starts inactive but still clickable, so a click before the store is available reaches
        // OnStoreButtonClicked and shows the CantAccessStore dialog. The first Update that finds
        // the store allowed flips it active.
        m_storeButton = new UIButton(0, 0, 69, ManagedTextureID.mapShop, m_upgradesHUDInterface.ForceAlpha,m_upgradesHUDInterface.UIManager) { Origin = OriginType.TopLeft, ClickedSound = m_upgradesHUDInterface.StoreScreenButtonSound, ClickedSoundVolume = m_upgradesHUDInterface.StoreScreenButtonSoundVolume, AllowClickingWhenInActive = true, Enabled = true, Active = false };
		m_storeButton.OnClicked += OnStoreButtonClicked;

        m_transactionIcon = new UILabel(0, 0, 68, ManagedTextureID.shop_rotate, m_upgradesHUDInterface.ForceAlpha, m_upgradesHUDInterface.UIManager) { Origin = OriginType.TopLeft, Enabled = false };
        // The spinner is square, with each side equal to the store button's width.
        m_transactionIcon.SetSize(m_storeButton.Width,m_storeButton.Width);

        // A fixed 400-wide, bar-tall box with right-anchored text, so the digits end just left of
        // the experience button once laid out.
        m_xpLabel = new UILabel(0, 0, 69, 400, (int)m_background.Height, m_upgradesHUDInterface.UIManager) { Origin = OriginType.TopLeft, Text = (ProfileManager.ActivePlayerProfile != null ? ProfileManager.ActivePlayerProfile.Experience : 0).ToString(), TextSkin = UISkins.ChineseRocksBigger, TextColour = Color.white, TextBorder = false, TextAnchor = TextAnchor.MiddleRight, Enabled = true };
		m_xpLabel.TextRect = new Rect(0,0,m_xpLabel.Width,m_xpLabel.Height);
		
		m_xpButton = new UIButton(0, 0, 69, ManagedTextureID.exp, m_upgradesHUDInterface.ForceAlpha, m_upgradesHUDInterface.UIManager) { Origin = OriginType.TopLeft, Enabled = true, ClickedSound = m_upgradesHUDInterface.UpgradesScreenButtonSound, ClickedSoundVolume = m_upgradesHUDInterface.UpgradesScreenButtonSoundVolume };
		m_xpButton.OnClicked += OnXpButtonClicked;

		m_backButton = new UIButton(0, 0, 69, ManagedTextureID.mapBack, m_upgradesHUDInterface.ForceAlpha, m_upgradesHUDInterface.UIManager) { Origin = OriginType.TopLeft, Enabled = true, ClickedSound = m_upgradesHUDInterface.BackToMainMenuButtonSound, ClickedSoundVolume = m_upgradesHUDInterface.BackToMainMenuButtonSoundVolume };
        m_backButton.OnClicked += OnBackButtonClicked;

		// Created hidden. It receives this HUD so it can call back into CloseStoreMenu, the
		// dialogs and StorePositionY.
		m_storeMenu = new StoreMenu(this, m_upgradesHUDInterface.StoreScreenBuyButtonSound, m_upgradesHUDInterface.StoreScreenBuyButtonSoundVolume) { Enabled = false };

		// Layout reads the Height and element sizes set above, so it must come after all elements
		// are created.
		PositionHUDComponents();
        TheUpgradesHUD = this;
    }

    /// <summary>
    /// Builds a fresh one-element list on each call.
    /// </summary>
    public List<UIElement> GetUIElementsForBackButton()
    {
        List<UIElement> elements = new List<UIElement>();
        elements.Add(m_backButton);
        return elements;
    }

    public List<UIElement> GetUIElementsForStoreButton() { List<UIElement> elements = new List<UIElement>(); elements.Add(m_storeButton);return elements;  }

    /// <summary>
    /// Closes the store menu before destroying it. m_storeMenu keeps its reference afterwards.
    /// </summary>
    public void Destroy()
	{
		if(m_upgradesScreen != null)
		{
			m_upgradesScreen.Destroy();
			m_upgradesScreen = null;
		}
		
		if(m_storeMenu != null)
		{
			CloseStoreMenu();
			m_storeMenu.Destroy();
		}
		
		m_background.Destroy();
		m_profileName.Destroy();
		m_xpLabel.Destroy();
		m_xpButton.Destroy();
		m_storeButton.Destroy();
		m_backButton.Destroy();
	}

    public UIManager UIManager { get { return m_upgradesHUDInterface.UIManager; } }

    // This section isn't OO compliant at all. What was easier was passing a reference of the UpgradesHUD
    // to each component that was necessary then those components can grab what they need from this class.
    public void CloseStoreMenu() { m_storeMenu.Enabled = false; }
    public StoreMenu StoreMenu() { return m_storeMenu; }
	public bool IsUpgradesScreenEnabled { get { return m_upgradesScreen != null; } }

	/// <summary>
	/// Only Failed and Completed are handled; any other result does nothing. Failed shows a dialog,
	/// which also hides the store. Completed saves the profiles, updates the experience text, hides
	/// the store and, if the upgrades screen is open, refreshes its price tags.
	/// </summary>
	public void TransactionResultReport(TransactionResult result, DialogResponse onAccepted, string description)
	{
		switch(result)
		{
			case TransactionResult.Failed:
                ShowInformationDialog(InformationDialogType.TransactionFailed, onAccepted, description);
				break;
			case TransactionResult.Completed:
				ProfileManager.FlushProfiles();
				RefreshExperience();
				m_storeMenu.Enabled = false;
				if(m_upgradesScreen != null) { m_upgradesScreen.RefreshUpgradePriceTags(); }
				break;
        }
	}

    /// <summary>
    /// Hides the store menu before the dialog appears and passes null for the interface's second
    /// dialog argument.
    /// </summary>
    public virtual void ShowInformationDialog(InformationDialogType dialogType,DialogResponse onAccepted,string additionalInfo)
    {
        m_storeMenu.Enabled = false;
        m_upgradesHUDInterface.ShowInformationDialog(dialogType,null,onAccepted,additionalInfo);
    }

	/// <summary>
	/// The first Y below the bar. For example, a positionY of 0 with a 58-high background gives 58.
	/// </summary>
	public float StorePositionY() { return Mathf.RoundToInt(m_positionY + UpgradesDisplayAreaY()); }

    public void DrawGUI()
	{
		if(m_storeMenu != null) { m_storeMenu.DrawGUI(); }
	}

    public void Update()
	{
        // The back and upgrades buttons stay inactive while any purchase is pending.
        m_backButton.Active = !InGamePurchasingInterface.HasPendingTransaction;
        m_xpButton.Active = UpgradesHUDAbstractInterface.GameFlowAllowsUpgradesButton && !InGamePurchasingInterface.HasPendingTransaction;
        bool storeButtonState = UpgradesHUDAbstractInterface.GameFlowAllowsStoreButton && InGamePurchasingInterface.CanBuyProductsNow();
        // Runs only when availability changes. The old menu is closed and destroyed and a hidden
        // replacement is built. The button's Active is then updated, so the next frame sees no
        // difference and does not rebuild again.
        if(m_storeButton.Active != storeButtonState)
        {
            if (m_storeMenu != null)
            {
                CloseStoreMenu();
                m_storeMenu.Destroy();
            }
            m_storeMenu = new StoreMenu(this, m_upgradesHUDInterface.StoreScreenBuyButtonSound, m_upgradesHUDInterface.StoreScreenBuyButtonSoundVolume) { Enabled = false };

            m_storeButton.Active = storeButtonState;
        }
        if(m_storeButton != null && m_transactionIcon != null)
        {
            m_transactionIcon.Enabled = InGamePurchasingInterface.HasPendingTransaction;
            // Uses the fractional second, so the spinner makes one turn per second while its alpha
            // rises and falls as sin(π·frac). At frac 0.25 that gives 90° of rotation and alpha ≈
            // 0.71.
            m_transactionIcon.Rotation = (Time.realtimeSinceStartup % 1) * 360;
            m_transactionIcon.Colour = new Color(1,1,1,Mathf.Sin(Mathf.PI * (Time.realtimeSinceStartup % 1)));
            // Follows the store button, raised by RegularButtonY (4) pixels.
            m_transactionIcon.Position = m_storeButton.Position - new Vector2(0,RegularButtonY);
        }
        
		if(m_xpLabel != null)
		{
			// Rewritten every frame. Without an active profile it reads 0.
			m_xpLabel.Text = (ProfileManager.ActivePlayerProfile != null ? ProfileManager.ActivePlayerProfile.Experience : 0).ToString();
		}

		if(m_upgradesScreen != null) { m_upgradesScreen.Update(); }
	}
		
	// Private & Helper methods --------------------------------------------------------------------------

	private void PositionHUDComponents()
	{
		// Only the back button is placed from the left. The store button, experience button and
		// experience label are packed right to left from UIWidth - RightMargin, 16 apart. With
		// UIWidth 960, a 64-wide shop texture and a 48-wide experience texture, store X = 888,
		// experience X = 824 and label X = 824 - 16 - 400 = 408.
		m_background.Y = m_positionY;
        m_profileName.Y = m_positionY;

        m_backButton.X = LeftMargin;
		// Centres the button vertically in the bar by half the height difference, rounded.
		m_backButton.Y = m_positionY + Mathf.RoundToInt((m_background.Height - m_backButton.Height) * 0.5f);

		float x = m_upgradesHUDInterface.UIManager.UIWidth - RightMargin;
        
        x -= m_upgradesHUDInterface.UIManager.GetTextureWidth(ManagedTextureID.mapShop);
		m_storeButton.X = Mathf.RoundToInt(x);
		m_storeButton.Y = m_positionY + Mathf.RoundToInt((m_background.Height - m_storeButton.Height) * 0.5f);

		x -= RegularButtonSpacing + m_upgradesHUDInterface.UIManager.GetTextureWidth(ManagedTextureID.exp);
		m_xpButton.X = Mathf.RoundToInt(x);
		m_xpButton.Y = m_positionY + Mathf.RoundToInt((m_background.Height - m_xpButton.Height) * 0.5f);

		x -= RegularButtonSpacing + Mathf.RoundToInt(m_xpLabel.Width);
		m_xpLabel.X = Mathf.RoundToInt(x);
        m_xpLabel.Y = m_positionY + Mathf.RoundToInt((m_background.Height - m_xpLabel.Height) * 0.5f);

        // The profile name is drawn from 16 pixels right of the back button in an 800-wide text
        // rect, while the label itself spans the full UI width.
        float tx = m_backButton.X + m_backButton.Width + RegularButtonSpacing;
        m_profileName.TextRect = new Rect(tx,0,800,m_background.Height);
	}

	/// <summary>
	/// On an active button this toggles the store menu and reports StoreOpened only when it opens;
	/// on an inactive button it explains why the store is unavailable.
	/// </summary>
	private void OnStoreButtonClicked(UIElement element, Vector2 position)
	{
		if(HandleInput)
		{
			if(element.Active) 
            {  
                // If the store is going to be enabled then the shop has been entered.
                m_storeMenu.Enabled = !m_storeMenu.Enabled;
                if(m_storeMenu.Enabled) { UpgradesHUDAbstractInterface.StoreOpened(); }
            }
			else               { ShowInformationDialog(InformationDialogType.CantAccessStore, null, null); }
		}
	}

	public void RefreshExperience() { m_xpLabel.Text = ProfileManager.ActivePlayerProfile.Experience.ToString(); }

	/// <summary>
	/// Hides the store, then opens the upgrades screen if none exists or asks the open one to Exit.
	/// After Exit, m_upgradesScreen stays set until OnUpgradesScreenExited destroys it.
	/// </summary>
	private void OnXpButtonClicked(UIElement element, Vector2 position)
	{
        if (HandleInput)
        {
            m_storeMenu.Enabled = false;

            if(m_upgradesScreen == null)
            {
                m_upgradesScreen = new UpgradesScreen(LevelBase.UpgradesCatalog, m_upgradesHUDInterface.UpgradesScreenInterface());
                m_upgradesScreen.MakeInitialSelection();
                m_upgradesHUDInterface.UpgradesMenuOpened();
            }
            else
            {
                m_upgradesScreen.Exit();
            }
        }
    }

    /// <summary>
    /// Closes only the innermost open layer per call: dialog, then store menu, then upgrades
    /// screen. It returns false when nothing was open, leaving the key to the caller.
    /// </summary>
    public bool OnEscape()
    {
        if (UIDialogs.DialogDisplay.Instance().DialogActive())
        {
            UIDialogs.DialogDisplay.Instance().DismissDialog();
            return true;
        }
        
        if (m_storeMenu != null && m_storeMenu.Enabled)
        {
            CloseStoreMenu();
            return true;
        }
        if (m_upgradesScreen != null)
        {
            m_upgradesScreen.Exit();
            return true;
        }
        return false;
    }

	/// <summary>
	/// Ignored while a purchase is pending or when game flow forbids it. Otherwise it notifies,
	/// then closes the store, or exits the upgrades screen and restores interface input, or leaves
	/// the HUD interface altogether. Unlike OnEscape, it does not check for an open dialog.
	/// </summary>
	private void OnBackButtonClicked(UIElement element, Vector2 position)
	{
		if(HandleInput && UpgradesHUDAbstractInterface.GameFlowAllowsBackButton && !InGamePurchasingInterface.HasPendingTransaction)
		{
			UpgradesHUDAbstractInterface.BackButtonClicked();
			if(m_storeMenu.Enabled) { m_storeMenu.Enabled = false; }
            else if(m_upgradesScreen != null)
            {
				m_upgradesScreen.Exit();
                m_upgradesHUDInterface.HandleInput = true;
            }
			else 
			{ 
				m_upgradesHUDInterface.Exit(); 
			}
		}
	}

    /// <summary>
    /// Destroys and forgets the upgrades screen if one is open. Interface input is re-enabled
    /// either way.
    /// </summary>
    public void OnUpgradesScreenExited()
    {
		if(m_upgradesScreen != null)
		{
			m_upgradesScreen.Destroy();
			m_upgradesScreen = null;
		}
		
        m_upgradesHUDInterface.HandleInput = true;
    }

	/// <summary>
	/// The bar's height, rounded. This is where content below the bar begins.
	/// </summary>
	public int UpgradesDisplayAreaY() { return Mathf.RoundToInt(m_background.Height); }

    public void ShowUpgradeScreenText()
	{
    }

	/// <summary>
	/// Closes the store and destroys the upgrades screen immediately, without going through its
	/// Exit.
	/// </summary>
	public void HardwareBackButtonClicked()
	{
		CloseStoreMenu();
        OnUpgradesScreenExited();
	}
}
