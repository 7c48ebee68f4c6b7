// Stand-in for Unity: UnityEngine.GameObject (Unity 3.5 semantics: `active` is the object's own flag).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        // False for a prefab (an asset): it is never found, updated or woken.
        internal bool m_inScene;
        private bool m_active = true;
        private string m_tag = "Untagged";
        private int m_layer;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Engine.Register(this);
            AddComponentInternal(typeof(Transform), false);
        }

        // Used by Instantiate: the copy gets its transform from the original's tree.
        internal GameObject(string name, bool register)
        {
            this.name = name;
            if (register)
            {
                Engine.Register(this);
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)m_components[0]; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public int layer
        {
            get { return m_layer; }
            // Any int is stored here, whereas Unity accepts only layers 0 to 31 and logs an error
            // for any other value.
            set { m_layer = value; }
        }

        public string tag
        {
            get { return m_tag; }
            set { m_tag = value ?? "Untagged"; }
        }

        // Activating an object for the first time wakes its scripts, as Unity does.
        public bool active
        {
            get { return m_active; }
            set
            {
                if (m_active == value)
                {
                    return;
                }
                m_active = value;
                // Setting false only clears the flag in this stub, while Unity also sends
                // OnDisable to the object's enabled scripts.
                if (value)
                {
                    Engine.WakeUp(this);
                }
            }
        }

        public void SetActiveRecursively(bool state)
        {
            active = state;
            Transform t = transform;
            for (int i = 0; i < t.childCount; ++i)
            {
                t.GetChild(i).gameObject.SetActiveRecursively(state);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T && !c.m_destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T && !c.m_destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
            return result.ToArray();
        }

        // This object and its descendants, active ones only (Unity's default).
        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>();
            CollectInChildren(result);
            return result.ToArray();
        }

        internal void CollectInChildren<T>(List<T> result)
        {
            if (!m_active)
            {
                return;
            }
            foreach (Component c in m_components)
            {
                if (c is T && !c.m_destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
            Transform t = transform;
            for (int i = 0; i < t.childCount; ++i)
            {
                t.GetChild(i).gameObject.CollectInChildren(result);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponentInternal(typeof(T), true);
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponentInternal(componentType, true);
        }

        // Unity 3/4 also takes the script's class name.
        public Component AddComponent(string className)
        {
            Type type = Engine.FindScriptType(className);
            if (type == null)
            {
                Debug.LogError("AddComponent: script '" + className + "' not found");
                return null;
            }
            return AddComponentInternal(type, true);
        }

        internal Component AddComponentInternal(Type type, bool wake)
        {
            Component c = Engine.CreateComponent(type);
            c.m_gameObject = this;
            if (c is Transform && m_components.Count > 0 && m_components[0] is Transform)
            {
                Debug.LogError("Can't add a second Transform to " + name);
                return m_components[0];
            }
            m_components.Add(c);
            if (wake)
            {
                Engine.ComponentAdded(c);
            }
            return c;
        }

        public static GameObject Find(string name)
        {
            return Engine.Find(name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.FindGameObjectsWithTag(tag);
        }
    }
}
