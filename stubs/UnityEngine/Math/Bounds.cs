// Stand-in for Unity: UnityEngine.Bounds, an axis-aligned box.
namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 m_center;
        private Vector3 m_extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_center = center;
            m_extents = size * 0.5f;
        }

        /// <summary>
        /// center and size can only be read in this stub; Unity's Bounds lets both be set.
        /// </summary>
        public Vector3 center { get { return m_center; } }
        public Vector3 size { get { return m_extents * 2f; } }
        /// <summary>
        /// Unity makes extents public and settable; here it is internal and read-only.
        /// </summary>
        internal Vector3 extents { get { return m_extents; } }

        // Slab test.
        public bool IntersectRay(Ray ray)
        {
            float tMin = 0f;
            float tMax = float.MaxValue;
            Vector3 lo = m_center - m_extents;
            Vector3 hi = m_center + m_extents;
            for (int axis = 0; axis < 3; ++axis)
            {
                float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                float l = axis == 0 ? lo.x : axis == 1 ? lo.y : lo.z;
                float h = axis == 0 ? hi.x : axis == 1 ? hi.y : hi.z;
                if (System.Math.Abs(d) < 1E-12f)
                {
                    if (o < l || o > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (l - o) / d;
                float t2 = (h - o) / d;
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                tMin = Mathf.Max(tMin, t1);
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
