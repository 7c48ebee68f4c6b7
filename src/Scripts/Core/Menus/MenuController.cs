/*
 * Gives menus shared access to the game's managers, its tuning values and three lists of level
 * names, and sends open, close and level-load requests to callbacks chosen by whoever builds it.
 * It holds no menu state of its own. Each public method passes its argument straight to the
 * matching delegate, so the caller that supplies the delegates decides what opening, closing or
 * loading does.
 */
using System.Collections.Generic;

public class MenuController
{
	public delegate void OnCloseMenu(Menu menu);

	public delegate void OnLoadLevel(string level);

	public delegate void OnOpenMenu(Menu menu, bool enabled);

	private readonly OnCloseMenu m_onCloseMenu;

	private readonly OnOpenMenu m_onOpenMenu;

	private readonly OnLoadLevel m_onLoadLevel;

	public Main Main { get; private set; }

	public UIManager UIManager { get; private set; }

	public LanguageManager LanguageManager { get; private set; }

	public MenuTuningValues MenuTuningValues { get; private set; }

	public List<string> MainLevelList { get; private set; }

	public List<string> SideLevelList { get; private set; }

	public List<string> MultiplayerLevelList { get; private set; }

	public MenuController(Main main, UIManager uiManager, LanguageManager languageManager, MenuTuningValues menuTuningValues, List<string> mainLevelList, List<string> sideLevelList, List<string> multiplayerLevelList, OnOpenMenu onOpenMenu, OnCloseMenu onCloseMenu, OnLoadLevel onLoadLevel)
	{
		Main = main;
		UIManager = uiManager;
		LanguageManager = languageManager;
		MenuTuningValues = menuTuningValues;
		m_onCloseMenu = onCloseMenu;
		m_onOpenMenu = onOpenMenu;
		m_onLoadLevel = onLoadLevel;
		MainLevelList = mainLevelList;
		SideLevelList = sideLevelList;
		MultiplayerLevelList = multiplayerLevelList;
	}

	public void OpenChildMenu(Menu menu)
	{
		// The second argument is always true here, so any other value of that flag must come from
		// code that calls the delegate directly.
		m_onOpenMenu(menu, true);
	}

	public void CloseMenu(Menu menu)
	{
		m_onCloseMenu(menu);
	}

	public void LoadLevel(string level)
	{
		m_onLoadLevel(level);
	}
}
