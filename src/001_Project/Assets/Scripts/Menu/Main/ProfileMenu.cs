public class ProfileMenu : Menu
{
	private System.Collections.Generic.List<UIButton> m_profileButtons = new System.Collections.Generic.List<UIButton>();
	private System.Collections.Generic.List<UILabel> m_profileScoreLabels = new System.Collections.Generic.List<UILabel>();
	private UIButton m_deleteProfileButton;
	private UIButton m_confirmDeleteProfileButton;
	private UIButton m_cancelDeleteProfileButton;
	private UILabel m_deleteProfileLabel;
	private UILabel m_selectedProfileLabel;
	
	public ProfileMenu(MenuController menuController, Menu parentMenu) : base(menuController, parentMenu, LocalizedStringID.Profiles, true)
	{
		this.m_selectedProfileLabel = new UILabel(0f, 0f, 89f, ManagedTextureID.enterNameBackground, menuController.UIManager) {
			Origin = OriginType.TopLeft, 
			Enabled = false
		};
		this.m_deleteProfileButton = new UIButton(0f, 0f, 70, ManagedTextureID.profileDeleteFlag, menuController.UIManager) {
			Origin = OriginType.TopLeft, 
			ClickedSound = menuController.MenuTuningValues.ProfileMenuDeleteButtonSound, 
			ClickedSoundVolume = menuController.MenuTuningValues.ProfileMenuDeleteButtonSoundVolume
		};
		this.m_deleteProfileButton.TextRect = new UnityEngine.Rect(0.1f * this.m_deleteProfileButton.Width, 0.1f * this.m_deleteProfileButton.Height, 0.8f * this.m_deleteProfileButton.Width, 0.8f * this.m_deleteProfileButton.Height);
		this.m_deleteProfileButton.OnClicked += new UIButton.Clicked(this.OnDeleteProfileButtonClicked);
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
		this.m_deleteProfileLabel.SetSize((float)menuController.UIManager.UIWidth, this.m_confirmDeleteProfileButton.Height);
		this.m_deleteProfileLabel.TextRect = new UnityEngine.Rect(0f, 0f, (float)menuController.UIManager.UIWidth, this.m_confirmDeleteProfileButton.Height);
	}
	
	public override void OnEscape()
	{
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
			if (value) {
				this.ShowAvailableProfiles();
			}
			this.m_confirmDeleteProfileButton.Enabled = false;
			this.m_cancelDeleteProfileButton.Enabled = false;
			this.m_deleteProfileLabel.Enabled = false;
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
		return new ProfileMenu(this.MenuController, this.Parent) {
			Enabled = false
		};
	}
	
	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
		for (int i = 0; i < this.m_profileButtons.Count; i++) {
			if (i >= ProfileManager.PlayerProfiles.Count) {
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
		float num = (float)this.MenuController.UIManager.UIHeight - 98f - (this.BackButton.Y + this.BackButton.Height);
		float textureHeight = this.MenuController.UIManager.GetTextureHeight(ManagedTextureID.profileSelection);
		float num2 = (num - 3f * textureHeight) / 6f;
		float num3 = 98f + 2f * num2;
		for (int i = 0; i < 3; i++) {
			string text = (i >= ProfileManager.PlayerProfiles.Count) ? this.MenuController.LanguageManager.GetLocalizedString(LocalizedStringID.New_Profile) : ProfileManager.PlayerProfiles[i].Name;
			UIButton uIButton = new UIButton(0f, 0f, 70, ManagedTextureID.profileSelection, this.MenuController.UIManager) {
				Text = text, 
				TextSkin = UISkins.NormalSkin, 
				TextColour = UnityEngine.Color.white, 
				TextAnchor = UnityEngine.TextAnchor.UpperLeft, 
				Origin = OriginType.TopLeft, 
				Enabled = true, 
				ClickedSound = this.MenuController.MenuTuningValues.ProfileMenuProfileButtonSound, 
				ClickedSoundVolume = this.MenuController.MenuTuningValues.ProfileMenuProfileButtonSoundVolume, 
				AllowClickingWhenInActive = true
			};
			uIButton.SetScreenCentrePosition();
			uIButton.Y = UnityEngine.Mathf.RoundToInt(num3);
			uIButton.TextRect = new UnityEngine.Rect(20f, 14f, 500f, 32f);
			uIButton.OnClicked += new UIButton.Clicked(this.OnAvailableProfileClicked);
			this.m_profileButtons.Add(uIButton);
			if (i < ProfileManager.PlayerProfiles.Count) {
				ApplicationProfile.GameCenterAccountBoundData gameCentreData = ProfileManager.ApplicationProfile.DataForAccount(ProfileManager.GetPlayerProfileGameCentreAccountName(text));
				UILabel item = new UILabel(uIButton.X + uIButton.Width * 0.82f, uIButton.Y + uIButton.TextRect.y, 70f, 110, UnityEngine.Mathf.RoundToInt(uIButton.TextRect.height), this.MenuController.UIManager) {
					Text = gameCentreData.LeaderboardScore.ToString(), 
					TextSkin = UISkins.SmallSkin, 
					TextColour = UnityEngine.Color.white, 
					TextAnchor = UnityEngine.TextAnchor.MiddleLeft, 
					Origin = OriginType.TopLeft, 
					Enabled = true
				};
				this.m_profileScoreLabels.Add(item);
				UILabel item2 = new UILabel(uIButton.X + uIButton.Width * 0.82f, uIButton.Y + 56f, 70f, 110, UnityEngine.Mathf.RoundToInt(uIButton.TextRect.height), this.MenuController.UIManager) {
					Text = ProfileMenu.GetCampaignCompletePercentage(ProfileManager.PlayerProfiles[i], true).ToString(), 
					TextSkin = UISkins.SmallSkin, 
					TextColour = UnityEngine.Color.white, 
					TextAnchor = UnityEngine.TextAnchor.MiddleLeft, 
					Origin = OriginType.TopLeft, 
					Enabled = true
				};
				this.m_profileScoreLabels.Add(item2);
			}
			num3 += textureHeight + num2;
		}
		foreach (var current in this.m_profileButtons) {
			this.SelectProfileButton(current, ProfileManager.ActivePlayerProfile != null && ProfileManager.ActivePlayerProfile.Name == current.Text);
		}
		this.EnableBackButton(ProfileManager.ActivePlayerProfile != null);
		this.m_deleteProfileButton.Enabled = (ProfileManager.ActivePlayerProfile != null);
	}
	
	public static int GetCampaignCompletePercentage(PlayerProfile playerProfile, bool requirePerfectCompletes)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		foreach (LevelBase.LevelDescription current in LevelBase.LevelDescriptions) {
			if (LevelBase.IsCampaignLevel(current.FileName)) {
				num3++;
				if (playerProfile.IsCompletedLevel(current.FileName, Difficulty.None)) {
					num++;
					if (LevelBase.IsPerfectCompletedLevel(current.FileName, playerProfile)) {
						num2++;
					}
				}
			}
		}
		float num4 = (!requirePerfectCompletes) ? ((float)num / (float)num3) : (((float)num + (float)num2) / (2f * (float)num3));
		return UnityEngine.Mathf.RoundToInt(num4 * 100f);
	}
	
	private void SelectProfileButton(UIButton button, bool selected)
	{
		button.Active = selected;
		int num = this.m_profileButtons.IndexOf(button);
		if (num < ProfileManager.PlayerProfiles.Count) {
			UILabel uILabel = this.m_profileScoreLabels[num * 2];
			uILabel.Active = selected;
			UILabel uILabel2 = this.m_profileScoreLabels[num * 2 + 1];
			uILabel2.Active = selected;
		}
		if (selected) {
			ProfileManager.ActivateProfile(button.Text);
			this.MenuController.Main.ProfileActivated();
			this.m_selectedProfileLabel.Enabled = true;
			this.m_deleteProfileButton.Enabled = true;
			this.EnableBackButton(ProfileManager.ActivePlayerProfile != null);
			this.m_deleteProfileButton.Y = button.Y;
			this.m_selectedProfileLabel.Y = button.Y;
			this.m_deleteProfileButton.X = (float)this.MenuController.UIManager.UIWidth - ((float)this.MenuController.UIManager.UIWidth - (button.X + button.Width)) * 0.5f - this.m_deleteProfileButton.Width * 0.5f;
			this.m_selectedProfileLabel.SetSize((float)this.MenuController.UIManager.UIWidth, button.Height);
		}
	}
	
	private void OnAvailableProfileClicked(UIElement element, UnityEngine.Vector2 position)
	{
		if (!this.m_deleteProfileLabel.Enabled) {
			int num = this.m_profileButtons.IndexOf(element as UIButton);
			if (num >= ProfileManager.PlayerProfiles.Count) {
				this.MenuController.OpenChildMenu(new CreateProfileMenu(this.MenuController, this));
			} else {
				foreach (var current in this.m_profileButtons) {
					current.TextColour = UnityEngine.Color.white;
					this.SelectProfileButton(current, false);
				}
				foreach (var current2 in this.m_profileButtons) {
					if (current2.Text == ((UILabel)element).Text) {
						this.SelectProfileButton(current2, true);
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
		foreach (var current in this.m_profileButtons) {
			current.Active = false;
		}
		this.ChangeActiveProfileTexture(ManagedTextureID.profileSelectionborder, ManagedTextureID.profileSelectionDelete);
	}
	
	private void OnConfirmDeleteProfileButtonClicked(UIElement element, UnityEngine.Vector2 position)
	{
		this.EnableBackButton(true);
		this.m_cancelDeleteProfileButton.Enabled = false;
		this.m_confirmDeleteProfileButton.Enabled = false;
		this.m_deleteProfileLabel.Enabled = false;
		if (ProfileManager.ActivePlayerProfile != null) {
			ProfileManager.DestroyProfile(ProfileManager.ActivePlayerProfile.Name);
			this.ShowAvailableProfiles();
		}
		this.ChangeActiveProfileTexture(ManagedTextureID.enterNameBackground, ManagedTextureID.profileSelection);
		if (ProfileManager.PlayerProfiles.Count > 0) {
			ProfileManager.ActivateProfile(ProfileManager.PlayerProfiles[0].Name);
		}
		foreach (var current in this.m_profileButtons) {
			this.SelectProfileButton(current, ProfileManager.ActivePlayerProfile != null && ProfileManager.ActivePlayerProfile.Name == current.Text);
		}
	}
	
	private void OnCancelDeleteProfileButtonClicked(UIElement element, UnityEngine.Vector2 position)
	{
		this.EnableBackButton(true);
		this.m_cancelDeleteProfileButton.Enabled = false;
		this.m_confirmDeleteProfileButton.Enabled = false;
		this.m_deleteProfileLabel.Enabled = false;
		this.ChangeActiveProfileTexture(ManagedTextureID.enterNameBackground, ManagedTextureID.profileSelection);
		foreach (var current in this.m_profileButtons) {
			this.SelectProfileButton(current, ProfileManager.ActivePlayerProfile != null && ProfileManager.ActivePlayerProfile.Name == current.Text);
		}
	}
	
	private void ChangeActiveProfileTexture(ManagedTextureID backgroundID, ManagedTextureID profileButtonID)
	{
		bool darkenWhenInactive = profileButtonID != ManagedTextureID.profileSelectionDelete;
		for (int i = 0; i < this.m_profileButtons.Count; i++) {
			if (ProfileManager.ActivePlayerProfile != null && ProfileManager.ActivePlayerProfile.Name == this.m_profileButtons[i].Text) {
				this.m_profileButtons[i].BackgroundTextureID = profileButtonID;
				this.m_profileButtons[i].Enabled = true;
				this.m_profileButtons[i].DarkenWhenInactive = darkenWhenInactive;
				int num = i * 2;
				this.m_profileScoreLabels[num].Enabled = true;
				this.m_profileScoreLabels[num].DarkenWhenInactive = darkenWhenInactive;
				num++;
				this.m_profileScoreLabels[num].Enabled = true;
				this.m_profileScoreLabels[num].DarkenWhenInactive = darkenWhenInactive;
			}
		}
	}
}
