/*
 * Shows the end-of-level summary. Unless the focal point is zero, it first pans and zooms the
 * camera to that point and waits 4 seconds of real time. It keeps updating while paused, ignores
 * finger input and ends itself once the summary has been dismissed, with the dismissal forwarded
 * to the caller's callback. The remaining wait can be saved and restored as text.
 */
using UnityEngine;
using System.IO;

public class LevelSummaryInputBehaviour : InputBehaviour
{
    private const float CameraPanTime = 2;
    private const float CameraZoomTime = 3;
    private const float AdditionalFadeDelay = 1.0f;

    private LevelSummary m_summary;
    private float m_focusTime;
    private readonly LevelSummary.OnDismissed m_externalOnSummaryDismissed;
    private readonly AudioClip m_dismissedButtonSound;
    private readonly AudioClip m_replayButtonSound;
    private readonly AudioClip m_scoreDetailsClickedSound;
    private readonly float m_dismissedButtonSoundVolume;
    private readonly float m_replayButtonSoundVolume;
    private readonly float m_scoreDetailsClickedSoundVolume;

    public LevelSummaryInputBehaviour(Vector3 focalPoint, LevelSummary.OnDismissed externalOnSummaryDismissed, AudioClip dismissedButtonSound, float dismissedButtonSoundVolume, AudioClip replayButtonSound, float replayButtonSoundVolume, AudioClip scoreDetailsClickedSound, float scoreDetailsClickedSoundVolume):base(Level.TheLevel)
    {
        m_externalOnSummaryDismissed = externalOnSummaryDismissed;
        m_dismissedButtonSound = dismissedButtonSound;
        m_dismissedButtonSoundVolume = dismissedButtonSoundVolume;
        m_replayButtonSound = replayButtonSound;
        m_replayButtonSoundVolume = replayButtonSoundVolume;
        m_scoreDetailsClickedSound = scoreDetailsClickedSound;
        m_scoreDetailsClickedSoundVolume = scoreDetailsClickedSoundVolume;
        Debug.Log("LevelSummaryInputBehaviour focalPoint = "+focalPoint);
        if (focalPoint == Vector3.zero)
        {
            CreateLevelSummary();
        }
        else
        {
            // Counted down with real time, so pausing does not stop the wait.
            m_focusTime = 4f;
            m_level.StartForcedScrollAction(m_level.ConstrainedCameraPosition(focalPoint, 1f).x, CameraPanTime, AdditionalFadeDelay, CameraZoomTime);
        }
    }

    public override bool UpdateWhenPaused()
    {
        return true;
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

    public override UpdateResult FrameStepUpdate(float deltaGameTime, float deltaRealTime)
    {
        if (m_summary != null)
        {
            m_summary.Update();
            return UpdateResult.KeepMe;
        }

        // Reached only when no summary is showing: the wait is counted down and the summary then
        // opened. After a dismissal m_focusTime is already at or below 0, so the behaviour ends.
        if (m_focusTime > 0)
        {
            m_focusTime -= deltaRealTime;

            if (m_focusTime <= 0)
            {
                CreateLevelSummary();
            }

            return UpdateResult.KeepMe;
        }

        return UpdateResult.DestroyMe;
    }

    /// <summary>
    /// Writes a start marker, one state line with the remaining wait, and an end marker for
    /// LoadState.
    /// </summary>
    public void SaveState(StreamWriter writer)
    {
        writer.WriteLine("summaryinputbehaviour start");
        writer.WriteLine("{0} {1}", "state", m_focusTime);
        writer.WriteLine("summaryinputbehaviour end");
    }

    public virtual void LoadState(TextReader reader)
    {
        // Skips the start marker. The loop then reads lines until the first word is not state,
        // which consumes the end marker. A saved wait at or below 0 means the wait had finished,
        // so the summary is created at once.
        string line = reader.ReadLine();
        
        bool done = false;
        while (!done)
        {
            string[] words = reader.ReadWords(' ');
            switch (words[0])
            {
                case "state":
                    m_focusTime = float.Parse(words[1]);
                    if (m_focusTime <= 0)
                    {
                        CreateLevelSummary();
                    }                        
                    break;

                default:
                    done = true;
                    break;
            }
        }
    }

    private void CreateLevelSummary()
    {
        m_summary = new LevelSummary(LocalOnSummaryDismissed, m_dismissedButtonSound, m_dismissedButtonSoundVolume, m_replayButtonSound, m_replayButtonSoundVolume, m_scoreDetailsClickedSound, m_scoreDetailsClickedSoundVolume);
    }

    private void LocalOnSummaryDismissed(bool replayLevel, long score)
    {
        // The summary is destroyed and cleared before the callback runs, so FrameStepUpdate ends
        // this behaviour on its next call.
        if (m_summary != null)
        {
            m_summary.Destroy();
            m_summary = null;
        }

        m_externalOnSummaryDismissed(replayLevel, score);
    }
}
