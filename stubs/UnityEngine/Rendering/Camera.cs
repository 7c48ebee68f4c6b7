// Stand-in for Unity: UnityEngine.Camera, its projection between the world and the screen (pixels, origin
// bottom-left). Nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// These are fixed here, whereas Unity exposes nearClipPlane and farClipPlane as settable
        /// properties with these defaults.
        /// </summary>
        private const float NearClipPlane = 0.3f;
        private const float FarClipPlane = 1000f;

        private float m_fieldOfView = 60f;
        private float m_orthographicSize = 5f;
        private bool m_orthographic;
        private float m_depth;
        private int m_cullingMask = -1;
        // The viewport in screen fractions, as Camera.rect.
        private Rect m_rect = new Rect(0f, 0f, 1f, 1f);

        public float fieldOfView { get { return m_fieldOfView; } set { m_fieldOfView = value; } }
        public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
        public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }
        public float depth { get { return m_depth; } set { m_depth = value; } }
        /// <summary>
        /// It is only stored, and no visibility test here consults it, whereas Unity leaves out of
        /// a camera's view the objects on layers the mask excludes.
        /// </summary>
        public int cullingMask { get { return m_cullingMask; } set { m_cullingMask = value; } }

        public Rect pixelRect
        {
            get
            {
                float w = Screen.width;
                float h = Screen.height;
                return new Rect(m_rect.x * w, m_rect.y * h, m_rect.width * w, m_rect.height * h);
            }
            set
            {
                float w = Screen.width;
                float h = Screen.height;
                m_rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        public int pixelHeight { get { return (int)pixelRect.height; } }
        /// <summary>
        /// Private and read-only here, derived from the pixel rectangle (1 when its height is 0),
        /// whereas Unity's aspect is public and can be set.
        /// </summary>
        private float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

        // Enabled cameras on active objects.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Object o in Engine.FindObjectsOfType(typeof(Camera)))
                {
                    if (((Camera)o).enabled)
                    {
                        cameras.Add((Camera)o);
                    }
                }
                return cameras.ToArray();
            }
        }

        // Half the view's height at distance 1 (perspective) or in world units (orthographic).
        private float HalfHeight(float distance)
        {
            return m_orthographic ? m_orthographicSize : distance * Mathf.Sin(m_fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        // x, y in pixels; z the distance in front of the camera in world units.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float z = local.z;
            float halfHeight = HalfHeight(m_orthographic ? 1f : Mathf.Abs(z) < 1E-06f ? 1E-06f : z);
            float halfWidth = halfHeight * aspect;
            Rect r = pixelRect;
            float nx = local.x / halfWidth;
            float ny = local.y / halfHeight;
            return new Vector3(r.x + (nx + 1f) * 0.5f * r.width, r.y + (ny + 1f) * 0.5f * r.height, z);
        }

        /// <summary>
        /// Private here, unlike Unity's public ScreenToWorldPoint.
        /// </summary>
        private Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            Rect r = pixelRect;
            float nx = (position.x - r.x) / r.width * 2f - 1f;
            float ny = (position.y - r.y) / r.height * 2f - 1f;
            float halfHeight = HalfHeight(position.z);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3(nx * halfWidth, ny * halfHeight, position.z);
            return t.position + t.rotation * local;
        }

        // From the near plane through the screen point (pixels, origin bottom-left).
        public Ray ScreenPointToRay(Vector3 position)
        {
            if (m_orthographic)
            {
                Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, NearClipPlane));
                return new Ray(start, transform.rotation * Vector3.forward);
            }
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, NearClipPlane));
            return new Ray(near, near - transform.position);
        }

        internal bool CanSee(Bounds bounds)
        {
            Vector3 p = WorldToScreenPoint(bounds.center);
            float radius = bounds.extents.magnitude;
            if (p.z + radius < NearClipPlane || p.z - radius > FarClipPlane)
            {
                return false;
            }
            Vector3 edge = WorldToScreenPoint(bounds.center + transform.rotation * new Vector3(radius, 0f, 0f));
            float pixelRadius = Mathf.Abs(edge.x - p.x);
            Rect r = pixelRect;
            return p.x + pixelRadius >= r.xMin && p.x - pixelRadius <= r.xMax && p.y + pixelRadius >= r.yMin && p.y - pixelRadius <= r.yMax;
        }
    }
}
