// Stand-in for Unity: UnityEngine.PlayerPrefs, a key/value store kept in "PlayerPrefs.txt" under
// Application.persistentDataPath (one "key<TAB>value" a line, with \\, \t and \n escaped). Read on first use,
// written by Save (and when the player quits).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// This stub keeps only string values: Unity's PlayerPrefs also has GetInt, SetInt, GetFloat,
    /// SetFloat, DeleteKey and a GetString taking a default value.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> ms_values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (ms_values == null)
                {
                    ms_values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                ms_values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                            }
                        }
                    }
                }
                return ms_values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? string.Empty;
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                text.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString(), Encoding.UTF8);
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder result = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; ++i)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    result.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    result.Append(s[i]);
                }
            }
            return result.ToString();
        }

        // Forgets the loaded values (the file stays); the next use reads it again.
        internal static void Reset()
        {
            ms_values = null;
        }
    }
}
