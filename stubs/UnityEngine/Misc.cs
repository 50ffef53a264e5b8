// Stands in for UnityEngine's Screen, Application, QualitySettings, PlayerPrefs (a file in persistentDataPath), Debug and AndroidJavaClass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, LinuxPlayer = 13 }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// The new size shows at once and fullscreen is ignored, while Unity applies the change at
        /// the end of the frame and also switches fullscreen.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Application
    {
        static string path;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath
        {
            get { if (path == null) persistentDataPath = Path.Combine(Environment.CurrentDirectory, "persistent"); return path; }
            set { path = value; Directory.CreateDirectory(value); PlayerPrefs.Reload(); }
        }
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class QualitySettings
    {
        internal static int level = 2;
        public static string[] names => new[] { "Low", "Medium", "High" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Math.Clamp(index, 0, 2);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unesc(string s) => s.Replace("\\\\", "\u0001").Replace("\\t", "\t").Replace("\\n", "\n").Replace("\\r", "\r").Replace("\u0001", "\\");

        internal static void Reload() => prefs = null;
        static Dictionary<string, object> P
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (System.IO.File.Exists(File))
                    foreach (string line in System.IO.File.ReadAllLines(File))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string v = Unesc(p[2]);
                        prefs[Unesc(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                            : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return prefs;
            }
        }
        public static void Save() => System.IO.File.WriteAllLines(File, P.Select(kv =>
            (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Esc(kv.Key) + "\t" + Esc(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        /// <summary>
        /// Every set writes the whole file to disk at once, while Unity writes prefs only on Save
        /// or when the application quits.
        /// </summary>
        static void Set(string key, object value) { P[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) => P.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) => P.ContainsKey(key);
        public static void DeleteKey(string key) { if (P.Remove(key)) Save(); }
        public static void DeleteAll() { P.Clear(); Save(); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public class AndroidJavaClass
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        /// <summary>
        /// Only logs a line and calls nothing, where Unity would invoke the static Java method.
        /// </summary>
        public void CallStatic(string methodName, params object[] args) => Debug.Log("AndroidJavaClass " + className + "." + methodName + ": no Android here");
    }
}
