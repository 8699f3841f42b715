// Stand-in for the Unity engine (not available here): the console and the PlayerPrefs store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine(message);
    }

    // Kept between runs as Unity keeps them: read from the file that UNITY_PLAYERPREFS names
    // (PlayerPrefs.json in the working folder if unset) at start, written back by Save and when
    // the program ends.
    public static class PlayerPrefs
    {
        private static readonly string _path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.json";
        private static readonly Dictionary<string, object> _prefs = File.Exists(_path)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_path)).ToDictionary(
                pref => pref.Key, pref => pref.Value.ValueKind == JsonValueKind.Number ? (object)pref.Value.GetInt32() : pref.Value.GetString())
            : new Dictionary<string, object>();

        static PlayerPrefs()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => Save();
        }

        public static bool HasKey(string key) => _prefs.ContainsKey(key);

        public static int GetInt(string key) => _prefs.TryGetValue(key, out var value) && value is int number ? number : 0;

        public static string GetString(string key) => _prefs.TryGetValue(key, out var value) && value is string text ? text : string.Empty;

        public static void SetInt(string key, int value) => _prefs[key] = value;

        public static void SetString(string key, string value) => _prefs[key] = value;

        public static void DeleteAll() => _prefs.Clear();

        public static void Save() => File.WriteAllText(_path, JsonSerializer.Serialize(_prefs));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // No scene assets exist here: loading a scene only makes it the active one.
    public static class SceneManager
    {
        private static Scene _activeScene;

        public static void LoadScene(string sceneName) => _activeScene = new Scene { name = sceneName };

        public static Scene GetActiveScene() => _activeScene;
    }
}

namespace UnityEngine.EventSystems
{
    // Imported by the options screen, which uses nothing of it.
    public class EventSystem
    {
    }
}
