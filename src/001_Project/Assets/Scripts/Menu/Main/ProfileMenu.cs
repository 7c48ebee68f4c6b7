/// <summary>
/// Lets the player pick, create and delete up to three player profiles, each shown as a button with
/// a score label and a campaign-completion label. ShowAvailableProfiles rebuilds the buttons and
/// labels from ProfileManager whenever the menu is enabled or a profile is deleted. Profile buttons
/// are matched to profiles by comparing button text with profile names. Selecting a button
/// activates that profile in ProfileManager. Deleting is a two-step flow: the delete flag shows a
/// confirm/cancel bar and marks the active profile's button, and confirm or cancel restores the
/// normal view and reapplies the selection.
/// </summary>
public class ProfileMenu : Menu
{
	/// <summary>
	/// Always holds three buttons after a rebuild. Slots beyond the existing profiles show the "New
	/// Profile" text.
	/// </summary>
	private System.Collections.Generic.List<UIButton> m_profileButtons = new System.Collections.Generic.List<UIButton>();
	/// <summary>
	/// Holds two labels per existing profile, the score at index 2i and the completion at 2i+1, for
	/// profile button i. Slots without a profile add no labels.
	/// </summary>
	private System.Collections.Generic.List<UILabel> m_profileScoreLabels = new System.Collections.Generic.List<UILabel>();
	/// <summary>
	/// Positioned beside the selected profile button by SelectProfileButton.
	/// </summary>
	private UIButton m_deleteProfileButton;
	private UIButton m_confirmDeleteProfileButton;
	private UIButton m_cancelDeleteProfileButton;
	private UILabel m_deleteProfileLabel;
	private UILabel m_selectedProfileLabel;
	
	public ProfileMenu(MenuController menuController, Menu parentMenu) : base(menuController, parentMenu, LocalizedStringID.Profiles, true)
	{
		// Backdrop for the selected row. It is resized to the full UI width and moved to the
		// selected button's Y on selection.
		this.m_selectedProfileLabel = new UILabel(0f, 0f, 89f, ManagedTextureID.enterNameBackground, menuController.UIManager) {
			Origin = OriginType.TopLeft, 
			Enabled = false
		};
		this.m_deleteProfileButton = new UIButton(0f, 0f, 70, ManagedTextureID.profileDeleteFlag, menuController.UIManager) {
			Origin = OriginType.TopLeft, 
			ClickedSound = menuController.MenuTuningValues.ProfileMenuDeleteButtonSound, 
			ClickedSoundVolume = menuController.MenuTuningValues.ProfileMenuDeleteButtonSoundVolume
		};
		// Insets the text area by 10% of the flag's size on each side.
		this.m_deleteProfileButton.TextRect = new UnityEngine.Rect(0.1f * this.m_deleteProfileButton.Width, 0.1f * this.m_deleteProfileButton.Height, 0.8f * this.m_deleteProfileButton.Width, 0.8f * this.m_deleteProfileButton.Height);
		this.m_deleteProfileButton.OnClicked += new UIButton.Clicked(this.OnDeleteProfileButtonClicked);
		// The confirm button, the cancel button and the delete label stay disabled until the
		// delete flag is clicked.
		this.m_confirmDeleteProfileButton = new UIButton(0f, 0f, 70, ManagedTextureID.menu_accept, menuController.UIManager) {
			Origin = OriginType.BottomRight, 
			Enabled = false, 
			ClickedSound = menuController.MenuTuningValues.AnyMenuAcceptButtonSound, 
			ClickedSoundVolume = menuController.MenuTuningValues.AnyMenuAcceptButtonSoundVolume
		};
		this.m_confirmDeleteProfileButton.OnClicked += new UIButton.Clicked(this.OnConfirmDeleteProfileButtonClicked);
		this.m_cancelDeleteProfileButton = new UIButton(0f, 0f, 70, ManagedTextureID.menu_cancel, menuController.UIManager) {
			Origin = OriginType.BottomLeft, 
			Enabled = false, 
			ClickedSound = menuController.MenuTuningValues.AnyMenuCancelButtonSound, 
			ClickedSoundVolume = menuController.MenuTuningValues.AnyMenuCancelButtonSoundVolume
		};
		this.m_cancelDeleteProfileButton.OnClicked += new UIButton.Clicked(this.OnCancelDeleteProfileButtonClicked);
		this.m_deleteProfileLabel = new UILabel(0f, 0f, 89f, ManagedTextureID.MainMenuBottomBar, menuController.UIManager) {
			Origin = OriginType.BottomLeft, 
			Text = menuController.LanguageManager.GetLocalizedString(LocalizedStringID.Delete) + '?', 
			TextSkin = UISkins.HugeSkin, 
			TextColour = UnityEngine.Color.white, 
			TextAnchor = UnityEngine.TextAnchor.MiddleCenter, 
			Enabled = false
		};
		// Full-width bar as tall as the confirm button, carrying the localized "Delete?" prompt.
		this.m_deleteProfileLabel.SetSize((float)menuController.UIManager.UIWidth, this.m_confirmDeleteProfileButton.Height);
		this.m_deleteProfileLabel.TextRect = new UnityEngine.Rect(0f, 0f, (float)menuController.UIManager.UIWidth, this.m_confirmDeleteProfileButton.Height);
	}
	
	public override void OnEscape()
	{
		// Escape only backs out of a pending delete confirmation. Otherwise it does nothing here.
		if (this.m_cancelDeleteProfileButton.Enabled) {
			this.OnCancelDeleteProfileButtonClicked(null, UnityEngine.Vector2.zero);
		}
	}
	
	public override bool Enabled
	{
		set
		{
			base.Enabled = value;
			this.m_deleteProfileButton.Enabled = value;
			this.m_selectedProfileLabel.Enabled = value;
			foreach (var profileButton in this.m_profileButtons) {
				profileButton.Enabled = value;
			}
			foreach (var l in this.m_profileScoreLabels) {
				l.Enabled = value;
			}
			// Rebuilding on every enable picks up profiles that were created or changed while the
			// menu was hidden.
			if (value) {
				this.ShowAvailableProfiles();
			}
			// The confirmation widgets are hidden on both enable and disable, so any pending
			// delete is dropped.
			this.m_confirmDeleteProfileButton.Enabled = false;
			this.m_cancelDeleteProfileButton.Enabled = false;
			this.m_deleteProfileLabel.Enabled = false;
			// The back button only appears when a profile is active, so the menu cannot be left
			// without one.
			this.EnableBackButton(value && ProfileManager.ActivePlayerProfile != null);
		}
	}
	
	public override void Destroy()
	{
		foreach (var profileButton in this.m_profileButtons) {
			profileButton.Destroy();
		}
		this.m_profileButtons = null;
		foreach (var l in this.m_profileScoreLabels) {
			l.Destroy();
		}
		this.m_profileScoreLabels = null;
		this.m_deleteProfileButton.Destroy();
		this.m_deleteProfileButton = null;
		this.m_confirmDeleteProfileButton.Destroy();
		this.m_confirmDeleteProfileButton = null;
		this.m_cancelDeleteProfileButton.Destroy();
		this.m_cancelDeleteProfileButton = null;
		this.m_selectedProfileLabel.Destroy();
		this.m_selectedProfileLabel = null;
		this.m_deleteProfileLabel.Destroy();
		this.m_deleteProfileLabel = null;
		base.Destroy();
	}
	
	public override Menu Copy()
	{
		// Returns a fresh, disabled menu with the same controller and parent. No profile buttons
		// exist until it is enabled.
		return new ProfileMenu(this.MenuController, this.Parent) {
			Enabled = false
		};
	}
	
	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
		for (int i = 0; i < this.m_profileButtons.Count; i++) {
			if (i >= ProfileManager.PlayerProfiles.Count) {
				// Refreshes the "New Profile" text every frame on slots that have no profile.
				this.m_profileButtons[i].Text = this.MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.New_Profile);
			}
		}
	}
	
	private void ShowAvailableProfiles()
	{
		foreach (var profileButton in this.m_profileButtons) {
			profileButton.Destroy();
		}
		this.m_profileButtons.Clear();
		foreach (var l in this.m_profileScoreLabels) {
			l.Destroy();
		}
		this.m_profileScoreLabels.Clear();
		this.m_selectedProfileLabel.Enabled = false;
		// Vertical space between a fixed top margin of 98 and the bottom of the back button.
		float availableHeight = (float)this.MenuController.UIManager.UIHeight - 98f - (this.BackButton.Y + this.BackButton.Height);
		float textureHeight = this.MenuController.UIManager.GetTextureHeight(ManagedTextureID.profileSelection);
		// Three buttons and six gaps share the space, with the first button placed after two gaps.
		// For example, 570 units and a texture height of 150 give gaps of 20 and button Y values
		// of 138, 308 and 478.
		float spacing = (availableHeight - 3f * textureHeight) / 6f;
		float buttonY = 98f + 2f * spacing;
		for (int i = 0; i < 3; i++) {
			string profileName = (i >= ProfileManager.PlayerProfiles.Count) ? this.MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.New_Profile) : ProfileManager.PlayerProfiles[i].Name;
			UIButton profileButton = new UIButton(0f, 0f, 70, ManagedTextureID.profileSelection, this.MenuController.UIManager) {
				Text = profileName, 
				TextSkin = UISkins.NormalSkin, 
				TextColour = UnityEngine.Color.white, 
				TextAnchor = UnityEngine.TextAnchor.UpperLeft, 
				Origin = OriginType.TopLeft, 
				Enabled = true, 
				ClickedSound = this.MenuController.MenuTuningValues.ProfileMenuProfileButtonSound, 
				ClickedSoundVolume = this.MenuController.MenuTuningValues.ProfileMenuProfileButtonSoundVolume, 
				AllowClickingWhenInActive = true
			};
			profileButton.SetScreenCentrePosition();
			profileButton.Y = UnityEngine.Mathf.RoundToInt(buttonY);
			profileButton.TextRect = new UnityEngine.Rect(20f, 14f, 500f, 32f);
			profileButton.OnClicked += new UIButton.Clicked(this.OnAvailableProfileClicked);
			this.m_profileButtons.Add(profileButton);
			if (i < ProfileManager.PlayerProfiles.Count) {
				// Score data is looked up through the Game Center account name derived from the
				// profile name.
				ApplicationProfile.GameCenterAccountBoundData gameCentreData = ProfileManager.ApplicationProfile.DataForAccount(ProfileManager.GetPlayerProfileGameCentreAccountName(profileName));
				// The score label sits at 82% of the button width, level with the button's text
				// area. The completion label goes 56 units below the button top.
				UILabel scoreLabel = new UILabel(profileButton.X + profileButton.Width * 0.82f, profileButton.Y + profileButton.TextRect.y, 70f, 110, UnityEngine.Mathf.RoundToInt(profileButton.TextRect.height), this.MenuController.UIManager) {
					Text = gameCentreData.LeaderboardScore.ToString(), 
					TextSkin = UISkins.SmallSkin, 
					TextColour = UnityEngine.Color.white, 
					TextAnchor = UnityEngine.TextAnchor.MiddleLeft, 
					Origin = OriginType.TopLeft, 
					Enabled = true
				};
				this.m_profileScoreLabels.Add(scoreLabel);
				UILabel completionLabel = new UILabel(profileButton.X + profileButton.Width * 0.82f, profileButton.Y + 56f, 70f, 110, UnityEngine.Mathf.RoundToInt(profileButton.TextRect.height), this.MenuController.UIManager) {
					Text = ProfileMenu.GetCampaignCompletePercentage(ProfileManager.PlayerProfiles[i], true).ToString(), 
					TextSkin = UISkins.SmallSkin, 
					TextColour = UnityEngine.Color.white, 
					TextAnchor = UnityEngine.TextAnchor.MiddleLeft, 
					Origin = OriginType.TopLeft, 
					Enabled = true
				};
				this.m_profileScoreLabels.Add(completionLabel);
			}
			buttonY += textureHeight + spacing;
		}
		foreach (var button in this.m_profileButtons) {
			// Reselects the button whose text equals the active profile's name. This also re-runs
			// activation for that profile.
			this.SelectProfileButton(button, ProfileManager.ActivePlayerProfile != null && ProfileManager.ActivePlayerProfile.Name == button.Text);
		}
		this.EnableBackButton(ProfileManager.ActivePlayerProfile != null);
		// Deleting needs an active profile to delete.
		this.m_deleteProfileButton.Enabled = (ProfileManager.ActivePlayerProfile != null);
	}
	
	public static int GetCampaignCompletePercentage(PlayerProfile playerProfile, bool requirePerfectCompletes)
	{
		int completedCount = 0;
		int perfectCount = 0;
		int campaignLevelCount = 0;
		foreach (LevelBase.LevelDescription levelDescription in LevelBase.LevelDescriptions) {
			if (LevelBase.IsCampaignLevel(levelDescription.FileName)) {
				campaignLevelCount++;
				// A perfect completion only counts when the level is also completed.
				if (playerProfile.IsCompletedLevel(levelDescription.FileName, Difficulty.None)) {
					completedCount++;
					if (LevelBase.IsPerfectCompletedLevel(levelDescription.FileName, playerProfile)) {
						perfectCount++;
					}
				}
			}
		}
		// With perfect completes required, each campaign level counts twice, once for completion
		// and once for a perfect completion. For example, 10 levels with 6 completed and 3 perfect
		// give (6 + 3) / 20 = 45%, against 60% otherwise.
		float completion = (!requirePerfectCompletes) ? ((float)completedCount / (float)campaignLevelCount) : (((float)completedCount + (float)perfectCount) / (2f * (float)campaignLevelCount));
		return UnityEngine.Mathf.RoundToInt(completion * 100f);
	}
	
	private void SelectProfileButton(UIButton button, bool selected)
	{
		button.Active = selected;
		int buttonIndex = this.m_profileButtons.IndexOf(button);
		// Only slots with a profile have labels, stored at indices 2i and 2i+1.
		if (buttonIndex < ProfileManager.PlayerProfiles.Count) {
			this.m_profileScoreLabels[buttonIndex * 2].Active = selected;
			this.m_profileScoreLabels[buttonIndex * 2 + 1].Active = selected;
		}
		if (selected) {
			// Selecting a button activates that profile by its name and notifies the main menu.
			ProfileManager.ActivateProfile(button.Text);
			this.MenuController.Main.ProfileActivated();
			this.m_selectedProfileLabel.Enabled = true;
			this.m_deleteProfileButton.Enabled = true;
			this.EnableBackButton(ProfileManager.ActivePlayerProfile != null);
			this.m_deleteProfileButton.Y = button.Y;
			this.m_selectedProfileLabel.Y = button.Y;
			// Centres the delete flag in the space right of the button. For example, a UIWidth of
			// 1024 and a button right edge at 800 put the flag's centre at 912.
			this.m_deleteProfileButton.X = (float)this.MenuController.UIManager.UIWidth - ((float)this.MenuController.UIManager.UIWidth - (button.X + button.Width)) * 0.5f - this.m_deleteProfileButton.Width * 0.5f;
			this.m_selectedProfileLabel.SetSize((float)this.MenuController.UIManager.UIWidth, button.Height);
		}
	}
	
	private void OnAvailableProfileClicked(UIElement element, UnityEngine.Vector2 position)
	{
		// Clicks on profiles are ignored while a delete confirmation is pending.
		if (!this.m_deleteProfileLabel.Enabled) {
			int buttonIndex = this.m_profileButtons.IndexOf(element as UIButton);
			// A slot with no profile behind it opens profile creation with this menu as its
			// parent.
			if (buttonIndex >= ProfileManager.PlayerProfiles.Count) {
				this.MenuController.OpenChildMenu(new CreateProfileMenu(this.MenuController, this));
			} else {
				// Deselects every button first so that only one stays active.
				foreach (var button in this.m_profileButtons) {
					button.TextColour = UnityEngine.Color.white;
					this.SelectProfileButton(button, false);
				}
				foreach (var button in this.m_profileButtons) {
					// Finds the button to select by its text, which is the profile name.
					if (button.Text == ((UILabel)element).Text) {
						this.SelectProfileButton(button, true);
						break;
					}
				}
			}
		}
	}
	
	private void OnDeleteProfileButtonClicked(UIElement element, UnityEngine.Vector2 position)
	{
		this.EnableBackButton(false);
		this.m_cancelDeleteProfileButton.Enabled = true;
		this.m_confirmDeleteProfileButton.Enabled = true;
		this.m_deleteProfileLabel.Enabled = true;
		foreach (var button in this.m_profileButtons) {
			// Every button is made inactive during confirmation. Only the active profile's button
			// gets the delete texture without darkening, so it stands out.
			button.Active = false;
		}
		this.ChangeActiveProfileTexture(ManagedTextureID.profileSelectionborder, ManagedTextureID.profileSelectionDelete);
	}
	
	private void OnConfirmDeleteProfileButtonClicked(UIElement element, UnityEngine.Vector2 position)
	{
		this.EnableBackButton(true);
		this.m_cancelDeleteProfileButton.Enabled = false;
		this.m_confirmDeleteProfileButton.Enabled = false;
		this.m_deleteProfileLabel.Enabled = false;
		// Deletes the active profile and rebuilds the buttons. The rebuilt buttons use the normal
		// texture again.
		if (ProfileManager.ActivePlayerProfile != null) {
			ProfileManager.DestroyProfile(ProfileManager.ActivePlayerProfile.Name);
			this.ShowAvailableProfiles();
		}
		this.ChangeActiveProfileTexture(ManagedTextureID.enterNameBackground, ManagedTextureID.profileSelection);
		// Makes the first remaining profile the active one before the selection is reapplied
		// below.
		if (ProfileManager.PlayerProfiles.Count > 0) {
			ProfileManager.ActivateProfile(ProfileManager.PlayerProfiles[0].Name);
		}
		foreach (var button in this.m_profileButtons) {
			this.SelectProfileButton(button, ProfileManager.ActivePlayerProfile != null && ProfileManager.ActivePlayerProfile.Name == button.Text);
		}
	}
	
	private void OnCancelDeleteProfileButtonClicked(UIElement element, UnityEngine.Vector2 position)
	{
		this.EnableBackButton(true);
		this.m_cancelDeleteProfileButton.Enabled = false;
		this.m_confirmDeleteProfileButton.Enabled = false;
		this.m_deleteProfileLabel.Enabled = false;
		this.ChangeActiveProfileTexture(ManagedTextureID.enterNameBackground, ManagedTextureID.profileSelection);
		foreach (var button in this.m_profileButtons) {
			// Re-marks the still-active profile's button, which the delete flag made inactive.
			this.SelectProfileButton(button, ProfileManager.ActivePlayerProfile != null && ProfileManager.ActivePlayerProfile.Name == button.Text);
		}
	}
	
	private void ChangeActiveProfileTexture(ManagedTextureID backgroundID, ManagedTextureID profileButtonID)
	{
		// Darkening is turned off in delete mode so the marked profile stays bright while
		// inactive.
		bool darkenWhenInactive = profileButtonID != ManagedTextureID.profileSelectionDelete;
		for (int i = 0; i < this.m_profileButtons.Count; i++) {
			// The button matched here belongs to a profile, so its labels exist at indices 2i and
			// 2i+1.
			if (ProfileManager.ActivePlayerProfile != null && ProfileManager.ActivePlayerProfile.Name == this.m_profileButtons[i].Text) {
				this.m_profileButtons[i].BackgroundTextureID = profileButtonID;
				this.m_profileButtons[i].Enabled = true;
				this.m_profileButtons[i].DarkenWhenInactive = darkenWhenInactive;
				int labelIndex = i * 2;
				this.m_profileScoreLabels[labelIndex].Enabled = true;
				this.m_profileScoreLabels[labelIndex].DarkenWhenInactive = darkenWhenInactive;
				labelIndex++;
				this.m_profileScoreLabels[labelIndex].Enabled = true;
				this.m_profileScoreLabels[labelIndex].DarkenWhenInactive = darkenWhenInactive;
			}
		}
	}
}
