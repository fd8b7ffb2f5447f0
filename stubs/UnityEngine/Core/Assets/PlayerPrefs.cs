// Stand-in for Unity: UnityEngine.PlayerPrefs, kept in a file (PlayerPrefs.txt) under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        // One line per key: base64(key) TAB base64(value).
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab < 0) continue;
                        values[Decode(line.Substring(0, tab))] = Decode(line.Substring(tab + 1));
                    }
                }
                return values;
            }
        }

        static string Encode(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        static string Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));

        static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) lines.Add(Encode(kv.Key) + "\t" + Encode(kv.Value));
            File.WriteAllLines(FilePath, lines);
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static int GetInt(string key) => GetInt(key, 0);

        /// <summary>
        /// Ints are parsed from stored text, so a string of digits also reads as a number, unlike
        /// Unity, which keeps types apart.
        /// </summary>
        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;

        /// <summary>
        /// Every change is written to the file at once, where Unity holds changes until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Save();
        }

        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            Save();
        }

        // Forgets what was read, so the next use reads the file at the current persistentDataPath.
        internal static void Reset() => values = null;
    }
}
