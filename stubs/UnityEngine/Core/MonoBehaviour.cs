// Stand-in for Unity: UnityEngine.MonoBehaviour. Unity messages (Awake, Start, Update, ...) are plain methods
// that the engine finds by name, whatever their access level.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;

        // Runs the routine at once up to its first yield; the frame loop resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }
}
