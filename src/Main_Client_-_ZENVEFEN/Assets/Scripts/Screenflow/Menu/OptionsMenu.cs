/*
 * Builds and runs the options screen: volume sliders, buttons for profiles, language, credits and
 * unlock, and, in desktop presentation, a resolution picker with a fullscreen toggle. The
 * constructor lays out every element, Update keeps sliders, the apply highlight and timers in step
 * each frame, and the slider and button callbacks write changes into the profiles. A resolution
 * change is staged as a proposed setting, applied, and the title menu is reloaded. When a new menu
 * is then built with confirmDisplaySettings set, a countdown dialog lets the user keep or revert
 * it. Destroy releases all created elements and saves the player profile only if a volume changed.
 */
using System.Collections.Generic;
using TFLib.Localisation;
using UnityEngine;

public class OptionsMenu : Menu
{
	#region Private data

	/// <summary>
	/// Elements destroyed and enabled as a group: menu buttons, slider icons and the display-option
	/// widgets. Sliders and mini buttons are tracked in separate fields.
	/// </summary>
	private List<UIElement> m_optionsMenuElements = new List<UIElement>();

	/// <summary>
	/// Fullscreen choice pending in the UI. It starts from Screen.fullScreen and only reaches the
	/// screen when Apply is clicked.
	/// </summary>
	bool m_selectedFullscreen;

	/// <summary>
	/// Set by the volume callbacks so that Destroy flushes the active profile only when something
	/// changed.
	/// </summary>
	bool m_dirty = false;
	
	Slider m_musicVolumeSlider;
	Slider m_effectsVolumeSlider;
	Slider m_resolutionSlider;

	UILabel m_resolutionDisplay;

	/// <summary>
	/// Index into Screen.resolutions of the resolution the slider was calibrated to. The apply
	/// button lights up when the selected index differs from it.
	/// </summary>
	int m_currentResolutionIndex;
	int m_selectedResolutionIndex;
	
	UILabel m_videoOptionsBackground;

	UILabel m_applyHighlight;
	UIButton m_applyButton;
	UIButton m_fullscreenButton;

	UILabel m_messageLabel;
	UIButton m_moreGamesButton;
	UIButton m_gameCentreButton;
	
	/// <summary>
	/// Seconds the unlock explanation bar stays up. Update hides it and restores the title bar once
	/// this falls to zero or below.
	/// </summary>
	float m_timeLeftToShowMessage;
	/// <summary>
	/// Throttles the effects-volume test sound so dragging the slider plays it at most once every
	/// 0.25 seconds.
	/// </summary>
	float m_delayToNextFXVolumeTestSound;
	
	/// <summary>
	/// Realtime stamp for the confirm dialog countdown. The dialog reference is non-null only while
	/// that countdown runs.
	/// </summary>
	float m_dialogOpenTime;
	UIDialogs.InformationDialog m_dialog;

	#endregion

	public OptionsMenu(MenuController menuController, Menu parentMenu, bool confirmDisplaySettings) : base(menuController, parentMenu, LocalizedStringID.Options)
	{
		m_selectedFullscreen = Screen.fullScreen;
		
		UIManager uiManager = menuController.UIManager;

		float optionsScale;
		int sliderWidth;
		int sliderHeight;
		menuController.UIManager.GetTextureSize(ManagedTextureID.sliderBase, out sliderWidth, out sliderHeight);
		int tabWidth;
		int tabHeight;
		menuController.UIManager.GetTextureSize(ManagedTextureID.tab, out tabWidth, out tabHeight);
		
		// Desktop shrinks the sliders to 75% and puts the music slider to the left (-1) and the
		// effects slider to the right (+1) on one row. Mobile stacks them centred (0).
		optionsScale = DesktopPresentation ? 0.75f : 1.0f;
		int sliderXJustification = DesktopPresentation ? -1 : 0;
		
		float optionsOffSet;
		// Extra top margin for tall UIs: a quarter of the height beyond 600. For example, UIHeight
		// 768 gives (768-600)*0.25 = 42, and anything up to 600 gives 0.
		optionsOffSet = Mathf.Max(0, menuController.UIManager.UIHeight - 600) * 0.25f;
		
		// Create sliders

		float sliderPosition = 70f + optionsOffSet + tabHeight - sliderHeight + 10.0f * optionsScale;
		m_musicVolumeSlider = CreateOptionsSlider(OriginType.TopLeft, optionsScale, sliderXJustification, sliderPosition, ManagedTextureID.music, OnMusicVolumeSliderPositioned, uiManager);
		
		// Only mobile moves the effects slider down a row. On desktop it shares the music slider's
		// row.
		if (!DesktopPresentation)
		{
			sliderPosition += (tabHeight + 10f) * optionsScale;
		}
		
		sliderXJustification = DesktopPresentation ? 1 : 0;
		m_effectsVolumeSlider = CreateOptionsSlider(OriginType.TopLeft, optionsScale, sliderXJustification, sliderPosition, ManagedTextureID.sound_effects, OnEffectsVolumeSliderPositioned, uiManager);

		// Create buttons
		
		sliderPosition += (tabHeight + 10f) * optionsScale;
		
		MenuTuningValues mtv = menuController.MenuTuningValues;

		m_optionsMenuElements.Add(AddMainButton(MainButtonType.MainButtonRed, menuController.UIManager, OnProfilesButtonClicked, mtv.OptionsMenuProfilesButtonSound, mtv.OptionsMenuProfilesButtonSoundVolume, MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.Profiles), Color.white, UISkins.ChineseRocksNormal, false, sliderPosition, true));
		m_optionsMenuElements.Add(AddMainButton(MainButtonType.MainButtonBlue, menuController.UIManager, OnLanguageButtonClicked, mtv.OptionsMenuLanguageButtonSound, mtv.OptionsMenuLanguageButtonSoundVolume, MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.LangMenu), Color.white, UISkins.ChineseRocksNormal, false, sliderPosition, true));
		m_optionsMenuElements.Add(AddMainButton(MainButtonType.MainButtonBrown, menuController.UIManager, OnCreditsButtonClicked, mtv.OptionsMenuCreditsButtonSound, mtv.OptionsMenuCreditsButtonSoundVolume, MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.Credits), Color.white, UISkins.ChineseRocksNormal, false, sliderPosition, true));

		UIButton pcUnlockButton = AddMainButton(MainButtonType.MainButtonBrown, menuController.UIManager, OnPCUnlockButtonClicked, mtv.OptionsMenuElnolioButtonSound, mtv.OptionsMenuElnolioButtonSoundVolume, MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.PC_Unlock), Color.white, UISkins.ChineseRocksNormal, false, sliderPosition, true);
		m_optionsMenuElements.Add(pcUnlockButton);
		// The unlock button is shown active only when an unlock code is stored. It still accepts
		// clicks while inactive so the handler can show an explanation instead.
		bool pcActivated = !string.IsNullOrEmpty( ProfileManager.ApplicationProfile.PCUnlockCodeString );
		pcUnlockButton.Active = pcActivated;
		pcUnlockButton.AllowClickingWhenInActive = true;
		
		m_messageLabel = new UILabel(0, 0, 0, ManagedTextureID.MainMenuBottomBar, menuController.UIManager)
		{
			Text = MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.UnlockExplain),
			TextSkin = UISkins.ChineseRocksNormal,
			TextColour = Color.white,
			Origin = OriginType.TopLeft
		};
		// Full UI width by 98 units, with the text rect covering the whole label. It stays hidden
		// until an inactive unlock click enables it.
		m_messageLabel.SetSize(menuController.UIManager.UIWidth, 98);
		m_messageLabel.TextRect = new Rect(0f,
										   0f,
										   m_messageLabel.Width,
										   m_messageLabel.Height);

		if (LevelBase.RunMode == RunMode.Mobile)
		{
			float moreGamesButtonX = 0f;
			// The social dashboard button is created on mobile only when not running on Android.
			// Without it, the more-games button starts at x 0. With it, that button sits 15 units
			// to its right.
			if (Application.platform != RuntimePlatform.Android)
			{
				m_gameCentreButton = new UIButton(10, -100, 70, ManagedTextureID.gamecenter, true, menuController.UIManager)
				{
					Origin = OriginType.BottomLeft,
					Enabled = true,
					ClickedSound = menuController.MenuTuningValues.MainMenuGameCenterButtonSound,
					ClickedSoundVolume = menuController.MenuTuningValues.MainMenuGameCenterButtonSoundVolume
				};
				m_gameCentreButton.OnClicked += OnGameCentreButtonClicked;
				// Mini buttons live in the base class list and are placed each frame by
				// UpdateMiniButtonPositions.
				m_miniButtons.Add(m_gameCentreButton);
				
				moreGamesButtonX = m_gameCentreButton.X + m_gameCentreButton.Width + 15f;
			}
			
			m_moreGamesButton = new UIButton(moreGamesButtonX, -100, 70, ManagedTextureID.DORBETOR, true, menuController.UIManager)
			{
				Origin = OriginType.BottomLeft,
				Enabled = true,
				ClickedSound = menuController.MenuTuningValues.MainMenuMoreGamesButtonSound,
				ClickedSoundVolume = menuController.MenuTuningValues.MainMenuMoreGamesButtonSoundVolume
			};
			m_moreGamesButton.OnClicked += OnMoreGamesButtonClicked;
			m_miniButtons.Add(m_moreGamesButton);
		}

		// Create display options
		
		if (DesktopPresentation)
		{
			float displayOptionsOffSet;
			displayOptionsOffSet = Mathf.Max(0, menuController.UIManager.UIHeight - 600) * 0.25f;
			// Places the display options relative to the back button, pushed down by the same
			// tall-UI margin as the sliders, with rows tabHeight + 40 apart.
			CreateResolutionOptions(menuController, Mathf.RoundToInt(BackButton.Y + BackButton.Height * 0.25f + displayOptionsOffSet), tabHeight + 40);
		}
		
		// Do a confirm dialog if returning from title menu after a resolution change
		
		if (confirmDisplaySettings)
		{
			ApplicationProfile.ResolutionSetting s = ProfileManager.ApplicationProfile.ResolutionSettings;
			// The slider was calibrated from the proposed settings, so its selection is the newly
			// applied resolution. A mismatch with the committed settings or the live fullscreen
			// state means a change is awaiting confirmation. When DesktopPresentation is false the
			// slider is never calibrated, and the index is read at its default of 0.
			bool settingsCorrect = (s.Width == Screen.resolutions[m_selectedResolutionIndex].width && s.Height == Screen.resolutions[m_selectedResolutionIndex].height && s.Fullscreen == Screen.fullScreen);
			
			if (!settingsCorrect)
			{
				m_dialogOpenTime = Time.realtimeSinceStartup;
				// Passes the revert and keep handlers to the dialog. Update drives its countdown
				// text and dismisses it after about ten seconds.
				m_dialog = UIDialogs.DialogDisplay.Instance().OpenDialog(UIDialogs.InformationDialogType.ConfirmDisplaySettings, RevertDisplaySettings, KeepDisplaySettings, string.Empty);
			}
		}
	}
	
	
	public override void OnEscape()
	{
		if (m_dialog != null)
		{
			m_dialog.Dismiss();
		}
	}

	public override void Destroy()
	{
		// Volume changes are held in memory by the callbacks and written out only here, once per
		// visit.
		if (m_dirty)
		{
			ProfileManager.FlushActiveProfile();
		}

		foreach (UILabel label in m_optionsMenuElements)
		{
			label.Destroy();
		}
		m_optionsMenuElements = null;

		m_effectsVolumeSlider.Destroy();
		m_effectsVolumeSlider = null;

		m_musicVolumeSlider.Destroy();
		m_musicVolumeSlider = null;

		m_messageLabel.Destroy();
		m_messageLabel = null;

		// The resolution slider and the mini buttons exist only on desktop or mobile paths, so
		// each one is checked before it is released.
		if (m_resolutionSlider != null)
		{
			m_resolutionSlider.Destroy();
			m_resolutionSlider = null;
		}
		if (m_moreGamesButton != null)
		{
			m_moreGamesButton.Destroy();
			m_moreGamesButton = null;
		}
		if (m_gameCentreButton != null)
		{
			m_gameCentreButton.Destroy();
			m_gameCentreButton = null;
		}
		
		base.Destroy();
	}

	public override bool Enabled
	{
		set
		{
			// Only on a disabled-to-enabled transition is the title bar restored, in case an
			// unlock message had hidden it.
			if (!Enabled && value == true)
			{
				m_messageLabel.Enabled = false;
				EnableTitleBar = true;
			}
			
			base.Enabled = value;
			
			foreach (UILabel label in m_optionsMenuElements)
			{
				label.Enabled = value;
			}
			
			m_effectsVolumeSlider.Enabled = value;
			m_musicVolumeSlider.Enabled = value;
			
			if (m_resolutionSlider != null)
			{
				m_resolutionSlider.Enabled = value;
			}
			if (m_moreGamesButton != null)
			{
				m_moreGamesButton.Enabled = value;
			}
			if (m_gameCentreButton != null)
			{
				m_gameCentreButton.Enabled = value;
			}

			// The unlock message never survives a change of enable state. Only
			// OnPCUnlockButtonClicked turns it on.
			m_messageLabel.Enabled = false;
			
			EnableBackButton(value);
		}
	}

	public override Menu Copy()
	{
		// The copy never asks for display confirmation and starts disabled.
		var result = new OptionsMenu(MenuController, Parent, false);
		result.Enabled = false;
		return result;
	}
	
	
	/// <summary>
	/// Creates an icon and a slider on one row. The icon joins m_optionsMenuElements, while the
	/// returned slider must be stored and destroyed by the caller. xJustification of -1, 0 or +1
	/// shifts both parts by 65% of the scaled slider width.
	/// </summary>
	private Slider CreateOptionsSlider(OriginType origin, float scale, int xJustification, float yPosition, ManagedTextureID iconImage, Slider.Positioned onPositioned, UIManager uiManager)
	{
		// Get unscaled texture dimensions
		
		int sliderWidth;
		int sliderHeight;
		uiManager.GetTextureSize(ManagedTextureID.sliderBase, out sliderWidth, out sliderHeight);
		int tabWidth;
		int tabHeight;
		uiManager.GetTextureSize(ManagedTextureID.tab, out tabWidth, out tabHeight);

		// Scale textures
		
		sliderWidth = Mathf.RoundToInt(sliderWidth * scale);
		sliderHeight = Mathf.RoundToInt(sliderHeight * scale);
		tabWidth = Mathf.RoundToInt(tabWidth * scale);
		tabHeight = Mathf.RoundToInt(tabHeight * scale);
		
		// Create tab icon
		
		float sliderXOffset = xJustification * sliderWidth * 0.65f;
				
		UILabel tabIcon = new UILabel(0f, yPosition, 69, iconImage, uiManager)
		{
			Origin = origin,
			Enabled = true
		};
		// Scales the icon from its texture size by the same factor as the slider.
		tabIcon.SetSize(Mathf.RoundToInt(tabIcon.Width * scale), Mathf.RoundToInt(tabIcon.Height * scale));

		// Grab area for the slider tab: five tab widths wide, starting two widths to the left, and
		// 10 units taller than the tab, so it can be caught without precise aim.
		Rect tabTargetRect = new Rect(-2 * tabWidth, -10, 5 * tabWidth, tabHeight + 10);
		
		tabIcon.SetScreenCentrePosition();
		// Centres the icon vertically on the slider track, then moves it left by half the slider
		// width, less the justification offset.
		tabIcon.Y = yPosition + 0.5f * (sliderHeight - tabIcon.Height);
		tabIcon.X -= 0.5f * sliderWidth - sliderXOffset;
		
		// Create slider
		float sliderXPosition = 0.5f * (uiManager.UIWidth - sliderWidth) + 0.5f * tabIcon.Width;
		float sliderYPosition = yPosition;
		Slider slider = new Slider(70, scale, new Vector2(sliderXPosition + sliderXOffset, sliderYPosition), origin, ManagedTextureID.sliderBase, new Vector2(sliderWidth, sliderHeight), ManagedTextureID.tab, !(LevelBase.RunMode == RunMode.Steam), tabTargetRect, uiManager, onPositioned);

		m_optionsMenuElements.Add(tabIcon);
		
		return slider;
	}

	private void CreateResolutionOptions(MenuController menuController, float yPosition, float spacing)
	{
		UIManager uiManager = menuController.UIManager;
		MenuTuningValues mtv = menuController.MenuTuningValues;
		
		m_applyButton = CreateMainButton(MainButtonType.MainButtonBlue, uiManager, OnApplyButtonClicked, mtv.OptionsMenuProfilesButtonSound, mtv.OptionsMenuProfilesButtonSoundVolume, MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.PC_Resolution_Apply), Color.white, UISkins.ChineseRocksNormal, false, false);
		m_applyButton.Origin = OriginType.BottomLeft;
		m_applyButton.SetScreenCentrePosition();
		// Apply goes left of centre and fullscreen goes right of centre, each offset by half the
		// apply button's width plus half its height. Both sit at the same y.
		m_applyButton.X -= m_applyButton.Width * 0.5f + m_applyButton.Height * 0.5f;
		m_applyButton.Y = yPosition;
		// Starts inactive. Update activates it once the resolution or fullscreen choice differs
		// from the live state.
		m_applyButton.Active = false;
		m_optionsMenuElements.Add(m_applyButton);

		m_applyHighlight = new UILabel(m_applyButton.X - 4, m_applyButton.Y - 4, m_applyButton.Depth + 1, ManagedTextureID.menu_selector, true, uiManager)
		{
			Origin = m_applyButton.Origin
		};
		// A 4-unit margin on every side of the apply button. Update pulses its colour and hides it
		// whenever Apply is inactive.
		m_applyHighlight.SetSize(m_applyButton.Width + 8, m_applyButton.Height + 8);
		m_optionsMenuElements.Add(m_applyHighlight);

		m_fullscreenButton = CreateMainButton(MainButtonType.MainButtonBlue, uiManager, OnFullscreenButtonClicked, mtv.OptionsMenuProfilesButtonSound, mtv.OptionsMenuProfilesButtonSoundVolume, m_selectedFullscreen ? MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.PC_Option_FullScreen) : MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.PC_Option_Windowed), Color.white, UISkins.ChineseRocksNormal, false, false);
		m_fullscreenButton.Origin = OriginType.BottomLeft;
		m_fullscreenButton.SetScreenCentrePosition();
		m_fullscreenButton.X += m_applyButton.Width * 0.5f + m_applyButton.Height * 0.5f;
		m_fullscreenButton.Y = yPosition;
		m_optionsMenuElements.Add(m_fullscreenButton);

		yPosition += spacing;
		
		// Create slider
		
		m_resolutionSlider = CreateOptionsSlider(OriginType.BottomLeft, 0.75f, 0, yPosition, ManagedTextureID.edna, OnResolutionSliderPositioned, uiManager);

		m_videoOptionsBackground = new UILabel(m_applyButton.X - 32, m_fullscreenButton.Y - 32, m_resolutionSlider.Depth + 4f, ManagedTextureID.Black, uiManager)
		{
			Enabled = true
		};
		// The black backing spans from 32 units left of Apply to 32 past the fullscreen button's
		// right edge, and from 32 above the buttons to 32 below the slider.
		float background_height = m_resolutionSlider.Y + m_resolutionSlider.Height + 32 - m_videoOptionsBackground.Y;
		m_videoOptionsBackground.SetSize(m_fullscreenButton.X + m_fullscreenButton.Width + 32 - m_videoOptionsBackground.X, background_height);
		m_optionsMenuElements.Add(m_videoOptionsBackground);

		// The resolution text fills the vertical gap between the bottom of the apply button and
		// the resolution slider.
		float messageHeight = m_resolutionSlider.Y - m_applyButton.Y - m_applyButton.Height;
		m_resolutionDisplay = new UILabel(m_videoOptionsBackground.X, m_applyButton.Y + m_applyButton.Height, m_resolutionSlider.Depth, Mathf.RoundToInt(m_videoOptionsBackground.Width), Mathf.RoundToInt(messageHeight), uiManager)
		{
			Origin = OriginType.BottomLeft,
			TextSkin = UISkins.ChineseRocksNormal,
			TextColour = Color.white,
			TextAnchor = TextAnchor.MiddleCenter,
			Enabled = true
		};
		m_optionsMenuElements.Add(m_resolutionDisplay);
				
		// A staged but unconfirmed proposal wins over the committed setting. If the chosen one is
		// invalid, the current desktop resolution in fullscreen is used.
		ApplicationProfile.ResolutionSetting s = ProfileManager.ApplicationProfile.ProposedResolutionSettings ?? ProfileManager.ApplicationProfile.ResolutionSettings;
		if (!s.Valid)
		{
			s = new ApplicationProfile.ResolutionSetting(Screen.currentResolution.width, Screen.currentResolution.height, true);
		}
		
		CalibrateResolutionSlider(s);
	}
	
	/// <summary>
	/// Finds the entry in Screen.resolutions whose width and height both match. With no match it
	/// falls back to the last entry. It then sets both indices to it and shows its text.
	/// </summary>
	private void CalibrateResolutionSlider(ApplicationProfile.ResolutionSetting setting)
	{
		int numResolutions = Screen.resolutions.Length;
		
		m_currentResolutionIndex = numResolutions - 1;
		
		for (int i = 0; i < numResolutions; ++i)
		{
			Resolution r = Screen.resolutions[i];
			
			if (r.width == setting.Width && r.height == setting.Height)
			{
				m_currentResolutionIndex = i;
				break;
			}
		}
		
		// Maps the index onto 0..1. For example, index 2 of 5 resolutions gives 2/4 = 0.5.
		m_resolutionSlider.NormalizedValue = m_currentResolutionIndex / (numResolutions - 1f);
		m_selectedResolutionIndex = m_currentResolutionIndex;
		
		SetResolutionText();
	}

	
	
	
	
	private void OnApplyButtonClicked(UIElement button, Vector2 pos)
	{

		// The display text is always written by SetResolutionText as width 'x' height, so
		// "1280x720" splits into 1280 and 720.
		string[] resSplit = m_resolutionDisplay.Text.Split(new char[]{'x'});
		int width = int.Parse( resSplit[0] );
		int height = int.Parse( resSplit[1] );
		
		// Saved only as a proposal. ResolutionSettings is overwritten only once
		// KeepDisplaySettings runs.
		ProfileManager.ApplicationProfile.ProposedResolutionSettings = new ApplicationProfile.ResolutionSetting(width, height, m_selectedFullscreen);
		ProfileManager.FlushApplicationProfile();
		LevelBase.TheLevelBase.SetScreenResolution(width, height, m_selectedFullscreen);
		
		// Makes the title menu level come back to the options menu after the reload.
		Main.FirstMenuToOpen = typeof(OptionsMenu);
		MenuController.LoadLevel("title_menu");
	}
	
	private void OnFullscreenButtonClicked(UIElement button, Vector2 pos)
	{
		m_selectedFullscreen = !m_selectedFullscreen;
		
		(button as UIButton).Text = m_selectedFullscreen ? MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.PC_Option_FullScreen) : MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.PC_Option_Windowed);
	}
	
	private void RevertDisplaySettings()
	{
		// Drops the proposal and re-applies the committed resolution, then reloads the title menu
		// just as Apply does.
		ProfileManager.ApplicationProfile.ProposedResolutionSettings = null;
		ApplicationProfile.ResolutionSetting s = ProfileManager.ApplicationProfile.ResolutionSettings;
		ProfileManager.FlushApplicationProfile();
		LevelBase.TheLevelBase.SetScreenResolution(s.Width, s.Height, s.Fullscreen);
		
		Main.FirstMenuToOpen = typeof(OptionsMenu);
		MenuController.LoadLevel("title_menu");
	}
	
	private void KeepDisplaySettings()
	{
		m_dialog = null;	// Stop timer in Update
		// Promotes the applied proposal to the committed setting and saves it.
		ProfileManager.ApplicationProfile.ResolutionSettings = ProfileManager.ApplicationProfile.ProposedResolutionSettings;
		ProfileManager.ApplicationProfile.ProposedResolutionSettings = null;
		ProfileManager.FlushApplicationProfile();
	}
	
	public override void Update (float deltaTime)
	{
		if (m_dialog != null)
		{
			// Rounds elapsed realtime, so the text counts down from 10 to 0. The dialog is
			// dismissed once the rounded value exceeds 10, about 10.5 seconds after opening.
			int seconds = Mathf.RoundToInt(Time.realtimeSinceStartup - m_dialogOpenTime);
			
			if (seconds > 10)
			{
				m_dialog.Dismiss();
				return;	// reverting reloads the title menu and has destroyed this menu
			}
			else
			{
				m_dialog.Text = LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(LocalizedStringID.PC_Resolution_Confirm) + "\n\n" + (10 - seconds);
			}
		}
		
		// Profile values are pushed back into the sliders every frame. The callbacks write to the
		// profile only when the value actually differs.
		m_effectsVolumeSlider.NormalizedValue = ProfileManager.ActivePlayerProfile.EffectsVolume;
		m_musicVolumeSlider.NormalizedValue = ProfileManager.ActivePlayerProfile.NonEffectsVolume;
		
		if (m_applyButton != null)
		{
			// Apply is clickable only while no dialog is open and either the selected resolution
			// index or the fullscreen choice differs from the live state.
			m_applyButton.Active = !UIDialogs.DialogDisplay.Instance().DialogActive() && (m_selectedResolutionIndex != m_currentResolutionIndex || !(m_selectedFullscreen == Screen.fullScreen));
			
			// A triangle wave with a one-second period: the fraction of a second 0 gives
			// 0.15+1.7*0.5 = 1.0, and 0.5 gives 0.15, so brightness swings between 0.15 and 1.0.
			float val = 0.15f + 1.7f * Mathf.Abs((Time.realtimeSinceStartup % 1f) - 0.5f);
			m_applyHighlight.Colour = new Color(val, val, val, 1f);
			m_applyHighlight.Enabled = Enabled && !UIDialogs.DialogDisplay.Instance().DialogActive() && m_applyButton.Active;
		}
		
		if (m_delayToNextFXVolumeTestSound > 0f)
		{
			m_delayToNextFXVolumeTestSound -= deltaTime;
		}
		
		if (m_timeLeftToShowMessage > 0f)
		{
			m_timeLeftToShowMessage -= deltaTime;
			// The bar hides on the first frame the countdown reaches or passes zero, and the title
			// bar it replaced comes back.
			if (m_timeLeftToShowMessage <= 0f)
			{
				m_messageLabel.Enabled = false;
				
				EnableTitleBar = true;
			}
		}
		
		UpdateMiniButtonPositions(deltaTime);
		
		base.Update (deltaTime);
	}


	private void OnProfilesButtonClicked(UIElement element, Vector2 position)
	{
		MenuController.OpenChildMenu(new ProfileMenu(MenuController, this));
	}
	
	private void OnPCUnlockButtonClicked(UIElement element, Vector2 position)
	{
		UIButton button = element as UIButton;
		// An inactive button means no unlock code is stored. The click then shows the explanation
		// bar for 2 seconds in place of the title bar. Otherwise it logs a metrics event and opens
		// the unlock URL.
		if( !button.Active )
		{
			m_timeLeftToShowMessage = 2.0f;
			
			m_messageLabel.Enabled = true;
			
			EnableTitleBar = false;
		}
		else
		{
			GameMetricsInterface.LogEvent( "PC Unlock Clicked" );
			TotalWarUnlock.OpenTotalWarUnlockURL ();
		}
	}

	private void OnCreditsButtonClicked(UIElement element, Vector2 position)
	{
		
		// Clears the static flag before loading the credits level.
		Credits.ShowTotalWarUnlockScreen = false;
		
		MenuController.LoadLevel("Credits");
	}

	private void OnLanguageButtonClicked(UIElement element, Vector2 position)
	{
		MenuController.OpenChildMenu(new LanguageMenu(MenuController, this));
	}

	private void OnMusicVolumeSliderPositioned(float normalizedPosition)
	{
		// Skips identical values so the per-frame slider sync in Update neither marks the profile
		// dirty nor resets the mixer.
		if (ProfileManager.ActivePlayerProfile.NonEffectsVolume != normalizedPosition)
		{
			ProfileManager.ActivePlayerProfile.NonEffectsVolume = normalizedPosition;
			m_dirty = true;
			
			MenuController.Main.SetNonEffectsVolume(normalizedPosition);
		}
	}

	private void OnEffectsVolumeSliderPositioned(float normalizedPosition)
	{
		if (ProfileManager.ActivePlayerProfile.EffectsVolume != normalizedPosition)
		{
			ProfileManager.ActivePlayerProfile.EffectsVolume = normalizedPosition;
			m_dirty = true;
			MenuController.Main.SetEffectsVolume(normalizedPosition);

			// Plays a sample at the new effects volume, then arms a 0.25 second delay that Update
			// counts down.
			if (m_delayToNextFXVolumeTestSound <= 0f)
			{
				MenuController.Main.PlayUISound(MenuController.MenuTuningValues.OptionsMenuFXVolumeTestSound, MenuController.MenuTuningValues.OptionsMenuFXVolumeTestSoundVolume);
				m_delayToNextFXVolumeTestSound = 0.25f;
			}
		}
	}
	
	private void OnResolutionSliderPositioned(float normalizedPosition)
	{
		// Rounds to the nearest entry. For example, with 5 resolutions and position 0.6, 4*0.6 =
		// 2.4 gives index 2.
		m_selectedResolutionIndex = Mathf.RoundToInt((Screen.resolutions.Length - 1) * normalizedPosition);
		SetResolutionText();
	}
	
	private void SetResolutionText()
	{
		Resolution r = Screen.resolutions[m_selectedResolutionIndex];
		// Writes the width 'x' height format that OnApplyButtonClicked parses back.
		m_resolutionDisplay.Text = "" + r.width + "x" + r.height;
	}

	private static void OnGameCentreButtonClicked(UIElement element, Vector2 position)
	{
		SocialGameNetworkInterface.OpenDashboard();
	}
	
	private void OnMoreGamesButtonClicked(UIElement element, Vector2 position)
	{
		MenuController.OpenChildMenu(new MoreGamesMenu(MenuController, this));
	}
}
