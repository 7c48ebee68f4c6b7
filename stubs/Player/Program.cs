// The player: plays Unity's host part for the game. Usage:
//   dotnet run --project stubs/Player -- [scene] [input-script]
// loads `scene` (default: the first scene) and plays the input script, read from the file or, when it is
// absent or "-", from standard input. One command a line ('#' starts a comment):
//   frames N            run N frames
//   move X Y            move the mouse, then one frame
//   click X Y [N]       move there and press the left button for N frames (default 1; a hold opens a
//                       tooltip), release it (one frame)
//   drag X1 Y1 X2 Y2    press at the first point, move to the second over 10 frames, release
//   key Name            press a key (a KeyCode name, e.g. Escape, Return) or a virtual button (e.g. XBox A)
//                       for one frame, then release it for one frame
//   type text           type the characters (one frame)
//   scroll D            turn the mouse wheel by D (positive: away from the user) for one frame
//   dump                print what the last frame showed and the sounds playing
//   quit                close the window (the game gets OnApplicationQuit) and stop
// Coordinates in the script and in the dump are GUI pixels: origin at the top-left of the screen (the player
// turns them into Input.mousePosition, whose origin is bottom-left). Debug.Log output goes to stdout.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = Scenes.Name(args.Length > 0 ? args[0] : Scenes.First);
            string scriptPath = args.Length > 1 ? args[1] : "-";
            TextReader script = scriptPath == "-" ? Console.In : new StreamReader(scriptPath);

            Host.PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityPlayer");
            Prefabs.RegisterAll();
            Host.SetSceneBuilder(name => Scenes.Build(name));
            Host.LoadScene(scene);

            string line;
            int lineNumber = 0;
            while (!Host.QuitRequested && (line = script.ReadLine()) != null)
            {
                ++lineNumber;
                line = line.Trim();
                if (!Run(line))
                {
                    Console.Error.WriteLine("line " + lineNumber + ": cannot read '" + line + "'");
                    return 2;
                }
                if (line == "quit")
                {
                    break;
                }
            }
            if (Host.QuitRequested)
            {
                Console.WriteLine("[Quit]");
            }
            return 0;
        }

        // Plays one line of an input script (blank lines and `#` comments do nothing; false if it cannot be read); the
        // tests play their scripts through it.
        public static bool Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            float[] n = Numbers(words);
            switch (words[0])
            {
                case "frames":
                    if (n == null || n.Length != 1) return false;
                    Host.RunFrames((int)n[0]);
                    return true;
                case "move":
                    if (n == null || n.Length != 2) return false;
                    MoveTo(n[0], n[1]);
                    Host.RunFrame();
                    return true;
                case "click":
                    if (n == null || n.Length < 2 || n.Length > 3) return false;
                    MoveTo(n[0], n[1]);
                    Host.MouseDown(0);
                    Host.RunFrames(n.Length == 3 ? (int)n[2] : 1);
                    Host.MouseUp(0);
                    Host.RunFrame();
                    return true;
                case "drag":
                    if (n == null || n.Length != 4) return false;
                    Drag(n[0], n[1], n[2], n[3]);
                    return true;
                case "key":
                    if (rest.Length == 0) return false;
                    Key(rest);
                    return true;
                case "type":
                    Host.Type(rest);
                    Host.RunFrame();
                    return true;
                case "scroll":
                    if (n == null || n.Length != 1) return false;
                    Host.SetAxis("Mouse ScrollWheel", n[0]);
                    Host.RunFrame();
                    return true;
                case "dump":
                    Dump();
                    return true;
                case "quit":
                    Host.CloseWindow();
                    return true;
            }
            return false;
        }

        // The numbers after the command, or null if one is not a number.
        private static float[] Numbers(string[] words)
        {
            float[] result = new float[words.Length - 1];
            for (int i = 1; i < words.Length; ++i)
            {
                if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out result[i - 1]))
                {
                    return null;
                }
            }
            return result;
        }

        // From GUI coordinates (top-left) to Input.mousePosition (bottom-left).
        private static void MoveTo(float x, float y)
        {
            Host.MouseMove(x, Screen.height - y);
        }

        private static void Drag(float x1, float y1, float x2, float y2)
        {
            const int Steps = 10;
            MoveTo(x1, y1);
            Host.MouseDown(0);
            Host.RunFrame();
            for (int i = 1; i <= Steps; ++i)
            {
                MoveTo(x1 + (x2 - x1) * i / Steps, y1 + (y2 - y1) * i / Steps);
                Host.RunFrame();
            }
            Host.MouseUp(0);
            Host.RunFrame();
        }

        private static void Key(string name)
        {
            KeyCode key;
            bool isKey = Enum.TryParse(name, true, out key) && Enum.IsDefined(typeof(KeyCode), key);
            if (isKey)
            {
                Host.KeyDown(key);
            }
            else
            {
                Host.SetButton(name, true);
            }
            Host.RunFrame();
            if (isKey)
            {
                Host.KeyUp(key);
            }
            else
            {
                Host.SetButton(name, false);
            }
            Host.RunFrame();
        }

        // The GUI drawn in the last frame, then the active objects with an enabled renderer, placed on the
        // screen by the first camera (in depth order) that sees their layer, then the sounds playing.
        private static void Dump()
        {
            Console.WriteLine("=== dump: scene '" + Application.loadedLevelName + "', frame " + Time.frameCount
                + ", screen " + Screen.width + "x" + Screen.height + " (pixels, origin top-left) ===");
            Console.WriteLine("GUI:");
            foreach (GUIDraw draw in Host.Draws)
            {
                Console.WriteLine("  " + draw);
            }
            Console.WriteLine("Objects:");
            Camera[] cameras = Camera.allCameras;
            Array.Sort(cameras, (a, b) => a.depth.CompareTo(b.depth));
            foreach (GameObject go in Host.SceneObjects)
            {
                Renderer renderer = go.renderer;
                if (renderer == null || !renderer.enabled)
                {
                    continue;
                }
                Material material = renderer.sharedMaterial;
                Texture texture = material != null ? material.mainTexture : null;
                string where = "not seen by a camera";
                foreach (Camera camera in cameras)
                {
                    if ((camera.cullingMask & (1 << go.layer)) != 0)
                    {
                        Vector3 p = camera.WorldToScreenPoint(go.transform.position);
                        where = string.Format(CultureInfo.InvariantCulture, "at {0:F0},{1:F0} ({2})", p.x, Screen.height - p.y, camera.name);
                        break;
                    }
                }
                Console.WriteLine("  " + go.name + " texture=" + (texture != null ? texture.name : "none") + " " + where);
            }
            Console.WriteLine("Sounds playing:");
            foreach (GameObject go in Host.SceneObjects)
            {
                foreach (AudioSource source in go.GetComponents<AudioSource>())
                {
                    if (source.enabled && source.isPlaying)
                    {
                        Console.WriteLine("  " + go.name + " clip=" + source.clip.name + (source.loop ? " (loop)" : string.Empty));
                    }
                }
            }
        }
    }
}
