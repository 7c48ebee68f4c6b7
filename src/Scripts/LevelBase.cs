/*
 * Serves as the per-scene base component of a Unity game. Awake and Start build the shared
 * services: tuning data, input collector, UI manager, language manager, upgrade catalogs, cameras
 * and audio. Update and OnGUI then drive these services every frame. Much of the state is static
 * and outlives one scene, including run mode, quality level, the persistent mandatory-data object,
 * both upgrade catalogs and the pending-load countdown. LoadLevel records a target scene, may
 * divert it to a letter screen, and UpdateLevelLoading performs the load frames later. A static
 * level table answers lookups by file name, and a small text format saves and restores camera and
 * game-flow state.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


/// <summary>
/// The virtual Awake, Start, Update and OnGUI create or drive the objects nearly every other member
/// dereferences. An override that skips the base call leaves UIManager, the input collector,
/// LanguageManager and the upgrade catalogs unset.
/// </summary>
public class LevelBase : MonoBehaviour
{
    /// <summary>
    /// Every Awake overwrites this, so it points at the instance whose Awake ran most recently.
    /// </summary>
    public static LevelBase TheLevelBase;

    /// <summary>
    /// Static, so both persist across scene loads; Awake assigns them before the shadow, letterbox,
    /// UI scale and high-spec checks below read them.
    /// </summary>
    public static QualityLevel QualityLevel;
    public static RunMode RunMode;
    /// <summary>
    /// Created once by CreateUnityMessageListener. Update fetches its UnityMessageInterface
    /// component every frame, so Update depends on Start having run CreateUnityMessageListener
    /// first.
    /// </summary>
    public static GameObject UnityMessageInterfaceGameObject;

    /// <summary>
    /// When true, every volume property below multiplies by zero. Awake resets it to false.
    /// </summary>
    public bool DevelopMuteAllSounds;

    public UITuningValues UITuningValues { get; private set; }
    public GameTuningValues GameTuningValues { get; private set; }
    public UIManager UIManager { get; private set; }
    public LanguageManager LanguageManager { get; private set; }
    /// <summary>
    /// Built by CreateUpgradesCatalog from the same export as WorkingCatalog, but as a separate
    /// object. UnitUpgradeRemove writes only through WorkingCatalog, so that method never changes
    /// this one.
    /// </summary>
    public static UpgradesCatalog UpgradesCatalog { get; private set; }
    // Cameras
    public Camera Camera { get; private set; }
    /// <summary>
    /// Awake finds this camera by the name UI Camera. Its orthographic size is kept at half the
    /// main camera's pixel height, so one vertical world unit equals one screen pixel.
    /// </summary>
    public Camera UICamera { get; private set; }

    /// <summary>
    /// In letterbox mode CreateBorders sets this to the PC border texture height. Otherwise
    /// CreateBorders reads it and divides by m_uiScale, so it must already hold the wanted pixel
    /// height before that call.
    /// </summary>
    public int BorderHeight { get; protected set; }
    /// <summary>
    /// Static flag written only by Pause. While it is set, UpdateGameFlowController feeds the game
    /// flow real time instead of game time.
    /// </summary>
    public static bool Paused { get; protected set; }

    /// <summary>
    /// Common gain in every volume property, which makes tuning values quarters of the final level.
    /// A tuning value of 0.25 with a profile factor of 1 gives 4 × 1 × 0.25 = 1.0.
    /// </summary>
    protected const float AudioVolumeMultiplier = 4;

    /// <summary>
    /// Byte count chosen in Awake: 5 MB by default, raised to 20 MB by the desktop or XBLA quality
    /// settings.
    /// </summary>
    protected static int ms_audioMemoryBufferSize;
    protected RuntimePlatform m_runtimePlatform;

    protected GameFlowController m_gameFlowController;

    protected float m_timeMultiplier = 1;      // The rate at which the game clock is running (handy for slow-motion, etc.)
    /// <summary>
    /// Holds the timestamp from the previous GetFrameTime call. Because it starts at 0, the first
    /// call returns the whole time since startup.
    /// </summary>
    protected float m_previousRealtimeSinceStartup;
    protected float m_gameTime;
    /// <summary>
    /// Set once at the end of Awake by GetUIScale. It then feeds the UIManager, the UI skins, the
    /// UI rectangle and the border sizing. Update does not recompute it when the screen size
    /// changes.
    /// </summary>
    protected float m_uiScale;

    /// <summary>
    /// This class only ever assigns null here; CreateLevelNamePresentation drops it when a level is
    /// exited. Every use checks for null except LoadState, which needs a controller whenever a save
    /// holds a cameracontroller section.
    /// </summary>
    protected CameraController m_cameraController;

    /// <summary>
    /// Clip and volume pairs passed to the game flow controller in Start and to PlayUISound.
    /// PlayUISound ignores a null clip, so an unset pair plays nothing.
    /// </summary>
    protected AudioClip m_skipGameFlowTextButtonSound;
    protected float m_skipGameFlowTextButtonSoundVolume;
    protected AudioClip m_skipRestOfCutsceneButtonSound;
    protected float m_skipRestOfCutsceneButtonSoundVolume;
    protected AudioClip m_showAchievementSound;
    protected float m_showAchievementSoundVolume;

    protected UILabel m_mouseCursorLabel;

    /// <summary>
    /// RunningOniPad1 compares against this value. Awake sets it to Unknown.
    /// </summary>
    protected string m_iPhoneGeneration;

    public Shader SpriteDarkenedShader { get { return UITuningValues.DarkenedSpriteShader; } }
    public Shader SpriteProgressShader { get { return UITuningValues.ProgressSpriteShader; } }

    /// <summary>
    /// Clearing this before Start stops Start from calling Initialize on the music player. The
    /// player is still found and stepped every frame either way.
    /// </summary>
    protected bool m_baseInitializesMusicPlayer = true;
    protected MusicPlayer m_musicPlayer;
    protected AudioSource m_ambientAudioSource;
    /// <summary>
    /// The AmbientPlayer source's inspector volume, captured in Start before the source is zeroed.
    /// AmbientVolume always scales from this captured value, so repeated volume changes never
    /// compound.
    /// </summary>
    protected float m_ambientAudioSourceOriginalVolume;

    /// <summary>
    /// Created in Awake according to platform. UIManager, the loading overlay's input handler,
    /// DrawSoftwareCursor and Update all use it.
    /// </summary>
    protected InputCollector m_inputCollector;

    /// <summary>
    /// Copies of input events gathered by OnGUI between frames. Update hands them to the input
    /// collector and then empties the list. Start clears it so events from before the scene began
    /// are never delivered.
    /// </summary>
    readonly List<Event> m_bufferedEvents = new List<Event>();

    protected SoundTuningValuesVolumes m_soundTuningValuesVolumes;

    /// <summary>
    /// Both factors default to 1 and are replaced by ProfileActivated. The effects factor scales
    /// UI, ambient, voice-over and spot sounds; the non-effects factor scales only music.
    /// </summary>
    protected float m_effectsVolume = 1;
    private float m_nonEffectsVolume = 1;

    /// <summary>
    /// Set by OnLanguageChanged; this class never clears it.
    /// </summary>
    protected bool m_languageChanged;
    /// <summary>
    /// Parallel arrays sized in Awake from the UIAudioPlayer's AudioSource components. Entry i of
    /// the play times is the RealTime at which source i last started, and PlayUISound uses it to
    /// choose which source to reuse.
    /// </summary>
    private AudioSource[] m_uiAudioSources;
    private float[] m_uiAudioSourcesPlayTimes;

    /// <summary>
    /// Index into LoadLevel's rotation of title scenes. Because it is static, the rotation
    /// continues across scene loads.
    /// </summary>
    private static int ms_menuSceneIndex;

    /// <summary>
    /// These labels are created together by CreateLevelNamePresentation and torn down by
    /// DestroyLevelNamePresentation. The name label serves as the marker that the set exists.
    /// </summary>
    private UILabel m_initialLevelNameLabel;
    private UILabel m_initialLevelLogoLabel;
    private UILabel m_initialLevelLoadingLabel;
    private UILabel m_initialLevelHighResolutionBackground;

    /// <summary>
    /// Screen state captured in Awake. Update compares the width and height each frame to detect
    /// resizing. CheckUnallowedFullscreenChange restores all three values when the fullscreen flag
    /// changes without permission.
    /// </summary>
    private int m_screenWidth;
    private int m_screenHeight;
    private bool m_fullScreen;
    /// <summary>
    /// Set by SetScreenResolution and never cleared in this class. After the first explicit
    /// resolution change, the fullscreen guard stops reverting changes.
    /// </summary>
    protected bool m_allowFullScreenChanges;

    /// <summary>
    /// Parallel arrays filled in Start from objects tagged SpotSource. The saved original volumes
    /// let SetSpotSourceVolumes recompute each volume from its base every frame instead of
    /// compounding multiplications.
    /// </summary>
    private GameObject[] m_spotSources;
    private float[] m_spotSourceOriginalVolumes;

    /// <summary>
    /// Objects tagged WavePan and WaveOscilate, found once in Start. UpdateWavePanItems animates
    /// their material offsets and skips an array that is still null.
    /// </summary>
    private GameObject[] m_wavePanItems;
    private GameObject[] m_waveOscilateItems;

    /// <summary>
    /// Created by CreateLegalScreenPresentation; DestroyLegalScreenPresentation nulls it again.
    /// </summary>
    private UILabel m_legalScreen;

    /// <summary>
    /// PlayUISound stores this value as the start time of each UI sound. This class never assigns
    /// it.
    /// </summary>
    protected float RealTime { get; set; }

    /// <summary>
    /// Copied from Time.deltaTime at the start of each Update, so every consumer in that frame,
    /// including UpdateWavePanItems and the music player, sees the same step.
    /// </summary>
    protected float m_deltaTime;

    /// <summary>
    /// Example: a non-effects factor of 0.5 and a tuning music volume of 0.25 give 4 × 0.5 × 0.25 =
    /// 0.5. DevelopMuteAllSounds forces the result to 0.
    /// </summary>
    public float MusicVolume
    {
        get
        {
            return AudioVolumeMultiplier * m_nonEffectsVolume * m_soundTuningValuesVolumes.MusicVolume * (DevelopMuteAllSounds ? 0 : 1);
        }
    }

    /// <summary>
    /// PlayUISound multiplies this by each clip's own volume. With an effects factor of 1, a tuning
    /// UI volume of 0.2 and a clip volume of 0.5, the sound plays at 4 × 1 × 0.2 × 0.5 = 0.4.
    /// </summary>
    private float UIVolume
    {
        get
        {
            return AudioVolumeMultiplier * m_effectsVolume * m_soundTuningValuesVolumes.UIVolume * (DevelopMuteAllSounds ? 0 : 1);
        }
    }

    /// <summary>
    /// Unlike the other volumes, this one also includes the ambient source's captured inspector
    /// volume. A source authored at 0.5, with effects 1 and tuning 0.25, ends at 4 × 1 × 0.5 × 0.25
    /// = 0.5.
    /// </summary>
    protected float AmbientVolume
    {
        get
        {
            return AudioVolumeMultiplier * m_effectsVolume * m_ambientAudioSourceOriginalVolume * m_soundTuningValuesVolumes.AmbientVolume * (DevelopMuteAllSounds ? 0 : 1);
        }
    }

    protected float VoiceOverVolume
    {
        get
        {
            return AudioVolumeMultiplier * m_effectsVolume * m_soundTuningValuesVolumes.VoiceOverVolume * (DevelopMuteAllSounds ? 0 : 1);
        }
    }

    /// <summary>
    /// SetSpotSourceVolumes applies this every frame on top of each spot source's own original
    /// volume.
    /// </summary>
    private float SpotSourceVolume
    {
        get
        {
            return AudioVolumeMultiplier * m_effectsVolume * m_soundTuningValuesVolumes.SpotSourceVolume * (DevelopMuteAllSounds ? 0 : 1);
        }
    }

    /// <summary>
    /// Awake seeds this from an unseeded System.Random, so cosmetic randomness differs between
    /// runs. VisualRandom needs some Awake to have run first.
    /// </summary>
    private static RandomGenerator ms_visualRandom;
    /// <summary>
    /// LoadLevel sets this countdown to 10 and UpdateLevelLoading decrements it every frame. The
    /// scene load fires on the frame the count reaches 0.
    /// </summary>
    private static int ms_loadLevelFrameDelay;

    /// <summary>
    /// Static, so an achievement popup survives a scene change. Update advances it and OnGUI draws
    /// it until its Update reports it is finished.
    /// </summary>
    protected static AchievementsDisplay ms_achievementDisplay;

    /// <summary>
    /// Write-only pass-throughs to the camera controller. A value assigned while no controller
    /// exists is dropped, not stored for later.
    /// </summary>
    public bool CanScrollLeft
    {
        set { if (m_cameraController != null) m_cameraController.LeftScrollAllowed = value; }
    }

    public bool CanScrollRight
    {
        set { if (m_cameraController != null) m_cameraController.RightScrollAllowed = value; }
    }

    /// <summary>
    /// The path is relative to the working directory on non-handheld platforms and under
    /// Application.persistentDataPath on iPhone and Android, as with GameStateFileName.
    /// </summary>
    protected string InputRecordingFileName
    {
        get
        {
            string fileName = "InputRecording.txt";
            if (RunningOnHandHeldDevice)
                fileName = Application.persistentDataPath + "/" + fileName;
            return fileName;
        }
    }

    public void RecordApplicationMessage(string message)
    {
    }

    /// <summary>
    /// Writes go straight to AudioListener.volume, which scales all audio heard. The backing field
    /// only echoes the last value set through this property.
    /// </summary>
    protected float MasterVolume
    {
        get { return m_masterVolume; }
        set
        {
            m_masterVolume = value;
            AudioListener.volume = value;
        }
    }
    private float m_masterVolume;

    /// <summary>
    /// Write-only wrapper over Screen.showCursor. The loading overlay hides the cursor in Steam
    /// mode and restores it afterwards.
    /// </summary>
    protected bool ShowHardwareCursor
    {
        set
        {
            Screen.showCursor = value;
        }
    }

    /// <summary>
    /// Only stores the flag; DrawSoftwareCursor does not consult it.
    /// </summary>
    protected bool ShowSoftwareCursor
    {
        set { m_showSoftwareCursor = value; }
    }
    protected bool m_showSoftwareCursor;

    /// <summary>
    /// Treats the UI audio sources as a fixed pool. If all sources are busy, the one with the
    /// smallest recorded start time is cut off. Example: three busy sources started at 4.0, 2.5 and
    /// 3.1 means index 1 is reused. The pool must hold at least one source, because element 0 is
    /// read before the loop. A null clip changes nothing.
    /// </summary>
    public void PlayUISound(AudioClip clip, float clipVolume)
    {
        if (clip != null)
        {
            // Select the oldest AudioSource that is not currently playing
            int index = 0;
            float oldestPlayTime = m_uiAudioSourcesPlayTimes[0];
            for (int i = 0; i < m_uiAudioSources.Length; ++i)
            {
                AudioSource audioSource = m_uiAudioSources[i];
                // The first idle source found stops the search at once, even if an earlier busy
                // source is older, because an idle source needs no interruption.
                if (!audioSource.isPlaying)
                {
                    index = i;
                    break;
                }
                else
                {
                    float audioSourcePlayTime = m_uiAudioSourcesPlayTimes[i];
                    if (audioSourcePlayTime < oldestPlayTime)
                    {
                        index = i;
                        oldestPlayTime = audioSourcePlayTime;
                    }
                }
            }

            // Start to play the sound
            m_uiAudioSourcesPlayTimes[index] = RealTime;
            AudioSource uiAudioSource = m_uiAudioSources[index];
            // The volume is recomputed on every play, so a new effects factor applies from the
            // next UI sound onward.
            uiAudioSource.volume = UIVolume * clipVolume;
            uiAudioSource.clip = clip;
            uiAudioSource.Play();
        }
    }

    public virtual void PlayButtonProgressCompleteSound(UIButton button) { }

    /// <summary>
    /// Each listed Difficulty is mapped to the skirmish difficulty string chosen in the switch. Any
    /// other value, such as Difficulty.None, looks up LocalizedStringID.None.
    /// </summary>
    public static string GetDifficultyString(Difficulty diff, LanguageManager languageManager)
    {
        LocalizedStringID localisationKey = LocalizedStringID.None;
        switch (diff)
        {
            case Difficulty.Normal: localisationKey = LocalizedStringID.SkirmishDifficulty_Easy; break;
            case Difficulty.Hard: localisationKey = LocalizedStringID.SkirmishDifficulty_Normal; break;
            case Difficulty.Shogun: localisationKey = LocalizedStringID.SkirmishDifficulty_Hard; break;
        }
        return languageManager.GetLocalizedString(localisationKey);        
    }

    public LevelBase()
    {
    }

    public static System.Collections.Generic.IEnumerable<LevelDescription> LevelDescriptions { get { return ms_levelDescriptions; } }

    /// <summary>
    /// A linear scan with exact, case-sensitive comparison that returns the first match or null.
    /// Title variants such as title_menu_night have no entry, so they return null.
    /// </summary>
    public static LevelDescription LevelDescriptionForLevel(string fileName)
    {
        foreach (LevelDescription levelDescription in LevelDescriptions)
        {
            if (levelDescription.FileName == fileName)
                return levelDescription;
        }
        return null;
    }

    public bool RunningOniPad1
    {
        // Awake sets the generation string to Unknown, so this stays false unless the field is
        // assigned a different value afterwards.
        get { return m_runtimePlatform == RuntimePlatform.IPhonePlayer && m_iPhoneGeneration == "iPad1Gen"; }
    }

    public bool RunningOnHandHeldDevice
    {
        get { return m_runtimePlatform == RuntimePlatform.IPhonePlayer || m_runtimePlatform == RuntimePlatform.Android; }
    }

    public bool RunningOnXBLA
    {
        get { return m_runtimePlatform == RuntimePlatform.XBOX360; }
    }

    /// <summary>
    /// Every platform that is neither iPhone, Android nor XBOX360 counts as PC or Mac here, editor
    /// platforms included.
    /// </summary>
    public bool RunningOnPCMac
    {
        get { return RunningOnHandHeldDevice == false && RunningOnXBLA == false; }
    }

    /// <summary>
    /// Blob shadows and realtime shadows split by run mode. Mobile gets blob shadows only when
    /// QualityLevel's enum value is above 0. Every other run mode gets realtime shadows instead.
    /// </summary>
    public static bool BlobShadows
    {
        get
        {
            return (RunMode == RunMode.Mobile && QualityLevel > 0);
        }
    }

    public static bool RealtimeShadows
    {
        get { return RunMode != RunMode.Mobile; }
    }

    public static bool LetterBoxMode
    {
        // Example: Steam at 1280x720 letterboxes, Steam at 1024x600 does not, XBLA always does,
        // and Mobile never does.
        get { return RunMode == RunMode.XBLA || (RunMode == RunMode.Steam && Screen.height >= 720); }
    }

    /// <summary>
    /// Outside letterbox mode this is always 3:2. In letterbox mode a screen narrower than 3:2 gets
    /// 2:1 and any other gets 2.6:1. For example, 1920x1080 (about 1.78) yields 2.6, and 1280x1024
    /// (1.25) yields 2.0.
    /// </summary>
    protected static float WantedSceneAspectRatio
    {
        get
        {
            float wantedAspectRatio = 3.0f / 2.0f;
            float currentAspectRatio = (float)Screen.width / (float)Screen.height;
            if (LetterBoxMode)
            {
                wantedAspectRatio = currentAspectRatio < 3.0f / 2.0f ? 2.0f / 1.0f : 2.6f / 1.0f;
            }
            return wantedAspectRatio;
        }
    }

    /// <summary>
    /// Compares the live fullscreen flag with the value captured in Awake. If they differ and
    /// SetScreenResolution has not granted permission, it re-applies the captured width, height and
    /// mode. It then returns true so Update abandons the rest of the frame.
    /// </summary>
    protected bool CheckUnallowedFullscreenChange()
    {
        if (Screen.fullScreen != m_fullScreen && !m_allowFullScreenChanges)
        {
            Screen.SetResolution(m_screenWidth, m_screenHeight, m_fullScreen);
            return true; // Update has to leave the frame here
        }
        return false;
    }

    /// <summary>
    /// Hook for clearing static state when the component is destroyed, since statics otherwise
    /// carry into the next scene. The base version does nothing.
    /// </summary>
    protected virtual void ClearStaticData() { }

    protected virtual void OnDestroy()
    {
        ClearStaticData();
    }
    
    /// <summary>
    /// Columns after the file name are: gameplay level, multiplayer, skirmish, localized display
    /// name, the letter shown before entering the level, the letter shown after leaving it, and an
    /// optional challenge that defaults to None. Every lookup takes the first entry with the exact
    /// file name. ShouldGoToLetterScreen also walks the entries in this order.
    /// </summary>
    private static readonly LevelDescription[] ms_levelDescriptions =
    {
    //            Level file name                         Gameplay level   Multiplayer    Skirmish                                             Challenge  
    new LevelDescription("title_menu",                              false,      false,      false,   LocalizedStringID.Empty_Entry,              LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("japan_map",                               false,      false,      false,   LocalizedStringID.Japan_Map,                LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Credits",                                 false,      false,      false,   LocalizedStringID.Empty_Entry,              LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("99_GP_Okinawa_Jungle",                    false,      false,      false,   LocalizedStringID.Map_name_99_Okinawa,      LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_10_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap1_GP10,      LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_11_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap1_GP11,      LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_12_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap1_GP12,      LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_13_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap1_GP13,      LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_20_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap1_GP20,      LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_30_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap1_GP30,      LocalizedStoryStringID.Chap1_30_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_31_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap1_GP31,      LocalizedStoryStringID.Chap1_31_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_40_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap1_GP40,      LocalizedStoryStringID.Chap1_40_letter,         LocalizedStoryStringID.None,       ChallengeType.Kill2Samurais),
    new LevelDescription("Chap1_50_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap1_GP50,      LocalizedStoryStringID.Chap1_50_letter,         LocalizedStoryStringID.None,       ChallengeType.NoBuildingsDestroyed),
    new LevelDescription("Chap1_60_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap1_GP60,      LocalizedStoryStringID.Chap1_60_letter,         LocalizedStoryStringID.Chap1_End_letter,       ChallengeType.DestroyEnemyBase),
    new LevelDescription("Chap1_301_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap1_301_SD,    LocalizedStoryStringID.Chap1_301_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_302_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap1_302_SD,    LocalizedStoryStringID.Chap1_302_letter,         LocalizedStoryStringID.None,       ChallengeType.UseLessThan15Buildings),
    new LevelDescription("Chap1_401_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap1_401_SD,    LocalizedStoryStringID.Chap1_401_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_402_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap1_402_SD,    LocalizedStoryStringID.Chap1_402_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_501_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap1_501_SD,    LocalizedStoryStringID.Chap1_501_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap1_502_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap1_502_SD,    LocalizedStoryStringID.Chap1_502_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap2_10_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap2_GP10,      LocalizedStoryStringID.Chap2_10_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap2_20_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap2_GP20,      LocalizedStoryStringID.Chap2_20_letter,         LocalizedStoryStringID.None,       ChallengeType.LessThan5BattleUnitsKilled),
    new LevelDescription("Chap2_30_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap2_GP30,      LocalizedStoryStringID.Chap2_30_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap2_40_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap2_GP40,      LocalizedStoryStringID.Chap2_40_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap2_50_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap2_GP50,      LocalizedStoryStringID.Chap2_50_letter,         LocalizedStoryStringID.None,       ChallengeType.DestroyAll4Watchtowers),
    new LevelDescription("Chap2_60_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap2_GP60,      LocalizedStoryStringID.Chap2_60_letter,         LocalizedStoryStringID.None,       ChallengeType.NoBattleUnitsKilled    ),
    new LevelDescription("Chap2_70_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap2_GP70,      LocalizedStoryStringID.Chap2_70_letter,         LocalizedStoryStringID.Chap2_End_letter),
    new LevelDescription("Chap2_101_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap2_101_SD,    LocalizedStoryStringID.Chap2_101_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap2_301_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap2_301_SD,    LocalizedStoryStringID.Chap2_301_letter,         LocalizedStoryStringID.None,       ChallengeType.KillCannon),
    new LevelDescription("Chap2_302_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap2_302_SD,    LocalizedStoryStringID.Chap2_302_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap2_401_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap2_401_SD,    LocalizedStoryStringID.Chap2_401_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap2_601_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap2_601_SD,    LocalizedStoryStringID.Chap2_601_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap2_602_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap2_602_SD,    LocalizedStoryStringID.Chap2_602_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_10_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap3_GP10,      LocalizedStoryStringID.Chap3_10_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_11_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap3_GP11,      LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_12_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap3_GP12,      LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_20_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap3_GP20,      LocalizedStoryStringID.Chap3_20_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_30_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap3_GP30,      LocalizedStoryStringID.Chap3_30_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_40_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap3_GP40,      LocalizedStoryStringID.Chap3_40_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_50_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap3_GP50,      LocalizedStoryStringID.Chap3_50_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_60_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap3_GP60,      LocalizedStoryStringID.Chap3_60_letter,         LocalizedStoryStringID.None,       ChallengeType.NoBattleUnitsKilled),
    new LevelDescription("Chap3_70_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap3_GP70,      LocalizedStoryStringID.Chap3_70_letter,         LocalizedStoryStringID.None,       ChallengeType.DestroyAll5Watchtowers),
    new LevelDescription("Chap3_80_GP",                             true,       false,      false,   LocalizedStringID.Map_name_Chap3_GP80,      LocalizedStoryStringID.Chap3_80_letter,         LocalizedStoryStringID.Chap3_End_letter,       ChallengeType.NoHeadquartersDestroyed),
    new LevelDescription("Chap3_101_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap3_101_SD,    LocalizedStoryStringID.Chap3_101_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_201_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap3_201_SD,    LocalizedStoryStringID.Chap3_201_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_301_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap3_301_SD,    LocalizedStoryStringID.Chap3_301_letter,         LocalizedStoryStringID.None,       ChallengeType.NoBuildingsDestroyed),
    new LevelDescription("Chap3_401_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap3_401_SD,    LocalizedStoryStringID.Chap3_401_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_601_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap3_601_SD,    LocalizedStoryStringID.Chap3_601_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Chap3_602_SD",                            true,       false,      false,   LocalizedStringID.Map_name_Chap3_602_SD,    LocalizedStoryStringID.Chap3_602_letter,         LocalizedStoryStringID.None        ),
    new LevelDescription("Local_multi_map1",                        true,       true,       false,   LocalizedStringID.Map_name_MP_1,            LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Local_multi_map2",                        true,       true,       false,   LocalizedStringID.Map_name_MP_2,            LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Local_multi_map3",                        true,       true,       false,   LocalizedStringID.Map_name_MP_3,            LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Sk_01_Village",                           true,       false,      true,    LocalizedStringID.Map_name_Sk_01,           LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Sk_02_Snow",                              true,       false,      true,    LocalizedStringID.Map_name_Sk_02,           LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Sk_03_Mountain",                          true,       false,      true,    LocalizedStringID.Map_name_Sk_03,           LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Sk_04_River",                             true,       false,      true,    LocalizedStringID.Map_name_Sk_04,           LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Sk_05_Forest",                            true,       false,      true,    LocalizedStringID.Map_name_Sk_05,           LocalizedStoryStringID.None,         LocalizedStoryStringID.None        ),
    new LevelDescription("Sk_06_Seaside",                           true,       false,      true,    LocalizedStringID.Map_name_Sk_06,           LocalizedStoryStringID.None,         LocalizedStoryStringID.None        )
    };

    /// <summary>
    /// Recounted on every access. The table as written has six skirmish entries, all named Sk_.
    /// </summary>
    protected int SkirmishLevelCount
    {
        get
        {
            int count = 0;
            foreach (LevelDescription levelDescription in LevelDescriptions)
            {
                if (levelDescription.IsSkirmish)
                    ++count;
            }
            return count;
        }
    }
    
    /// <summary>
    /// Counts entries whose challenge is not None; the table as written has twelve.
    /// NoBuildingsDestroyed and NoBattleUnitsKilled each appear on two levels.
    /// </summary>
    protected int ChallengeCount
    {
        get
        {
            int count = 0;
            foreach (LevelDescription levelDescription in LevelDescriptions)
            {
                if (levelDescription.Challenge != ChallengeType.None)
                    ++count;
            }
            return count;
        }
    }

    /// <summary>
    /// These lookups return the flag of the first entry with this exact file name. An unknown name
    /// yields false rather than an error.
    /// </summary>
    protected static bool IsMultiPlayerLevel(string levelFileName)
    {
        foreach (LevelDescription levelDescription in LevelDescriptions)
        {
            if (levelDescription.FileName != levelFileName)
                continue;
            return levelDescription.IsMultiplayer;
        }
        return false;
    }

    public static bool IsSkirmishLevel(string levelFileName)
    {
        foreach (LevelDescription levelDescription in LevelDescriptions)
        {
            if (levelDescription.FileName != levelFileName)
                continue;
            return levelDescription.IsSkirmish;
        }
        return false;
    }

    /// <summary>
    /// A campaign level is a gameplay level that is neither multiplayer nor skirmish. This excludes
    /// title_menu, japan_map, Credits and 99_GP_Okinawa_Jungle, whose gameplay flag is false, as
    /// well as the Local_multi and Sk_ entries.
    /// </summary>
    public static bool IsCampaignLevel(string levelFileName)
    {
        foreach (LevelDescription levelDescription in LevelDescriptions)
        {
            if (levelDescription.FileName != levelFileName)
                continue;
            return levelDescription.IsGameplayLevel && !levelDescription.IsMultiplayer && !levelDescription.IsSkirmish;
        }
        return false;
    }

    protected static string LocalizedLevelName(LanguageManager languageManager, string levelFileName)
    {
        // Contains rather than equality also catches the rotated title scenes. Those scenes and
        // Credits get a single space, so the overlay's name text shows nothing visible.
        if (levelFileName.Contains("title_menu") || levelFileName == "Credits")
        {
            return " ";
        }

        LocalizedStringID localizedNameStringID = LocalizedStringID.None;
        foreach (LevelDescription levelDescription in LevelDescriptions)
        {
            if (levelDescription.FileName != levelFileName)
                continue;

            localizedNameStringID = levelDescription.LocalizedNameStringID;
            break;
        }
        // A name missing from the table returns a literal reminder string instead of throwing, so
        // the overlay still has text to show.
        if (localizedNameStringID == LocalizedStringID.None)
        {
            return "ADD the entry in LevelBase.cs";
        }

        return languageManager.GetLocalizedString(localizedNameStringID);
    }

    /// <summary>
    /// Clearing this before Start skips game flow creation. Start also clears it when the
    /// GameObject has no GameFlowDescription component.
    /// </summary>
    protected bool m_runGameFlowCommands = true;

    /// <summary>
    /// Only stores the factor. The new value takes effect wherever MusicVolume is next read.
    /// </summary>
    public void SetNonEffectsVolume(float newNormalizedVolume)
    {
        m_nonEffectsVolume = newNormalizedVolume;
    }

    /// <summary>
    /// Spot sources pick up the new factor on the next Update through SetSpotSourceVolumes, and UI
    /// sounds on their next PlayUISound.
    /// </summary>
    public void SetEffectsVolume(float newNormalizedVolume)
    {
        m_effectsVolume = newNormalizedVolume;
    }

    /// <summary>
    /// Static, so it removes a popup left over from any scene. The field is nulled whether or not a
    /// display existed.
    /// </summary>
    public static void ClearAchievementDisplay()
    {
        if (ms_achievementDisplay != null)
            ms_achievementDisplay.Destroy();
        ms_achievementDisplay = null;
    }

    /// <summary>
    /// The controller takes duration first and target second, the reverse of this wrapper's
    /// parameters. Without a controller the call does nothing.
    /// </summary>
    public void StartForcedScrollAction(float targetPositionX, float scrollDuration)
    {
        if (m_cameraController != null)
            m_cameraController.ForceScroll(scrollDuration, targetPositionX);
    }

    public void StartForcedZoomAction(float normalizedTargetZoom, float zoomDuration)
    {
        if (m_cameraController != null)
            m_cameraController.ForceZoom(zoomDuration, normalizedTargetZoom);
    }

    /// <summary>
    /// Starts the scroll and the zoom together, each with its own duration, so they can end at
    /// different times.
    /// </summary>
    public void StartForcedScrollAction(float targetPositionX, float scrollDuration, float targetZoomFactor, float zoomDuration)
    {
        if (m_cameraController != null)
        {
            m_cameraController.ForceScroll(scrollDuration, targetPositionX);
            m_cameraController.ForceZoom(zoomDuration, targetZoomFactor);
        }
    }

    /// <summary>
    /// Returns Vector2.zero when no camera controller exists, which callers cannot tell apart from
    /// a real position at the origin.
    /// </summary>
    public Vector2 ConstrainedCameraPosition(Vector2 position, float normalizedZoom)
    {
        return m_cameraController != null ? m_cameraController.ConstrainedCameraPosition(position, normalizedZoom) : Vector2.zero;
    }

    /// <summary>
    /// Any current popup is destroyed first, but a new one is created only in Mobile run mode.
    /// </summary>
    public void DisplayAchievement(string title)
    {
        if (ms_achievementDisplay != null)
            ms_achievementDisplay.Destroy();
        if (RunMode != RunMode.Mobile)
            return;
        ms_achievementDisplay = new AchievementsDisplay(title, UIManager);
    }

    /// <summary>
    /// Passes the string straight to InGamePurchasingInterface without any checks.
    /// </summary>
    public void RecordTransaction(string transactionString)
    {
        InGamePurchasingInterface.RecordTransaction(transactionString);
    }

    /// <summary>
    /// Needs Start to have created LanguageManager; calling it earlier dereferences null.
    /// </summary>
    public string GetLocalizedString(LocalizedStringID stringID)
    {
        return LanguageManager.GetLocalizedString(stringID);
    }

    public static ResourceType UnitUpgradesEnableResourceCollection(Unit unit, ref bool upgradePresent)
    {
        return UnitUpgradesEnableResourceCollection(unit.Type, ref upgradePresent);
    }

    /// <summary>
    /// Resolves the unit type's upgrade category and asks WorkingCatalog which upgrade there
    /// enables resource collection. The resource is returned whenever the type is one of the four
    /// mapped cases, even if upgradePresent ends false. upgradePresent is true only when that
    /// upgrade exists and the active profile owns a level with a positive bonus. An invalid
    /// category or an unmapped upgrade type falls through to the reset at the end.
    /// </summary>
    public static ResourceType UnitUpgradesEnableResourceCollection(UnitType unitType, ref bool upgradePresent)
    {
        bool validCategory = false;
        UpgradesCatalog.Category category = UpgradesCatalog.UnitUpgradeCategory(unitType, ref validCategory);
        if (validCategory)
        {
            UpgradesCatalog.UpgradeType upgradeType = WorkingCatalog.UpgradesEnableResourceCollection(category);
            upgradePresent = upgradeType != UpgradesCatalog.UpgradeType.None
                          && UnitUpgradeValue(unitType, upgradeType) > 0;
            switch (upgradeType)
            {
                case UpgradesCatalog.UpgradeType.AquiresWoodFromTrees : return ResourceType.Wood;
                case UpgradesCatalog.UpgradeType.AquiresIronFromRocks : return ResourceType.Iron;
                case UpgradesCatalog.UpgradeType.AquiresGoldFromWater : return ResourceType.Gold;
                case UpgradesCatalog.UpgradeType.AquiresHonourFromSpiritTrees : return ResourceType.Honour;
            }
        }
        upgradePresent = false;
        return ResourceType.None;
    }

    public static float UnitUpgradeValue(Unit unit, UpgradesCatalog.UpgradeType upgradeType)
    {
        return UnitUpgradeValue(unit.Type, upgradeType);
    }

    /// <summary>
    /// Returns the largest BonusValue among the purchased levels 0 to 2 of the matching
    /// WorkingCatalog line. It returns 0 when there is no active profile, no valid category, no
    /// such line or no purchase. Example: with levels 0 and 2 bought at bonuses 10 and 30, the
    /// result is 30. Every line must hold at least three upgrades, because the loop indexes levels
    /// 0 to 2 directly.
    /// </summary>
    public static float UnitUpgradeValue(UnitType unitType, UpgradesCatalog.UpgradeType upgradeType)
    {
        float upgradeValue = 0f;
        if (ProfileManager.ActivePlayerProfile != null)
        {
            bool validCategory = false;
            UpgradesCatalog.Category category = UpgradesCatalog.UnitUpgradeCategory(unitType, ref validCategory);
            if (validCategory)
            {
                int categoryUpgradeLineIndex = WorkingCatalog.CategoryUpgradeLineIndex(category, upgradeType);
                if (categoryUpgradeLineIndex >= 0)
                {
                    for (int level = 0; level < 3; ++level)
                    {
                        if (ProfileManager.ActivePlayerProfile.IsUpgradePurchased((int) category, categoryUpgradeLineIndex, level))
                        {
                            float upgradeLevelValue = WorkingCatalog.CategoryUpgradeLines[(int)category][categoryUpgradeLineIndex].Upgrades[level].BonusValue;
                            if (upgradeLevelValue > upgradeValue)
                                upgradeValue = upgradeLevelValue;
                        }
                    }
                }
            }
        }

        return upgradeValue;
    }

    /// <summary>
    /// Zeroes BonusValue in WorkingCatalog for one level, or for all three levels when level is
    /// negative; a level of 3 or more matches nothing. It acts only while a profile is active. The
    /// change lasts until CreateUpgradesCatalog rebuilds WorkingCatalog in the next Start.
    /// </summary>
    public static void UnitUpgradeRemove(UnitType unitType, UpgradesCatalog.UpgradeType upgradeType, int level = -1)
    {
        bool validCategory = false;
        UpgradesCatalog.Category category = UpgradesCatalog.UnitUpgradeCategory(unitType, ref validCategory);
        if (validCategory)
        {
            int categoryUpgradeLineIndex = WorkingCatalog.CategoryUpgradeLineIndex(category, upgradeType);
            if (categoryUpgradeLineIndex >= 0)
            {
                if (ProfileManager.ActivePlayerProfile != null)
                {
                    for (int levelIndex = 0; levelIndex < 3; ++levelIndex)
                    {
                        if (level == levelIndex || level < 0)
                        {
                            WorkingCatalog.CategoryUpgradeLines[(int) category][categoryUpgradeLineIndex].Upgrades[levelIndex].BonusValue = 0f;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mutable catalog that every upgrade query in this class reads, so a removal made through
    /// UnitUpgradeRemove is visible to all of those queries.
    /// </summary>
    static UpgradesCatalog WorkingCatalog { get; set; }

    /// <summary>
    /// DontDestroyOnLoad keeps the listener alive across scenes, and the static null check stops
    /// later Starts from creating a duplicate. The component is added by its type name as a string.
    /// </summary>
    private static void CreateUnityMessageListener()
    {
        if (UnityMessageInterfaceGameObject == null)
        {
            UnityMessageInterfaceGameObject = new GameObject("UnityMessageListener");
            UnityMessageInterfaceGameObject.AddComponent("UnityMessageInterface");
            DontDestroyOnLoad(UnityMessageInterfaceGameObject);
        }
    }

    /// <summary>
    /// Runs from Start, after Awake has read GameTuningValues. It replaces both static catalogs,
    /// discarding any removals made in the previous scene.
    /// </summary>
    void CreateUpgradesCatalog()
    {
        UpgradesCatalog = new UpgradesCatalog(GameTuningValues.UpgradesExport);
        WorkingCatalog = new UpgradesCatalog(GameTuningValues.UpgradesExport);
    }

    /// <summary>
    /// Returns the persistent parent of the mandatory data prefabs. In order of preference it uses
    /// the cached transform, an existing object tagged MandatoryDataPrefab, or a new object holding
    /// one instance of every GameObject under Resources/MandatoryDataPrefabs. The new object is
    /// kept across scene loads. Awake looks up the children by name, which is why the clone suffix
    /// is removed.
    /// </summary>
    protected static Transform GetMandatoryDataPrefab()
    {
        if (ms_persistentMandatoryDataPrefab != null)
            return ms_persistentMandatoryDataPrefab;

        GameObject prefabParent = GameObject.FindGameObjectWithTag("MandatoryDataPrefab");
        if (prefabParent == null)
        {
            prefabParent = new GameObject();
            prefabParent.name = "MandatoryDataPrefab";
            prefabParent.tag = "MandatoryDataPrefab";
            
            foreach (GameObject prefab in Resources.LoadAll("MandatoryDataPrefabs", typeof(GameObject)))
            {
                var newPrefab = (GameObject) Object.Instantiate(prefab);
                newPrefab.name = prefab.name; // Keep the prefab's name without the "(Clone)" suffix
                newPrefab.transform.parent = prefabParent.transform;
            }
            DontDestroyOnLoad(prefabParent);
        }            
        ms_persistentMandatoryDataPrefab = prefabParent.transform;

        return prefabParent.transform;
    }
    private static Transform ms_persistentMandatoryDataPrefab;

    protected void CreateLevelNamePresentation(string levelName, bool exitingLevel)
    {
        CreateLevelNamePresentation(levelName, exitingLevel, false);
    }

    /// <summary>
    /// Cancels pending asynchronous callbacks and installs InputNullDevice at priority 10 for the
    /// duration of the overlay. With exitingLevel set, it also drops the camera controller, clears
    /// the UI and stops the game flow. Each call must be paired with DestroyLevelNamePresentation,
    /// which removes that handler and restores the Steam cursor.
    /// </summary>
    protected void CreateLevelNamePresentation(string levelName, bool exitingLevel, bool reloadingToChangeResolution)
    {
        UnityMessageInterface.RemoveAsynchronousCallbacks();
        m_inputCollector.AddHandler(InputNullDevice, 10);
        ClearAchievementDisplay();
        if (exitingLevel)
        {
            m_cameraController = null;
            UIManager.Clear();
            if (m_gameFlowController != null)
                m_gameFlowController.Stop();
        }
        // The background, name label and logo are created at depths 11, 10 and 9. The background
        // is stretched to the full screen pixel size.
        m_initialLevelHighResolutionBackground = new UILabel(0, 0, 11, ManagedTextureID.loading_background, UIManager)
        {
            ScreenPositioningX = true,
            ScreenPositioningY = true,
            ScreenScalingX = true,
            ScreenScalingY = true,
            Enabled = true
        };
        m_initialLevelHighResolutionBackground.SetSize(Screen.width, Screen.height);
        // The label's frame reaches 800 units left and 500 units above the UI origin, so the
        // TextRect at (800, 700) puts the text back at UI x 0, 200 units below the top. The text
        // spans UIWidth by UIHeight − 200.
        m_initialLevelNameLabel = new UILabel(-800, -500, 10, UIManager.UIWidth + 1600, UIManager.UIHeight + 1000, UIManager)
        {
            Text = (reloadingToChangeResolution || string.IsNullOrEmpty(levelName)) ? string.Empty : levelName,
            TextSkin = UISkins.NormalSkin,
            TextColour = Color.white,
            Enabled = true
        };
        m_initialLevelNameLabel.TextRect = new Rect(800, 700, UIManager.UIWidth, UIManager.UIHeight - 200);
        m_initialLevelLogoLabel = new UILabel(0, 0, 9, ManagedTextureID.loading_icon, UIManager)
        {
            Enabled = !reloadingToChangeResolution
        };
        // The logo is centred on screen, then raised or lowered by 20 units along Y, depending on
        // the UI's axis direction.
        m_initialLevelLogoLabel.SetScreenCentrePosition();
        m_initialLevelLogoLabel.Y -= 20.0f;
        // The localized loading text appears only when leaving a level, and is disabled during a
        // resolution reload.
        if (exitingLevel)
        {
            m_initialLevelLoadingLabel = new UILabel(0, 60, 9, UIManager.UIWidth, 60, UIManager)
            {
                Text = GetLocalizedString(LocalizedStringID.LoadingText),
                TextSkin = UISkins.NormalSkin,
                TextColour = Color.white,
                Enabled = !reloadingToChangeResolution
            };
        }
        if (RunMode == RunMode.Steam)
        {
            ShowHardwareCursor = false;
        }
    }

    /// <summary>
    /// Only the name label is checked before destroying the set, because the background and logo
    /// are always created with it. The loading label exists only after an exit, so it gets its own
    /// check. The handler removal and the cursor restore run even when no overlay was present.
    /// </summary>
    protected void DestroyLevelNamePresentation()
    {
        if (m_initialLevelNameLabel != null)
        {
            m_initialLevelHighResolutionBackground.Destroy();
            m_initialLevelHighResolutionBackground = null;
            m_initialLevelNameLabel.Destroy();
            m_initialLevelNameLabel = null;
            m_initialLevelLogoLabel.Destroy();
            m_initialLevelLogoLabel = null;
            if (m_initialLevelLoadingLabel != null)
            {
                m_initialLevelLoadingLabel.Destroy();
                m_initialLevelLoadingLabel = null;
            }
        }

        m_inputCollector.RemoveHandler(InputNullDevice);
        if (RunMode == RunMode.Steam)
        {
            ShowHardwareCursor = true;
        }
    }

    /// <summary>
    /// Returns true for every event and finger, whatever the input.
    /// </summary>
    private static bool InputNullDevice(InputEvent inputevent, FingerID finger)
    {
        return true;
    }

    /// <summary>
    /// The 0.999 factor keeps a generator value of exactly 1 below maxExclusive. With bounds 0 and
    /// 5 and a value of 1, floor(5 × 0.999) = floor(4.995) = 4. Equal bounds always return
    /// minInclusive.
    /// </summary>
    public static int VisualRandom(int minInclusive, int maxExclusive)
    {
        return minInclusive + Mathf.FloorToInt((maxExclusive - minInclusive) * 0.999F * ms_visualRandom.GetRandomNumber());
    }

    /// <summary>
    /// A straight linear mapping, so a generator value of 1 returns max itself, unlike the integer
    /// overload.
    /// </summary>
    public static float VisualRandom(float min, float max)
    {
        return min + (max - min) * ms_visualRandom.GetRandomNumber();
    }

    /// <summary>
    /// While Paused is set, the flow gets deltaRealTime instead of deltaGameTime. A DestroyMe
    /// result drops the controller, and from then on this method does nothing until a new
    /// controller is assigned.
    /// </summary>
    protected void UpdateGameFlowController(float deltaGameTime, float deltaRealTime)
    {
        if (m_gameFlowController == null)
            return;
        if (m_gameFlowController.Update(Paused ? deltaRealTime : deltaGameTime) == UpdateResult.DestroyMe)
            m_gameFlowController = null;
    }

    public virtual void ShowUITooltip(ManagedTextureID texture, UITooltip uiTooltip)
    { }

    /// <summary>
    /// Plays the achievement clip through the UI sound pool at its configured volume.
    /// </summary>
    public void OnShowAchievement()
    {
        PlayUISound(m_showAchievementSound, m_showAchievementSoundVolume);
    }
    
    /// <summary>
    /// Called once from Start; objects tagged after that point are not animated.
    /// </summary>
    protected void InitialiseWavePanItems()
    {
        m_wavePanItems = GameObject.FindGameObjectsWithTag("WavePan");
        m_waveOscilateItems = GameObject.FindGameObjectsWithTag("WaveOscilate");
    }
    
    /// <summary>
    /// Pan items get offsets that wrap once every 1/speed seconds. For example, _SpeedU 0.25 gives
    /// a 4-second period, so at TimePassed 10 the offset is (10 mod 4) / 4 = 0.5. A speed of 0
    /// gives an infinite period, and floating-point rules then make the offset 0. Oscillating items
    /// use sin(t·_SeedU) − cos(t·_SeedV), which lies in [−2, 2], scaled by their speeds.
    /// </summary>
    protected void UpdateWavePanItems()
    {
        TimePassed += Mathf.Min(0.1f, m_deltaTime); // I don't want no weirdness with tiny amounts of movement in the material after a pause/resume
        if (m_wavePanItems != null)
        {
            foreach (GameObject wavePanItem in m_wavePanItems)
            {
                if (wavePanItem.renderer.material.HasProperty("_SpeedU"))
                {
                    float speedU = wavePanItem.renderer.material.GetFloat("_SpeedU");
                    float speeTextureWrapU = 1 / speedU;
                    wavePanItem.renderer.material.SetFloat("_OffsetU", TimePassed % speeTextureWrapU / speeTextureWrapU);
                }
                if (wavePanItem.renderer.material.HasProperty("_SpeedV"))
                {
                    float speedV = wavePanItem.renderer.material.GetFloat("_SpeedV");
                    float speedTextureWrapV = 1 / speedV;
                    wavePanItem.renderer.material.SetFloat("_OffsetV", TimePassed % speedTextureWrapV / speedTextureWrapV);
                }
            }
        }

        if (m_waveOscilateItems != null)
        {
            // Oscillating materials are read without HasProperty checks, so they need all four
            // properties defined.
            foreach (GameObject waveOscilateItem in m_waveOscilateItems)
            {
                float oscilateSpeedU = waveOscilateItem.renderer.material.GetFloat("_SpeedU");
                float oscilateSpeeV = waveOscilateItem.renderer.material.GetFloat("_SpeedV");
                float oscilateSeedU = waveOscilateItem.renderer.material.GetFloat("_SeedU");
                float oscilateAmountV = waveOscilateItem.renderer.material.GetFloat("_SeedV");
                
                float oscilateTotal = Mathf.Sin(TimePassed * oscilateSeedU) - Mathf.Cos(TimePassed * oscilateAmountV);
                
                waveOscilateItem.renderer.material.SetFloat("_OffsetU", oscilateSpeedU * oscilateTotal); 
                waveOscilateItem.renderer.material.SetFloat("_OffsetV", oscilateSpeeV * oscilateTotal);
            }
        }
    }

    /// <summary>
    /// Overwrites the state file. The first line has the form 'l &lt;scene name&gt;' and is
    /// followed by SaveState's sections. GetSavedGameStateLevel and LoadGameState both rely on that
    /// first line.
    /// </summary>
    protected void SaveGameState()
    {
        StreamWriter writer = new StreamWriter(GameStateFileName, false);
        writer.WriteLine("l " + Application.loadedLevelName);
        SaveState(writer);
        writer.Close();
    }

    /// <summary>
    /// Writes 'levelbase start', then an optional cameracontroller section and an optional gameflow
    /// section, each followed by that object's own lines, then 'levelbase end' and 'eof'. LoadState
    /// keys on these exact words. TryGetValidSavedGameState accepts the file only if it ends with
    /// eof, so an override must keep eof last.
    /// </summary>
    protected virtual void SaveState(StreamWriter writer)
    {
        writer.WriteLine("levelbase start");
        if (m_cameraController != null)
        {
            writer.WriteLine("cameracontroller");
            m_cameraController.SaveState(writer);
        }

        if (m_gameFlowController != null)
        {
            writer.WriteLine("gameflow");
            m_gameFlowController.SaveState(writer);
        }
        writer.WriteLine("levelbase end");
        writer.WriteLine("eof");
    }

    /// <summary>
    /// Returns the whole file text or null. Text shorter than 5 characters, or whose last
    /// non-whitespace characters are not eof, is rejected. This screens out a write that stopped
    /// before SaveState finished.
    /// </summary>
    protected string TryGetValidSavedGameState
    {
        get
        {
            if (!File.Exists(GameStateFileName))
                return null;

            var reader = new StreamReader(GameStateFileName);
            var gameState = reader.ReadToEnd();
            reader.Close();
            if (gameState.Length < 5)
                return null;
            var terminator = gameState.TrimEnd();
            if (!terminator.EndsWith("eof"))
                return null;

            return gameState;
        }
    }

    /// <summary>
    /// Reads only the first line and returns its second word, which after SaveGameState's 'l'
    /// marker is the scene name.
    /// </summary>
    protected string GetSavedGameStateLevel()
    {
        if (!File.Exists(GameStateFileName))
            return null;

        var reader = new StreamReader(GameStateFileName);
        var words = reader.ReadWords(' ');
        var levelName = words[1];
        reader.Close();
        return levelName;
    }

    /// <summary>
    /// The first ReadWords call consumes the 'l &lt;scene&gt;' line so that LoadState starts at
    /// 'levelbase start'. The words it returns are not used.
    /// </summary>
    protected void LoadGameState(string gameState)
    {
        var reader = new StringReader(gameState);
        var words = reader.ReadWords(' ');
        LoadState(reader);
        reader.Close();
    }

    /// <summary>
    /// Skips 'levelbase start', then dispatches on the first word of each line until an
    /// unrecognized word, normally 'levelbase end', which is consumed. The current game flow
    /// controller is reattached only if a gameflow section appears, so a save without one leaves
    /// the flow null. An override can keep reading after this returns.
    /// </summary>
    protected virtual void LoadState(TextReader reader)
    {
        reader.ReadLine();
        GameFlowController gameFlowController = m_gameFlowController;
        m_gameFlowController = null; // A save without a game flow was made after the flow ended
        bool loadingCompleted = false;
        while (!loadingCompleted)
        {
            string[] words = reader.ReadWords(' ');
            switch (words[0])
            {
                case "cameracontroller":
                    m_cameraController.LoadState(reader);
                    break;
                case "gameflow":
                    m_gameFlowController = gameFlowController;
                    m_gameFlowController.LoadState(reader);
                    break;
                default:
                    loadingCompleted = true;
                    break;
            }
        }
    }

    /// <summary>
    /// File.Delete does not throw when the file is absent, so this can be called without checking
    /// first.
    /// </summary>
    protected void DeleteGameStateFile()
    {
        File.Delete(GameStateFileName);
    }

    /// <summary>
    /// Relative to the working directory except on iPhone and Android, where it is under
    /// Application.persistentDataPath. SaveGameState, the readers and DeleteGameStateFile all share
    /// this path.
    /// </summary>
    private string GameStateFileName
    {
        get
        {
            string fileName = "GameState.txt";
            if (RunningOnHandHeldDevice)
                fileName = Application.persistentDataPath + "/" + fileName;
            return fileName;
        }
    }

    /// <summary>
    /// A level without scores counts as perfect once it has been completed at Difficulty.None. A
    /// scored level needs exactly three stars and, where the table lists a challenge, that
    /// challenge completed. A scored level name must exist in the table, because its description is
    /// dereferenced without a null check.
    /// </summary>
    public static bool IsPerfectCompletedLevel(string levelName, PlayerProfile playerProfile)
    {
        if (playerProfile == null)
        {
            return false;
        }
        if (!LevelSummary.IsScoreLevel(levelName))
        {
            return playerProfile.IsCompletedLevel(levelName, Difficulty.None);
        }

        int starCount = playerProfile.StarCount(levelName);
        ChallengeType challengeForLevel = LevelDescriptionForLevel(levelName).Challenge;

        return starCount == 3 && (challengeForLevel == ChallengeType.None || playerProfile.IsCompletedChallenge(levelName));
    }


    /// <summary>
    /// Loads the prefab from Resources on every call; the prefab must exist and carry the
    /// component, or this throws.
    /// </summary>
    public static LevelPresentationTuningValues LoadLevelPresentationTuningValues()
    {
        GameObject obj = (GameObject)Resources.Load("LevelPresentationTuningValues", typeof(GameObject));
        return obj.GetComponent<LevelPresentationTuningValues>();
    }

    /// <summary>
    /// Shows the overlay with the localized name and exiting set, then schedules the load. The
    /// completed argument becomes LoadLevel's showLevelLetter.
    /// </summary>
    protected virtual void StartLevel(string levelName, bool fadeoutAudio, bool completed)
    {
        CreateLevelNamePresentation(LocalizedLevelName(LanguageManager, levelName), true);
        if (fadeoutAudio)
        { }
        LoadLevel(levelName, completed);
    }
   
    /// <summary>
    /// Does not load the scene itself. It records the target in EmptyLoading.LevelNameToLoad and
    /// starts the 10-frame countdown that UpdateLevelLoading turns into Application.LoadLevel. A
    /// request for title_menu cycles through night, then snow, then the plain scene, then night
    /// again. When a letter applies, the real target moves to LetterScreen and EmptyLetter is
    /// loaded instead.
    /// </summary>
    public static void LoadLevel(string levelName, bool showLevelLetter)
    {
        if (levelName == "title_menu")
        {
            string[] titleNames = { "title_menu_night", "title_menu_snow", "title_menu" };
            levelName = titleNames[ms_menuSceneIndex];
            ms_menuSceneIndex++;
            if (ms_menuSceneIndex >= titleNames.Length)
                ms_menuSceneIndex = 0;
        }

        // Must be set before ShouldGoToLetterScreen runs, because that method reads it to find the
        // target's pre-level letter.
        EmptyLoading.LevelNameToLoad = levelName;

        LocalizedStoryStringID letterStringID;
        string voiceOverResourceName;
        string ambienceResourceName;
        if (levelName != null && showLevelLetter && ShouldGoToLetterScreen(out letterStringID, out voiceOverResourceName, out ambienceResourceName))
        {
            LetterScreen.LevelToLoadAfterLetter = levelName;
            LetterScreen.LetterTextStringID = letterStringID;
            LetterScreen.VoiceOverResourceName = voiceOverResourceName;
            LetterScreen.AmbienceResourceName = ambienceResourceName;
            EmptyLoading.LevelNameToLoad = "EmptyLetter";
        }
        ms_loadLevelFrameDelay = 10;
    }
    
    /// <summary>
    /// Returns false while the current scene is EmptyLetter, so one letter never leads straight to
    /// another. Otherwise it stops at the first table entry that is either the current scene with a
    /// post-level letter or the target with a pre-level letter. Example: leaving Chap1_60_GP yields
    /// Chap1_End_letter. Entering Chap1_30_GP from a scene without a post-level letter yields
    /// Chap1_30_letter.
    /// </summary>
    private static bool ShouldGoToLetterScreen(out LocalizedStoryStringID letterStringID, out string voiceOverResourceName, out string ambienceResourceName)
    {
        letterStringID = LocalizedStoryStringID.None;
        voiceOverResourceName = null;
        ambienceResourceName = null;

        if (Application.loadedLevelName == "EmptyLetter")
            return false;

        foreach (LevelDescription levelDescription in LevelDescriptions)
        {
            if (Application.loadedLevelName == levelDescription.FileName
             && levelDescription.PostLevelLetterStringID != LocalizedStoryStringID.None)
            {
                letterStringID = levelDescription.PostLevelLetterStringID;
                voiceOverResourceName = GetVoiceOverResourceName(letterStringID);
                ambienceResourceName = GetAmbienceResourceName(letterStringID);
                return true;
            }
            if (EmptyLoading.LevelNameToLoad == levelDescription.FileName
             && levelDescription.PreLevelLetterStringID != LocalizedStoryStringID.None)
            {
                letterStringID = levelDescription.PreLevelLetterStringID;
                voiceOverResourceName = GetVoiceOverResourceName(letterStringID);
                ambienceResourceName = GetAmbienceResourceName(letterStringID);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Several letters share one ambience. Any letter not listed, including None, falls back to
    /// TWD_AMBIENCE_01_MXD. The result is prefixed with Audio/Ambiences/.
    /// </summary>
    private static string GetAmbienceResourceName(LocalizedStoryStringID letterStringID)
    {
        string name;
        switch (letterStringID)
        {
            case LocalizedStoryStringID.Chap1_10_letter: name = "TWD_AMBIENCE_01_MXD"; break;
            case LocalizedStoryStringID.Chap1_30_letter: name = "TWD_AMBIENCE_02_MXD"; break;
            case LocalizedStoryStringID.Chap1_31_letter: 
            case LocalizedStoryStringID.Chap2_10_letter: 
            case LocalizedStoryStringID.Chap2_50_letter: 
            case LocalizedStoryStringID.Chap2_101_letter: name = "TWD_AMBIENCE_05_MXD"; break;
            case LocalizedStoryStringID.Chap1_40_letter: 
            case LocalizedStoryStringID.Chap1_501_letter: 
            case LocalizedStoryStringID.Chap1_502_letter: name = "TWD_AMBIENCE_06_MXD"; break;
            case LocalizedStoryStringID.Chap1_50_letter: name = "TWD_AMBIENCE_08_MXD"; break;
            case LocalizedStoryStringID.Chap1_60_letter: 
            case LocalizedStoryStringID.Chap1_End_letter: name = "TWD_AMBIENCE_09_MXD"; break;
            case LocalizedStoryStringID.Chap1_301_letter: 
            case LocalizedStoryStringID.Chap3_10_letter: 
            case LocalizedStoryStringID.Chap3_20_letter: 
            case LocalizedStoryStringID.Chap3_201_letter: 
            case LocalizedStoryStringID.Chap3_301_letter: name = "TWD_AMBIENCE_03_MXD"; break;
            case LocalizedStoryStringID.Chap1_302_letter: name = "TWD_AMBIENCE_04_MXD"; break;
            case LocalizedStoryStringID.Chap1_401_letter:
            case LocalizedStoryStringID.Chap1_402_letter: name = "TWD_AMBIENCE_07_MXD"; break;
            case LocalizedStoryStringID.Chap2_20_letter: 
            case LocalizedStoryStringID.Chap2_30_letter: 
            case LocalizedStoryStringID.Chap2_301_letter: 
            case LocalizedStoryStringID.Chap2_302_letter: 
            case LocalizedStoryStringID.Chap3_101_letter: name = "TWD_AMBIENCE_10_MXD"; break;
            case LocalizedStoryStringID.Chap2_40_letter: 
            case LocalizedStoryStringID.Chap3_60_letter: name = "TWD_AMBIENCE_11_MXD"; break;
            case LocalizedStoryStringID.Chap2_60_letter: name = "TWD_AMBIENCE_12_MXD"; break;
            case LocalizedStoryStringID.Chap2_70_letter: 
            case LocalizedStoryStringID.Chap2_End_letter: 
            case LocalizedStoryStringID.Chap2_602_letter: name = "TWD_AMBIENCE_14_MXD"; break;
            case LocalizedStoryStringID.Chap2_601_letter: 
            case LocalizedStoryStringID.Chap3_401_letter: name = "TWD_AMBIENCE_13_MXD"; break;
            case LocalizedStoryStringID.Chap3_30_letter: name = "TWD_AMBIENCE_15_MXD"; break;
            case LocalizedStoryStringID.Chap2_401_letter: 
            case LocalizedStoryStringID.Chap3_40_letter: 
            case LocalizedStoryStringID.Chap3_50_letter: name = "TWD_AMBIENCE_16_MXD"; break;
            case LocalizedStoryStringID.Chap3_70_letter: 
            case LocalizedStoryStringID.Chap3_80_letter: 
            case LocalizedStoryStringID.Chap3_End_letter: 
            case LocalizedStoryStringID.Chap3_601_letter:
            case LocalizedStoryStringID.Chap3_602_letter: name = "TWD_AMBIENCE_17_MXD"; break;
            default: name = "TWD_AMBIENCE_01_MXD"; break;
        }
        return "Audio/Ambiences/" + name;
    }



    /// <summary>
    /// ChallengeType.None and any unlisted challenge return LocalizedStringID.None.
    /// </summary>
    public static LocalizedStringID GetChallengeDescription(ChallengeType challenge)
    {
        switch (challenge)
        {
            case ChallengeType.Kill2Samurais: return LocalizedStringID.Challenge_Ch1_40;
            case ChallengeType.LessThan5BattleUnitsKilled: return LocalizedStringID.Challenge_Ch2_20;
            case ChallengeType.NoBattleUnitsKilled: return LocalizedStringID.Challenge_Ch2_60;
            case ChallengeType.KillCannon: return LocalizedStringID.Challenge_Ch2_301;
            case ChallengeType.NoBuildingsDestroyed: return LocalizedStringID.Challenge_Ch1_50;
            case ChallengeType.DestroyEnemyBase: return LocalizedStringID.Challenge_Ch1_60;
            case ChallengeType.UseLessThan15Buildings: return LocalizedStringID.Challenge_Ch1_302;
            case ChallengeType.DestroyAll4Watchtowers: return LocalizedStringID.Challenge_Ch2_50;
            case ChallengeType.DestroyAll5Watchtowers: return LocalizedStringID.Challenge_Ch3_70;
            case ChallengeType.NoHeadquartersDestroyed: return LocalizedStringID.Challenge_Ch3_80;
        }
        return LocalizedStringID.None;
    }

    /// <summary>
    /// Builds the path from the enum member's name; for example, Chap2_20_letter becomes
    /// Audio/LetterVoiceOvers/Chap2_20_voiceover. Renaming an enum member therefore changes the
    /// asset path.
    /// </summary>
    private static string GetVoiceOverResourceName(LocalizedStoryStringID localizedStoryStringID)
    {
        return "Audio/LetterVoiceOvers/" + localizedStoryStringID.ToString().Replace("letter", "voiceover");
    }
    
    /// <summary>
    /// Advanced only by UpdateWavePanItems, in steps of at most 0.1 seconds. It is the shared phase
    /// for all wave materials.
    /// </summary>
    protected float TimePassed { get; private set; }
    
    /// <summary>
    /// Setting the flag makes CheckUnallowedFullscreenChange accept any fullscreen switch this call
    /// causes.
    /// </summary>
    public void SetScreenResolution(int width, int height, bool selectedFullscreen)
    {
        Screen.SetResolution(width, height, selectedFullscreen);
        m_allowFullScreenChanges = true;
    }
    
    /// <summary>
    /// If the stored size is not among Screen.resolutions, the setting is marked invalid and
    /// replaced by the current resolution in fullscreen, and that replacement is flushed to the
    /// application profile. A valid stored setting keeps its own fullscreen choice. Either way the
    /// result goes through SetScreenResolution, so the fullscreen guard then permits it.
    /// </summary>
    protected void SetStartupResolution()
    {            
        // Only keep the stored resolution if the screen still supports it, otherwise fall back to the current resolution
        Resolution[] resolutions = Screen.resolutions;
        ApplicationProfile.ResolutionSetting resolutionSetting = ProfileManager.ApplicationProfile.ResolutionSettings;
        if (resolutionSetting.Valid)
        {
            resolutionSetting.Valid = false;
            foreach (Resolution resolution in resolutions)
            {
                if (resolution.width == resolutionSetting.Width &&
                    resolution.height == resolutionSetting.Height)
                {
                    resolutionSetting.Valid = true;
                    break;
                }
            }
        }
        if (!resolutionSetting.Valid)
        {
            resolutionSetting = new ApplicationProfile.ResolutionSetting(Screen.currentResolution.width, Screen.currentResolution.height, true);
            ProfileManager.ApplicationProfile.ResolutionSettings = resolutionSetting;
            ProfileManager.FlushApplicationProfile();
        }

        SetScreenResolution(resolutionSetting.Width, resolutionSetting.Height, resolutionSetting.Fullscreen);
    }

    /// <summary>
    /// Picks the pressed or released texture from finger 0's state and draws it at native size with
    /// its top-left corner at the pointer. Screen.height − y turns the collector's bottom-up y into
    /// the top-down coordinates that GUI drawing uses. Must run inside OnGUI.
    /// </summary>
    protected void DrawSoftwareCursor()
    {
        Texture cursorTexture = m_inputCollector.FingerDown(FingerID.Finger0) ? UITuningValues.CursorDown : UITuningValues.CursorUp;
        Vector2 fingerPosition = m_inputCollector.FingerPosition(FingerID.Finger0);
        GUI.DrawTexture(new Rect(fingerPosition.x, Screen.height - fingerPosition.y, cursorTexture.width, cursorTexture.height), cursorTexture);
    }

    /// <summary>
    /// Example: a 1920x1080 screen with a camera rect 830 pixels high gives bars of round(0.5 ×
    /// 250) = 125. A 40-pixel border lowers the rect top to 85. At UIScale 1 the rect starts at x =
    /// (1920 − 1000) / 2 = 460, is 1000 wide and is 1080 − 2 × 85 = 910 high.
    /// </summary>
    protected void CreateLetterBoxUIRectangle()
    {
        int cameraBarHeight = Mathf.RoundToInt(0.5f * (Screen.height - Camera.pixelRect.height));
        int uIBarHeight = UIManager.GetTextureHeight(ManagedTextureID.PcBorder);
        float uIBarXCoord = Mathf.Max(0, 0.5f * (Screen.width - UIManager.UIScale * 1000)); // Hide the UI when it goes past the left and right boundary of the level in widescreen
        UIManager.CreateUIRect(new Rect(uIBarXCoord, cameraBarHeight - uIBarHeight, Screen.width - 2 * uIBarXCoord, Screen.height - 2 * (cameraBarHeight - uIBarHeight)), true, false);
    }

    /// <summary>
    /// Letterbox mode tiles PC border textures along both the top and bottom edges and records
    /// their height in BorderHeight. Otherwise it stretches one iPad border across the UI width at
    /// each edge, with height round(BorderHeight / m_uiScale) + 1. For example, 30 pixels at scale
    /// 0.8333 gives 37.
    /// </summary>
    protected void CreateBorders()
    {
        int borderWidth;
        int borderCount;           
        if (LetterBoxMode)
        {
            borderWidth = UIManager.GetTextureWidth(ManagedTextureID.PcBorder);
            // Example: a 1920-pixel-wide screen with 256-pixel tiles needs ceil(7.5) = 8 tiles per
            // edge. The row starts at the negated UI window x, the screen's left edge in UI
            // coordinates.
            borderCount = Mathf.CeilToInt((float)Screen.width / (float)borderWidth);
            Rect uIWindowRect = UIManager.UIWindowRect;
            float borderX = -uIWindowRect.x;
            for (int i = 0; i < borderCount; ++i)
            {
                UILabel bottomBorder = new UILabel(borderX, 0, 89, ManagedTextureID.PcBorder, UIManager) { Origin = OriginType.BottomLeft, Enabled = true };
                UILabel topBorder = new UILabel(borderX, 0, 89, ManagedTextureID.PcBorder, UIManager) { Origin = OriginType.TopLeft, Enabled = true };
                borderX += borderWidth;
            }
            BorderHeight = UIManager.GetTextureHeight(ManagedTextureID.PcBorder);
        }
        else
        {
            UILabel topBorder = new UILabel(0, 0, 90, ManagedTextureID.IpadBorder, UIManager) { Origin = OriginType.TopLeft };
            UILabel bottomBorder = new UILabel(0, 0, 90, ManagedTextureID.IpadBorder, UIManager) { Origin = OriginType.BottomLeft };
            Vector2 borderSize = new Vector2(UIManager.UIWidth, Mathf.RoundToInt(BorderHeight / m_uiScale) + 1);
            topBorder.SetSize(borderSize);
            topBorder.Enabled = true;
            bottomBorder.SetSize(borderSize);
            bottomBorder.Enabled = true;
        }
    }

    protected void CreateLegalScreenPresentation(Texture legalScreenTexture)
    {
        // The texture is scaled to full screen height while keeping its aspect ratio, then centred
        // horizontally. A 1024x768 texture on 1920x1080 becomes 1440 wide at x = 240.
        float legalScreenWidth = (float)(Screen.height * legalScreenTexture.width) / (float)legalScreenTexture.height;
        m_legalScreen = new UILabel(0.5f * (Screen.width - legalScreenWidth), 0, 0, legalScreenTexture, false, UIManager) { ScreenPositioningX = true, ScreenPositioningY = true, ScreenScalingX = true, ScreenScalingY = true, Enabled = true };
        m_legalScreen.SetSize(legalScreenWidth, Screen.height); 
    }

    /// <summary>
    /// Can be called when no legal screen exists; it then does nothing.
    /// </summary>
    protected void DestroyLegalScreenPresentation()
    {
        if (m_legalScreen != null)
        {
            m_legalScreen.Destroy();
            m_legalScreen = null;
        }
    }
    
    private static void SetDesktopQualitySettings()
    {
        QualityLevel = QualityLevel.Maximum;
        ms_audioMemoryBufferSize = 20971520; // 20 MB
    }

    private static void SetXBLAQualitySettings()
    {
        QualityLevel = QualityLevel.Maximum;
        ms_audioMemoryBufferSize = 20971520; // 20 MB
    }

    protected void UpdateMouseCursor(Vector2 positionInPixels)
    {
        // Converts the pixel position to UI space from a bottom-left origin, then subtracts half
        // the label size so the label is centred on the pointer. Without a cursor label nothing
        // happens.
        if (m_mouseCursorLabel != null)
            m_mouseCursorLabel.Position = UIManager.ScreenToUI(OriginType.BottomLeft, positionInPixels) - m_mouseCursorLabel.HalfSize;
    }

    /// <summary>
    /// Without an active profile, the previous volume factors stay in place.
    /// </summary>
    public void ProfileActivated()
    {
        PlayerProfile playerProfile = ProfileManager.ActivePlayerProfile;
        if (playerProfile != null)
        {
            m_effectsVolume = playerProfile.EffectsVolume;
            m_nonEffectsVolume = playerProfile.NonEffectsVolume;
        }
    }

    protected virtual void Awake()
    {
        try
        {
            Debug.Log("-------------- TWH_RELEASE ---------------------");
            
            DevelopMuteAllSounds = false;
                                      
            Application.targetFrameRate = 90;
                        
            Resources.UnloadUnusedAssets();
            
            ShowHardwareCursor = true;

            // Captured first, so that later screen-size and fullscreen comparisons use the values
            // at scene start.
            m_screenWidth = Screen.width;
            m_screenHeight = Screen.height;
            m_fullScreen = Screen.fullScreen;

            // The tuning components and the UI audio pool come from fixed child names under the
            // persistent mandatory-data object. A missing child throws, and the catch below
            // rethrows it.
            Transform mandatoryPrefab = GetMandatoryDataPrefab();
            UITuningValues = mandatoryPrefab.FindChild("UITuningValues").GetComponent<UITuningValues>();
            GameTuningValues = mandatoryPrefab.FindChild("GameTuningValues").GetComponent<GameTuningValues>();
            m_soundTuningValuesVolumes = mandatoryPrefab.FindChild("SoundTuningValuesVolumes").GetComponent<SoundTuningValuesVolumes>();
            Transform uiAudioPlayer = mandatoryPrefab.FindChild("UIAudioPlayer");
            m_uiAudioSources = uiAudioPlayer.GetComponents<AudioSource>();
            m_uiAudioSourcesPlayTimes = new float[m_uiAudioSources.Length];
            foreach (AudioSource audioSource in m_uiAudioSources)
            {
                audioSource.priority = 2; // UI sound has higher priority, than cutscenes
            }

            if (GameTuningValues.PCAssetValues.GetComponent<PCAssetValues>() == null)
                Debug.LogError("The 'PCAssetValues' entry in 'GameTuningValues' has not been filled in or has been lost. Please assign");
            GameTuningValues.ForceRunModeTo = RunMode.None;
            GameTuningValues.ForceQualityLevelTo = QualityLevel.None;

            m_iPhoneGeneration = "Unknown";
            
            QualityLevel = QualityLevel.Iphone4S;
            RunMode = RunMode.Steam;

            ms_audioMemoryBufferSize = 5242880; // 5 MB
            RunMode = RunMode.Steam;
            if (GameTuningValues.ForceRunModeTo != RunMode.None)
                RunMode = GameTuningValues.ForceRunModeTo;
            // Steam and XBLA switch to maximum quality and the 20 MB buffer. Mobile keeps Iphone4S
            // and 5 MB. Any other mode logs an error.
            switch (RunMode)
            {
                case RunMode.Mobile:
                    break;
                case RunMode.Steam:
                    SetDesktopQualitySettings();
                    break;
                case RunMode.XBLA:
                    SetXBLAQualitySettings();
                    break;
                default:
                    Debug.LogError("Need Run Mode");
                    break;
            }
            if (GameTuningValues.ForceQualityLevelTo != QualityLevel.None)
                QualityLevel = GameTuningValues.ForceQualityLevelTo;

            // Published only after the run mode and quality level are settled.
            TheLevelBase = this;

            System.Random indeterminantRandomNumberGenerator = new System.Random();
            ms_visualRandom = new RandomGenerator(indeterminantRandomNumberGenerator.Next());

            m_runtimePlatform = Application.platform;

            // iPhone and Android get touch input. Any platform counted as PC or Mac gets desktop
            // input, with the XBLA flag set when the run mode is XBLA.
            if (RunningOnHandHeldDevice)
                m_inputCollector = new HandHeldDeviceInputCollector();
            else if (RunningOnPCMac)
                m_inputCollector = new DesktopInputCollector(RunMode == RunMode.XBLA);

            // **************** CREATE CAMERA

            GameObject cameraObject = GameObject.Find("Main Camera");
            if (cameraObject != null)
            {
                Camera = cameraObject.camera;
                Camera.cullingMask &= ~(1 << 8);                
                bool removeGlowObjects = false;               
                // The bloom components are looked up on this component's own GameObject, not on
                // the camera. Without real bloom they are destroyed, and at Iphone3GS quality or
                // lower every object tagged Glow is removed as well.
                TWDBloom[] twdBlooms = gameObject.GetComponents<TWDBloom>();
                if (!DoRealBloom)
                {
                    foreach (TWDBloom twdBloom in twdBlooms)
                        DestroyImmediate(twdBloom);
                    removeGlowObjects = QualityLevel <= QualityLevel.Iphone3GS;
                }
             
                if (removeGlowObjects)
                {
                    foreach (GameObject go in GameObject.FindGameObjectsWithTag("Glow"))
                    {
                        DestroyImmediate(go);
                    }
                }

                cameraObject = GameObject.Find("UI Camera");
                if (cameraObject != null)
                {
                    UICamera = cameraObject.camera;
                    UICamera.orthographicSize = 0.5f * Camera.pixelHeight;
                    UICamera.transform.position = Vector3.zero;
                }
            }

            if (RunMode == RunMode.Mobile)
            {
                GameObject DubiousCameraToDestroy = GameObject.Find("ProjectionCamera");
                if (DubiousCameraToDestroy != null)
                {
                    DestroyImmediate(DubiousCameraToDestroy);
                }
            }

		    // Runs after QualityLevel is final, because each group keeps only the children that
		    // the current quality level allows.
		    GameObject[] highSpecGroups = GameObject.FindGameObjectsWithTag("High_Spec");            		    
		    foreach (GameObject highSpecGroup in highSpecGroups)
		    {
			   ProcessHighSpecGroup(highSpecGroup);
		    }

            // Computed last, because GetUIScale depends on the final RunMode.
            m_uiScale = GetUIScale();

        }
        catch (System.Exception exception)
        {
            // Each lifecycle method hands the exception to SaveException, then rethrows with a
            // bare throw so Unity still reports it with its original stack trace.
            SaveException(exception);
            throw;
        }
    }

	/// <summary>
	/// Children of a High_Spec group are named after QualityLevel values, and each child above the
	/// current QualityLevel is removed. A name that does not parse is logged and treated as
	/// Iphone3GS. Collecting the children before destroying them also keeps the index loop stable,
	/// because DestroyImmediate removes a child from the transform at once.
	/// </summary>
	private static void ProcessHighSpecGroup(GameObject highSpecGroup)
	{
		// We're forced to delete these first and individually, otherwise Unity warns about
		// modification of destroyed object when we attempt to access it via the group object
		List<GameObject> levelSpecificObjectsThatShouldNotBeInThisScene = new List<GameObject>();
		for (int qualityLevelChildIndex = 0; qualityLevelChildIndex < highSpecGroup.transform.childCount; ++qualityLevelChildIndex)
		{
			Transform qualityLevelChild = highSpecGroup.transform.GetChild(qualityLevelChildIndex);
			QualityLevel highSpecQualityLevel = QualityLevel.Iphone3GS;
			try
			{
                highSpecQualityLevel = (QualityLevel)System.Enum.Parse(typeof(QualityLevel), qualityLevelChild.name);
			}
			catch
			{
				Debug.LogError("Unknown quality level '" + qualityLevelChild.name + "' in high spec group '" + highSpecGroup.name + "'");
			}
			if (highSpecQualityLevel > QualityLevel)
			{
				levelSpecificObjectsThatShouldNotBeInThisScene.Add(qualityLevelChild.gameObject);
			}
		}

		foreach (GameObject levelSpecificObjectThatShouldNotBeInThisScene in levelSpecificObjectsThatShouldNotBeInThisScene)
		{
			DestroyImmediate(levelSpecificObjectThatShouldNotBeInThisScene);
		}
	}

    /// <summary>
    /// Example on Steam: at 1920x1080 (about 1.78, so not below 1.5), 1920 / 960 = 2 is not above
    /// 2, giving min(1080 / 640, 1) = 1. At 800x600, 600 / 640 is not above 2, giving min(800 /
    /// 960, 1) ≈ 0.83. On Mobile at 2048x1536, 1536 / 640 = 2.4 &gt; 2 gives 2.
    /// </summary>
    public static float GetUIScale()
    {
        int factorIfHighDensity = RunMode == RunMode.Mobile ? 2 : 1;
        float wantedAspectRatio = 3.0f / 2.0f;
        float currentAspectRatio = (float)Screen.width / (float)Screen.height;
        return currentAspectRatio < wantedAspectRatio ? (Screen.height / 640.0f > 2 ? factorIfHighDensity : Mathf.Min(Screen.width / 960.0f, 1)) : (Screen.width / 960.0f > 2 ? factorIfHighDensity : Mathf.Min(Screen.height / 640.0f, 1));
    }

    /// <summary>
    /// Passed to LanguageManager as its change callback. It drops the UI's cached formatted strings
    /// so they are rebuilt in the new language.
    /// </summary>
    void OnLanguageChanged()
    {
        UIManager.ClearFormattedStrings();
        m_languageChanged = true;
    }

    protected virtual void Start()
    {
        try
        {            
            CreateUnityMessageListener();
            InitialiseWavePanItems();
            m_bufferedEvents.Clear();
            // Menus are darkened unless the scene name contains night.
            Menu.DarkenMenus = !Application.loadedLevelName.Contains("night");
            Time.timeScale = 1;
            // Runs before the spot sources are set up, so their first volumes already use the
            // profile's effects factor.
            ProfileActivated();
            m_spotSources = GameObject.FindGameObjectsWithTag("SpotSource");
            m_spotSourceOriginalVolumes = new float[m_spotSources.Length];
            for (int spotSourceIndex = 0; spotSourceIndex < m_spotSources.Length; ++spotSourceIndex)
            {
                GameObject spotSource = m_spotSources[spotSourceIndex];
                AudioSource spotSourceAudioSource = spotSource.GetComponent<AudioSource>();
                // The unscaled volume is recorded before any change. SetSpotSourceVolumes below
                // then replaces the multiplied value with original × SpotSourceVolume.
                m_spotSourceOriginalVolumes[spotSourceIndex] = spotSourceAudioSource.volume;
                spotSourceAudioSource.volume *= m_effectsVolume;
                SpotSource spotSourceComponent = spotSource.GetComponent<SpotSource>();
                // Only sources whose minimum quality is met get a clip loaded from
                // Audio/SpotSources/ and start playing.
                if (spotSourceComponent != null && spotSourceComponent.MinimumQuality <= QualityLevel)
                {
                    spotSourceAudioSource.clip = (AudioClip)Resources.Load("Audio/SpotSources/" + spotSourceComponent.AudioClipName, typeof(AudioClip));
                    spotSourceAudioSource.Play();
                }                
            }
            SetSpotSourceVolumes();

            UISkins.SetUISkins(UITuningValues, m_uiScale, false);
            Language preferredLanguageIfNotSetInProfile = Language.International;
            // Uses the profile's language, or International when no profile is active or its
            // language is None.
            Language language = ProfileManager.ActivePlayerProfile != null ? (ProfileManager.ActivePlayerProfile.Language == Language.None ? preferredLanguageIfNotSetInProfile : ProfileManager.ActivePlayerProfile.Language) : preferredLanguageIfNotSetInProfile;
            LanguageManager = new LanguageManager(language, OnLanguageChanged);
            if (!LanguageManager.LoadLocalizedGameTextStrings(RunMode == RunMode.Mobile ? GameTuningValues.LocalizedStringsMobile : GameTuningValues.LocalizedStringsPCMac))
            {
            }
            if (!LanguageManager.LoadLocalizedStoryStrings(GameTuningValues.LocalizedStoryStrings))
            {
            }
            // The UIManager needs the input collector and m_uiScale from Awake. CreateUIRectangle
            // needs the UIManager, and the catalogs need GameTuningValues.
            CreateUIManager();
            CreateUIRectangle();
            CreateUpgradesCatalog();
           
            // **************** CREATE GAME FLOW CONTROLLER

            if (m_runGameFlowCommands)
            {
                // The game flow is built only when this GameObject carries a GameFlowDescription.
                // It receives the LanguageManager created just above and the skip-button sounds.
                GameFlowDescription gameFlowDescription = (GameFlowDescription)GetComponent<GameFlowDescription>();
                if (gameFlowDescription != null)
                {
                    m_gameFlowController = GameFlowController.CreateGameFlowController(this, gameFlowDescription, LanguageManager, m_skipGameFlowTextButtonSound, m_skipGameFlowTextButtonSoundVolume, m_skipRestOfCutsceneButtonSound, m_skipRestOfCutsceneButtonSoundVolume);
                }
                else
                {
                    m_runGameFlowCommands = false;
                }
            }

            // **************** CREATE SOUND PLAYERS

            GameObject obj = GameObject.Find("MusicPlayer");
            if (obj != null)
            {
                m_musicPlayer = (MusicPlayer)obj.GetComponent<MusicPlayer>();
                if (m_baseInitializesMusicPlayer)
                {
                    m_musicPlayer.Initialize(null); // This auto-selects a level music track
                }
            }

            obj = GameObject.Find("AmbientPlayer");
            if (obj != null)
            {
                // The source starts silent, and the captured original volume is kept for
                // AmbientVolume to scale from.
                m_ambientAudioSource = (AudioSource)obj.audio;
                m_ambientAudioSourceOriginalVolume = m_ambientAudioSource.volume;
                m_ambientAudioSource.volume = 0;
                m_ambientAudioSource.priority = 0; // Ambient sound has higher priority, than cutscenes
            }
        }
        catch (System.Exception exception)
        {
            SaveException(exception);
            throw;
        }
    }

    /// <summary>
    /// Mobile is skipped, as is any screen no wider than 3:2. Example: at 1920x1080 and m_uiScale
    /// 1, the ratio 1.5 / 1.778 = 0.84375 gives a 1620-pixel-wide rect starting at x = (1920 −
    /// 1620) / 2 = 150, full height.
    /// </summary>
    protected virtual void CreateUIRectangle()
    {
        if (RunMode == RunMode.Mobile)
            return;
        
        const float wantedAspectRatio = 3.0f / 2.0f;
        float currentAspectRatio = (float)Screen.width / (float)Screen.height;
        if (currentAspectRatio > wantedAspectRatio)
        {
            float scarString = wantedAspectRatio / currentAspectRatio;
            // Clearing the lowest bit rounds the width down to an even pixel count; 1621 becomes
            // 1620.
            float uiWidth = Mathf.RoundToInt(Screen.width * scarString) & ~1;
            float uiHeight = Screen.height;
            UIManager.CreateUIRect(new Rect(Mathf.RoundToInt((Screen.width - uiWidth) * 0.5f / m_uiScale), Mathf.RoundToInt((Screen.height - uiHeight) * 0.5f) / m_uiScale, uiWidth / m_uiScale, uiHeight / m_uiScale), false, false);
        }
    }

    /// <summary>
    /// Needs the arrays built in Start. Recomputing from the stored originals each frame means the
    /// effects volume can change repeatedly without drift.
    /// </summary>
    protected void SetSpotSourceVolumes()
    {
        for (int spotSourceIndex = 0; spotSourceIndex < m_spotSources.Length; ++spotSourceIndex)
        {
            m_spotSources[spotSourceIndex].audio.volume = m_spotSourceOriginalVolumes[spotSourceIndex] * SpotSourceVolume;
        }
    }

    protected virtual void Update()
    {                
        try
        {
            if (CheckUnallowedFullscreenChange())
                return;

            // On a resize, the UI camera, the UI manager and the UI rectangle are updated before
            // the new size is stored, so this runs once per change.
            if (m_screenWidth != Screen.width || m_screenHeight != Screen.height)
            {
                UICamera.orthographicSize = 0.5f * Camera.pixelHeight;
                UIManager.ScreenSizeChanged();
                CreateUIRectangle();
                m_screenWidth = Screen.width;
                m_screenHeight = Screen.height;
            }

            m_deltaTime = Time.deltaTime;

            ProfileManager.Update();
            // Consumes the events OnGUI buffered since the last Update, then clears them so each
            // event is delivered once.
            m_inputCollector.Update(m_bufferedEvents);
            m_bufferedEvents.Clear();
            IOSHelpers.UpdateScreenOrientation();
            // Needs the persistent listener from CreateUnityMessageListener; the component is
            // looked up again every frame.
            UnityMessageInterface unityMessageInterface = (UnityMessageInterface)UnityMessageInterfaceGameObject.GetComponent(typeof(UnityMessageInterface));
            unityMessageInterface.ProcessMessages(false);
            // Both time arguments receive the same frame delta here, so pausing does not change
            // the step size the flow gets.
            UpdateGameFlowController(m_deltaTime, m_deltaTime);
            UpdateAchievementsDisplay();
            // Advances the load countdown started by LoadLevel; the scene switch happens inside
            // this call.
            UpdateLevelLoading();
            UpdateMouseCursor(Input.mousePosition);
            SetSpotSourceVolumes();
            if (m_musicPlayer != null)
                m_musicPlayer.FramestepUpdate(m_deltaTime);
        }
        catch (System.Exception exception)
        {
            SaveException(exception);
            throw;
        }
    }

    protected virtual void OnGUI()
    {        
        try
        {            
            bool eventRefreshType = Event.current.type == EventType.Repaint;
            // Repaint and Layout events are excluded. Every other event is copied with
            // Input.mousePosition, which is in bottom-left pixel coordinates, instead of the
            // event's own GUI position.
            if (!eventRefreshType && Event.current.type != EventType.Layout)
            {                
                Event newEvent = new Event();
                newEvent.type = Event.current.type;
                newEvent.keyCode = Event.current.keyCode;               
                newEvent.mousePosition = Input.mousePosition;
                m_bufferedEvents.Add(newEvent);
            }
            
            // Drawing happens only on Repaint. In the order UI, upgrades HUD, game flow,
            // achievement, each later layer is drawn over the earlier ones. The dialogs run on
            // every event type.
            if (eventRefreshType)
            {
                // UI draws first
                UIManager.DrawGUI();
                if (UpgradesHUD.TheUpgradesHUD != null)
                {
                    UpgradesHUD.TheUpgradesHUD.DrawGUI();
                }

                if (m_gameFlowController != null)
                    m_gameFlowController.DrawGUI();

                if (ms_achievementDisplay != null)
                    ms_achievementDisplay.DrawGUI();
            }
            // Dialogs after that
            UIDialogs.DialogDisplay.Instance().OnGUI(eventRefreshType);
        }
        catch (System.Exception exception)
        {
            SaveException(exception);
            throw;
        }
    }
    
    protected void SaveException(System.Exception exception)
    {
    }

    /// <summary>
    /// Needs m_uiScale and the input collector from Awake, and the UI tuning atlases and shaders.
    /// </summary>
    protected void CreateUIManager()
    {
        UIManager = new UIManager(UITuningValues.UIAtlases, m_uiScale, m_inputCollector, UITuningValues.OpaqueSpriteShader, UITuningValues.TransparentSpriteShader);
    }

    /// <summary>
    /// The post-decrement test fires exactly once per LoadLevel. Starting from 10, the tenth call
    /// sees 1 &gt; 0 and then 0 &lt;= 0, so it loads; later calls see values at or below 0 and only
    /// keep counting down. From the Startup scene it loads the target directly; from any other
    /// scene it loads EmptyLoading and leaves the target in EmptyLoading.LevelNameToLoad.
    /// </summary>
    protected void UpdateLevelLoading()
    {
        if (ms_loadLevelFrameDelay-- > 0 && ms_loadLevelFrameDelay <= 0)
        {
            // Wait some frames because iPhone 3GS needs time to free its memory if a video jingle was played 
            bool loadedLevelIsStartup = Application.loadedLevelName == "Startup";
            string levelName = loadedLevelIsStartup ? EmptyLoading.LevelNameToLoad : "EmptyLoading";
            Application.LoadLevel(levelName);
        }
    }

    /// <summary>
    /// A true result from the display's Update means it is finished; the display is then destroyed
    /// and forgotten.
    /// </summary>
    protected static void UpdateAchievementsDisplay()
    {
        if (ms_achievementDisplay != null)
        {
            if (ms_achievementDisplay.Update())
            {
                ms_achievementDisplay.Destroy();
                ms_achievementDisplay = null;
            }
        }
    }

    protected void RecordInputComment(string comment)
    {
    }

    /// <summary>
    /// Measures wall-clock time between calls, unaffected by Time.timeScale. Each call resets the
    /// reference point.
    /// </summary>
    protected float GetFrameTime()
    {
        var currentRealTime = Time.realtimeSinceStartup;
        var deltaRealTimeInSeconds = currentRealTime - m_previousRealtimeSinceStartup;
        m_previousRealtimeSinceStartup = currentRealTime;
        return deltaRealTimeInSeconds;
    }

    protected bool DoRealBloom
    {
        get { return RunMode != RunMode.Mobile; } 
    }

    /// <summary>
    /// Checks the category of every UnitType value, casting 0 to count − 1, for an upgrade that
    /// cancels the given unit's recruitment command cost. It returns the first such upgrade that
    /// the active profile has purchased at a level with a positive bonus, and sets present. When
    /// nothing qualifies, present is left untouched, so the caller must initialize it.
    /// </summary>
    protected static UpgradesCatalog.UpgradeType UpgradeNullifyingRecruitmentCommandCostForUnit(UnitType unitType, ref bool present)
    {
        int numTypes = System.Enum.GetValues(typeof(UnitType)).Length;
        for (int i = 0; i < numTypes; i++)
        {
            bool validCategory = false;
            UpgradesCatalog.Category category = UpgradesCatalog.UnitUpgradeCategory((UnitType)i, ref validCategory);
            if (validCategory)
            {
                UpgradesCatalog.UpgradeType upgradeType = WorkingCatalog.UpgradeNullifyingRecruitmentCommandCostForUnit(category, unitType);
                if (upgradeType != UpgradesCatalog.UpgradeType.None)
                {
                    int upgradeIndex = WorkingCatalog.CategoryUpgradeLineIndex(category, upgradeType);
                    if (upgradeIndex >= 0)
                    {
                        if (ProfileManager.ActivePlayerProfile != null)
                        {
                            for (int upgradeLevel = 0; upgradeLevel < 3; ++upgradeLevel)
                            {
                                if (ProfileManager.ActivePlayerProfile.IsUpgradePurchased((int) category, upgradeIndex, upgradeLevel)
                                 && WorkingCatalog.CategoryUpgradeLines[(int) category][upgradeIndex].Upgrades[upgradeLevel].BonusValue > 0)
                                {
                                    present = true;
                                    return upgradeType;
                                }
                            }
                        }
                    }
                }
            }
        }
        return UpgradesCatalog.UpgradeType.None;
    }

    /// <summary>
    /// Searches only the building's category. If several purchased levels have positive bonuses,
    /// the loop keeps the last, so level ends at the highest one. For example, levels 0 and 1
    /// bought gives level 1. With no match, level is left untouched and None is returned.
    /// </summary>
    protected static UpgradesCatalog.UpgradeType UpgradeWhichEnhancesRecruitmentElite(UnitType buildingType, UnitType unitType, ref int level)
    {
        bool validCategory = false;
        UpgradesCatalog.UpgradeType upgradeType = UpgradesCatalog.UpgradeType.None;
        UpgradesCatalog.Category category = UpgradesCatalog.UnitUpgradeCategory(buildingType, ref validCategory);
        if (validCategory)
        {
            UpgradesCatalog.UpgradeType upgradesEnhancementRecruitment = WorkingCatalog.UpgradeWhichEnhancesRecruitmentElite(category, unitType);
            if (upgradesEnhancementRecruitment != UpgradesCatalog.UpgradeType.None)
            {
                int upgradeIndex = WorkingCatalog.CategoryUpgradeLineIndex(category, upgradesEnhancementRecruitment);
                if (upgradeIndex >= 0)
                {
                    if (ProfileManager.ActivePlayerProfile != null)
                    {
                        for (int upgradeLevel = 0; upgradeLevel < 3; ++upgradeLevel)
                        {
                            if (ProfileManager.ActivePlayerProfile.IsUpgradePurchased((int) category, upgradeIndex, upgradeLevel)
                             && WorkingCatalog.CategoryUpgradeLines[(int) category][upgradeIndex].Upgrades[upgradeLevel].BonusValue > 0)
                            {
                                level = upgradeLevel;
                                upgradeType = upgradesEnhancementRecruitment;
                            }
                        }
                    }
                }
            }
        }
        return upgradeType;
    }

    /// <summary>
    /// Returns the catalog's upgrade type whenever one exists for the building's category, even if
    /// nothing is purchased. enhancement is set only from purchased levels with a positive bonus,
    /// and the highest such level wins. Callers must therefore check enhancement, which stays
    /// untouched when no level qualifies.
    /// </summary>
    protected static UpgradesCatalog.UpgradeType UpgradeEnhancementRecruitmentTime(UnitType buildingType, UnitType unitType, ref float enhancement)
    {
        bool validCategory = false;
        UpgradesCatalog.Category category = UpgradesCatalog.UnitUpgradeCategory(buildingType, ref validCategory);
        UpgradesCatalog.UpgradeType upgradeType = UpgradesCatalog.UpgradeType.None;
        if (validCategory)
        {
            upgradeType = WorkingCatalog.UpgradeEnhancementRecruitmentTime(category, unitType);
            if (upgradeType != UpgradesCatalog.UpgradeType.None)
            {
                int upgradeIndex = WorkingCatalog.CategoryUpgradeLineIndex(category, upgradeType);
                if (upgradeIndex >= 0)
                {
                    if (ProfileManager.ActivePlayerProfile != null)
                    {
                        for (int upgradeLevel = 0; upgradeLevel < 3; ++upgradeLevel)
                        {
                            if (ProfileManager.ActivePlayerProfile.IsUpgradePurchased((int) category, upgradeIndex, upgradeLevel))
                            {
                                float upgradeEnhancement = WorkingCatalog.CategoryUpgradeLines[(int) category][upgradeIndex].Upgrades[upgradeLevel].BonusValue;
                                if (upgradeEnhancement > 0)
                                {
                                    enhancement = upgradeEnhancement;
                                }
                            }
                        }
                        return upgradeType;
                    }
                }
            }
        }
        return upgradeType;
    }

    /// <summary>
    /// Counts only a purchased level whose bonus is exactly 100; any other value, even higher, does
    /// not make recruitment instant.
    /// </summary>
    protected static UpgradesCatalog.UpgradeType UpgradeEnhancementRecruitmentInstant(UnitType buildingType, UnitType unitType)
    {
        bool validCategory = false;
        UpgradesCatalog.Category category = UpgradesCatalog.UnitUpgradeCategory(buildingType, ref validCategory);
        if (validCategory)
        {
            UpgradesCatalog.UpgradeType upgradeType = WorkingCatalog.UpgradeEnhancementRecruitmentInstant(category, unitType);
            if (upgradeType != UpgradesCatalog.UpgradeType.None)
            {
                int upgradeIndex = WorkingCatalog.CategoryUpgradeLineIndex(category, upgradeType);
                if (upgradeIndex >= 0)
                {
                    if (ProfileManager.ActivePlayerProfile != null)
                    {
                        for (int upgradeLevel = 0; upgradeLevel < 3; ++upgradeLevel)
                        {
                            if (ProfileManager.ActivePlayerProfile.IsUpgradePurchased((int) category, upgradeIndex, upgradeLevel)
                             && WorkingCatalog.CategoryUpgradeLines[(int) category][upgradeIndex].Upgrades[upgradeLevel].BonusValue == 100)
                            {
                                return upgradeType;
                            }
                        }
                    }
                }
            }
        }
        return UpgradesCatalog.UpgradeType.None;
    }

    /// <summary>
    /// A plain substring test, so Chap1_301_SD matches and Chap1_10_GP does not.
    /// </summary>
    protected static bool IsExperienceLevel(string levelName)
    {
        return levelName.Contains("_SD");
    }

    /// <summary>
    /// Default allows every pause change; subclasses can veto.
    /// </summary>
    public virtual bool CanChangePausedStatus(bool to)
    {
        return true;
    }

    /// <summary>
    /// Only sets the static flag; UpdateGameFlowController reads it to pick which time to use.
    /// </summary>
    protected virtual void Pause(bool paused)
    {
        Paused = paused;
    }

    /// <summary>
    /// Unity calls this when the application is suspended or resumed. It resets any purchase in
    /// progress, ends or starts the metrics session, and resets the input collector so touches from
    /// before the suspension are dropped.
    /// </summary>
    protected void OnApplicationPause(bool pause)
    {
        InGamePurchasingInterface.ResetTransaction();
        if (pause)
            GameMetricsInterface.EndSession();
        else
            GameMetricsInterface.StartSession();
        if (m_inputCollector != null)
            m_inputCollector.Reset();
    }

    /// <summary>
    /// Acts on every tagged spot source, including ones Start did not start because their quality
    /// requirement was not met.
    /// </summary>
    protected void PauseSpotSources(bool pause)
    {
        foreach (GameObject spotSource in m_spotSources)
        {
            if (pause)
                spotSource.audio.Pause();
            else
                spotSource.audio.Play();
        }
    }

    /// <summary>
    /// Immutable description of one scene, built only from the static table; its setters are
    /// private.
    /// </summary>
    public class LevelDescription
    {
        /// <summary>
        /// Shorter form used by the table rows without a challenge; it sets the challenge to
        /// ChallengeType.None.
        /// </summary>
        public LevelDescription(string name, bool isGameplayLevel, bool isMultiplayer, bool isSkirmish, LocalizedStringID localizedNameStringID, LocalizedStoryStringID preLevelLetterStringID, LocalizedStoryStringID postLevelLetterStringID)
            : this(name, isGameplayLevel, isMultiplayer, isSkirmish, localizedNameStringID, preLevelLetterStringID, postLevelLetterStringID, ChallengeType.None)
        {
        }

        public LevelDescription(string name, bool isGameplayLevel, bool isMultiplayer, bool isSkirmish, LocalizedStringID localizedNameStringID, LocalizedStoryStringID preLevelLetterStringID, LocalizedStoryStringID postLevelLetterStringID, ChallengeType challenge)
        {
            PostLevelLetterStringID = postLevelLetterStringID;
            PreLevelLetterStringID = preLevelLetterStringID;
            LocalizedNameStringID = localizedNameStringID;
            IsMultiplayer = isMultiplayer;
            IsGameplayLevel = isGameplayLevel;
            IsSkirmish = isSkirmish;
            FileName = name;
            Challenge = challenge;
        }

        public string FileName { get; private set; }
        public bool IsGameplayLevel { get; private set; }
        public bool IsMultiplayer { get; private set; }
        public bool IsSkirmish { get; private set; }
        public LocalizedStringID LocalizedNameStringID { get; private set; }
        public LocalizedStoryStringID PreLevelLetterStringID { get; private set; }
        public LocalizedStoryStringID PostLevelLetterStringID { get; private set; }
        public ChallengeType Challenge { get; private set; }
    }
}
