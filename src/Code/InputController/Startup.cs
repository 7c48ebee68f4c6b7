using System.IO;
using UnityEngine;

public class Startup : LevelBase
{
    public Texture LegalScreen;

    private bool m_loadLevelStarted;
    private bool m_firstTime = true;
    private bool m_secondTime;

    /// <summary>
    /// Evaluated once, on first use of the class. When Steam asks for a restart, Awake quits and
    /// the legal screen is never created.
    /// </summary>
    private static readonly bool SteamRestart = SteamInterface.RestartAppIfNecessary();

    protected override void Awake()
    {
        if (SteamRestart)
        {
            Application.Quit();
        }

        m_allowFullScreenChanges = true;//we do want to allow to go directly into a level after quitting (changing resolution)
        base.Awake();
    }

    protected override void Start()
    {
        // On things like the ipad the 'Awake' state is read before the device is ready so the screen resolution is reported to be the default resolution of the emulator.
        // the Start state seems more reliable.

        base.Start();
    }

    private float m_timeLeftToShowLegalScreen = 2.0f;

    protected override void Update()
    {
        // Checked before the first-frame block, so the UI is built a frame after
        // SetStartupResolution and uses the new resolution.
        if (m_secondTime)
        {                       
            CreateUIManager();
            CreateUIRectangle();
            if (!SteamRestart)
                CreateLegalScreenPresentation(LegalScreen);
            m_secondTime = false;
        }

        if (m_firstTime)
        {
            if (RunMode == RunMode.Steam)
                SetStartupResolution();

            m_firstTime = false;
            m_secondTime = true;
        }

        // Capping a step at 0.1 s stops one long frame from consuming the legal screen time, so it
        // lasts at least 20 frames.
        float dt = Mathf.Min(Time.deltaTime, 0.1f);

        m_timeLeftToShowLegalScreen -= dt;

        if (m_timeLeftToShowLegalScreen > 0.0f)
        {
            base.Update();
            return;
        }        

        // Loads the title menu only once, even though Update keeps running.
        if (!m_loadLevelStarted)
        {
            Main.ShowLegalScreen = true;
            LoadLevel("title_menu", false);
			m_loadLevelStarted = true;
        }

        base.Update();
    }

    protected override void LoadState(TextReader reader){}
}
