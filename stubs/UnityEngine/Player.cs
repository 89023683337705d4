// Stand-in for the Unity player's services: Application, Time (a fixed 0.02 s a frame), Input,
// Debug, PlayerPrefs kept in one file, Resources, quality settings and the Android bridge types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor, LinuxPlayer, Android }
    public enum SystemLanguage { English, Russian }
    public enum KeyCode { F, T, X }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer, whatever the host, so the Android branches are never taken; Unity
        /// reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        /// <summary>
        /// Only Russian or English can come back here, while Unity reports many other languages.
        /// </summary>
        public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;
        public static int loadedLevel => Engine.loaded_level;
        public static string loadedLevelName => Engine.SceneName(Engine.loaded_level);

        public static void LoadLevel(string name) => Engine.LoadLevel(name);
        public static void LoadLevel(int index) => Engine.LoadLevel(index);
        /// <summary>
        /// The URL is only logged; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Engine.log.Add("OpenURL: " + url);

        public static void Quit()
        {
            Engine.log.Add("Quit");
            Engine.quit = true;
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.step;
        public static float time => Engine.frame * Engine.step;
        public static int frameCount => Engine.frame;
        public static int renderedFrameCount => Engine.frame;
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.log.Add(message?.ToString());
        public static void LogError(object message) => Engine.log.Add("Error: " + message);
        public static void LogException(Exception e) => Engine.log.Add("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
    }

    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(path))
                {
                    foreach (var line in File.ReadAllLines(path).Where(l => l.Contains('\t'))) values[line.Split('\t')[0]] = line.Substring(line.IndexOf('\t') + 1);
                }
                return values;
            }
        }

        internal static void Reload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        /// <summary>
        /// Line breaks become spaces so each entry stays on one line of the file; Unity stores the
        /// string as given.
        /// </summary>
        public static void SetString(string key, string value) => Set(key, value.Replace('\n', ' '));

        static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(path, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object prefab = Engine.LoadPrefab(path);
            if (prefab) return prefab;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    // Unity keeps the chosen level in the player's preferences between runs.
    public static class QualitySettings
    {
        public static int GetQualityLevel() => PlayerPrefs.GetInt("UnityGraphicsQuality", 4);
        public static void SetQualityLevel(int index) => PlayerPrefs.SetInt("UnityGraphicsQuality", index);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    // The Android bridge: only reached when the platform is Android, which it never is here.
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Call<T>(string method, params object[] args) => throw new PlatformNotSupportedException(method);
        public void Call(string method, params object[] args) => throw new PlatformNotSupportedException(method);
        public T CallStatic<T>(string method, params object[] args) => throw new PlatformNotSupportedException(method);
        public T GetStatic<T>(string field) => throw new PlatformNotSupportedException(field);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
