// The player's scene table: for each level name the game loads, the root objects Unity's scene would hold for
// the scripts (what they look up by name, tag or type). A name not in the table is an empty scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    public static class Scenes
    {
        // The scene played when none is named: the one holding Startup (LevelBase checks the level name "Startup").
        public const string First = "Startup";

        // Layer of the UI sprites (UILabelMesh); the main camera leaves it to the UI camera.
        private const int UILayer = 8;

        private static readonly Dictionary<string, Action> ms_builders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);

        static Scenes()
        {
            ms_builders[First] = () => Script<Startup>("Startup", new Vector3(0f, 1f, -10f), 0f);
            ms_builders["EmptyLoading"] = () => new GameObject("EmptyLoading").AddComponent<EmptyLoading>();
            ms_builders[LetterScreen.LetterLevelName] = () =>
            {
                Script<LetterScreen>("LetterScreen", new Vector3(0f, 1f, -10f), 0f);
                AudioPlayers();
                new GameObject("VoiceOverPlayer").AddComponent<AudioSource>();
            };
            // LevelBase.LoadLevel turns "title_menu" in turn into each of these
            foreach (string title in new[] { "title_menu_night", "title_menu_snow", Main.MainMenuLevelName })
            {
                ms_builders[title] = () =>
                {
                    Script<Main>("Main", new Vector3(0f, 12.47f, -10f), 40f);
                    AudioPlayers();
                };
            }
            ms_builders[Main.CreditsLevelName] = () =>
            {
                Script<Credits>("Credits", new Vector3(0f, 1f, -10f), 0f);
                AudioPlayers();
            };
            ms_builders[Main.JapanMapLevelName] = JapanMapScene;
            foreach (LevelBase.LevelDescription description in LevelBase.LevelDescriptions)
            {
                if (!ms_builders.ContainsKey(description.FileName))
                {
                    LevelBase.LevelDescription level = description;
                    ms_builders[level.FileName] = () => Battles.Build(level);
                }
            }
        }

        // The table's spelling of a scene name (the names are matched whatever their case).
        public static string Name(string name)
        {
            foreach (string known in ms_builders.Keys)
            {
                if (string.Equals(known, name, StringComparison.OrdinalIgnoreCase))
                {
                    return known;
                }
            }
            return name;
        }

        // Builds scene `name` (UnityEngine.Host calls this for Application.LoadLevel).
        public static void Build(string name)
        {
            Action builder;
            if (!ms_builders.TryGetValue(name, out builder))
            {
                Debug.LogWarning("Scene '" + name + "' is not known: empty scene");
                return;
            }
            builder();
        }

        // The cameras every level looks up ("Main Camera", "UI Camera") and the object holding the level's script,
        // its art filled with placeholders. The main camera looks along +Z, tilted down by `cameraPitch` degrees.
        internal static T Script<T>(string name, Vector3 cameraPosition, float cameraPitch) where T : LevelBase
        {
            GameObject mainCamera = new GameObject("Main Camera");
            mainCamera.AddComponent<Camera>();
            mainCamera.AddComponent<AudioListener>();
            mainCamera.transform.position = cameraPosition;
            mainCamera.transform.rotation = Quaternion.Euler(cameraPitch, 0f, 0f);

            GameObject uiCamera = new GameObject("UI Camera");
            Camera camera = uiCamera.AddComponent<Camera>();
            camera.orthographic = true;
            camera.cullingMask = 1 << UILayer;
            camera.depth = 1f;

            // The Steam plug-in's object (it runs the purchases): Startup's scene holds it and it keeps itself across
            // loads, so a run that starts from a later scene gets it with the first scene it loads
            if (UnityEngine.Object.FindObjectOfType(typeof(SteamInterface)) == null)
            {
                new GameObject("SteamInterface").AddComponent<SteamInterface>();
            }

            T script = new GameObject(name).AddComponent<T>();
            Art.Fill(script);
            return script;
        }

        // The players LevelBase finds by name: the music (an AudioSource and its MusicPlayer, with a track for each
        // state of a battle; a menu plays the tension track) and the ambience's AudioSource.
        internal static void AudioPlayers()
        {
            GameObject music = new GameObject("MusicPlayer");
            music.AddComponent<AudioSource>();
            MusicPlayer player = music.AddComponent<MusicPlayer>();
            player.TensionTracks = new[] { Sound("Music/Tension") };
            player.MobilizeTracks = new[] { Sound("Music/Mobilize") };
            player.BattleTracks = new[] { Sound("Music/Battle") };
            player.VictoryTracks = new[] { Sound("Music/Victory") };
            player.DefeatTracks = new[] { Sound("Music/Defeat") };
            new GameObject("AmbientPlayer").AddComponent<AudioSource>();
        }

        private static AudioClip Sound(string name)
        {
            return (AudioClip)Resources.Load(name, typeof(AudioClip));
        }

        // The campaign map: its game flow on the JapanMap object, the map model and the "markers" folder, with a
        // "node_<level>" folder for each campaign level in the levels list, holding its clickable marker (a side
        // level's node sits in the node of the level it follows) and the road that leads to it.
        private static void JapanMapScene()
        {
            JapanMap japanMap = Script<JapanMap>("JapanMap", new Vector3(-9f, 10f, -10f), 40f);
            japanMap.gameObject.AddComponent<Gameflow_JapanMap>();
            AudioPlayers();
            Model("map_prefab", Vector3.zero);
            Transform markers = new GameObject("markers").transform;

            List<string> levels = new List<string>(((TextAsset)Resources.Load("LevelsList", typeof(TextAsset))).text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            // the tutorials share the first level's marker (JapanMap reads it as the last tutorial)
            List<string> mainLevels = levels.FindAll(level => level.StartsWith("Chap") && level.EndsWith("_GP")
                && (!Main.IsTutorialLevelName(level) || level == Main.TutorialLevelNames[0]));
            Dictionary<string, Transform> nodes = new Dictionary<string, Transform>();
            for (int i = 0; i < mainLevels.Count; ++i)
            {
                float x = Mathf.Lerp(-16f, 16f, (float)i / (mainLevels.Count - 1));
                nodes[mainLevels[i]] = Node(mainLevels[i], "marker", markers, new Vector3(x, 0f, 0f));
            }
            foreach (string level in levels.FindAll(level => level.StartsWith("Chap") && level.EndsWith("_SD")))
            {
                // Chap1_302_SD follows Chap1_301_SD, which follows Chap1_30_GP
                string number = level.Substring(6, 3);
                string previous = level.Substring(0, 6) + number.Substring(0, 2) + (number[2] == '1' ? "_GP" : (char)(number[2] - 1) + "_SD");
                Transform parent;
                if (nodes.TryGetValue(previous, out parent))
                {
                    nodes[level] = Node(level, "marker_exp", parent, (parent.Find("marker") ?? parent.Find("marker_exp")).position + new Vector3(0f, 0f, -1.5f));
                }
            }
        }

        private static Transform Node(string level, string markerName, Transform parent, Vector3 position)
        {
            Transform node = new GameObject("node_" + level).transform;
            node.parent = parent;
            Transform marker = Model(markerName, position);
            marker.gameObject.AddComponent<SphereCollider>().radius = 0.5f;
            marker.parent = node;
            Model("Road_" + level, position).parent = node;
            return node;
        }

        // A scene object with a renderer and its material.
        internal static Transform Model(string name, Vector3 position)
        {
            Transform model = Art.Blank(name).transform;
            model.position = position;
            return model;
        }
    }
}
