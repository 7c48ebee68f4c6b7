// Stand-in for Unity: colliders and Physics.Raycast against them (no simulation).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_enabled = true;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

        // Distance along the ray where it enters the collider, if it does.
        internal virtual bool Raycast(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    // A box in the object's local space (center and size), turned and scaled with its transform.
    public sealed class BoxCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private Vector3 m_size = Vector3.one;

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public Vector3 size { get { return m_size; } set { m_size = value; } }

        internal override bool Raycast(Ray ray, out float distance)
        {
            Transform t = transform;
            Vector3 origin = t.InverseTransformPoint(ray.origin);
            Vector3 through = t.InverseTransformPoint(ray.origin + ray.direction);
            Ray local = new Ray(origin, through - origin);
            float localDistance;
            if (!new Bounds(m_center, m_size).IntersectRay(local, out localDistance))
            {
                distance = 0f;
                return false;
            }
            distance = (t.TransformPoint(local.GetPoint(localDistance)) - ray.origin).magnitude;
            return true;
        }
    }

    // A sphere around the local center; its radius grows with the largest scale axis.
    public sealed class SphereCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private float m_radius = 0.5f;

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public float radius { get { return m_radius; } set { m_radius = value; } }

        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 s = transform.lossyScale;
            float r = m_radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 toCenter = transform.TransformPoint(m_center) - ray.origin;
            float along = Vector3.Dot(toCenter, ray.direction);
            float d2 = toCenter.sqrMagnitude - along * along;
            distance = 0f;
            if (d2 > r * r)
            {
                return false;
            }
            float half = Mathf.Sqrt(r * r - d2);
            float t0 = along - half;
            float t1 = along + half;
            if (t1 < 0f)
            {
                return false;
            }
            distance = t0 < 0f ? 0f : t0;
            return true;
        }
    }

    public struct RaycastHit
    {
        internal Collider m_collider;
        internal Vector3 m_point;
        internal float m_distance;

        public Collider collider { get { return m_collider; } }
        public Vector3 point { get { return m_point; } }
        public float distance { get { return m_distance; } }
        public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
    }

    public static class Physics
    {
        // The nearest enabled collider on an active object that the ray meets.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Ray ray = new Ray(origin, direction);
            bool hit = false;
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                float distance;
                if (c.enabled && c.Raycast(ray, out distance) && (!hit || distance < hitInfo.m_distance))
                {
                    hit = true;
                    hitInfo.m_collider = c;
                    hitInfo.m_distance = distance;
                    hitInfo.m_point = ray.GetPoint(distance);
                }
            }
            return hit;
        }
    }
}
