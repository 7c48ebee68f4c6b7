// Stand-in for Unity: the yield instructions a coroutine can wait on.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's, this is not a YieldInstruction subclass.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal object m_waitingOn;
        internal float m_resumeTime;
        // The frame of the last yield: a routine resumes in a later frame at the earliest.
        internal int m_frame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
        }
    }
}
