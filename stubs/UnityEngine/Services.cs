// Stand-in for the Unity engine (UnityEngine): Application (paths from environment variables),
// PlayerPrefs (a JSON file under persistentDataPath), Debug (console + logMessageReceived), Screen,
// SleepTimeout, LayerMask, and the stand-in-driven Input, GUI/GUILayout and Handheld.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static RuntimePlatform? s_Platform;

        public static event LogCallback logMessageReceived;

        /// <summary>Env UNITY_DATA_PATH, else &lt;working dir&gt;/Assets.</summary>
        public static string dataPath => FullPath(Environment.GetEnvironmentVariable("UNITY_DATA_PATH"), "Assets");
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        /// <summary>Env UNITY_PERSISTENT_DATA_PATH, else &lt;working dir&gt;/persistent; created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = FullPath(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        static string FullPath(string env, string fallback)
        {
            string path = Path.GetFullPath(string.IsNullOrEmpty(env) ? fallback : env).Replace('\\', '/');
            return path.Length > 1 ? path.TrimEnd('/') : path;
        }

        /// <summary>Env UNITY_PLATFORM (a RuntimePlatform name), else WindowsPlayer. Stand-in: a value set here overrides both.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (s_Platform.HasValue) return s_Platform.Value;
                return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.WindowsPlayer;
            }
            set { s_Platform = value; }
        }

        /// <summary>English unless a test sets another (stand-in setter).</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// Always true here; in Unity it is false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Empty scene: when activated, destroys the scene objects not kept by DontDestroyOnLoad.</summary>
        public static AsyncOperation LoadLevelAsync(string name) => Engine.LoadLevelAsync(name);

        [ThreadStatic]
        static bool t_InLog;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (t_InLog) return;
            t_InLog = true;
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            finally
            {
                t_InLog = false;
            }
        }
    }

    /// <summary>Kept in persistentDataPath/PlayerPrefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object s_Lock = new object();
        static string FilePath => Application.persistentDataPath + "/PlayerPrefs.json";

        static Store Load()
        {
            try
            {
                return File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
            }
            catch (Exception)
            {
                return new Store();
            }
        }

        static void Change(Action<Store> change)
        {
            lock (s_Lock)
            {
                Store s = Load();
                change(s);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(s));
            }
        }

        static void Remove(Store s, string key)
        {
            s.Ints.Remove(key);
            s.Floats.Remove(key);
            s.Strings.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0) => Load().Ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Load().Floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Load().Strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Change(s => { Remove(s, key); s.Ints[key] = value; });
        public static void SetFloat(string key, float value) => Change(s => { Remove(s, key); s.Floats[key] = value; });
        public static void SetString(string key, string value) => Change(s => { Remove(s, key); s.Strings[key] = value; });

        public static bool HasKey(string key)
        {
            Store s = Load();
            return s.Ints.ContainsKey(key) || s.Floats.ContainsKey(key) || s.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key) => Change(s => Remove(s, key));
        public static void DeleteAll() => Change(s => { s.Ints.Clear(); s.Floats.Clear(); s.Strings.Clear(); });

        /// <summary>
        /// Does nothing because every Set and Delete already rewrites the JSON file; in Unity, Save
        /// is what writes changed prefs to disk.
        /// </summary>
        public static void Save()
        {
        }
    }

    /// <summary>Writes to the console and raises Application.logMessageReceived.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Console.WriteLine("[Exception] " + condition + Environment.NewLine + exception.StackTrace);
            Application.RaiseLog(condition, exception.StackTrace ?? "", LogType.Exception);
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            Application.RaiseLog(text, new StackTrace(2, false).ToString(), type);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 whatever the window, while Unity reports the actual screen or
        /// window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>Built-in layers plus the project's (Obstacles 8, Terrain 9, Monster 10, Hero 11, UI3D 12).</summary>
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            string[] named = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Obstacles", "Terrain", "Monster", "Hero", "UI3D" };
            Array.Copy(named, s_Names, named.Length);
        }

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    /// <summary>Stand-in: key state comes from Input.SetKey; down/up flags last until the end of the next Engine.Step.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();


        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);

        /// <summary>Stand-in: press (true) or release (false) a key.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_Held.Add(key)) s_Down.Add(key);
            if (!pressed && s_Held.Remove(key)) s_Up.Add(key);
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            s_Held.Clear();
        }
    }

    /// <summary>
    /// Immediate-mode GUI records. Stand-in: GUI.Drawn holds the texts drawn by the last OnGUI pass
    /// ("Label:text", "Button:text"); GUI.Click queues a click for the next pass.
    /// </summary>
    public class GUI
    {
        static List<string> s_Current = new List<string>();
        static readonly List<object> s_Clicks = new List<object>();

        public static Color color { get; set; } = Color.white;
        public static List<string> Drawn { get; private set; } = new List<string>();

        /// <summary>Stand-in: click at a GUI point (pixels, origin top-left) during the next OnGUI pass.</summary>
        public static void Click(Vector2 guiPoint) => s_Clicks.Add(guiPoint);
        /// <summary>Stand-in: click the button showing this text during the next OnGUI pass.</summary>
        public static void Click(string buttonText) => s_Clicks.Add(buttonText);

        public static void Label(Rect position, string text) => s_Current.Add("Label:" + text);

        public static bool Button(Rect position, string text)
        {
            s_Current.Add("Button:" + text);
            int hit = s_Clicks.FindIndex(c => c is Vector2 p ? position.Contains(p) : (string)c == text);
            if (hit < 0) return false;
            s_Clicks.RemoveAt(hit);
            return true;
        }

        internal static void BeginPass()
        {
            s_Current = new List<string>();
            color = Color.white;
        }

        internal static void EndPass()
        {
            Drawn = s_Current;
            s_Clicks.Clear();
        }

        internal static void Clear()
        {
            BeginPass();
            EndPass();
        }
    }

    public class GUILayout
    {
        /// <summary>
        /// Passes an empty Rect and does no automatic layout, unlike Unity's GUILayout, which
        /// places each control after the previous one.
        /// </summary>
        public static void Label(string text) => GUI.Label(new Rect(), text);
    }

    public static class Handheld
    {
        /// <summary>Stand-in: the paths of every PlayFullScreenMovie request, in order.</summary>
        public static readonly List<string> PlayedMovies = new List<string>();

        /// <summary>
        /// Shows nothing and returns true at once, ignoring the colour and control mode; Unity
        /// plays the movie full screen on handheld devices.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            PlayedMovies.Add(path);
            return true;
        }
    }
}
