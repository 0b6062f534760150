// Stand-in for Unity: PlayerPrefs kept in a text file under Application.persistentDataPath (plain C#, not the real engine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Preferences by key. They live in "PlayerPrefs.txt" under Application.persistentDataPath
    /// (one "kind TAB key TAB value" line each), read on first use and written on each change.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";

        enum Kind
        {
            Int,
            Float,
        }

        static Dictionary<string, (Kind kind, string value)> _entries;

        public static int GetInt(string key, int defaultValue = 0) =>
            TryGet(key, Kind.Int, out string text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
                ? value
                : defaultValue;

        public static void SetInt(string key, int value) => Set(key, Kind.Int, value.ToString(CultureInfo.InvariantCulture));

        public static float GetFloat(string key, float defaultValue = 0f) =>
            TryGet(key, Kind.Float, out string text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)
                ? value
                : defaultValue;

        public static void SetFloat(string key, float value) => Set(key, Kind.Float, value.ToString("R", CultureInfo.InvariantCulture));

        /// <summary>
        /// Private here and run by every Set, unlike Unity, where Save is public and changes
        /// otherwise reach disk only when the application quits.
        /// </summary>
        static void Save()
        {
            var text = new StringBuilder();
            foreach (KeyValuePair<string, (Kind kind, string value)> entry in Entries)
            {
                text.Append(entry.Value.kind).Append('\t')
                    .Append(entry.Key).Append('\t')
                    .Append(entry.Value.value).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString());
        }

        /// <summary>Forgets what is in memory: the next call reads the file of the current persistentDataPath.</summary>
        internal static void Reload() => _entries = null;

        /// <summary>
        /// A text file under persistentDataPath, whereas Unity keeps preferences in a platform
        /// store such as the Windows registry.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        static Dictionary<string, (Kind kind, string value)> Entries
        {
            get
            {
                if (_entries == null)
                {
                    _entries = Read();
                }
                return _entries;
            }
        }

        static bool TryGet(string key, Kind kind, out string text)
        {
            if (Entries.TryGetValue(key, out (Kind kind, string value) entry) && entry.kind == kind)
            {
                text = entry.value;
                return true;
            }
            text = null;
            return false;
        }

        static void Set(string key, Kind kind, string text)
        {
            Entries[key] = (kind, text);
            Save();
        }

        static Dictionary<string, (Kind kind, string value)> Read()
        {
            var entries = new Dictionary<string, (Kind kind, string value)>();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return entries;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3 && Enum.TryParse(parts[0], out Kind kind))
                {
                    entries[parts[1]] = (kind, parts[2]);
                }
            }
            return entries;
        }
    }
}
