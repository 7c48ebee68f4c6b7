// Stand-in for Unity: the yield instructions a coroutine can wait on.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_waitingOn;
        internal float m_resumeTime;
        // The frame of the last yield: a routine resumes in a later frame at the earliest.
        internal int m_frame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }
    }
}
