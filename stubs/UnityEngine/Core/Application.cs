// Part of the plain stand-in for the Unity engine: Application, Debug and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public enum UserAuthorization
    {
        WebCam = 1, Microphone = 2
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Always false in this stub, whereas Unity returns true when the game runs inside the
        /// editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static string dataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>
        /// Only raises the engine's quitting flag here; Unity's Quit shuts the running player down.
        /// </summary>
        public static void Quit() { Engine.IsQuitting = true; }
        /// <summary>
        /// Only logs the address here, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        // A desktop player needs no permission prompt.
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation { isDone = true, progress = 1 }; }
        public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    /// <summary>Key/value settings kept in PlayerPrefs.xml in persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.xml"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (XElement e in XElement.Load(FilePath).Elements())
                        {
                            string v = (string)e.Attribute("value");
                            s_Values[(string)e.Attribute("key")] = e.Name == "int" ? int.Parse(v) : e.Name == "float" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                        }
                    }
                }
                return s_Values;
            }
        }

        internal static void Reset() { s_Values = null; }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        /// <summary>
        /// Each set rewrites the whole file at once here, unlike Unity, which keeps changes in
        /// memory until PlayerPrefs.Save or a normal quit writes them.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        static void Save()
        {
            XElement root = new XElement("prefs");
            foreach (KeyValuePair<string, object> p in Values)
            {
                string kind = p.Value is int ? "int" : p.Value is float ? "float" : "string";
                root.Add(new XElement(kind, new XAttribute("key", p.Key), new XAttribute("value", Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            root.Save(FilePath);
        }
    }
}
