// Stand-in for Unity's Application, PlayerPrefs (a JSON file in persistentDataPath), Debug (prints to stdout),
// Resources (text files from <app>/Resources, blank placeholders otherwise) and QualitySettings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }

    public enum SystemLanguage { English = 10, German = 15 }

    public static class Application
    {
        /// <summary>The folder named by env GAME_DATA_DIR (default ./savedata), created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                d = Path.GetFullPath(string.IsNullOrEmpty(d) ? "savedata" : d);
                Directory.CreateDirectory(d);
                return d;
            }
        }
        /// <summary>
        /// Always LinuxEditor here, unlike Unity, which reports the platform the game runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxEditor;
        /// <summary>
        /// Always English here, unlike Unity, which gives the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string identifier => "com.altano.wpg";
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        // As in the editor, Quit does not end the program; the start decides when to stop.
        public static void Quit() => Console.WriteLine("Application.Quit");
    }

    public sealed class QualitySettings : Object
    {
        private static int level = 3;
        public static int vSyncCount { get; set; } = 1;
        public static void IncreaseLevel() => level = Math.Min(level + 1, 5);
        public static void DecreaseLevel() => level = Math.Max(level - 1, 0);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogError(object message) => Console.WriteLine("Error: " + (message?.ToString() ?? "Null"));
    }

    // Kept in <persistentDataPath>/playerprefs.json, written on every Set, read on first use and on Engine.Reset().
    public static class PlayerPrefs
    {
        public sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        private static Store Loaded => store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

        internal static void Reload() => store = null;

        public static int GetInt(string key, int defaultValue = 0) => Loaded.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Loaded.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Remove(key); Loaded.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Loaded.strings[key] = value ?? ""; Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Loaded));
        private static void Remove(string key) { Loaded.ints.Remove(key); Loaded.strings.Remove(key); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>A text file under &lt;app&gt;/Resources (path with or without extension) as a TextAsset; else null.</summary>
        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>As Load(path); when no file is there, a blank Texture2D (opaque white) for a texture type,
        /// a blank AudioClip for AudioClip, a blank Sprite for Sprite, null for anything else.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            string file = File.Exists(full) ? full : Directory.Exists(dir)
                ? Array.Find(Directory.GetFiles(dir, Path.GetFileName(full) + ".*"), f => !f.EndsWith(".meta")) : null;
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            if (systemTypeInstance == typeof(Object)) return null;
            if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D))) return new Texture2D(256, 256);
            if (systemTypeInstance == typeof(AudioClip)) return new AudioClip();
            if (systemTypeInstance == typeof(Sprite)) return new Sprite();
            return null;
        }
    }
}
