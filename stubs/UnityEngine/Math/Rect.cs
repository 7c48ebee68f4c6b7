// Stand-in for Unity: UnityEngine.Rect.
namespace UnityEngine
{
    public struct Rect
    {
        private float m_x;
        private float m_y;
        private float m_width;
        private float m_height;

        public Rect(float left, float top, float width, float height)
        {
            m_x = left;
            m_y = top;
            m_width = width;
            m_height = height;
        }

        public Rect(Rect source)
        {
            m_x = source.m_x;
            m_y = source.m_y;
            m_width = source.m_width;
            m_height = source.m_height;
        }

        public float x { get { return m_x; } set { m_x = value; } }
        public float y { get { return m_y; } set { m_y = value; } }
        public float width { get { return m_width; } set { m_width = value; } }
        public float height { get { return m_height; } set { m_height = value; } }

        /// <summary>
        /// Read-only here, though in Unity xMin, yMin, xMax and yMax can also be set to move one
        /// edge.
        /// </summary>
        public float xMin { get { return m_x; } }
        public float yMin { get { return m_y; } }
        public float xMax { get { return m_x + m_width; } }
        public float yMax { get { return m_y + m_height; } }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.m_x == b.m_x && a.m_y == b.m_y && a.m_width == b.m_width && a.m_height == b.m_height;
        }

        public static bool operator !=(Rect a, Rect b) { return !(a == b); }

        public override bool Equals(object other) { return other is Rect && this == (Rect)other; }
        public override int GetHashCode() { return m_x.GetHashCode() ^ (m_width.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_height.GetHashCode() >> 1); }

        public override string ToString()
        {
            return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height);
        }
    }
}
