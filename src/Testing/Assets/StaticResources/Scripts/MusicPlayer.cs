/*
 * Plays shuffled music for the battlefield's current BattleState, using track lists, per-track
 * volumes and loop flags set in the inspector for each of the five states. Initialize must run
 * once before FramestepUpdate. Each frame, FramestepUpdate watches for a state change and delays
 * it by a random 17.5 to 22.5 s by default, though Victory and Defeat apply at once. It then fades
 * the current track out and builds and starts a new playlist. Between tracks it waits a random 55
 * to 65 s by default, and it stops at the playlist's end unless that state loops. Without a
 * BattleField the state stays Tension.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    /// <summary>
    /// Each state has a clip list, a volume list matched to those clips by index, and a loop flag.
    /// </summary>
    public AudioClip[] TensionTracks = new AudioClip[] { };
    public float[] TensionVolumes = new float[] { };
    public bool TensionTracksLoop = true;
    public AudioClip[] MobilizeTracks = new AudioClip[] { };
    public float[] MobilizeVolumes = new float[] { };
    public bool MobilizeTracksLoop = true;
    public AudioClip[] BattleTracks = new AudioClip[] { };
    public float[] BattleVolumes = new float[] { };
    public bool BattleTracksLoop = true;
    public AudioClip[] VictoryTracks = new AudioClip[] { };
    public float[] VictoryVolumes = new float[] { };
    public bool VictoryTracksLoop = false;
    public AudioClip[] DefeatTracks = new AudioClip[] { };
    public float[] DefeatVolumes = new float[] { };
    public bool DefeatTracksLoop = false;
    public float MinTimeBetweenTracks = 55.0f;
    public float MaxTimeBetweenTracks = 65.0f;
    public float MinTimeToChangeState = 17.5f;
    public float MaxTimeToChangeState = 22.5f;
    public float FadeoutTime = 2.0f;
    private bool m_initialized;
    private BattleField m_battleField;
    /// <summary>
    /// Only FramestepUpdate advances this clock, so every scheduled time below freezes while
    /// paused.
    /// </summary>
    private float m_time;
    private AudioClip[] m_tracks;
    private float[] m_volumes;
    private AudioClip[] m_playlist;
    private BattleState m_battleState;
    private AudioSource m_source;
    private bool m_playing;
    private float m_nextTrackStartTime;
    private float m_stateTransitionTime;
    private bool m_stateTransitionPending;
    private int m_currentTrack;
    private float m_fadeoutFinishTime;
    private bool m_fadingOut;
    private bool m_paused; 

    public void Initialize(BattleField battleField)
    {
        // Repeat calls are ignored.
        if (m_initialized)
        {
            return;
        }
        m_initialized = true;
        m_battleField = battleField;
        // Uses the AudioSource already on this GameObject through the legacy audio property;
        // priority 1 puts music near the top of Unity's 0 to 256 priority range.
        m_source = gameObject.audio;
        m_battleState = (m_battleField != null ? m_battleField.BattleState : BattleState.Tension);
        m_tracks = GetTracks();
        m_volumes = GetVolumes();
        m_source.priority = 1;
        GenerateAndPlayPlaylist();
    }

    public void FramestepUpdate(float deltaTime)
    {
        if (m_paused || !m_initialized)
        {
            return;
        }

        m_time += deltaTime;
        BattleState state = (m_battleField != null ? m_battleField.BattleState : BattleState.Tension);
        float volume = 1.0f;

        // A new state is only picked up when no transition is pending. Victory and Defeat cut the
        // music at once, while other states wait a random delay.
        if (!m_stateTransitionPending && state != m_battleState)
        {
            bool instant = (state == BattleState.Defeat || state == BattleState.Victory);
            float delay = (instant ? 0.0f : LevelBase.VisualRandom(MinTimeToChangeState, MaxTimeToChangeState));

            m_stateTransitionTime = m_time + delay;
            m_stateTransitionPending = true;

            if (instant)
            {
                m_source.Stop();
                m_fadingOut = true;
                // With the transition time equal to now, the block below applies the new state in
                // this same frame, and the fade computes volume 0, so the new playlist starts at
                // once.
                m_fadeoutFinishTime = m_time;
                m_nextTrackStartTime = m_time;
            }
        }

        if (m_stateTransitionPending && m_time >= m_stateTransitionTime)
        {
            // The state read when the delay ends wins: if it has returned to the old one nothing
            // changes; otherwise the track fades over FadeoutTime, or ends at once if nothing is
            // playing.
            if (state != m_battleState)
            {
                if (!m_fadingOut)
                {
                    m_fadingOut = true;
                    m_fadeoutFinishTime = (m_source.isPlaying ? (m_time + FadeoutTime) : m_time);
                }
                m_battleState = state;
            }

            m_stateTransitionPending = false;
        }

        if (m_fadingOut)
        {
            // Linear fade from 1 to 0: with FadeoutTime 2, volume is 0.75 half a second after the
            // fade begins.
            volume = (m_fadeoutFinishTime - m_time) / FadeoutTime;

            if (volume <= 0)
            {
                m_fadingOut = false;
                GenerateAndPlayPlaylist();
            }
        }

        if (!m_source.isPlaying)
        {
            // m_playing marks a track that has just ended, so the gap before the next one is
            // scheduled only once.
            if (m_playing)
            {
                m_nextTrackStartTime = m_time + LevelBase.VisualRandom(MinTimeBetweenTracks, MaxTimeBetweenTracks);
                m_playing = false;
            }

            if (m_time >= m_nextTrackStartTime)
            {
                // Advances while tracks remain, or wraps to index 0 through the modulo when the
                // state loops; a non-looping state falls silent after its last track.
                if (m_playlist.Length > 0 && ((m_currentTrack + 1 < m_playlist.Length) || LoopTracks()))
                {
                    m_currentTrack++;
                    m_currentTrack %= m_playlist.Length;
                    m_source.clip = m_playlist[m_currentTrack];
                    m_source.Play();
                    m_playing = true;
                }
            }
        }

        volume *= LevelBase.TheLevelBase.MusicVolume;
        // The playlist is shuffled, so the per-track volume is found from the clip's index in the
        // unshuffled track list; a missing entry uses 1.
        int trackIndex = (m_currentTrack < m_playlist.Length ? System.Array.IndexOf(m_tracks, m_playlist[m_currentTrack]) : -1);
        volume *= (trackIndex >= 0 && trackIndex < m_volumes.Length ? m_volumes[trackIndex] : 1.0f);

        m_source.volume = volume;
    }

    public void Pause(bool paused)
    {
        if (!m_initialized)
        {
            return;
        }
        m_paused = paused;

        if (paused)
        {
            m_source.Pause();
        }
        else if (!m_source.isPlaying)
        {
            m_source.Play();
        }
    }

    /// <summary>
    /// Builds a shuffled copy of the tracks. Random.Range with ints excludes its upper bound, so
    /// each new track takes an earlier slot and the track it displaces moves to the end. Example
    /// with A, B, C: i=1 gives B, A; i=2 then gives C, A, B or B, C, A.
    /// </summary>
    private static AudioClip[] GetPlaylist(AudioClip[] tracks)
    {
        if (tracks.Length == 0)
        {
            // An empty list is returned unchanged.
            return tracks;
        }

        AudioClip[] playlist = new AudioClip[tracks.Length];

        playlist[0] = tracks[0];

        for (int i = 1; i < playlist.Length; i++)
        {
            int randomIndex = Random.Range(0, i);

            playlist[i] = playlist[randomIndex];
            playlist[randomIndex] = tracks[i];
        }

        return playlist;
    }

    private AudioClip[] GetTracks()
    {
        switch (m_battleState)
        {
            case BattleState.Tension:
                return TensionTracks;
            case BattleState.Mobilize:
                return MobilizeTracks;
            case BattleState.Battle:
                return BattleTracks;
            case BattleState.Victory:
                return VictoryTracks;
            case BattleState.Defeat:
                return DefeatTracks;

            default:
                return null;
        }
    }

    private float[] GetVolumes()
    {
        switch (m_battleState)
        {
            case BattleState.Tension:
                return TensionVolumes;
            case BattleState.Mobilize:
                return MobilizeVolumes;
            case BattleState.Battle:
                return BattleVolumes;
            case BattleState.Victory:
                return VictoryVolumes;
            case BattleState.Defeat:
                return DefeatVolumes;

            default:
                return null;
        }
    }

    private bool LoopTracks()
    {
        switch (m_battleState)
        {
            case BattleState.Tension:
                return TensionTracksLoop;
            case BattleState.Mobilize:
                return MobilizeTracksLoop;
            case BattleState.Battle:
                return BattleTracksLoop;
            case BattleState.Victory:
                return VictoryTracksLoop;
            case BattleState.Defeat:
                return DefeatTracksLoop;

            default:
                return true;
        }
    }

    /// <summary>
    /// Reloads the lists for the current m_battleState and plays the first playlist entry at once;
    /// FramestepUpdate advances to later tracks.
    /// </summary>
    private void GenerateAndPlayPlaylist()
    {
        m_tracks = GetTracks();
        m_volumes = GetVolumes();
        m_playlist = GetPlaylist(m_tracks);
        m_currentTrack = 0;

        if (m_playlist == null || m_playlist.Length == 0)
        {
            return;
        }

        m_source.clip = m_playlist[m_currentTrack];
        m_source.Play();
        m_playing = true;
    }
}
