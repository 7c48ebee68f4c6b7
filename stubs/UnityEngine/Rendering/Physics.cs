// Stand-in for Unity: colliders and Physics.Raycast against them (no simulation).

namespace UnityEngine
{
    public class Collider : Component
    {
        // Distance along the ray where it enters the collider, if it does.
        internal virtual bool Raycast(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    // A sphere around the object's position; its radius grows with the largest scale axis.
    public sealed class SphereCollider : Collider
    {
        private float m_radius = 0.5f;

        public float radius { get { return m_radius; } set { m_radius = value; } }

        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 s = transform.lossyScale;
            float r = m_radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 toCenter = transform.position - ray.origin;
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
        internal float m_distance;

        public Collider collider { get { return m_collider; } }
    }

    public static class Physics
    {
        // The nearest collider on an active object that the ray meets.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Ray ray = new Ray(origin, direction);
            bool hit = false;
            foreach (Object o in Engine.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                float distance;
                if (c.Raycast(ray, out distance) && (!hit || distance < hitInfo.m_distance))
                {
                    hit = true;
                    hitInfo.m_collider = c;
                    hitInfo.m_distance = distance;
                }
            }
            return hit;
        }
    }
}
