// Stand-in for Unity: sounds. Nothing is heard; a playing source reports isPlaying for its clip's length.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private readonly float m_length;
        private readonly int m_channels;
        private readonly int m_frequency;

        internal AudioClip(string name, float length, int channels, int frequency)
        {
            this.name = name;
            m_length = length;
            m_channels = channels;
            m_frequency = frequency;
        }

        public float length { get { return m_length; } }
        public int channels { get { return m_channels; } }
        public int samples { get { return (int)(m_length * m_frequency); } }
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1
    }

    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_clip;
        private float m_volume = 1f;
        private float m_pitch = 1f;
        private bool m_loop;
        private int m_priority = 128;
        private float m_minDistance = 1f;
        private float m_maxDistance = 500f;
        private AudioRolloffMode m_rolloffMode = AudioRolloffMode.Logarithmic;
        private bool m_playing;
        private bool m_paused;
        // Seconds of the clip already played before the current run, and when the current run started.
        private float m_playedBefore;
        private float m_startTime;

        public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_pitch; } set { m_pitch = value; } }
        public bool loop { get { return m_loop; } set { m_loop = value; } }
        public int priority { get { return m_priority; } set { m_priority = value; } }
        public float minDistance { get { return m_minDistance; } set { m_minDistance = value; } }
        public float maxDistance { get { return m_maxDistance; } set { m_maxDistance = value; } }
        public AudioRolloffMode rolloffMode { get { return m_rolloffMode; } set { m_rolloffMode = value; } }

        public void Play()
        {
            if (m_clip == null)
            {
                return;
            }
            m_playing = true;
            m_paused = false;
            m_playedBefore = 0f;
            m_startTime = Time.time;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
            m_playedBefore = 0f;
        }

        public void Pause()
        {
            if (m_playing && !m_paused)
            {
                m_playedBefore += (Time.time - m_startTime) * Mathf.Abs(m_pitch);
                m_paused = true;
            }
        }

        // A paused source is not playing; a looping one plays until stopped.
        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused || m_clip == null)
                {
                    return false;
                }
                if (m_loop)
                {
                    return true;
                }
                // The end of the clip is measured on Time.time, whereas Unity plays audio on its
                // own clock, which Time.timeScale does not slow.
                return m_playedBefore + (Time.time - m_startTime) * Mathf.Abs(m_pitch) < m_clip.length;
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        private static float ms_volume = 1f;

        public static float volume
        {
            get { return ms_volume; }
            set { ms_volume = value; }
        }

        internal static void Reset()
        {
            ms_volume = 1f;
        }
    }
}
