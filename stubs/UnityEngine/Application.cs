// Stand-in for UnityEngine.Application, Debug, PlayerPrefs, Screen and AssetBundle (Unity engine); not the real Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates engine services with console logging, a settable data path, player preferences kept
    /// in a JSON file and asset bundles registered in memory by full path.
    /// </summary>
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Settable in this stub, unlike Unity, where persistentDataPath is read-only.
        /// </summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "Welbevex");

        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static int targetFrameRate { get; set; } = -1;

        public static bool isQuitRequested { get; internal set; }

        /// <summary>
        /// Only sets isQuitRequested; Unity instead ends a built player.
        /// </summary>
        public static void Quit() => isQuitRequested = true;

        internal static void Log(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(message);
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        private static string Trace() => new System.Diagnostics.StackTrace(2, false).ToString();

        public static void Log(object message) => Application.Log(message?.ToString() ?? "Null", Trace(), LogType.Log);

        public static void LogWarning(object message) => Application.Log(message?.ToString() ?? "Null", Trace(), LogType.Warning);

        public static void LogError(object message) => Application.Log(message?.ToString() ?? "Null", Trace(), LogType.Error);

        public static void LogException(Exception exception) =>
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);

        public static void Assert(bool condition) => Assert(condition, "Assertion failed");

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Application.Log(message?.ToString() ?? "Null", Trace(), LogType.Assert);
            }
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)).ToDictionary(
                            p => p.Key, p => p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString())
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Each Set rewrites the file at once, unlike Unity, which keeps changes in memory
            // until PlayerPrefs.Save or quit.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; }
    }

    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, Object[]> Registered = new Dictionary<string, Object[]>();
        private static readonly HashSet<string> Loaded = new HashSet<string>();
        private string path;
        private Object[] assets;

        public static void Register(string path, params Object[] assets) => Registered[Path.GetFullPath(path)] = assets;

        public static AssetBundle LoadFromFile(string path)
        {
            string key = Path.GetFullPath(path);
            if (!Registered.TryGetValue(key, out Object[] assets))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            if (!Loaded.Add(key))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            return new AssetBundle { name = Path.GetFileName(path), path = key, assets = assets };
        }

        public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();

        /// <summary>
        /// The argument is ignored and no assets are destroyed; Unity with true also destroys
        /// objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => Loaded.Remove(path);

        internal static void Clear()
        {
            Registered.Clear();
            Loaded.Clear();
        }
    }
}
