// Stand-in for the Unity engine: screen (a 1920x1080 60 Hz stand-in display), quality levels, XR switch and PlayerPrefs (a JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static readonly Resolution[] modes =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineHooks.Reset += () => { SetResolution(1920, 1080, true); QualitySettings.Reset(); XR.XRSettings.enabled = true; };
        }
    }

    public static class QualitySettings
    {
        // Very Low, Low, Medium, High, Very High, Ultra: each level's anti-aliasing.
        static readonly int[] levelAntiAliasing = { 0, 0, 0, 2, 4, 8 };
        static int level = 5;

        public static int antiAliasing { get; set; } = 8;

        public static int GetQualityLevel() { return level; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Math.Clamp(index, 0, levelAntiAliasing.Length - 1);
            antiAliasing = levelAntiAliasing[level];
        }

        internal static void Reset() { SetQualityLevel(5); }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        // Read from the file at first use.
        static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { float v; return Data.floats.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Data.floats.Remove(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { Data.ints.Remove(key); Data.floats[key] = value; }

        public static void Save()
        {
            if (store == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store, options));
        }

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineHooks.Quit += Save;
            EngineHooks.Reset += () => { store = null; File.Delete(FilePath); };
        }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; } = true;
    }
}
