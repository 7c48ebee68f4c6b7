/*
 * Shows the reward screen after a level: either experience points earned, or a newly unlocked unit
 * or power. The constructor builds and lays out an icon, a title, a name, a description and a
 * continue button, and shrinks the icon when the stack is taller than the space available. All
 * touch handlers decline touches and the player GUI is hidden, so the screen is driven by the
 * continue button's click event. That click stops updates, destroys the elements and calls the
 * dismissal callback with false and 0.
 */
using UnityEngine;

public class UnlockedSummaryInputBehaviour : InputBehaviour
{
/// <summary>
/// Called once, when the continue button is clicked.
/// </summary>
private readonly LevelSummary.OnDismissed m_externalOnSummaryDismissed;

	private UILabel     m_multiplayerOutcomeLabelPlayer1;
	private UILabel     m_multiplayerOutcomeLabelPlayer2;
	private UIButton    m_continueButton;

	// Unlocked
	private UILabel	m_unlockedTitleNameLabel;
	private UILabel m_unlockedUnitNameLabel;
	private UILabel m_unlockedIconLabel;
	private UILabel m_unlockedDescriptionLabel;
	private UIButton m_unlockedContinueButton;

	/// <summary>
	/// Set false on dismissal so FrameStepUpdate stops running the base update.
	/// </summary>
	private bool m_doUpdate;

	public UnlockedSummaryInputBehaviour(
		Level level,
		bool challengeCompleted,
		LevelSummary.OnDismissed externalOnSummaryDismissed,
		AudioClip acceptButtonSound,
		float acceptButtonSoundVolume) :
		base(level)
	{
		m_externalOnSummaryDismissed = externalOnSummaryDismissed;
		m_doUpdate = true;

		// Gold text colour for the unlocked name, about (1, 0.961, 0.702) in RGB.
		var gold = new Color(1, (float)0xF5 / 0xFF, (float)0xB3 / 0xFF);

		var uiManager = level.UIManager;
		
		string unlockedName;
		string unlockedDesc;
		string title;
		Texture unlockedIcon;
		// Any positive experience takes priority over an unlocked unit or power.
		// challengeCompleted only chooses between the two experience descriptions.
		if (m_level.UnlockedExperience > 0)
		{
			title             = m_level.GetLocalizedString(LocalizedStringID.Experience_Title);
			unlockedName      = string.Format(m_level.GetLocalizedString(LocalizedStringID.Experience_Points), m_level.UnlockedExperience);
			unlockedDesc      = m_level.GetLocalizedString(challengeCompleted ? LocalizedStringID.Experience_Title_Desc_Challenges : LocalizedStringID.Experience_Title_Desc);
			unlockedIcon      = Level.LoadTexture("GUI/Reinforcement_exp");
		}
		else
		{
			title             = m_level.GetLocalizedString(LocalizedStringID.Reinforcement);
			unlockedName      = m_level.GetUnitOrPowerName(m_level.UnlockedUnitType, m_level.UnlockedPowerType);
			unlockedDesc      = m_level.GetUnitOrPowerDescription(m_level.UnlockedUnitType, m_level.UnlockedPowerType);
			// A unit icon when a unit was unlocked, otherwise the power icon.
			unlockedIcon = m_level.UnlockedUnitType != UnitType.None ? UnitReinforcementIcon(m_level.UnlockedUnitType) : PowerReinforcementIcon(m_level.UnlockedPowerType);
		}

		m_unlockedIconLabel = new UILabel(0, 0, 70, unlockedIcon, false, uiManager)
		{
			Enabled = true
		};
		m_unlockedIconLabel.SetScreenCentrePosition();
		// The icon is centred and then offset by 82 on Y; this is the layout used when the stack
		// fits.
		m_unlockedIconLabel.Y += 82;
		
		m_unlockedTitleNameLabel = new UILabel(0, 0, 70, Level.LoadTexture("GUI/Reinforcement_title"), false, uiManager)
		{
			Text = title,
			TextSkin = UISkins.BigSkin,
			TextColour = Color.white,
			Enabled = true
		};

		m_unlockedUnitNameLabel = new UILabel(0, 0, 70, Level.LoadTexture("GUI/Reinforcement_textBox"), false, uiManager)
		{
			Text = unlockedName,
			TextSkin = UISkins.BigSkin,
			TextColour = gold,
			Enabled = true
		};
		
		m_unlockedContinueButton = new UIButton(0, 0, 69, ManagedTextureID.level_next, uiManager)
		{
			Origin = OriginType.BottomRight,
			ClickedSound = acceptButtonSound,
			ClickedSoundVolume = acceptButtonSoundVolume,
			Enabled = true
		};
		m_unlockedContinueButton.OnClicked += OnShowUnlockedContinueButtonClicked;

		// Worked example: icon 300, title 100 and name 200 give a total of 600. With UIHeight 640,
		// border 40 and button 100, the space is 500. The overflow is 100, so scale = (300 − 100)
		// / 300 ≈ 0.667, and the icon becomes 200 high, bringing the total to exactly 500.
		float totalLabelHeight = m_unlockedIconLabel.Height + m_unlockedTitleNameLabel.Height + m_unlockedUnitNameLabel.Height;
		float allowableHeight = uiManager.UIHeight - Level.TheLevel.BorderHeight - m_unlockedContinueButton.Height;
		
		if (totalLabelHeight > allowableHeight)
		{
			//we can't display the whole thing, the image needs to be resized to fit the space
			float scale = (m_unlockedIconLabel.Height - (totalLabelHeight - allowableHeight))/m_unlockedIconLabel.Height;
			// Width and height share one scale, so the icon keeps its aspect ratio.
			m_unlockedIconLabel.SetSize(m_unlockedIconLabel.Width*scale, m_unlockedIconLabel.Height*scale);
			m_unlockedIconLabel.SetScreenCentrePosition();
			// Places the icon just beyond the button and name label, so the stack reads button,
			// name, icon and then title along Y.
			m_unlockedIconLabel.Y = m_unlockedContinueButton.Height + m_unlockedUnitNameLabel.Height;
		}

		m_unlockedTitleNameLabel.SetScreenCentrePosition();
		// The title is stacked on the far edge of the icon, whichever branch set the icon's
		// position.
		m_unlockedTitleNameLabel.Y = m_unlockedIconLabel.Y + m_unlockedIconLabel.Height;
		m_unlockedTitleNameLabel.TextRect = new Rect(0, 0, m_unlockedTitleNameLabel.Width, m_unlockedTitleNameLabel.Height);

		m_unlockedUnitNameLabel.SetScreenCentrePosition();
		m_unlockedUnitNameLabel.Y = m_unlockedIconLabel.Y - m_unlockedUnitNameLabel.Height;
		// Name text is confined to a 68-high strip at the label's far end.
		m_unlockedUnitNameLabel.TextRect = new Rect(0, m_unlockedUnitNameLabel.Height - 68, m_unlockedUnitNameLabel.Width, 68);

		// The description label copies the name label's size and position, overlaying it. Its text
		// area is inset 10 on each side and leaves out the last 70 of height, which keeps it clear
		// of the 68-high name strip.
		m_unlockedDescriptionLabel = new UILabel(0, 0, 70, (int)m_unlockedUnitNameLabel.Width, (int)m_unlockedUnitNameLabel.Height, uiManager)
		{
			Text = unlockedDesc,
			TextSkin = UISkins.SmallSkin,
			TextColour = Color.white,
			Enabled = true,
			X = m_unlockedUnitNameLabel.X,
			Y = m_unlockedUnitNameLabel.Y
		};
		m_unlockedDescriptionLabel.TextRect = new Rect(10, 0, m_unlockedDescriptionLabel.Width - 20, m_unlockedDescriptionLabel.Height - 70);
	}

	//--------------------------------------------------------------------------
	public override UpdateResult FrameStepUpdate(float deltaGameTime, float deltaRealTime)
	{
		if (!m_doUpdate)
		{
			// After dismissal the behaviour stays alive but idle.
			return UpdateResult.KeepMe;
		}
		return base.FrameStepUpdate(deltaGameTime, deltaRealTime);
	}

	//--------------------------------------------------------------------------
	public override bool ShowPlayerGUI()
	{
		return false;
	}

	protected override bool HandleFingerDown()
	{
		return false;
	}

	protected override bool HandleFingerMove()
	{
		return false;
	}

	protected override bool HandleFingerUp()
	{
		return false;
	}

	private void OnShowUnlockedContinueButtonClicked(UIElement element, Vector2 position)
	{
		// Updates stop before the elements are destroyed and the callback runs.
		m_doUpdate = false;
		DestroyUIElements();
		m_externalOnSummaryDismissed(false, 0);
	}

	//--------------------------------------------------------------------------
	private void DestroyUIElements()
	{
		m_unlockedTitleNameLabel.Destroy();
		m_unlockedUnitNameLabel.Destroy();
		m_unlockedIconLabel.Destroy();
		m_unlockedDescriptionLabel.Destroy();
		m_unlockedContinueButton.Destroy();

		// References are dropped after destruction.
		m_unlockedTitleNameLabel = null;
		m_unlockedUnitNameLabel = null;
		m_unlockedIconLabel = null;
		m_unlockedDescriptionLabel = null;
		m_unlockedContinueButton = null;
	}

	/// <summary>
	/// Basic and elite versions of a unit share one icon.
	/// </summary>
	private static Texture UnitReinforcementIcon(UnitType unitType)
	{
		string iconName = null;
		switch (unitType)
		{
			case UnitType.ArcherMonk:
			case UnitType.EliteArcherMonk:
				iconName = "Reinforcement_Archermonk";
				break;
			case UnitType.Cannon:
			case UnitType.EliteCannon:
				iconName = "Reinforcement_Cannon";
				break;
			case UnitType.Cavalry:
			case UnitType.EliteCavalry:
				iconName = "Reinforcement_Cavalry";
				break;
			case UnitType.Matchlock:
			case UnitType.EliteMatchlock:
				iconName = "Reinforcement_Matchlock";
				break;
			case UnitType.MatchlockMonk:
			case UnitType.EliteMatchlockMonk:
				iconName = "Reinforcement_Matchlockmonk";
				break;
			case UnitType.Ninja:
			case UnitType.EliteNinja:
				iconName = "Reinforcement_Ninja";
				break;
			case UnitType.Yari:
			case UnitType.EliteYari:
				iconName = "Reinforcement_Yari";
				break;
			case UnitType.NaginataMonk:
			case UnitType.EliteNaginataMonk:
				iconName = "Reinforcement_Nagmonk";
				break;
			case UnitType.Heimin:
				iconName = "Reinforcement_Heimin";
				break;
			case UnitType.Warbanner:
				iconName = "Reinforcement_Warbanner";
				break;
			case UnitType.Wardrum:
				iconName = "Reinforcement_Wardrum";
				break;
			case UnitType.Barracks:
				iconName = "Reinforcement_Barracks";
				break;
			case UnitType.Blacksmith:
				iconName = "Reinforcement_Blacksmith";
				break;
			case UnitType.Dojo:
				iconName = "Reinforcement_Dojo";
				break;
			case UnitType.Monastery:
				iconName = "Reinforcement_Monastery";
				break;
			case UnitType.LumberCamp:
				iconName = "Reinforcement_Lumberyard";
				break;
			case UnitType.Shrine:
				iconName = "Reinforcement_Shrine";
				break;
		}

		return Level.LoadTexture("GUI/" + iconName);
	}

	/// <summary>
	/// Maps each listed power to its reward icon under GUI/.
	/// </summary>
	private static Texture PowerReinforcementIcon(PowerType powerType)
	{
		string iconName = null;
		switch (powerType)
		{
			case PowerType.RainOfSteel:
				iconName = "Reinforcement_Rainofsteel";
				break;
			case PowerType.Reinforce:
				iconName = "Reinforcement_Reinforce";
				break;
			case PowerType.SlayThemAll:
				iconName = "Reinforcement_SlayThemAll";
				break;
			case PowerType.Sustain:
				iconName = "Reinforcement_Sustain";
				break;
			case PowerType.Veterans:
				iconName = "Reinforcement_Veterans";
				break;
		}
		return Level.LoadTexture("GUI/" + iconName);
	}
}
