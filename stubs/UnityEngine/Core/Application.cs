// Stand-in for the engine's Application, Resources, TextAsset and PlayerPrefs: levels are the
// JSON files of Assets/Scenes, resources the files of Assets/Resources, and saved preferences a
// JSON file under the user's home.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Application
    {
        static string _dataPath;
        static List<string> _levels;

        /// <summary>
        /// Settable here, so a host can run as the editor; Unity's isEditor is read-only.
        /// </summary>
        public static bool isEditor { get; set; }
        /// <summary>
        /// Always true here; Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int loadedLevel { get; private set; }
        public static string loadedLevelName { get; private set; } = "";

        /// <summary>The Assets folder: GAME_DATA_PATH, else the nearest Assets folder above the
        /// working folder or the program.</summary>
        public static string dataPath
        {
            get
            {
                if (_dataPath != null) return _dataPath;
                var env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return _dataPath = Path.GetFullPath(env);
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Scenes")))
                            return _dataPath = Path.Combine(d.FullName, "Assets");
                return _dataPath = Path.GetFullPath("Assets");
            }
            // Settable here; Unity's dataPath is read-only.
            set { _dataPath = value; }
        }

        static List<string> Levels
        {
            get
            {
                if (_levels != null) return _levels;
                var dir = Path.Combine(dataPath, "Scenes");
                // Level order is "boot" first, then the other Scenes files in ordinal name order,
                // where Unity uses the order of the build settings.
                var names = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToList() : new List<string>();
                names.Remove("boot");
                names.Insert(0, "boot");
                return _levels = names;
            }
        }

        internal static void ResetLevels() { _levels = null; loadedLevel = 0; loadedLevelName = ""; Resources.Forget(); }

        public static void Quit() { Engine.RequestQuit(); }

        public static void LoadLevel(string name) { Load(name, false, new AsyncOperation()); }
        public static void LoadLevel(int index) { LoadLevel(Levels[index]); }
        public static void LoadLevelAdditive(string name) { Load(name, true, new AsyncOperation()); }
        public static AsyncOperation LoadLevelAsync(string name) { return Load(name, false, new AsyncOperation()); }
        public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(Levels[index]); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Load(name, true, new AsyncOperation()); }

        // a level loads at the end of the frame, as the engine does
        static AsyncOperation Load(string name, bool additive, AsyncOperation op)
        {
            Engine.AtEndOfFrame(() => { LoadNow(name, additive); op.isDone = true; });
            return op;
        }

        /// <summary>Builds a level from Assets/Scenes/name.json, unloading the last one unless
        /// additive, then sends OnLevelWasLoaded.</summary>
        public static void LoadNow(string name, bool additive)
        {
            string file = File.Exists(name) ? name : Path.Combine(dataPath, "Scenes", name + ".json");
            if (!File.Exists(file)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
            if (!additive)
            {
                Engine.UnloadLevel();
                loadedLevelName = Path.GetFileNameWithoutExtension(file);
                loadedLevel = Math.Max(0, Levels.IndexOf(loadedLevelName));
            }
            SceneFile.Build(File.ReadAllText(file), false);
            if (additive) return;
            Engine.Broadcast("OnLevelWasLoaded", loadedLevel);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        static readonly string[] TextExtensions = { ".json", ".txt", ".csv", ".xml", ".bytes" };

        /// <summary>Makes an asset from a file of Assets/Resources by its extension.</summary>
        public static Func<string, Type, Object> AssetLoader = LoadFile;

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        internal static void Forget() { _cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            Object o;
            if (_cache.TryGetValue(key, out o) && o) return o;
            var dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            // The first file with that name in ordinal order is taken whatever the requested type;
            // Unity looks for an asset of that type at the path.
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            if (file == null) return null;
            o = AssetLoader(file, type);
            if (o != null) { o.name = Path.GetFileName(path); _cache[key] = o; }
            return o;
        }

        static Object LoadFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (TextExtensions.Contains(ext))
            {
                var text = File.ReadAllText(file);
                if (ext == ".json" && type != typeof(TextAsset) && SceneFile.IsObjectFile(text))
                {
                    var go = SceneFile.Build(text, true)[0];
                    return type == typeof(Object) || type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
                }
                return new TextAsset(text);
            }
            return Assets.Load(file, ext, type);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;

        /// <summary>The file the values are kept in: GAME_PREFS_FILE, else under the user's home.</summary>
        public static string FilePath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
                if (!string.IsNullOrEmpty(env)) return env;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-prefs.json");
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                    _values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : ""; }
        public static void SetString(string key, string value) { Values[key] = value; }
        /// <summary>
        /// Values reach the file only through Save here; Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }

        /// <summary>Forgets what was read, so the file is read again (a new run of the player).</summary>
        public static void Reload() { _values = null; }
    }
}
