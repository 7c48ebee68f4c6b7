// Stand-in for Unity: the engine's own bookkeeping (not Unity API): the live objects, the script life cycle
// (Awake, Start, Update, ...), coroutines and deferred destruction. The host drives it through UnityEngine.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        // Every live game object, in creation order.
        internal static readonly List<GameObject> ms_objects = new List<GameObject>();
        private static readonly List<Object> ms_toDestroy = new List<Object>();
        private static readonly HashSet<GameObject> ms_kept = new HashSet<GameObject>();
        private static readonly List<Coroutine> ms_coroutines = new List<Coroutine>();
        private static readonly List<MonoBehaviour> ms_pendingAwake = new List<MonoBehaviour>();
        private static readonly Dictionary<string, MethodInfo> ms_messages = new Dictionary<string, MethodInfo>();
        private static int ms_deferAwake;
        private static int ms_assetMode;

        // Objects made while a prefab is built are assets: outside the scene, never woken.
        internal static void BeginAsset()
        {
            ++ms_assetMode;
        }

        internal static void EndAsset()
        {
            --ms_assetMode;
        }

        internal static void Register(GameObject go)
        {
            if (ms_assetMode == 0)
            {
                ms_objects.Add(go);
                go.m_inScene = true;
            }
        }

        internal static Component CreateComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("Cannot add component of type " + type);
            }
            return (Component)Activator.CreateInstance(type, true);
        }

        // While a scene is built or a tree is copied, Awake waits until every object of it exists.
        internal static void BeginDeferAwake()
        {
            ++ms_deferAwake;
        }

        internal static void EndDeferAwake()
        {
            if (--ms_deferAwake > 0)
            {
                return;
            }
            List<MonoBehaviour> pending = new List<MonoBehaviour>(ms_pendingAwake);
            ms_pendingAwake.Clear();
            foreach (MonoBehaviour mb in pending)
            {
                if (mb && !mb.m_awoken && mb.gameObject.active)
                {
                    Awake(mb);
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || !c.gameObject.active || !c.gameObject.m_inScene)
            {
                return;
            }
            if (ms_deferAwake > 0)
            {
                ms_pendingAwake.Add(mb);
            }
            else
            {
                Awake(mb);
            }
        }

        internal static void WakeUp(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_awoken && !mb.m_destroyed)
                {
                    ComponentAdded(mb);
                }
            }
        }

        private static void Awake(MonoBehaviour mb)
        {
            mb.m_awoken = true;
            // Unity follows Awake with OnEnable, and sends OnDisable on deactivation and before
            // OnDestroy; this stub never sends OnEnable or OnDisable.
            SendMessage(mb, "Awake");
        }

        // Calls a Unity message (a parameterless method found by name, any access level) if the script has it.
        private static void SendMessage(MonoBehaviour mb, string message)
        {
            MethodInfo method = FindMessage(mb.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                IEnumerator routine = method.Invoke(mb, null) as IEnumerator;
                if (routine != null)
                {
                    // Start and the like may be coroutines, as in Unity.
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            string key = type.AssemblyQualifiedName + ":" + message;
            MethodInfo method;
            if (ms_messages.TryGetValue(key, out method))
            {
                return method;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    break;
                }
            }
            ms_messages[key] = method;
            return method;
        }

        internal static Type FindScriptType(string className)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className, false);
                if (type != null && typeof(Component).IsAssignableFrom(type))
                {
                    return type;
                }
            }
            return null;
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, bool immediate)
        {
            if (!obj)
            {
                return;
            }
            if (immediate)
            {
                DestroyNow(obj);
            }
            else if (!ms_toDestroy.Contains(obj))
            {
                ms_toDestroy.Add(obj);
            }
        }

        private static void ProcessDestroyQueue()
        {
            while (ms_toDestroy.Count > 0)
            {
                Object obj = ms_toDestroy[0];
                ms_toDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                Transform t = go.transform;
                foreach (Transform child in t.m_children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in go.m_components.ToArray())
                {
                    DestroyComponent(component);
                }
                t.SetParent(null, false);
                go.m_destroyed = true;
                ms_objects.Remove(go);
                ms_kept.Remove(go);
            }
            else if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.");
            }
            else if (c != null)
            {
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.m_awoken)
            {
                SendMessage(mb, "OnDestroy");
            }
            ms_coroutines.RemoveAll(co => co.m_owner == c);
            c.m_destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null)
            {
                go = c.gameObject;
            }
            if (go != null)
            {
                ms_kept.Add(go.transform.root.gameObject);
            }
        }

        // Destroys every root object not kept with DontDestroyOnLoad (what a level load does).
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in ms_objects.ToArray())
            {
                if (go && go.transform.parent == null && !ms_kept.Contains(go))
                {
                    DestroyNow(go);
                }
            }
        }

        // ---- look-ups ----

        internal static List<Object> FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in ms_objects)
            {
                if (!go.active)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c) && !c.m_destroyed)
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        // An active object by name (the game looks up no paths).
        internal static GameObject Find(string name)
        {
            foreach (GameObject go in ms_objects)
            {
                if (go.active && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        internal static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, unlike Unity, which
            // throws.
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in ms_objects)
            {
                if (go.active && go.tag == tag)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            Step(co);
            if (!co.m_done)
            {
                ms_coroutines.Add(co);
            }
            return co;
        }

        // Resumes the coroutines whose wait is over (after Update, as Unity does).
        private static void ResumeCoroutines()
        {
            foreach (Coroutine co in ms_coroutines.ToArray())
            {
                // A coroutine whose object is inactive stays in the list and resumes once the
                // object is active again; Unity stops the coroutines of a deactivated game object.
                if (co.m_done || !co.m_owner || !co.m_owner.gameObject.active)
                {
                    continue;
                }
                if (co.m_frame < Time.frameCount && IsWaitOver(co))
                {
                    Step(co);
                }
            }
            ms_coroutines.RemoveAll(co => co.m_done || !co.m_owner);
        }

        private static bool IsWaitOver(Coroutine co)
        {
            object wait = co.m_waitingOn;
            if (wait is WaitForSeconds)
            {
                return Time.time >= co.m_resumeTime;
            }
            if (wait is WWW)
            {
                return ((WWW)wait).isDone;
            }
            // Any other yielded value, a nested Coroutine and WaitForEndOfFrame among them,
            // resumes on the next frame here; Unity waits until a nested coroutine has finished,
            // and resumes after WaitForEndOfFrame at the end of the same frame.
            return true;
        }

        // Runs the routine up to its next yield, and notes what it waits on.
        private static void Step(Coroutine co)
        {
            try
            {
                co.m_done = !co.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.m_done = true;
            }
            if (co.m_done)
            {
                return;
            }
            object current = co.m_routine.Current;
            co.m_waitingOn = current;
            co.m_frame = Time.frameCount;
            if (current is WaitForSeconds)
            {
                co.m_resumeTime = Time.time + ((WaitForSeconds)current).m_seconds;
            }
        }

        // ---- the frame ----

        // The scripts that run: enabled, woken, on an active scene object.
        private static List<MonoBehaviour> RunningScripts()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in ms_objects)
            {
                if (!go.active)
                {
                    continue;
                }
                foreach (Component c in go.m_components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.enabled && mb.m_awoken && !mb.m_destroyed)
                    {
                        result.Add(mb);
                    }
                }
            }
            return result;
        }

        private static void Call(List<MonoBehaviour> scripts, string message)
        {
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb && mb.enabled && mb.gameObject.active)
                {
                    SendMessage(mb, message);
                }
            }
        }

        internal static void Broadcast(string message)
        {
            Call(RunningScripts(), message);
        }

        // A message with one argument (such as OnApplicationPause(bool)) to every running script that has it.
        internal static void Broadcast(string message, object argument)
        {
            foreach (MonoBehaviour mb in RunningScripts())
            {
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { argument.GetType() }, null);
                    if (method != null)
                    {
                        try
                        {
                            method.Invoke(mb, new[] { argument });
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                        break;
                    }
                }
            }
        }

        // One frame after the host has applied the input: Start (for scripts not started yet), Update,
        // coroutines, animation, LateUpdate, the cameras' OnPreRender/OnPostRender, OnGUI for each GUI event
        // and a final Repaint, then the deferred destruction.
        internal static void RunFrame(List<Event> guiEvents)
        {
            List<MonoBehaviour> toStart;
            while ((toStart = RunningScripts().FindAll(mb => !mb.m_started)).Count > 0)
            {
                foreach (MonoBehaviour mb in toStart)
                {
                    if (mb && !mb.m_started)
                    {
                        mb.m_started = true;
                        SendMessage(mb, "Start");
                    }
                }
            }
            List<MonoBehaviour> scripts = RunningScripts().FindAll(mb => mb.m_started);
            // Unity also runs FixedUpdate before Update; this stub never sends FixedUpdate.
            Call(scripts, "Update");
            ResumeCoroutines();
            foreach (Object o in FindObjectsOfType(typeof(Animation)))
            {
                Animation animation = (Animation)o;
                if (animation.enabled)
                {
                    animation.Advance(Time.deltaTime);
                }
            }
            Call(scripts, "LateUpdate");
            RenderCameras();
            scripts = RunningScripts().FindAll(mb => mb.m_started && FindMessage(mb.GetType(), "OnGUI") != null);
            foreach (Event e in guiEvents)
            {
                EventType type = e.type;
                DispatchGUIEvent(scripts, EventType.Layout, e);
                DispatchGUIEvent(scripts, type, e);
            }
            Event repaint = new Event();
            repaint.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            DispatchGUIEvent(scripts, EventType.Layout, repaint);
            Host.BeginRepaint();
            DispatchGUIEvent(scripts, EventType.Repaint, repaint);
            Host.EndRepaint();
            Event.current = null;
            ProcessDestroyQueue();
            Screen.EndFrame();
        }

        private static void DispatchGUIEvent(List<MonoBehaviour> scripts, EventType type, Event e)
        {
            e.type = type;
            Event.current = e;
            GUI.BeginEvent();
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb && mb.enabled && mb.gameObject.active)
                {
                    SendMessage(mb, "OnGUI");
                }
            }
        }

        // Scripts on a camera's object hear OnPreRender and OnPostRender, cameras in depth order.
        private static void RenderCameras()
        {
            List<Camera> cameras = new List<Camera>(Camera.allCameras);
            cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera camera in cameras)
            {
                List<MonoBehaviour> onCamera = new List<MonoBehaviour>();
                foreach (Component c in camera.gameObject.m_components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.enabled && mb.m_awoken && !mb.m_destroyed)
                    {
                        onCamera.Add(mb);
                    }
                }
                Call(onCamera, "OnPreRender");
                Call(onCamera, "OnPostRender");
            }
        }

        // ---- reset (between tests) ----

        internal static void Reset()
        {
            foreach (GameObject go in ms_objects.ToArray())
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                {
                    c.m_destroyed = true;
                }
            }
            ms_objects.Clear();
            ms_toDestroy.Clear();
            ms_kept.Clear();
            ms_coroutines.Clear();
            ms_pendingAwake.Clear();
            ms_deferAwake = 0;
            ms_assetMode = 0;
        }
    }
}
