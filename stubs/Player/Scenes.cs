// The player's scene table: for each level name the game loads, the root objects Unity's scene would hold for
// the scripts. A name not in the table is an empty scene.
using System;
using System.Collections.Generic;

namespace Player
{
    public static class Scenes
    {
        // The scene played when none is named: the one holding Startup.
        public const string First = "startup";

        private static readonly Dictionary<string, Action> ms_builders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);

        // Builds scene `name` (UnityEngine.Host calls this for Application.LoadLevel); false if it is unknown.
        public static bool Build(string name)
        {
            Action builder;
            if (!ms_builders.TryGetValue(name, out builder))
            {
                UnityEngine.Debug.LogWarning("Scene '" + name + "' is not known: empty scene");
                return false;
            }
            builder();
            return true;
        }
    }
}
