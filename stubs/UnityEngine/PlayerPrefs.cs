// Stand-in for UnityEngine.PlayerPrefs and Resources (not Unity's code). PlayerPrefs keeps int, float and
// string values and writes them to playerprefs.json in Engine.DataFolder on every change. Resources.LoadAll
// gives one Sprite per file of a folder under Engine.ResourcesFolder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Values are kept as int, float or string, as Unity keeps them.
        static Dictionary<string, object> values;
        static string loadedFrom;

        /// <summary>
        /// With no Engine.DataFolder the values stay in memory only and are lost when the process
        /// ends, whereas Unity keeps them on disk.
        /// </summary>
        static string FilePath => Engine.DataFolder == null ? null : Path.Combine(Engine.DataFolder, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                var path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (path != null && File.Exists(path))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(path));
                    foreach (var kind in doc.RootElement.EnumerateObject())
                        foreach (var p in kind.Value.EnumerateObject())
                            values[p.Name] = kind.Name switch
                            {
                                "int" => p.Value.GetInt32(),
                                "float" => p.Value.GetSingle(),
                                _ => (object)p.Value.GetString()
                            };
                }
                return values;
            }
        }

        static void Write()
        {
            var path = FilePath;
            if (path == null) return;
            var doc = new Dictionary<string, Dictionary<string, object>>
            {
                ["int"] = new Dictionary<string, object>(),
                ["float"] = new Dictionary<string, object>(),
                ["string"] = new Dictionary<string, object>()
            };
            foreach (var kv in values)
                doc[kv.Value is int ? "int" : kv.Value is float ? "float" : "string"][kv.Key] = kv.Value;
            Directory.CreateDirectory(Engine.DataFolder);
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(doc, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, path, true);
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Every change rewrites the whole file at once, whereas Unity keeps changes in memory
            // until Save or quit.
            Write();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Write();
        }

        public static void Save() => Write();
    }

    public static class Resources
    {
        static readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>(StringComparer.Ordinal);

        static string Root => Engine.ResourcesFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        static Sprite SpriteAt(string file)
        {
            if (!cache.TryGetValue(file, out var s)) cache[file] = s = Sprite.FromFile(file);
            return s;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            var list = new List<T>();
            // Only sprites are made here: for a T that cannot hold a Sprite the array is empty,
            // whereas Unity loads every asset of the folder that is a T.
            if (typeof(T).IsAssignableFrom(typeof(Sprite)) && Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var f in files)
                    if (!f.EndsWith(".meta", StringComparison.Ordinal)) list.Add((T)(Object)SpriteAt(f));
            }
            return list.ToArray();
        }
    }
}
