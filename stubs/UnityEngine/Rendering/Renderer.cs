// Stand-in for Unity: UnityEngine.Renderer and its kinds. Nothing is drawn; the state is kept for the host's dump.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_enabled = true;
        private Material[] m_sharedMaterials = new Material[0];
        private bool m_materialsInstanced;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
            set { m_sharedMaterials = new Material[] { value }; m_materialsInstanced = false; }
        }

        // As in Unity, reading `material` gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                InstanceMaterials();
                return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null;
            }
            set
            {
                if (m_sharedMaterials.Length == 0)
                {
                    m_sharedMaterials = new Material[1];
                }
                m_sharedMaterials[0] = value;
                // as in Unity, the material assigned is not this renderer's own copy: reading `material` makes one
                m_materialsInstanced = false;
            }
        }

        public Material[] materials
        {
            get
            {
                InstanceMaterials();
                return (Material[])m_sharedMaterials.Clone();
            }
            set
            {
                m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                m_materialsInstanced = true;
            }
        }

        private void InstanceMaterials()
        {
            if (m_materialsInstanced)
            {
                return;
            }
            m_materialsInstanced = true;
            for (int i = 0; i < m_sharedMaterials.Length; ++i)
            {
                if (m_sharedMaterials[i] != null)
                {
                    Material copy = new Material(m_sharedMaterials[i]);
                    copy.name = m_sharedMaterials[i].name + " (Instance)";
                    m_sharedMaterials[i] = copy;
                }
            }
        }

        // The box in world space around what this renderer draws: the mesh (or the skin's local bounds)
        // placed by the transform; an empty box at the object's position when there is nothing to measure.
        public Bounds bounds
        {
            get
            {
                Bounds local;
                if (!LocalBounds(out local))
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Transform t = transform;
                Vector3 c = local.center;
                Vector3 e = local.extents;
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 hi = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; ++i)
                {
                    Vector3 corner = new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z));
                    Vector3 w = t.TransformPoint(corner);
                    lo = new Vector3(Mathf.Min(lo.x, w.x), Mathf.Min(lo.y, w.y), Mathf.Min(lo.z, w.z));
                    hi = new Vector3(Mathf.Max(hi.x, w.x), Mathf.Max(hi.y, w.y), Mathf.Max(hi.z, w.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }

        internal virtual bool LocalBounds(out Bounds local)
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.mesh != null && filter.mesh.vertices.Length > 0)
            {
                local = filter.mesh.bounds;
                return true;
            }
            local = new Bounds();
            return false;
        }

        // Seen by a camera: enabled, on an active object, and its box in front of some camera and on its screen.
        public bool isVisible
        {
            get
            {
                if (!m_enabled || !gameObject.active)
                {
                    return false;
                }
                Bounds b = bounds;
                foreach (Camera cam in Camera.allCameras)
                {
                    if (cam.CanSee(b))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private Bounds m_localBounds;

        public Bounds localBounds
        {
            get { return m_localBounds; }
            set { m_localBounds = value; }
        }

        internal override bool LocalBounds(out Bounds local)
        {
            local = m_localBounds;
            return true;
        }
    }

    public class ParticleRenderer : Renderer
    {
    }
}
