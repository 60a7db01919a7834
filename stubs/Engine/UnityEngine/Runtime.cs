// Stand-in for the engine's runtime services the scripts call: Debug, Time, Application, Screen,
// SystemInfo, Input, PlayerPrefs (a JSON file in persistentDataPath), Resources (text assets
// beside the game assembly; art loads as null) and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public static class Debug
    {
        public static void Log(object message) { Host.Print("[log] " + message); }
        public static void LogWarning(object message) { Host.Print("[warning] " + message); }
        public static void LogError(object message) { Host.Print("[error] " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
    }

    public static class Time
    {
        public static float time { get { return (float)Host.Now; } }
        public static float deltaTime { get { return Host.FrameTime; } }
    }

    public enum RuntimePlatform { IPhonePlayer, Android }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "hexa-save");
        /// <summary>
        /// Platform, mobile flag, identifier, version, language and reachability are fixed values
        /// here, unlike Unity, which reports the device and build it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string identifier { get { return "com.ixrera.aos.hexablast"; } }
        public static string version { get { return "1.0"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static void OpenURL(string url) { Host.Print("[app] open url " + url); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static float dpi { get { return 320f; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        /// <summary>
        /// The new size takes effect at once and fullscreen is ignored, unlike Unity, which applies
        /// the change at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Host.Print(string.Format("[screen] resolution {0}x{1}", width, height));
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Phone"; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28"; } }

        /// <summary>Made once per install and kept beside the prefs.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(path, Guid.NewGuid().ToString());
                }
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        /// <summary>The player's key command: the key reads as released during the next frame.</summary>
        public static void Press(KeyCode key) { keysUp.Add(key); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        /// <summary>
        /// Each Set writes the whole prefs file straight away, unlike Unity, which writes only on
        /// Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(TextAsset)) return null;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                return new TextAsset(File.ReadAllText(file)) as T;
            return null;
        }
    }
}
