/*
 * Builds a full-screen unlock panel with background images, an icon, text rows, a claim button and
 * a continue button. Clicking claim calls TotalWarUnlock.OpenTotalWarUnlockURL and enables the
 * continue button. Continue destroys all nine elements and sets Done, which the Credits level
 * polls to move on to the credits.
 */
using UnityEngine;

public class TotalWarUnlockScreen
{
	private readonly UIButton m_continueButton;
	private readonly UILabel m_backgroundFillerLabel;
	private readonly UILabel m_backgroundLabel;
	private readonly UILabel m_iconLabel;
	private readonly UILabel m_congratsLabel;
	private readonly UILabel m_unlockedClanLabel;
	private readonly UIButton m_claimButton;
	private readonly UILabel m_howToClaimLaterLabel;
	private readonly UILabel m_requiresLabel;

	public TotalWarUnlockScreen(UIManager uiManager, LanguageManager languageManager, AudioClip acceptButtonSound, float acceptButtonSoundVolume)
	{
		// num centres a band 640 units tall. At UIHeight 768, num is 64 and the background label
		// is sized 768 - 128 = 640.
		float num = 0.5f * (uiManager.UIHeight - 640);
		this.m_backgroundFillerLabel = new UILabel(0f, 0f, 73f, Level.LoadTexture("GUI/TotalWarUnlock_BackgroundFiller"), false, uiManager)
		{
			Enabled = true
		};
		// The filler texture is stretched over the whole UI area, behind the centred band.
		this.m_backgroundFillerLabel.SetSize((float) uiManager.UIWidth, (float) uiManager.UIHeight);
		this.m_backgroundLabel = new UILabel(0f, num, 72f, Level.LoadTexture("GUI/TotalWarUnlock_Background"), false, uiManager)
		{
			Enabled = true
		};
		this.m_backgroundLabel.SetSize((float) uiManager.UIWidth, uiManager.UIHeight - (2f * num));
		this.m_iconLabel = new UILabel(0f, num, 71f, Level.LoadTexture("GUI/TotalWarUnlock_Icon"), false, uiManager)
		{
			Enabled = true
		};
		this.m_iconLabel.SetScreenCentrePosition();
		// The icon is centred horizontally, then placed at a fixed offset plus num so it moves
		// with the band. The text rows below follow the same pattern.
		this.m_iconLabel.Y = 0xa0 + num;
		this.m_congratsLabel = new UILabel(0f, (float) (0x22a + num), 70f, uiManager.UIWidth, 50, uiManager)
		{
			Text = languageManager.GetLocalizedString(LocalizedStringID.PC_Unlock_Title),
			TextSkin = UISkins.ChineseRocksBigger,
			TextColour = Color.white,
			Enabled = true
		};
		this.m_unlockedClanLabel = new UILabel(0f, (float) (0x1de + num), 70f, uiManager.UIWidth, 50, uiManager)
		{
			Text = languageManager.GetLocalizedString(LocalizedStringID.PC_Unlock_Main),
			TextSkin = UISkins.ChineseRocksNormal,
			TextColour = Color.white,
			Enabled = true
		};
		this.m_claimButton = new UIButton(0f, (float) (0x57 + num), 70f, uiManager.UIWidth, 50, uiManager)
		{
			Text = languageManager.GetLocalizedString(LocalizedStringID.PC_Unlock_Tap),
			TextSkin = UISkins.ChineseRocksBig,
			TextColour = Color.white,
			Enabled = true
		};
		this.m_claimButton.OnClicked += new UIButton.Clicked(this.OnClaimClicked);
		// One colour is shared by the two small information labels.
		Color color = new Color(0.6039216f, 0.4745098f, 0.19607843f);
		this.m_howToClaimLaterLabel = new UILabel(0f, 40f + num, 70f, uiManager.UIWidth, 35, uiManager)
		{
			Text = languageManager.GetLocalizedString(LocalizedStringID.PC_Unlock_Info1),
			TextSkin = UISkins.SmallSkin,
			TextColour = color,
			Enabled = true
		};
		this.m_requiresLabel = new UILabel(0f, 10f + num, 70f, uiManager.UIWidth, 35, uiManager)
		{
			Text = languageManager.GetLocalizedString(LocalizedStringID.PC_Unlock_Info2),
			TextSkin = UISkins.SmallSkin,
			TextColour = color,
			Enabled = true
		};
		this.m_continueButton = new UIButton(0f, 0f, 0x45, ManagedTextureID.level_next, uiManager)
		{
			Origin = OriginType.BottomRight,
			ClickedSound = acceptButtonSound,
			ClickedSoundVolume = acceptButtonSoundVolume
		};
		this.m_continueButton.OnClicked += new UIButton.Clicked(this.OnContinueButtonClicked);
		this.Done = false;
	}

	public bool Done { get; private set; }

	private void OnContinueButtonClicked(UIElement element, Vector2 position)
	{
		this.m_congratsLabel.Destroy();
		this.m_unlockedClanLabel.Destroy();
		this.m_claimButton.Destroy();
		this.m_howToClaimLaterLabel.Destroy();
		this.m_requiresLabel.Destroy();
		this.m_continueButton.Destroy();
		this.m_backgroundFillerLabel.Destroy();
		this.m_backgroundLabel.Destroy();
		this.m_iconLabel.Destroy();
		this.Done = true;
	}

	private void OnClaimClicked(UIElement element, Vector2 position)
	{
		TotalWarUnlock.OpenTotalWarUnlockURL();
		// The continue button is enabled only after the claim button has been clicked at least
		// once.
		this.m_continueButton.Enabled = true;
	}
}
