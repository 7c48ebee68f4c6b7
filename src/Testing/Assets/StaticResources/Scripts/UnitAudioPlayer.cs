/*
 * Plays animation-event sounds for a unit through a fixed pool of AudioSources. CreateAudioSources
 * must run before TryPlayAudio or Pause, and DynamicAudioSystem must be set before TryPlayAudio.
 * For each combination of event, surface, projectile type and range, DynamicAudioSystem supplies
 * the clip, its priority and the source settings. A new sound takes the first idle source. When
 * every source is busy, it replaces the lowest-priority sound only if its own priority is at least
 * as high.
 */
using UnityEngine;

public class UnitAudioPlayer : MonoBehaviour
{
    private AudioSource[] m_audioSources;
    /// <summary>
    /// Priority of the last sound started on the source at the same index; it stays after that
    /// sound ends but is only read when every source is busy.
    /// </summary>
    private int[] m_audioPriorities;

    public DynamicAudioSystem DynamicAudioSystem
    {
        get;
        set;
    }

    public void OnAnimationTagEvent(AnimationEventType eventType)
    {
    }

    public void TryPlayAudio(AnimationEventType eventType, SurfaceType surfaceType, ProjectileType projectileType, ProjectileRange projectileRange)
    {
        var clip = DynamicAudioSystem.GetAnimationEventSoundVariation(eventType, surfaceType, projectileType, projectileRange);

        if (clip == null)
        {
            return;
        }

        int freeIndex = -1;

        for (int i = 0; i < m_audioSources.Length; i++)
        {
            if (!m_audioSources[i].isPlaying)
            {
                freeIndex = i;
                break;
            }
        }

        int priority = DynamicAudioSystem.AnimationEventPriority(eventType, surfaceType, projectileType, projectileRange);

        // All sources are busy, and ties go to the lowest index. Example: priorities 5, 3, 3 and a
        // new 3 replaces index 1; a new 2 is dropped.
        if (freeIndex < 0)
        {
            int minPriorityIndex = 0;
            int minPriority = m_audioPriorities[0];

            for (int i = 1; i < m_audioSources.Length; i++)
            {
                if (m_audioPriorities[i] < minPriority)
                {
                    minPriority = m_audioPriorities[i];
                    minPriorityIndex = i;
                }
            }

            if (priority >= minPriority)
            {
                freeIndex = minPriorityIndex;
            }
        }

        if (freeIndex >= 0)
        {
            m_audioPriorities[freeIndex] = priority;
            var source = m_audioSources[freeIndex];
            source.Stop();
            DynamicAudioSystem.ConfigureAudioSource(source, eventType, surfaceType, projectileType, projectileRange);
            source.clip = clip;
            source.Play();
        }
    }

    public void CreateAudioSources(GameObject audioObject, int audioSourceCount)
    {
        m_audioSources = new AudioSource[audioSourceCount];
        m_audioPriorities = new int[audioSourceCount];

        for (int i = 0; i < audioSourceCount; i++)
        {
            m_audioSources[i] = audioObject.AddComponent<AudioSource>();
            m_audioSources[i].rolloffMode = AudioRolloffMode.Linear;
        }
    }

    public void Pause(bool paused)
    {
        if (paused)
        {
            // Idle sources lose their clip, so resuming restarts only the sounds that were playing
            // when paused.
            foreach (AudioSource source in m_audioSources)
            {
                if (!source.isPlaying)
                {
                    source.clip = null;
                }
                source.Pause();
            }
        }
        else
        {
            foreach (AudioSource source in m_audioSources)
            {
                if (source.clip != null)
                {
                    source.Play();
                }
            }
        }
    }
}
