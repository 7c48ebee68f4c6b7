/*
 * Plays one sound at a time for a building, driven by TimeStepUpdate on each step after Initialize
 * has added its own AudioSource. Each step it picks a target state from the building's health and
 * attack status, then moves towards it. Destruction starts at once. Other changes fade the current
 * sound to silence, drop to None, and fade the new clip in on the step that fade-out ends. Volume,
 * distances, clip and pitch come from AudioHelperBuildings per building type, or from
 * Level.SoundTuningValuesBuildings for destruction, and Pause freezes both the source and this
 * state machine.
 */
using UnityEngine;

public class BuildingAudioPlayer : MonoBehaviour
{
    private enum AudioState
    {
        None,
        Ambience,
        Fire,
        Destruction
    }

    private Level m_level;
    private AudioSource m_audioSource;
    private BuildingUnit m_buildingUnit;
    private AudioClip m_ambientSoundClip;
    private AudioClip m_fireSoundClip;
    private AudioClip m_destructionSoundClip;
    /// <summary>
    /// State whose clip is configured; it is set to the target as soon as a change is handled, and
    /// reset to None when a fade to zero ends.
    /// </summary>
    private AudioState m_state;
    private AudioState m_nextState;
    private float m_stateChangeTime;
    private float m_time;
    /// <summary>
    /// Linear fade parameters set by StartFade; while m_fading is true the fade, not GetVolume,
    /// drives the source volume.
    /// </summary>
    private bool m_fading;
    private float m_fadeStartVolume;
    private float m_fadeEndVolume;
    private float m_fadeDuration;
    private float m_fadeTimeRemaining;
    private bool m_paused;

    public void Initialize(Level level, BuildingUnit buildingUnit)
    {
        m_level = level;
        m_buildingUnit = buildingUnit;

        // Adds a dedicated AudioSource, which OnDestroy removes again; priority 100 sits inside
        // Unity's range of 0 (highest) to 256 (lowest).
        m_audioSource = (AudioSource)gameObject.AddComponent<AudioSource>();
        m_audioSource.priority = 100;

        // Clips are resolved once per building type and only decide which states
        // BuildingAudioState may return; ConfigureAudioSource looks each clip up again.
        m_ambientSoundClip = GetClip(AudioState.Ambience, buildingUnit.Type);
        m_fireSoundClip = GetClip(AudioState.Fire, buildingUnit.Type);
        m_destructionSoundClip = GetClip(AudioState.Destruction, buildingUnit.Type);

        m_state = AudioState.None;
        m_audioSource.Stop();
    }

    public void TimeStepUpdate(float deltaTime)
    {
        // Nothing advances before the level starts or while paused, so a fade resumes where it
        // stopped.
        if (!m_level.LevelStarted || m_paused)
        {
            return;
        }

        if (m_fading)
        {
            m_fadeTimeRemaining -= deltaTime;

            if (m_fadeTimeRemaining <= 0.0f)
            {
                m_fading = false;
                m_audioSource.volume = m_fadeEndVolume;

                // A fade to zero ends a fade-out: the source stops and the state drops to None,
                // which lets the code below fade in the pending state in this same step.
                if (m_fadeEndVolume == 0.0f)
                {
                    m_audioSource.Stop();
                    m_state = AudioState.None;
                }
            }
            else
            {
                // Fraction of the fade done; e.g. fading 0 to 0.8 over 2 s with 1.5 s left gives t
                // = 0.25 and volume 0.2.
                float t = (m_fadeDuration - m_fadeTimeRemaining) / m_fadeDuration;

                m_audioSource.volume = m_fadeStartVolume + (t * (m_fadeEndVolume - m_fadeStartVolume));
            }
        }
        else
        {
            // Outside a fade the volume is refreshed on every step, so a change to the level's
            // BuildingUnitVolume applies at once.
            m_audioSource.volume = GetVolume(m_state, m_buildingUnit.Type);
        }

        AudioState newState = BuildingAudioState;

        if (newState != m_state)
        {
            // Destruction interrupts whatever is playing with no fade, and its clip does not loop.
            if (newState == AudioState.Destruction)
            {
                BuildingAudioPlayer.ConfigureAudioSource(m_audioSource, newState, m_buildingUnit.Type, GetVolume(m_state, m_buildingUnit.Type));
                m_audioSource.Play();
            }
            else
            {
                // A sound is still active, so it is faded out first; m_state still becomes
                // newState below, and the fade's end resets it to None. Example: Ambience to Fire
                // fades ambience out over FadeoutTime, then Fire fades in from 0.
                if (m_state != AudioState.None)
                {
                    StartFade(m_audioSource.volume, 0.0f, Level.SoundTuningValuesBuildings.FadeoutTime);
                }
                else if (newState != AudioState.None)
                {
                    // Configured at volume 0 so the first audible level comes from the fade-in.
                    BuildingAudioPlayer.ConfigureAudioSource(m_audioSource, newState, m_buildingUnit.Type, 0.0f);
                    StartFade(0.0f, GetVolume(newState, m_buildingUnit.Type), Level.SoundTuningValuesBuildings.FadeinTime);
                }
            }

            m_state = newState;
        }
    }

    public void OnDestroy()
    {
        // Clears and destroys the AudioSource that Initialize added; the null check covers a
        // player destroyed before Initialize ran.
        if (m_audioSource != null)
        {
            m_audioSource.clip = null;
            m_audioSource.Stop();
            GameObject.Destroy(m_audioSource);
            m_audioSource = null;
        }
    }

    public void Pause(bool paused)
    {
        // Stops TimeStepUpdate from advancing fades or states while paused.
        m_paused = paused;

        if (paused)
        {
            m_audioSource.Pause();
        }
        else if (!m_audioSource.isPlaying)
        {
            m_audioSource.Play();
        }
    }

    private AudioState BuildingAudioState
    {
        get
        {
            // Checks run in priority order: destroyed, then under attack, then ambient. A missing
            // clip for the chosen case yields None with no fallback, so a building under attack
            // with no fire clip stays silent even if it has an ambient clip.
            if (m_buildingUnit.RemainingHitPoints <= 0 || m_buildingUnit.Destroyed)
            {
                return (m_destructionSoundClip ? AudioState.Destruction : AudioState.None);
            }

            if (m_buildingUnit.IsUnderAttack)
            {
                return (m_fireSoundClip ? AudioState.Fire : AudioState.None);
            }

            return (m_ambientSoundClip ? AudioState.Ambience : AudioState.None);
        }
    }

    private static void ConfigureAudioSource(AudioSource source, AudioState state, UnitType type, float volume)
    {
        // None stops the source and clears its clip and volume.
        if (state == AudioState.None)
        {
            source.Stop();
            source.clip = null;
            source.volume = 0;
            return;
        }

        source.rolloffMode = AudioRolloffMode.Linear;
        source.minDistance = GetMinDistance(state, type);
        source.maxDistance = GetMaxDistance(state, type);
        // Only Fire and Ambience loop; Destruction plays once.
        source.loop = (state == AudioState.Fire || state == AudioState.Ambience);
        source.clip = GetClip(state, type);
        source.volume = volume;
        // Pitch is randomised on each configuration between the state's min and max pitch, so
        // repeated sounds of one building type vary.
        source.pitch = LevelBase.VisualRandom(GetMinPitch(state, type), GetMaxPitch(state, type));
    }

    private void StartFade(float startVolume, float endVolume, float duration)
    {
        m_fadeDuration = duration;
        m_fadeTimeRemaining = duration;
        m_fadeStartVolume = startVolume;
        m_fadeEndVolume = endVolume;
        m_fading = true;

        // Starts playback if needed so that a fade-in on a stopped source is heard.
        if (!m_audioSource.isPlaying)
        {
            m_audioSource.Play();
        }
    }

    /// <summary>
    /// The lookups below share one pattern: Fire and Ambience vary by building type, Destruction
    /// uses one level-wide value, and None gets a neutral default (volume and distance 0, no clip,
    /// pitch 1).
    /// </summary>
    private static float GetVolume(AudioState state, UnitType buildingType)
    {
        // Every state's volume is scaled by the level's building volume.
        var unitVolume = Level.TheLevel.BuildingUnitVolume;

        switch (state)
        {
            case AudioState.Fire:
                return AudioHelperBuildings.BuildingFireVolume(buildingType) * unitVolume;
            case AudioState.Ambience:
                return AudioHelperBuildings.BuildingAmbVolume(buildingType) * unitVolume;
            case AudioState.Destruction:
                return Level.SoundTuningValuesBuildings.DestructionVolume * unitVolume;

            default:
                return 0;
        }
    }

    private static float GetMinDistance(AudioState state, UnitType buildingType)
    {
        switch (state)
        {
            case AudioState.Fire:
                return AudioHelperBuildings.BuildingFireMinDistance(buildingType);
            case AudioState.Ambience:
                return AudioHelperBuildings.BuildingAmbMinDistance(buildingType);
            case AudioState.Destruction:
                return Level.SoundTuningValuesBuildings.DestructionMinDistance;

            default:
                return 0;
        }
    }

    private static float GetMaxDistance(AudioState state, UnitType buildingType)
    {
        switch (state)
        {
            case AudioState.Fire:
                return AudioHelperBuildings.BuildingFireMaxDistance(buildingType);
            case AudioState.Ambience:
                return AudioHelperBuildings.BuildingAmbMaxDistance(buildingType);
            case AudioState.Destruction:
                return Level.SoundTuningValuesBuildings.DestructionMaxDistance;

            default:
                return 0;
        }
    }

    private static AudioClip GetClip(AudioState state, UnitType buildingType)
    {
        switch (state)
        {
            case AudioState.Fire:
                return AudioHelperBuildings.BuildingFireSound(buildingType);
            case AudioState.Ambience:
                return AudioHelperBuildings.BuildingAmbSound(buildingType);
            case AudioState.Destruction:
                return Level.SoundTuningValuesBuildings.DestructionSound;

            default:
                return null;
        }
    }

    private static float GetMinPitch(AudioState state, UnitType buildingType)
    {
        switch (state)
        {
            case AudioState.Fire:
                return AudioHelperBuildings.BuildingFireMinPitch(buildingType);
            case AudioState.Ambience:
                return AudioHelperBuildings.BuildingAmbMinPitch(buildingType);
            case AudioState.Destruction:
                return Level.SoundTuningValuesBuildings.DestructionMinPitch;

            default:
                return 1;
        }
    }

    private static float GetMaxPitch(AudioState state, UnitType buildingType)
    {
        switch (state)
        {
            case AudioState.Fire:
                return AudioHelperBuildings.BuildingFireMaxPitch(buildingType);
            case AudioState.Ambience:
                return AudioHelperBuildings.BuildingAmbMaxPitch(buildingType);
            case AudioState.Destruction:
                return Level.SoundTuningValuesBuildings.DestructionMaxPitch;

            default:
                return 1;
        }
    }
}
