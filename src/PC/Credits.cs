/*
 * Runs the credits level, optionally preceded by an unlock screen chosen by a static flag.
 * Credits.Update polls the active screen's Done flag. When the unlock screen finishes it is
 * replaced by the credits screen, and when the credits finish the title menu is loaded.
 * CreditsScreen measures its text height on its first OnGUI call and does nothing in Update until
 * then. After that it scrolls the text and wraps it when it leaves the screen. Clicking the
 * background or pressing Escape leads to the continue button, which destroys the screen's elements
 * and sets Done.
 */
using System;
using System.IO;
using UnityEngine;

public class Credits : LevelBase
{
	public int TextScrollSpeed = 1;

	private CreditsScreen m_creditsScreen;

	public static bool ShowTotalWarUnlockScreen;

	private TotalWarUnlockScreen m_unlockScreen;

	public AudioClip AcceptButtonSound;

	public float AcceptButtonSoundVolume;

	protected override void Start()
	{
		try
		{
			base.Start();
			MasterVolume = 1f;
			// The flag is static, so a value set before this level loads decides which screen
			// appears first.
			if (ShowTotalWarUnlockScreen)
			{
				this.m_unlockScreen = new TotalWarUnlockScreen(base.UIManager, base.LanguageManager, this.AcceptButtonSound, this.AcceptButtonSoundVolume);
			}
			else
			{
				this.m_creditsScreen = new CreditsScreen(base.UIManager, base.LanguageManager, this.AcceptButtonSound, this.AcceptButtonSoundVolume);
			}
		}
		catch (Exception exception)
		{
			// The exception is recorded and rethrown, so the failure still propagates.
			base.SaveException(exception);
			throw;
		}
	}

	protected override void Update()
	{
		try
		{
			base.Update();
			if ((this.m_unlockScreen != null) && this.m_unlockScreen.Done)
			{
				this.m_creditsScreen = new CreditsScreen(base.UIManager, base.LanguageManager, this.AcceptButtonSound, this.AcceptButtonSoundVolume);
				this.m_unlockScreen = null;
			}
			if (this.m_creditsScreen != null)
			{
				// Copied every frame, so changes to TextScrollSpeed in the inspector take effect
				// while the credits run.
				this.m_creditsScreen.ScrollSpeed = this.TextScrollSpeed;
				this.m_creditsScreen.Update();
				if (this.m_creditsScreen.Done)
				{
					CreateLevelNamePresentation(LevelBase.LocalizedLevelName(base.LanguageManager, "title_menu"), true);
					LevelBase.LoadLevel("title_menu", true);
					this.m_creditsScreen = null;
				}
			}
		}
		catch (Exception exception)
		{
			base.SaveException(exception);
			throw;
		}
	}

	protected override void OnGUI()
	{
		base.OnGUI();
		if (m_showSoftwareCursor)
		{
			DrawSoftwareCursor();
		}
		if (this.m_creditsScreen != null)
		{
			this.m_creditsScreen.OnGUI(base.UIManager.UIScale);
		}
	}

	protected override void LoadState(TextReader reader)
	{
	}
}

public class CreditsScreen
{
	private readonly UILabel m_creditsLabel;
	private readonly UIButton m_continueButton;
	private readonly UILabel m_backgroundIconLabel;
	private readonly UIButton m_backgroundButton;
	private readonly UIManager m_uiManager;
	private float m_timeToShowContinueButtonRemaining;
	private bool m_calculatedHeight;

	public CreditsScreen(UIManager uiManager, LanguageManager languageManager, AudioClip acceptButtonSound, float acceptButtonSoundVolume)
	{
		string text;
		if (LevelBase.RunMode == RunMode.Steam)
		{
			text = languageManager.GetNonLocalizedEnglishString(LocalizedStringID.PC_Text_Steam_Credits_Text);
		}
		else
		{
			text = languageManager.GetNonLocalizedEnglishString(LocalizedStringID.PC_Text_Credits_Text);
		}
		// The Y and Height given here are replaced by the measured text height on the first OnGUI
		// call.
		this.m_creditsLabel = new UILabel(150f, -10000f, 70f, uiManager.UIWidth, 10000, uiManager)
		{
			Origin = OriginType.BottomLeft,
			TextSkin = UISkins.SmallSkin,
			Text = text,
			TextAnchor = TextAnchor.UpperCenter,
			TextColour = Color.white,
			TextBorder = false,
			Enabled = true,
			TextAutoResize = false
		};
		this.m_backgroundIconLabel = new UILabel(0f, 0f, 72f, ManagedTextureID.loading_icon, uiManager)
		{
			Enabled = true
		};
		this.m_backgroundIconLabel.SetScreenCentrePosition();
		this.m_backgroundIconLabel.X -= 300f;
		this.m_backgroundButton = new UIButton(0f, 0f, 0x47, uiManager.UIWidth, uiManager.UIHeight, uiManager)
		{
			Enabled = true
		};
		this.m_backgroundButton.OnClicked += new UIButton.Clicked(this.OnBackgroundButtonClicked);
		this.m_continueButton = new UIButton(0f, 0f, 0x45, ManagedTextureID.level_next, uiManager)
		{
			Origin = OriginType.BottomRight,
			ClickedSound = acceptButtonSound,
			ClickedSoundVolume = acceptButtonSoundVolume
		};
		this.m_continueButton.OnClicked += new UIButton.Clicked(this.OnContinueButtonClicked);
		this.m_uiManager = uiManager;
		this.Done = false;
	}

	public void Update()
	{
		if (this.m_calculatedHeight)
		{
			float deltaTime = Time.deltaTime;
			if (this.m_timeToShowContinueButtonRemaining > 0f)
			{
				this.m_timeToShowContinueButtonRemaining -= deltaTime;
				if (this.m_timeToShowContinueButtonRemaining <= 0f)
				{
					this.m_continueButton.Enabled = false;
				}
			}
			// Moves a fixed amount each frame rather than per second. With ScrollSpeed 1, text
			// 2000 high and UIHeight 768, one pass from -2000 to past 768 takes about 2769 frames.
			this.m_creditsLabel.Y += this.ScrollSpeed;
			if (this.m_creditsLabel.Y > this.m_uiManager.UIHeight)
			{
				// After a full pass the continue button is shown, and the timer is zeroed so it is
				// never hidden again.
				this.m_creditsLabel.Y = -this.m_creditsLabel.Height;
				this.m_continueButton.Enabled = true;
				this.m_timeToShowContinueButtonRemaining = 0f;
			}
			// Escape is ignored on the iPhone player, and otherwise works like clicking continue.
			if ((Application.platform != RuntimePlatform.IPhonePlayer) && Input.GetKeyDown(KeyCode.Escape))
			{
				this.m_continueButton.PerformClick(new Vector2(0f, 0f));
			}
		}
	}

	public void OnGUI(float uiScale)
	{
		if (!this.m_calculatedHeight)
		{
			Vector2 vector = this.m_creditsLabel.DrawTextDetails();
			// The measured height is divided by the UI scale to give UI units. For example, 3000
			// at scale 1.5 gives 2000, and the text then starts just off-screen at -2000.
			float height = vector.y / uiScale;
			this.m_creditsLabel.Height = height;
			this.m_creditsLabel.Y = -height;
			this.m_creditsLabel.TextRect = new Rect(this.m_creditsLabel.TextRect.x, this.m_creditsLabel.TextRect.y, this.m_creditsLabel.TextRect.width, height);
			this.m_calculatedHeight = true;
		}
	}

	private void OnBackgroundButtonClicked(UIElement element, Vector2 position)
	{
		this.m_continueButton.Enabled = true;
		// Shows the continue button for 3 seconds; Update hides it again when the timer reaches
		// zero.
		this.m_timeToShowContinueButtonRemaining = 3f;
	}

	private void OnContinueButtonClicked(UIElement element, Vector2 position)
	{
		this.m_creditsLabel.Destroy();
		this.m_continueButton.Destroy();
		this.m_backgroundIconLabel.Destroy();
		this.m_backgroundButton.Destroy();
		this.Done = true;
	}

	public bool Done { get; private set; }

	public int ScrollSpeed { get; set; }
}
