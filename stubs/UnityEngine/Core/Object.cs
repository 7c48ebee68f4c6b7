// Stand-in for Unity: UnityEngine.Object, the base of everything the engine owns.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int ms_nextInstanceID = 1;

        private int m_instanceID = ms_nextInstanceID++;
        private string m_name = string.Empty;

        // Set once the engine has destroyed the object; from then on it equals null, as in Unity.
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // A destroyed object tests false and compares equal to null.
        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.m_destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !x;
            bool yNull = !y;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return m_destroyed;
            }
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode()
        {
            return m_instanceID;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, position, rotation);
        }

        // Destruction happens at the end of the frame.
        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.Destroy(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Engine.DontDestroyOnLoad(target);
        }

        public static Object[] FindSceneObjectsOfType(Type type)
        {
            return Engine.FindObjectsOfType(type).ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = Engine.FindObjectsOfType(type);
            return found.Count > 0 ? found[0] : null;
        }
    }
}
