/// <summary>
/// Shows a skirmish level's presentation screen with three difficulty buttons centred in a row and
/// a red highlight frame around the chosen one. A click on a button stores its index as the
/// Difficulty, which selects both the objective text and the highlighted button. Open resets the
/// choice to Normal on every opening. Update keeps the buttons on the cancel button's row each
/// frame and moves the highlight onto the chosen button.
/// </summary>
public class SkirmishLevelPresentation : LevelPresentationScreen
{
	private const int ButtonHighlightThickness = 4;
	
	/// <summary>
	/// Suffixes for the objective string id, indexed by the Difficulty value, so their order must
	/// match the buttons.
	/// </summary>
	private readonly string[] m_difficultyTokens = new string[] {
		"_Easy",
		"_Medium",
		"_Hard"
	};
	
	/// <summary>
	/// Button index and Difficulty value are used interchangeably, so button i stands for
	/// (Difficulty)i.
	/// </summary>
	private readonly UIButton[] m_difficultyButtons = new UIButton[3];
	
	/// <summary>
	/// Frame drawn one depth step behind the selected button and 4 units larger on every side.
	/// </summary>
	private readonly UILabel m_buttonHighlight;
	
	public SkirmishLevelPresentation(int topBarHeight, UIManager uiManager, LanguageManager languageManager, LevelPresentationScreen.OnClosed onClosed, LevelPresentationTuningValues tuningValues) : base(topBarHeight, uiManager, languageManager, onClosed, tuningValues)
	{
		this.m_showScoreStars = false;
		this.m_difficultySetting = Difficulty.Normal;
		ManagedTextureID[] buttonTextures = new ManagedTextureID[] {
			ManagedTextureID.skirmishEasy, 
			ManagedTextureID.skirmishMedium, 
			ManagedTextureID.skirmishHard
		};
		// Centres the row of three 204-wide buttons with gaps of 10% of their width: 0.5 *
		// (UIWidth - 612 - 40.8), so a UIWidth of 1024 starts the row at 185.6.
		float buttonX = 0.5f * ((float)uiManager.UIWidth - (float)this.m_difficultyButtons.Length * 204f - (float)(this.m_difficultyButtons.Length - 1) * 0.1f * 204f);
		for (int i = 0; i < this.m_difficultyButtons.Length; i++) {
			// Index 0 plays the Normal sound, 1 the Hard sound and 2 the Shogun sound. The Y of 0
			// is only temporary, because DoUpdate sets it.
			this.m_difficultyButtons[i] = new UIButton(buttonX, 0f, 69, buttonTextures[i], true, uiManager) {
				Text = LevelBase.GetDifficultyString((Difficulty)i, languageManager), 
				TextAnchor = UnityEngine.TextAnchor.MiddleCenter, 
				TextSkin = UISkins.ChineseRocksNormal, 
				TextColour = UnityEngine.Color.white, 
				ClickedSound = ((i != 0) ? ((i != 1) ? tuningValues.ShogunButtonSound : tuningValues.HardButtonSound) : tuningValues.NormalButtonSound), 
				ClickedSoundVolume = ((i != 0) ? ((i != 1) ? tuningValues.ShogunButtonSoundVolume : tuningValues.HardButtonSoundVolume) : tuningValues.NormalButtonSoundVolume)
			};
			this.m_difficultyButtons[i].OnClicked += new UIButton.Clicked(this.OnDifficultyButtonClicked);
			this.m_difficultyButtons[i].SetSize(204f, this.m_difficultyButtons[i].Height);
			this.m_difficultyButtons[i].MaximizeTextRectangle();
			// Steps by 204 * 1.1, one button width plus the gap used in the centring above.
			buttonX += 224.40001f;
		}
		UIButton selectedButton = this.m_difficultyButtons[(int)this.m_difficultySetting];
		// The size is set below to the button size plus twice the 4-unit offset.
		this.m_buttonHighlight = new UILabel(selectedButton.X - 4f, selectedButton.Y - 4f, selectedButton.Depth + 1f, ManagedTextureID.menu_selector, true, uiManager) {
			Colour = UnityEngine.Color.red, 
			Enabled = true
		};
		this.m_buttonHighlight.SetSize(selectedButton.Width + 8f, selectedButton.Height + 8f);
		this.DoUpdate();
	}
	
	public Difficulty Difficulty
	{
		get
		{
			return this.m_difficultySetting;
		}
	}
	
	public override void Destroy()
	{
		base.Destroy();
		this.m_buttonHighlight.Destroy();
		foreach (var difficultyButton in this.m_difficultyButtons) {
			difficultyButton.Destroy();
		}
	}
	
	public override bool Enabled
	{
		set
		{
			base.Enabled = value;
			foreach (var difficultyButton in this.m_difficultyButtons) {
				difficultyButton.Enabled = value;
			}
			this.m_buttonHighlight.Enabled = value;
		}
	}
	
	protected override string ObjectiveString
	{
		get
		{
			// The enum name is built from the level name, "_Objective" and the difficulty suffix.
			// Enum.Parse throws ArgumentException if the level has no such LocalizedStringID
			// member.
			return this.m_languageManager.GetLocalizedString((LocalizedStringID)System.Enum.Parse(typeof(LocalizedStringID), this.m_levelName + "_Objective" + this.m_difficultyTokens[(int)this.m_difficultySetting]));
		}
	}
	
	public override void Open(string levelName)
	{
		base.Open(levelName);
		this.m_bottomBar.TextAnchor = UnityEngine.TextAnchor.UpperCenter;
		// Resetting here means each opening starts on Normal, whatever was chosen last time. The
		// highlight follows on the next DoUpdate.
		this.m_difficultySetting = Difficulty.Normal;
		this.SetObjective();
	}
	
	private void OnDifficultyButtonClicked(UIElement element, UnityEngine.Vector2 position)
	{
		for (int i = 0; i < this.m_difficultyButtons.Length; i++) {
			// Matches the sender by reference, and the loop index becomes the new difficulty.
			if (element == this.m_difficultyButtons[i]) {
				this.m_difficultySetting = (Difficulty)i;
				this.SetObjective();
				break;
			}
		}
	}
	
	public override void Update()
	{
		base.Update();
		this.DoUpdate();
	}
	
	private void DoUpdate()
	{
		// Runs every frame because the buttons take their Y from the cancel button, which the base
		// screen may move.
		foreach (var difficultyButton in this.m_difficultyButtons) {
			difficultyButton.Y = this.m_cancelButton.Y;
		}
		UIButton selectedButton = this.m_difficultyButtons[(int)this.m_difficultySetting];
		this.m_buttonHighlight.X = selectedButton.X - 4f;
		this.m_buttonHighlight.Y = selectedButton.Y - 4f;
	}
}
