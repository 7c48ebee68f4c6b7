// Stand-in for Unity: what Instantiate does. A game object (or a component's game object) is copied with its
// whole child tree; each script's fields are copied by Unity's serialisation rule (public, not readonly, of a
// serialisable type), references into the copied tree point to the copies, other references are shared.
// A plain serialisable object in a field is copied field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly ms_engineAssembly = typeof(Object).Assembly;

        // Engine fields a copy never takes from its original (a copied renderer makes its own material copy).
        private static readonly HashSet<string> ms_identityFields = new HashSet<string>
        {
            "m_instanceID", "m_destroyed", "m_gameObject", "m_inScene", "m_awoken", "m_started", "m_materialsInstanced"
        };

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            // The game instantiates game objects and components only (never an asset).
            GameObject sourceRoot = original is Component ? ((Component)original).gameObject : (GameObject)original;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Engine.BeginDeferAwake();
            try
            {
                GameObject rootCopy = CopyTree(sourceRoot, null, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    Component src = pair.Key as Component;
                    if (src != null && !(src is Transform))
                    {
                        CopyFields(src, pair.Value, src.GetType(), map);
                    }
                }
                rootCopy.name = sourceRoot.name + "(Clone)";
                // Unity 3.x: an instance comes out active whatever the original's state (the game clones its
                // deactivated unit templates and never activates the copies).
                foreach (object copy in map.Values)
                {
                    if (copy is GameObject)
                    {
                        ((GameObject)copy).active = true;
                    }
                }
                if (position.HasValue)
                {
                    rootCopy.transform.m_localPosition = position.Value;
                    rootCopy.transform.m_localRotation = rotation.Value;
                }
                foreach (KeyValuePair<object, object> pair in map)
                {
                    if (pair.Value is Component)
                    {
                        Engine.ComponentAdded((Component)pair.Value);
                    }
                }
            }
            finally
            {
                Engine.EndDeferAwake();
            }
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            map[source] = copy;
            foreach (Component c in source.m_components)
            {
                if (c.m_destroyed)
                {
                    continue;
                }
                Component cc = Engine.CreateComponent(c.GetType());
                cc.m_gameObject = copy;
                copy.m_components.Add(cc);
                map[c] = cc;
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)cc).enabled = b.enabled;
                }
            }
            Transform st = source.transform;
            Transform ct = copy.transform;
            ct.m_localPosition = st.m_localPosition;
            ct.m_localRotation = st.m_localRotation;
            ct.m_localScale = st.m_localScale;
            ct.m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(ct);
            }
            foreach (Transform child in st.m_children)
            {
                CopyTree(child.gameObject, ct, map);
            }
            return copy;
        }

        // Marked [Serializable] (Unity serialises such plain classes and structs inside a script).
        private static bool IsSerializable(Type type)
        {
#pragma warning disable SYSLIB0050
            return (type.Attributes & TypeAttributes.Serializable) != 0;
#pragma warning restore SYSLIB0050
        }

        private static bool IsEngineType(Type type)
        {
            return type.Assembly == ms_engineAssembly;
        }

        // Copies the fields of `src` into `dst`, declared on `type` and its bases.
        private static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                if (t == typeof(Transform))
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (ms_identityFields.Contains(f.Name) || f.FieldType.IsPointer)
                    {
                        continue;
                    }
                    // Unity also copies a private field marked SerializeField and skips a public
                    // field marked NonSerialized; this stub goes only by access level and
                    // readonly, so it does neither.
                    if (!engine && (!f.IsPublic || f.IsInitOnly))
                    {
                        continue;
                    }
                    bool copied;
                    object value = CopyValue(f.GetValue(src), f.FieldType, map, engine, out copied);
                    if (copied)
                    {
                        f.SetValue(dst, value);
                    }
                }
            }
        }

        // Copies one value; `copied` is false when Unity would not serialise it (the copy keeps its own value).
        private static object CopyValue(object value, Type declared, Dictionary<object, object> map, bool engine, out bool copied)
        {
            copied = true;
            // A null in a field of a plain serialisable class type stays null in the copy here,
            // while Unity's serialiser gives the copy a new empty instance of that class.
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            Object obj = value as Object;
            if (obj != null)
            {
                object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : value;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
            {
                return value;
            }
            if (type.IsValueType)
            {
                // Unity's own structs and plain game structs.
                if (engine || IsEngineType(type) || IsSerializable(type))
                {
                    return value;
                }
                copied = false;
                return null;
            }
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                copied = engine;
                return value;
            }
            object done;
            if (map.TryGetValue(value, out done))
            {
                return done;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, source.Length);
                map[value] = array;
                for (int i = 0; i < source.Length; ++i)
                {
                    bool elementCopied;
                    object element = CopyValue(source.GetValue(i), elementType, map, engine, out elementCopied);
                    if (!elementCopied)
                    {
                        copied = false;
                        return null;
                    }
                    array.SetValue(element, i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    bool elementCopied;
                    object element = CopyValue(item, elementType, map, engine, out elementCopied);
                    if (!elementCopied)
                    {
                        copied = false;
                        return null;
                    }
                    list.Add(element);
                }
                return list;
            }
            if (engine || IsEngineType(type) || IsSerializable(type))
            {
                return CloneObject(value, map, engine);
            }
            copied = false;
            return null;
        }

        // A field-by-field copy of a plain object.
        private static object CloneObject(object value, Dictionary<object, object> map, bool engine)
        {
            Type type = value.GetType();
            object copy = RuntimeHelpers.GetUninitializedObject(type);
            map[value] = copy;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object fieldValue = f.GetValue(value);
                    bool copied;
                    object v = CopyValue(fieldValue, f.FieldType, map, engine || IsEngineType(t), out copied);
                    f.SetValue(copy, copied ? v : fieldValue);
                }
            }
            return copy;
        }
    }
}
