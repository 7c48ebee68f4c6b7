// Stand-in for Unity: UnityEngine.Resources. A TextAsset is the file <root>/<path>.<any extension> under the
// Resources root (src/Assets/Resources by default); a GameObject (prefab) comes from the host's prefab table;
// art (textures, sounds, materials, shaders, skins, animation clips) is a blank placeholder named
// after the path. What cannot be found gives null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> ms_loaded = new Dictionary<string, Object>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (ms_loaded.TryGetValue(key, out asset) && asset)
            {
                return asset;
            }
            asset = Find(path, systemTypeInstance);
            if (asset != null)
            {
                ms_loaded[key] = asset;
            }
            return asset;
        }

        // Every prefab in the folder and its subfolders (the game loads only prefabs this way).
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> result = new List<Object>();
            string folder = path.Trim('/');
            foreach (string prefabPath in Host.PrefabPaths())
            {
                if (folder.Length == 0 || prefabPath.StartsWith(folder + "/", StringComparison.Ordinal))
                {
                    Object asset = Load(prefabPath, systemTypeInstance);
                    if (asset != null)
                    {
                        result.Add(asset);
                    }
                }
            }
            return result.ToArray();
        }

        // Forgets the loaded assets that nothing in the scene is known to hold (here: all of them).
        public static void UnloadUnusedAssets()
        {
            ms_loaded.Clear();
        }

        private static Object Find(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject))
            {
                return Host.LoadPrefab(path);
            }
            if (type == typeof(TextAsset))
            {
                string file = FindFile(path);
                return file != null ? new TextAsset(name, File.ReadAllBytes(file)) : null;
            }
            if (type == typeof(Texture))
            {
                return Placeholders.Texture(name);
            }
            if (type == typeof(AudioClip))
            {
                return Placeholders.AudioClip(name, path.StartsWith("Music/") || path.Contains("/LetterVoiceOvers/") ? Placeholders.TrackLength : Placeholders.SoundLength);
            }
            if (type == typeof(AnimationClip))
            {
                return Placeholders.AnimationClip(name);
            }
            if (type == typeof(Material))
            {
                Material material = new Material(Placeholders.Shader(name));
                material.name = name;
                return material;
            }
            if (type == typeof(Shader))
            {
                return Placeholders.Shader(name);
            }
            if (type == typeof(GUISkin))
            {
                GUISkin skin = new GUISkin();
                skin.name = name;
                return skin;
            }
            Debug.LogWarning("Resources.Load: no placeholder for type " + type.Name + " (" + path + ")");
            return null;
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(Host.ResourcesRoot, path);
            string directory = Path.GetDirectoryName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            string[] files = Directory.GetFiles(directory, Path.GetFileName(full) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
                {
                    return file;
                }
            }
            return null;
        }

        internal static void Reset()
        {
            ms_loaded.Clear();
        }
    }

    // Blank art assets for what the game loads by name.
    internal static class Placeholders
    {
        internal const int TextureSize = 64;
        internal const float SoundLength = 1f;
        internal const float TrackLength = 120f;    // a piece of music (a placeholder under "Music/"), or a letter read out

        internal static Texture2D Texture(string name)
        {
            Texture2D texture = new Texture2D(TextureSize, TextureSize, TextureFormat.RGBA32);
            texture.name = name;
            return texture;
        }

        internal static AudioClip AudioClip(string name, float length)
        {
            return new AudioClip(name, length, 2, 44100);
        }

        internal static AnimationClip AnimationClip(string name)
        {
            return new AnimationClip(name, SoundLength);
        }

        internal static Shader Shader(string name)
        {
            return new Shader(name);
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_bytes = bytes;
        }

        // UTF-8, without a byte-order mark.
        public string text
        {
            get { return new System.Text.UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); }
        }
    }
}
