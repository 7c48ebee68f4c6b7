// Stand-in for Unity: UnityEngine.Ray (its direction is kept normalised).
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_origin;
        private Vector3 m_direction;

        internal Ray(Vector3 origin, Vector3 direction)
        {
            m_origin = origin;
            m_direction = direction.normalized;
        }

        public Vector3 origin { get { return m_origin; } }
        public Vector3 direction { get { return m_direction; } }
    }
}
