// Stand-in for the game engine (UnityEngine): simulated Time, Debug to the console, Application, PlayerPrefs in a
// file, and Resources with blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This advances by the simulated step given to Advance, not by wall-clock time as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            realtimeSinceStartup += step;
            deltaTime = step * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void LevelLoaded()
        {
            timeSinceLevelLoad = 0f;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogger
    {
        LogType filterLogType { get; set; }
        bool logEnabled { get; set; }
    }

    sealed class Logger : ILogger
    {
        public LogType filterLogType { get; set; } = LogType.Log;
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        static readonly Logger s_logger = new Logger();

        /// <summary>Every line logged, with its type; the host and tests read it.</summary>
        public static event Action<string, LogType> LogWritten;

        public static ILogger unityLogger
        {
            get { return s_logger; }
        }

        static void Write(LogType type, object message)
        {
            if (!s_logger.logEnabled || (type != LogType.Exception && type > s_logger.filterLogType))
            {
                return;
            }
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + text);
            LogWritten?.Invoke(text, type);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        /// <summary>
        /// The empty body here does nothing, unlike Unity, which pauses the Editor.
        /// </summary>
        public static void Break()
        {
        }

        /// <summary>
        /// Nothing is drawn in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Application
    {
        static string s_dataPath;

        /// <summary>
        /// These values are fixed in this stub, unlike Unity, which reports the real platform,
        /// editor state, network, language and build version.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>The game's Assets folder; the host points it at the project's Assets/.</summary>
        public static string dataPath
        {
            get { return s_dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets"); }
            set { s_dataPath = value; }
        }

        public static string persistentDataPath
        {
            get { return PlayerPrefs.folder; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string version
        {
            get { return "1.0"; }
        }

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>No advertising service runs here: answers with an error.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            delegateMethod("", false, "Advertising identifier is not available");
            return true;
        }

        /// <summary>
        /// This only logs the address, unlike Unity, which opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("[Engine] OpenURL " + url);
        }

        /// <summary>
        /// Quitting here only sets a flag for the host to read, unlike Unity, which ends the
        /// running player.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_values = new Dictionary<string, JsonElement>();
        internal static string folder = Directory.GetCurrentDirectory();

        static string FilePath
        {
            get { return Path.Combine(folder, "PlayerPrefs.json"); }
        }

        internal static void Open(string dataFolder)
        {
            folder = dataFolder;
            Directory.CreateDirectory(folder);
            s_values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JsonElement>();
        }

        static void Set<T>(string key, T value)
        {
            s_values[key] = JsonSerializer.SerializeToElement(value);
        }

        public static bool HasKey(string key)
        {
            return s_values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            s_values.Clear();
        }

        public static void Save()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_values));
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return s_values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return s_values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return s_values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
    }

    public static class Resources
    {
        static readonly HashSet<string> s_art = new HashSet<string> { "Sprite", "Texture", "Texture2D", "AudioClip", "Material" };
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        /// <summary>Puts an asset that the host builds (a prefab made from the game's own classes) at a Resources path.</summary>
        public static void Register(string path, Object asset)
        {
            s_assets[path] = asset;
        }

        internal static void Reset()
        {
            s_assets.Clear();
        }

        /// <summary>Art is missing here: Load answers what the host registered, else a blank placeholder for art, and null
        /// for other prefabs and data.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            if (s_assets.TryGetValue(path, out Object asset) && asset != null && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (!s_art.Contains(type.Name))
            {
                return null;
            }
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        /// <summary>
        /// The operation is already complete on return and nothing is unloaded, unlike Unity, which
        /// frees unused assets over the following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
