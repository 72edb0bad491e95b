// Stand-in for UnityEngine's Time, Application, Screen, Debug, Input, PlayerPrefs, Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Frames run at the rate the game asks for (30).</summary>
        public static float deltaTime { get { return 1f / 30f; } }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        /// <summary>The folder named by PERSISTENT_DATA_PATH, else save/ in the working folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = "save";
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    /// <summary>A phone held upright.</summary>
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static bool fullScreen { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string line = message == null ? "Null" : message.ToString();
            Engine.log.Add(line);
            Console.WriteLine(line);
        }
    }

    public enum TouchPhase
    {
        Began,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Mouse only: the host sets the position and the button edges of the coming frame.</summary>
    public static class Input
    {
        static bool s_down;
        static bool s_up;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

        /// <summary>
        /// Only the left button (0) is reported. Buttons 1 and 2 always read as not pressed here,
        /// unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }

        /// <summary>Host side: the mouse for the next frame.</summary>
        public static void SetMouse(float x, float y, bool down, bool up)
        {
            mousePosition = new Vector3(x, y, 0);
            s_down = down;
            s_up = up;
        }

        internal static void EndFrame()
        {
            s_down = false;
            s_up = false;
        }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, JsonElement> s_prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                if (s_prefs == null)
                {
                    s_prefs = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return s_prefs;
            }
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static int GetInt(string key)
        {
            return Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : 0;
        }

        public static float GetFloat(string key)
        {
            return Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : 0f;
        }

        public static string GetString(string key)
        {
            return Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : "";
        }

        public static void SetInt(string key, int value) { Prefs[key] = JsonSerializer.SerializeToElement(value); }

        public static void SetFloat(string key, float value) { Prefs[key] = JsonSerializer.SerializeToElement(value); }

        public static void SetString(string key, string value) { Prefs[key] = JsonSerializer.SerializeToElement(value); }

        public static void Save()
        {
            if (s_prefs == null) return;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_prefs, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Text files under Resources/ beside the program come as TextAssets; other assets are handed in by the host.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        /// <summary>Host side: an asset (prefab, material, texture) under its path.</summary>
        public static void Add(string path, Object asset) { s_assets[path] = asset; }

        public static Object Load(string path)
        {
            if (s_assets.TryGetValue(path, out Object asset)) return asset;
            // Only .txt files become TextAssets here. Unity also gives TextAssets for files such
            // as .json, .bytes, .csv and .xml.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
        }
    }
}
