// Stand-in for Unity: legacy animation. Clips hold no curves; states keep their time, weight and speed so
// that the game can read them, and advance with the frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Motion : Object
    {
    }

    public sealed class AnimationClip : Motion
    {
        private float m_length;
        private WrapMode m_wrapMode = WrapMode.Default;

        internal AnimationClip(string name, float length)
        {
            this.name = name;
            m_length = length;
        }

        public float length { get { return m_length; } }
        public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }
    }

    public class TrackedReference
    {
    }

    public sealed class AnimationState : TrackedReference
    {
        internal readonly AnimationClip m_clip;
        private readonly string m_name;
        private bool m_enabled;
        private float m_time;
        private float m_speed = 1f;
        private float m_weight;
        private int m_layer;
        private WrapMode m_wrapMode;
        internal readonly List<Transform> m_mixingTransforms = new List<Transform>();

        internal AnimationState(AnimationClip clip, string name)
        {
            m_clip = clip;
            m_name = name;
            m_wrapMode = clip.wrapMode;
        }

        public string name { get { return m_name; } }
        public AnimationClip clip { get { return m_clip; } }
        public float length { get { return m_clip.length; } }
        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public float time { get { return m_time; } set { m_time = value; } }
        public float speed { get { return m_speed; } set { m_speed = value; } }
        public float weight { get { return m_weight; } set { m_weight = value; } }
        public int layer { get { return m_layer; } set { m_layer = value; } }
        public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }

        public float normalizedTime
        {
            get { return length > 0f ? m_time / length : 0f; }
            set { m_time = value * length; }
        }

        public void AddMixingTransform(Transform mix)
        {
            if (!m_mixingTransforms.Contains(mix))
            {
                m_mixingTransforms.Add(mix);
            }
        }

        // A state that is not looping stops once it has run past its end.
        internal void Advance(float deltaTime)
        {
            if (!m_enabled)
            {
                return;
            }
            m_time += deltaTime * m_speed;
            if (m_wrapMode != WrapMode.Loop && m_wrapMode != WrapMode.PingPong && m_wrapMode != WrapMode.ClampForever
                && (m_time >= length || m_time < 0f))
            {
                m_enabled = false;
                m_time = 0f;
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_states = new List<AnimationState>();
        private AnimationClip m_clip;
        private WrapMode m_wrapMode = WrapMode.Default;
        private AnimationCullingType m_cullingType = AnimationCullingType.AlwaysAnimate;
        private Bounds m_localBounds;

        // The default clip.
        public AnimationClip clip { get { return m_clip; } set { m_clip = value; } }
        public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }
        public AnimationCullingType cullingType { get { return m_cullingType; } set { m_cullingType = value; } }
        public Bounds localBounds { get { return m_localBounds; } set { m_localBounds = value; } }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState state in m_states)
                {
                    if (state.name == name)
                    {
                        return state;
                    }
                }
                return null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(m_states).GetEnumerator();
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("AddClip: clip is null");
                return;
            }
            m_states.RemoveAll(s => s.name == newName);
            AnimationState state = new AnimationState(clip, newName);
            if (state.wrapMode == WrapMode.Default)
            {
                state.wrapMode = m_wrapMode;
            }
            m_states.Add(state);
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in m_states)
                {
                    if (state.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool Play()
        {
            return m_clip != null && Play(m_clip.name);
        }

        // Stops the other states of the same layer and starts this one from its beginning.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null && m_clip != null && m_clip.name == animation)
            {
                AddClip(m_clip, animation);
                state = this[animation];
            }
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in m_states)
            {
                if (other != state && other.layer == state.layer)
                {
                    other.enabled = false;
                    other.weight = 0f;
                }
            }
            state.enabled = true;
            state.weight = 1f;
            state.time = 0f;
            return true;
        }

        // Without blending, a cross-fade switches to the state at once (its time is kept, as Unity keeps it).
        public void CrossFade(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return;
            }
            foreach (AnimationState other in m_states)
            {
                if (other != state && other.layer == state.layer)
                {
                    other.enabled = false;
                    other.weight = 0f;
                }
            }
            state.enabled = true;
            state.weight = 1f;
        }

        // Applies the current state to the model; there is no model to pose.
        public void Sample()
        {
        }

        internal void Advance(float deltaTime)
        {
            foreach (AnimationState state in m_states)
            {
                state.Advance(deltaTime);
            }
        }
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1,
        BasedOnClipBounds = 2,
        BasedOnUserBounds = 3
    }
}
