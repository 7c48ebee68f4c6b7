// Stand-in for Unity: UnityEngine.Behaviour, a component that can be switched off.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }
    }
}
