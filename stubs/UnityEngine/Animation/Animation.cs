// Stand-in for Unity: legacy animation. Clips hold no curves; states keep their time, weight and speed so
// that the game can read them, and advance with the frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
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

    public sealed class AnimationState
    {
        internal readonly AnimationClip m_clip;
        internal readonly string m_name;
        private bool m_enabled;
        internal float m_time;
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

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public float speed { get { return m_speed; } set { m_speed = value; } }
        public float weight { get { return m_weight; } set { m_weight = value; } }
        public int layer { get { return m_layer; } set { m_layer = value; } }
        public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }

        public float normalizedTime
        {
            get { return m_clip.length > 0f ? m_time / m_clip.length : 0f; }
            set { m_time = value * m_clip.length; }
        }

        /// <summary>
        /// The transform is only recorded here: no code in this stub reads the list, so it does not
        /// restrict the state to that part of the hierarchy as it does in Unity.
        /// </summary>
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
            if (m_wrapMode != WrapMode.Loop && (m_time >= m_clip.length || m_time < 0f))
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
        private AnimationCullingType m_cullingType = AnimationCullingType.AlwaysAnimate;
        private Bounds m_localBounds;

        // The default clip.
        public AnimationClip clip { get { return m_clip; } set { m_clip = value; } }
        public AnimationCullingType cullingType { get { return m_cullingType; } set { m_cullingType = value; } }
        public Bounds localBounds { get { return m_localBounds; } set { m_localBounds = value; } }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState state in m_states)
                {
                    if (state.m_name == name)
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
            m_states.RemoveAll(s => s.m_name == newName);
            m_states.Add(new AnimationState(clip, newName));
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
            Switch(state);
            // Every successful call rewinds the state to time zero, even one that is already
            // playing, unlike Unity, which stops the other states but leaves an already playing
            // state where it is.
            state.m_time = 0f;
            return true;
        }

        // Without blending, a cross-fade switches to the state at once (its time is kept, as Unity keeps it).
        public void CrossFade(string animation)
        {
            AnimationState state = this[animation];
            if (state != null)
            {
                Switch(state);
            }
        }

        // Stops the other states of the state's layer and gives it the full weight.
        private void Switch(AnimationState state)
        {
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
        Loop = 2
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnUserBounds = 3
    }
}
