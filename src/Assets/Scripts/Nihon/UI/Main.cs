using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Main : LevelBase {
  public static System.Type FirstMenuToOpen = typeof(MainMenu);

  public static bool ShowLegalScreen;
  public const string JapanMapLevelName = "japan_map";
  public const string MainMenuLevelName = "title_menu";
  public const string KindleFirstTimeSetupLevelName = "kindle_first_time_setup";
  public const string FinalLevelName = "Chap3_80_GP";
  public const string CreditsLevelName = "Credits";

  private int m_frameIndex = 0;
  private MenuTuningValues m_menuTuningValues;
  private MenuController m_menuController;
  private UILabel m_backgroundLabel;
  private Menu m_currentMenu;
  private MultiplayerMenu m_multiplayerMenu;
  private FoliageAnimator[] m_foliageAnimators;
  private readonly List<string> m_mainLevelList = new List<string>();
  private readonly List<string> m_sideLevelList = new List<string>();
  private readonly List<string> m_multiplayerLevelList = new List<string>();

  private static readonly string[] ms_tutorialLevelNames = new string[]{"Chap1_10_GP", "Chap1_11_GP", "Chap1_12_GP", "Chap1_13_GP", "Chap1_20_GP"};
  private static readonly string[] ms_skirmishLevelNames = new string[]{"Sk_01_Village", "Sk_02_Snow", "Sk_03_Mountain", "Sk_04_River", "Sk_05_Forest", "Sk_06_Seaside"};

  public static string[] TutorialLevelNames { get { return ms_tutorialLevelNames; } }
  public static string[] SkirmishLevelNames { get { return ms_skirmishLevelNames; } }

  public static bool IsTutorialLevelName(string levelName)
  {
    foreach (string levelToTest in TutorialLevelNames)
    {
      if (levelName == levelToTest)
        return true;
    }

    return false;
  }

  protected override void Awake() {
    try
    {
    base.Awake ();
    InGamePurchasingInterface.RequestProducts();
  }
    catch (Exception ex)
    {
      SaveException(ex);
      throw;
    }
  }

  protected override void Start () {
    try
    {
    base.Start ();

    GameObject menuTuningValuesGameObject = (GameObject) Resources.Load("MenuTuningValues", typeof(GameObject));
    m_menuTuningValues = menuTuningValuesGameObject.GetComponent<MenuTuningValues>();

    float ratio = (float)Screen.width / (float) Screen.height;
    if ( ratio > 1.5f)
    	Camera.fieldOfView = 1.5f / ratio * Camera.fieldOfView;
	
	MasterVolume = 1.0f;

    // After a multiplayer game ends, the save game is loaded and Main.Start() is called, so if we
    // don't destroy the multiplayer game info here, the multiplayer game info is left around when
    // we go back to the main menu.
    Level.MultiplayerGameInfo = null;

    ReadLevelsFile();

    m_menuController = new MenuController(this, this.UIManager, this.LanguageManager, m_menuTuningValues, m_mainLevelList, m_sideLevelList, m_multiplayerLevelList, new MenuController.OnOpenMenu(OpenChildMenu), new MenuController.OnCloseMenu(OnCloseChildMenu), new MenuController.OnLoadLevel(OnLoadLevel));  

    if (ShowLegalScreen)
    {
      CreateLegalScreenPresentation (m_menuTuningValues.LegalScreen);
      ShowLegalScreen = false;
    }

    CreateLevelNamePresentation(null, false);
    }
    catch (Exception ex)
    {
      SaveException(ex);
      throw;
    }
  }
  
  protected override void Update() {
    try
    {
    base.Update ();

    if (m_frameIndex == 10) 
    {
      DestroyLegalScreenPresentation ();
      DestroyLevelNamePresentation();
      CreateMenus ();
    }
        
    UpdateFoliage ();
    UpdateWavePanItems ();

    if (m_currentMenu != null)
      m_currentMenu.Update (Time.deltaTime);
    
    if (m_ambientAudioSource != null)
      m_ambientAudioSource.volume = AmbientVolume;
    
    #if !UNITY_XBOX360
    if (Application.platform != RuntimePlatform.IPhonePlayer && Input.GetKeyDown(KeyCode.Escape) && m_currentMenu != null)
      m_currentMenu.OnEscape();
    #endif

    m_frameIndex++;
  }
    catch (Exception ex)
    {
      SaveException(ex);
      throw;
    }
  
  }

  private void CreateMenus()
  {
    // Create a basic label that we'll transition to, to give the illusion we're going from loading screen -> menu
    m_backgroundLabel = new UILabel(0.0f, 0.0f, 89.0f, UIManager.UIWidth, UIManager.UIHeight, UIManager){ Enabled = true};
    m_backgroundLabel.SetSize(UIManager.UIWidth, UIManager.UIHeight);
    m_backgroundLabel.TextRect = new Rect(0.0f, 0.0f, m_backgroundLabel.Width, m_backgroundLabel.Height);
    
    if (!ProfileManager.HasProfiles)
    {
      MainMenu mainMenu = OpenMainMenu(false);
      OpenChildMenu(new CreateProfileMenu(m_menuController, mainMenu), false);
      OpenChildMenu(new LanguageMenu(m_menuController, m_currentMenu), true);
    }
    else
    {
      MainMenu mainMenu = OpenMainMenu(true);

      if (FirstMenuToOpen == typeof(MultiplayerMenu))
      {
        // Bypass animtion of title menu
        mainMenu.ScrollDelay = 0.0f;
        FirstMenuToOpen = typeof(MainMenu);
        OpenChildMenu(new MultiplayerMenu (m_menuController, mainMenu, m_multiplayerLevelList), true);
      }
      else if (FirstMenuToOpen == typeof(SkirmishMenu))
      {
        // Bypass animtion of title menu
        mainMenu.ScrollDelay = 0.0f;
        FirstMenuToOpen = typeof(MainMenu);
        OpenChildMenu(new SkirmishMenu (m_menuController, mainMenu), true);
      }
      else if (FirstMenuToOpen == typeof(OptionsMenu))
      {
        // Bypass animtion of title menu
        mainMenu.ScrollDelay = 0.0f;
        FirstMenuToOpen = typeof(MainMenu);
        OpenChildMenu(new OptionsMenu(m_menuController, mainMenu, true), true);
      }
    }

    InitialiseFoliageAnimation();
  }

  protected override void LoadState(TextReader reader) {
  }

  private void InitialiseFoliageAnimation()
  {
    if (m_foliageAnimators == null)
    {
      float time = Time.realtimeSinceStartup;
    
      GameObject[] trees = GameObject.FindGameObjectsWithTag("Tree");
      GameObject[] reeds = GameObject.FindGameObjectsWithTag("LakeClutter");
      
      int count = trees.Length + reeds.Length;
      
      m_foliageAnimators = new FoliageAnimator[count];
      
      int i;
      for (i = 0; i < trees.Length; i++)
        m_foliageAnimators[i] = new TreeFoliageAnimator(trees[i], time);
      
      for (; i < count; i++)
        m_foliageAnimators[i] = new ReedFoliageAnimator(reeds[i-trees.Length], time);
    }
  }
  
  private abstract class FoliageAnimator
  {
    private bool m_bounceBack;
    protected float m_startTime;
    protected float m_animTime;
    protected Vector3 m_previousRotations;
    protected Vector3 m_targetRotations;
    protected readonly Vector3 m_originalRotations;
    protected readonly GameObject m_gameObject;

    protected FoliageAnimator(GameObject gameObject)
    {
      m_gameObject = gameObject;
      m_originalRotations = m_gameObject.transform.rotation.eulerAngles;
    }
    
    protected void NewStage(float time, float xRange, float yRange, float zRange)
    {
      m_bounceBack = !m_bounceBack;

      // Trickery for the trees. The trees are comprised of a canopy plus the trunk.
      // The following code just restricts the animation of the trunk much more than the canopy since it looks unnatural
      if (m_gameObject.name.ToLower().Contains("trunk"))
      {
        xRange *= 0.1f;
        yRange *= 0.1f;
        zRange *= 0.1f;
      }
    
      m_startTime = time;
      m_animTime = VisualRandom (2.0f, 4.0f);
      m_previousRotations = m_gameObject.transform.rotation.eulerAngles;
      
      if (!m_bounceBack)
      {
        m_targetRotations = m_originalRotations - (m_targetRotations - m_originalRotations);
      }
      else
      {
        m_targetRotations.x = m_originalRotations.x + VisualRandom(-xRange * 0.5f, xRange * 0.5f);
        m_targetRotations.y = m_originalRotations.y + VisualRandom(-yRange * 0.5f, yRange * 0.5f);
        m_targetRotations.z = m_originalRotations.z + VisualRandom(-zRange * 0.5f, zRange * 0.5f);
      }
    }
    
    public abstract void Update(float time);
    
    protected static Vector3 LerpVia(Vector3 source, Vector3 via, Vector3 target, float progress)
    {
      Vector3 result = Vector3.Lerp(source, via, Mathf.Sin(Mathf.PI * progress));
      result = Vector3.Lerp(result, target, progress);
      
      return result;
    }
  }
  
  private class TreeFoliageAnimator : FoliageAnimator
  {
    private const float RotationRangeX = 0.0f;
    private const float RotationRangeY = 1.0f;
    private const float RotationRangeZ = 16.0f;
    
    public TreeFoliageAnimator(GameObject gameObject, float time) : base(gameObject)
    {
      NewStage (time, RotationRangeX, RotationRangeY, RotationRangeZ);
    }
    
    public override void Update(float time)
    {
      float animProgress = Mathf.Min(1.0f, (time - m_startTime) / m_animTime);
      float interpolant = (Mathf.Sin(1.5f * Mathf.PI + Mathf.PI * animProgress) + 1.0f) * 0.5f;

      m_gameObject.transform.rotation = Quaternion.Euler(LerpVia(m_previousRotations, m_originalRotations, m_targetRotations, interpolant));

      if (animProgress == 1.0f)
        NewStage(time, RotationRangeX, RotationRangeY, RotationRangeZ);
    }
  }
  
  private class ReedFoliageAnimator : FoliageAnimator
  {
    private const float RotationRangeX = 1.0f;
    private const float RotationRangeY = 2.0f;
    private const float RotationRangeZ = 4.0f;
    
    public ReedFoliageAnimator(GameObject gameObject, float time) : base(gameObject)
    {
      NewStage (time, RotationRangeX, RotationRangeY, RotationRangeZ);
    }
    
    public override void Update(float time)
    {
      float animProgress = Mathf.Min(1.0f, (time - m_startTime) / m_animTime);
      float interpolant = (Mathf.Sin(1.5f * Mathf.PI + Mathf.PI * animProgress) + 1.0f) * 0.5f;
      
      m_gameObject.transform.rotation = Quaternion.Euler(LerpVia(m_previousRotations, m_originalRotations, m_targetRotations, interpolant));

      if (animProgress == 1.0f)
        NewStage(time, RotationRangeX, RotationRangeY, RotationRangeZ);
    }
  }
  
  private void UpdateFoliage()
  {
    if (m_foliageAnimators != null)
    {
      foreach (FoliageAnimator animator in m_foliageAnimators)
        animator.Update (TimePassed);
    }
  }

  protected override void OnGUI () {
    try
    {
    base.OnGUI ();
    
    if (m_currentMenu != null)
      m_currentMenu.OnGUI();

    if (m_showSoftwareCursor)
      DrawSoftwareCursor();
  }
    catch (Exception ex)
    {
      SaveException(ex);
      throw;
    }
  }

  private MainMenu OpenMainMenu(bool enabled)
  {
    MainMenu mainMenu = new MainMenu(m_menuController,
                                     m_menuTuningValues.ScrollStartY,
                                         m_menuTuningValues.ScrollEndY,
                                         m_menuTuningValues.ScrollTime,
                                         m_menuTuningValues.ScrollDelay,
                                         m_menuTuningValues.FadeStartTime,
                                         m_menuTuningValues.FadeEndTime,
                                         true);
    OpenChildMenu(mainMenu, enabled);
    return mainMenu;
  }

  private void OpenChildMenu(Menu menu, bool startEnabled)
  {
    if (m_currentMenu != null)
    {
      m_currentMenu.Enabled = false;
    }

    m_currentMenu = menu;
    m_currentMenu.Enabled = startEnabled;
    m_currentMenu.Update(0.0f);
  }

  private void OnCloseChildMenu(Menu parentMenu)
  {
    ReconstructMenusForAnotherLanguage(ref parentMenu);

    m_currentMenu.Destroy();

    m_currentMenu = parentMenu;

    m_currentMenu.Enabled = true;
  }

  private void ReconstructMenusForAnotherLanguage(ref Menu parentMenu)
  {
    // If language changed, destroy and re-create all menus across the stack.
    // We don't just re-call Update(), because the result would be that text was sometimes the wrong way round.
    if (m_languageChanged)
    {
      if (m_currentMenu != null)
      {
        Menu mChildMenu = m_currentMenu;
        mChildMenu.Parent = parentMenu;

        while (mChildMenu.Parent != null)
        {
          Menu newMenu = mChildMenu.Parent.Copy();
          
          if (mChildMenu.Parent == parentMenu)
            parentMenu = newMenu;

          mChildMenu.Parent.Destroy();
          mChildMenu.Parent = newMenu;
          mChildMenu = newMenu;
        }

        m_languageChanged = false;
      }
    }

  }

  private void OnLoadLevel(string levelToLoad)
  {
    bool showSavingScreen = (FirstMenuToOpen == typeof(OptionsMenu));

    if (showSavingScreen)
    {
      GameObject camera = GameObject.Find("Main Camera");
      if (camera != null)
      {
        camera.camera.enabled = false;
      }
    }

    CreateLevelNamePresentation(LocalizedLevelName(LanguageManager, levelToLoad), true, showSavingScreen);
    
    if (m_currentMenu != null)
    {
      m_currentMenu.Destroy();
      m_currentMenu = null;
    }
    
    LoadLevel(levelToLoad, true);
  }

  private void ReadLevelsFile()
  {

    TextAsset levelsTextAssetFile = GameTuningValues.LevelsList;
    if (levelsTextAssetFile != null)
    {

      StringReader reader = new StringReader(levelsTextAssetFile.text);
      while (true)
      {
        string level = reader.ReadLine();
        if (string.IsNullOrEmpty(level))
          break;
        
        if (level.Contains("Chap") && level.Contains("_GP"))
        {
          m_mainLevelList.Add(level);
        }
        else if (level.Contains("_SD") || level.Contains("Okinawa"))
        {
          m_sideLevelList.Add(level);
        }
        else if (level.Contains("multi"))
        {
          m_multiplayerLevelList.Add(level);
        }
      }
    }
    
  }
}
