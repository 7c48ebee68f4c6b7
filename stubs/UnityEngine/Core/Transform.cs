// Stand-in for Unity: UnityEngine.Transform, the scene hierarchy with local and world placement.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        /// <summary>
        /// Scales combine axis by axis, ignoring rotations. Unity derives lossyScale from the full
        /// world matrix, so the results differ when a rotated child sits under a parent with
        /// unequal scale axes. SetParent's keepWorld scale rests on this value.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        // Changing the parent keeps the world placement, as Unity's `parent` setter does.
        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null)
                {
                    t = t.m_parent;
                }
                return t;
            }
        }

        internal void SetParent(Transform newParent, bool keepWorld)
        {
            if (newParent == m_parent)
            {
                return;
            }
            for (Transform t = newParent; t != null; t = t.m_parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make " + name + " a child of itself");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = newParent;
            if (m_parent != null)
            {
                m_parent.m_children.Add(this);
            }
            if (keepWorld)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = m_parent == null ? Vector3.one : m_parent.lossyScale;
                m_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        // A name or a path of names separated by '/', among the descendants.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.m_children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        /// <summary>
        /// Only the combined world rotation and lossyScale are used, and InverseTransformPoint
        /// works the same way. Unity composes each ancestor's position, rotation and scale as
        /// matrices. The results agree while scales are uniform, but differ under a parent with
        /// unequal scale axes and a rotated child.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = rotation * Vector3.Scale(lossyScale, position);
            return this.position + p;
        }

        internal Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(rotation) * (position - this.position);
            Vector3 s = lossyScale;
            return new Vector3(Divide(p.x, s.x), Divide(p.y, s.y), Divide(p.z, s.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 forward = worldPosition - position;
            if (forward.sqrMagnitude > 1E-10f)
            {
                rotation = Quaternion.LookRotation(forward, Vector3.up);
            }
        }
    }
}
