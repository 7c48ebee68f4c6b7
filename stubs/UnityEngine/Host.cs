// Stand-in for Unity, host side (not Unity API): used by stubs/Player and the tests to set the machine up (folders,
// scenes, prefabs), run frames, queue input and read what the game showed.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // One thing drawn by the GUI in the last frame: kind ("Label", "Button", "TextField", "Texture"), its
    // rectangle in screen pixels (origin top-left), and its text or its texture's name.
    public struct GUIDraw
    {
        public string Kind;
        public Rect Rect;
        public string Text;
        public string Texture;

        public override string ToString()
        {
            return string.Format("{0} [{1:F0},{2:F0} {3:F0}x{4:F0}] {5}", Kind, Rect.x, Rect.y, Rect.width, Rect.height, Text ?? Texture);
        }
    }

    public static class Host
    {
        private static string ms_resourcesRoot;
        private static Action<string> ms_sceneBuilder;
        private static readonly Dictionary<string, Func<GameObject>> ms_prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> ms_prefabs = new Dictionary<string, GameObject>();
        private static readonly List<Action> ms_inputQueue = new List<Action>();
        private static readonly List<Event> ms_guiEvents = new List<Event>();
        private static List<GUIDraw> ms_draws = new List<GUIDraw>();
        private static List<GUIDraw> ms_drawing = new List<GUIDraw>();
        private static readonly List<string> ms_openedURLs = new List<string>();
        private static readonly List<string> ms_log = new List<string>();
        private static bool ms_quitRequested;
        private static TextWriter ms_logWriter = Console.Out;

        // ---- settings ----

        // The folder Resources.Load reads text assets from; by default the first src/Assets/Resources found
        // walking up from the program's folder.
        public static string ResourcesRoot
        {
            get
            {
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                {
                    for (DirectoryInfo dir = new DirectoryInfo(start); ms_resourcesRoot == null && dir != null; dir = dir.Parent)
                    {
                        string candidate = Path.Combine(dir.FullName, "src", "Assets", "Resources");
                        if (Directory.Exists(candidate))
                        {
                            ms_resourcesRoot = candidate;
                            break;
                        }
                    }
                }
                return ms_resourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            }
            set { ms_resourcesRoot = value; }
        }

        // Application.persistentDataPath (PlayerPrefs are saved there).
        public static string PersistentDataPath
        {
            set { Application.SetPersistentDataPath(value); PlayerPrefs.Reset(); }
        }

        // Where Debug.Log output goes (the console by default); null keeps it in memory only (see LogLines).
        public static TextWriter LogWriter
        {
            set { ms_logWriter = value; }
        }

        // Called with a level's name to build that scene's root objects (by Application.LoadLevel and LoadScene).
        public static void SetSceneBuilder(Action<string> builder)
        {
            ms_sceneBuilder = builder;
        }

        // A prefab that Resources.Load(path) gives; built on first use, outside the scene (it is an asset).
        public static void RegisterPrefab(string path, Func<GameObject> builder)
        {
            ms_prefabBuilders[path] = builder;
            ms_prefabs.Remove(path);
        }

        // ---- running ----

        // Replaces the scene at once by scene `name` (objects kept with DontDestroyOnLoad stay); Awake runs
        // once every root object is built, Start in the next frame.
        public static void LoadScene(string name)
        {
            Engine.DestroySceneObjects();
            Application.SetLoadedLevel(name);
            Engine.BeginDeferAwake();
            try
            {
                if (ms_sceneBuilder != null)
                {
                    ms_sceneBuilder(name);
                }
            }
            finally
            {
                Engine.EndDeferAwake();
            }
        }

        public static void RunFrame()
        {
            List<Action> input = new List<Action>(ms_inputQueue);
            ms_inputQueue.Clear();
            ms_guiEvents.Clear();
            Time.BeginFrame();
            Input.BeginFrame();
            foreach (Action apply in input)
            {
                apply();
            }
            WWW.Update();
            Engine.RunFrame(ms_guiEvents);
            string level = Application.TakeLevelToLoad();
            if (level != null)
            {
                LoadScene(level);
            }
            if (ms_quitRequested)
            {
                Engine.Broadcast("OnApplicationQuit");
                PlayerPrefs.Save();
            }
        }

        // The application goes to the background (true) or comes back (false): the scripts get OnApplicationPause.
        public static void PauseApplication(bool paused)
        {
            Engine.Broadcast("OnApplicationPause", paused);
        }

        // The user closes the player's window: the scripts get OnApplicationQuit and the preferences are saved.
        public static void CloseWindow()
        {
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !ms_quitRequested; ++i)
            {
                RunFrame();
            }
        }

        // ---- input, applied at the start of the next frame ----

        // Screen pixels, origin bottom-left (as Input.mousePosition).
        public static void MouseMove(float x, float y)
        {
            ms_inputQueue.Add(delegate
            {
                Input.SetMousePosition(new Vector3(x, y, 0f));
                if (Input.GetMouseButton(0))
                {
                    AddGUIEvent(EventType.MouseDrag, KeyCode.None, '\0');
                }
            });
        }

        public static void MouseDown(int button)
        {
            ms_inputQueue.Add(delegate
            {
                Input.SetMouseButton(button, true);
                AddGUIEvent(EventType.MouseDown, KeyCode.None, '\0');
            });
        }

        public static void MouseUp(int button)
        {
            ms_inputQueue.Add(delegate
            {
                Input.SetMouseButton(button, false);
                AddGUIEvent(EventType.MouseUp, KeyCode.None, '\0');
            });
        }

        public static void KeyDown(KeyCode key)
        {
            ms_inputQueue.Add(delegate
            {
                Input.SetKey(key, true);
                AddGUIEvent(EventType.KeyDown, key, key == KeyCode.Return ? '\n' : '\0');
            });
        }

        public static void KeyUp(KeyCode key)
        {
            ms_inputQueue.Add(delegate
            {
                Input.SetKey(key, false);
                AddGUIEvent(EventType.KeyUp, key, '\0');
            });
        }

        // Typed characters: one GUI KeyDown event each, with its character.
        public static void Type(string text)
        {
            ms_inputQueue.Add(delegate
            {
                foreach (char c in text)
                {
                    AddGUIEvent(EventType.KeyDown, KeyCode.None, c);
                }
            });
        }

        // A virtual button by its Input Manager name (e.g. "XBox A").
        public static void SetButton(string name, bool down)
        {
            ms_inputQueue.Add(delegate { Input.SetButton(name, down); });
        }

        // An axis keeps its value until set again, except "Mouse ScrollWheel" (one frame, also a GUI event).
        public static void SetAxis(string name, float value)
        {
            ms_inputQueue.Add(delegate
            {
                Input.SetAxis(name, value);
                if (name == "Mouse ScrollWheel")
                {
                    AddGUIEvent(EventType.ScrollWheel, KeyCode.None, '\0');
                }
            });
        }

        private static void AddGUIEvent(EventType type, KeyCode key, char character)
        {
            Event e = new Event();
            e.type = type;
            e.keyCode = key;
            e.character = character;
            e.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            ms_guiEvents.Add(e);
        }

        // ---- what the game did ----

        // What the GUI drew in the last frame, in drawing order.
        public static IList<GUIDraw> Draws { get { return ms_draws.AsReadOnly(); } }

        // The addresses passed to Application.OpenURL.
        public static IList<string> OpenedURLs { get { return ms_openedURLs.AsReadOnly(); } }

        // Application.Quit was called; the host should stop.
        public static bool QuitRequested { get { return ms_quitRequested; } }

        // Every line logged (Debug.Log, warnings "Warning: ...", errors "Error: ...", exceptions "Exception: ...").
        public static IList<string> LogLines { get { return ms_log.AsReadOnly(); } }

        // Active game objects of the scene, in creation order.
        public static GameObject[] SceneObjects { get { return Engine.ms_objects.FindAll(go => go.active).ToArray(); } }

        // ---- between tests ----

        // Forgets every object, prefab, scene builder, input, record and engine setting (back to defaults).
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            GUI.Reset();
            WWW.Reset();
            AudioListener.Reset();
            Event.current = null;
            Random.Reset();
            ms_sceneBuilder = null;
            ms_prefabBuilders.Clear();
            ms_prefabs.Clear();
            ms_inputQueue.Clear();
            ms_guiEvents.Clear();
            ms_draws = new List<GUIDraw>();
            ms_drawing = new List<GUIDraw>();
            ms_openedURLs.Clear();
            ms_log.Clear();
            ms_quitRequested = false;
        }

        // ---- used by the stand-in ----

        internal static IEnumerable<string> PrefabPaths()
        {
            List<string> paths = new List<string>(ms_prefabBuilders.Keys);
            paths.Sort(StringComparer.Ordinal);
            return paths;
        }

        internal static GameObject LoadPrefab(string path)
        {
            GameObject prefab;
            if (ms_prefabs.TryGetValue(path, out prefab) && prefab)
            {
                return prefab;
            }
            Func<GameObject> builder;
            if (!ms_prefabBuilders.TryGetValue(path, out builder))
            {
                return null;
            }
            Engine.BeginAsset();
            try
            {
                prefab = builder();
            }
            finally
            {
                Engine.EndAsset();
            }
            ms_prefabs[path] = prefab;
            return prefab;
        }

        internal static void BeginRepaint()
        {
            ms_drawing = new List<GUIDraw>();
        }

        internal static void EndRepaint()
        {
            ms_draws = ms_drawing;
        }

        internal static void RecordDraw(string kind, Rect rect, string text, string texture)
        {
            ms_drawing.Add(new GUIDraw { Kind = kind, Rect = rect, Text = text, Texture = texture });
        }

        internal static void RecordOpenURL(string url)
        {
            ms_openedURLs.Add(url);
            Log(LogType.Log, "[OpenURL] " + url);
        }

        internal static void RecordQuit()
        {
            ms_quitRequested = true;
        }

        internal static void Log(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Warning: text = "Warning: " + text; break;
                case LogType.Error: text = "Error: " + text; break;
                case LogType.Exception: text = "Exception: " + text; break;
            }
            ms_log.Add(text);
            if (ms_logWriter != null)
            {
                ms_logWriter.WriteLine(text);
            }
        }
    }
}
