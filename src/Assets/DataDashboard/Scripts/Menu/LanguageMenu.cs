/*
 * Shows one flag button for each language that has a flag, lets the player pick one, and marks the
 * pick with a pulsing selector frame. Choosing a flag immediately sets the language manager's
 * language and saves it to the profile. LanguageForFlag and FlagForLanguage translate between the
 * two enums in both directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguageMenu : Menu
{
	private UIElement m_selectedFlag;

	/// <summary>
	/// Flag for the language active when the menu was built; it stays null when that language has
	/// no flag.
	/// </summary>
	private UIElement m_originalFlag;

	private readonly List<UIButton> m_flags = new List<UIButton>();

	private readonly UILabel m_highlight;

	private readonly UILabel m_titleLabel;

	public override bool Enabled
	{
		set
		{
			base.Enabled = value;
			foreach (UIButton flag in m_flags)
			{
				flag.Enabled = value;
			}
			m_highlight.Enabled = value;
			EnableBackButton(value);
		}
	}

	public bool LanguageChanged
	{
		get
		{
			return m_originalFlag != m_selectedFlag;
		}
	}

	private UIElement SelectedFlag
	{
		get
		{
			return m_selectedFlag;
		}
		set
		{
			m_selectedFlag = value;
			// The selector is 22 units larger than a flag, so the -11 offset centres it around the
			// flag.
			m_highlight.Position = value.Position + new Vector2(-11f, -11f);
		}
	}

	public LanguageMenu(MenuController menuController, Menu parentMenu)
		: base(menuController, parentMenu, LocalizedStringID.LangMenu)
	{
		UIManager uiManager = LevelBase.TheLevelBase.UIManager;
		int languageCount = Enum.GetValues(typeof(Language)).Length;
		// Each index is cast to a Language. Values mapped to no flag, None and International, get
		// no button.
		for (int i = 0; i < languageCount; i++)
		{
			ManagedTextureID flagTexture = FlagForLanguage((Language)i);
			if (flagTexture != 0)
			{
				UIButton flagButton = new UIButton(0f, 0f, 70f, flagTexture, true, uiManager);
				flagButton.Origin = OriginType.TopLeft;
				flagButton.Enabled = true;
				flagButton.ClickedSound = menuController.MenuTuningValues.LanguageMenuFlagButtonSound;
				flagButton.ClickedSoundVolume = menuController.MenuTuningValues.LanguageMenuFlagButtonSoundVolume;
				flagButton.OnClicked += OnFlagClicked;
				m_flags.Add(flagButton);
			}
		}
		int textureWidth = uiManager.GetTextureWidth(ManagedTextureID.flag_UK);
		int textureHeight = uiManager.GetTextureHeight(ManagedTextureID.flag_UK);
		m_highlight = new UILabel(0f, 0f, 71f, ManagedTextureID.menu_selector, true, uiManager);
		m_highlight.Origin = OriginType.TopLeft;
		m_highlight.Enabled = true;
		m_highlight.SetSize(textureWidth + 22, textureHeight + 22);
		// Spacing divides the width left after one flag per column among those columns.
		int columns = Mathf.CeilToInt((float)languageCount / 2f);
		int totalFlagWidth = textureWidth * columns;
		int freeWidth = uiManager.UIWidth - totalFlagWidth;
		int spacing = freeWidth / columns;
		// Flags fill rows of three. Each row's start X centres three flags in the first row and
		// two in the second, and the rows are centred below the 98-unit top band.
		float startY = (uiManager.UIHeight + 98 - (2f * m_flags[0].Height + 1f * (float)spacing)) * 0.5f;
		float[] rowStartX = new float[2]
		{
			(uiManager.UIWidth - (3f * m_flags[0].Width + 2f * (float)spacing)) * 0.5f,
			(uiManager.UIWidth - (2f * m_flags[0].Width + 1f * (float)spacing)) * 0.5f
		};
		int index = 0;
		foreach (UIButton flag in m_flags)
		{
			int row = index / 3;
			flag.Y = startY + (float)Mathf.RoundToInt(flag.Height + (float)spacing) * (float)row;
			flag.X = rowStartX[row] + (float)Mathf.RoundToInt(flag.Width + (float)spacing) * (float)(index % 3);
			index++;
		}
		ManagedTextureID currentFlagTexture = FlagForLanguage(LevelBase.TheLevelBase.LanguageManager.Language);
		foreach (UIButton flag in m_flags)
		{
			if (flag.BackgroundTextureID == currentFlagTexture)
			{
				SelectedFlag = (m_originalFlag = flag);
				break;
			}
		}
		// If the current language has no flag, the selector falls back to the first flag.
		// m_originalFlag then stays null, so LanguageChanged reads true.
		if (SelectedFlag == null)
		{
			SelectedFlag = m_flags[0];
		}
	}

	/// <summary>
	/// Escape is ignored here.
	/// </summary>
	public override void OnEscape()
	{
	}

	public override void Destroy()
	{
		foreach (UIButton flag in m_flags)
		{
			flag.Destroy();
		}
		m_highlight.Destroy();
		base.Destroy();
	}

	public override Menu Copy()
	{
		return new LanguageMenu(MenuController, Parent)
		{
			Enabled = false
		};
	}

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
		// The brightness sweeps between 1.0 and 0.15 and back once each real-time second, even
		// when game time is paused.
		float brightness = 0.15f + 1.7f * Mathf.Abs(Time.realtimeSinceStartup % 1f - 0.5f);
		m_highlight.Colour = new Color(brightness, brightness, brightness, 1f);
	}

	private void OnFlagClicked(UIElement element, Vector2 position)
	{
		SelectedFlag = element;
		LevelBase.TheLevelBase.LanguageManager.Language = LanguageForFlag(element.BackgroundTextureID);
		// The choice takes effect and is stored at once, not when the menu closes.
		ProfileManager.SetLanguage(LevelBase.TheLevelBase.LanguageManager.Language);
	}

	private static Language LanguageForFlag(ManagedTextureID flagTexture)
	{
		switch (flagTexture)
		{
		case ManagedTextureID.None:
			return Language.None;
		case ManagedTextureID.flag_UK:
			return Language.English;
		case ManagedTextureID.flag_france:
			return Language.French;
		case ManagedTextureID.flag_germany:
			return Language.German;
		case ManagedTextureID.flag_italy:
			return Language.Italian;
		case ManagedTextureID.flag_spain:
			return Language.Spanish;
		default:
			// Only the five flag textures and None map back to a language.
			throw new ArgumentOutOfRangeException("flagTexture");
		}
	}

	private static ManagedTextureID FlagForLanguage(Language language)
	{
		switch (language)
		{
		case Language.None:
		case Language.International:
			return ManagedTextureID.None;
		case Language.English:
			return ManagedTextureID.flag_UK;
		case Language.French:
			return ManagedTextureID.flag_france;
		case Language.German:
			return ManagedTextureID.flag_germany;
		case Language.Italian:
			return ManagedTextureID.flag_italy;
		case Language.Spanish:
			return ManagedTextureID.flag_spain;
		default:
			throw new ArgumentOutOfRangeException("language");
		}
	}
}
