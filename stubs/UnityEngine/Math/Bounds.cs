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

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public Vector3 size { get { return m_extents * 2f; } set { m_extents = value * 0.5f; } }
        public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
        public Vector3 min { get { return m_center - m_extents; } }
        public Vector3 max { get { return m_center + m_extents; } }

        public bool IntersectRay(Ray ray)
        {
            float distance;
            return IntersectRay(ray, out distance);
        }

        // Slab test; distance is where the ray enters the box (0 when it starts inside).
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tMin = 0f;
            float tMax = float.MaxValue;
            Vector3 lo = min;
            Vector3 hi = max;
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
                        distance = 0f;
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
                    distance = 0f;
                    return false;
                }
            }
            distance = tMin;
            return true;
        }

        public override string ToString() { return string.Format("Center: {0}, Extents: {1}", m_center, m_extents); }
    }
}
