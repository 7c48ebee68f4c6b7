// Stand-in for Unity: UnityEngine.Mesh and UnityEngine.MeshFilter (geometry kept, never drawn).
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private int[] m_triangles = new int[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_uv.Clone(); }
            set { m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_triangles.Clone(); }
            // Indices go unchecked here, whereas Unity rejects triangles that point past the
            // vertices.
            set { m_triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        /// <summary>
        /// Internal and recomputed on each read, unlike Unity's public bounds.
        /// </summary>
        internal Bounds bounds
        {
            get
            {
                if (m_vertices.Length == 0)
                {
                    return new Bounds();
                }
                Vector3 lo = m_vertices[0];
                Vector3 hi = m_vertices[0];
                foreach (Vector3 v in m_vertices)
                {
                    lo = new Vector3(Mathf.Min(lo.x, v.x), Mathf.Min(lo.y, v.y), Mathf.Min(lo.z, v.z));
                    hi = new Vector3(Mathf.Max(hi.x, v.x), Mathf.Max(hi.y, v.y), Mathf.Max(hi.z, v.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_mesh;

        public Mesh mesh
        {
            get { return m_mesh; }
            set { m_mesh = value; }
        }
    }
}
