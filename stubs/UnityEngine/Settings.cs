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

        // The player keeps the last screen size in PlayerPrefs and starts with it, as Unity's does.
        static int? w, h;
        public static int width { get { Restore(); return w.Value; } }
        public static int height { get { Restore(); return h.Value; } }
        static void Restore()
        {
            if (w == null) { w = PlayerPrefs.GetInt("Screenmanager Resolution Width", 1920); h = PlayerPrefs.GetInt("Screenmanager Resolution Height", 1080); }
        }
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
        /// <summary>
        /// The refresh rate is always 60 here, while Unity reports the display's actual rate.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

        /// <summary>
        /// This stub ignores preferredRefreshRate, while Unity uses it to pick the mode's refresh
        /// rate.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            w = width;
            h = height;
            fullScreen = fullscreen;
            PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
        }

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineHooks.Reset += () => { w = h = null; fullScreen = true; QualitySettings.Reset(); XR.XRSettings.enabled = true; };
        }
    }

    public static class QualitySettings
    {
        // Very Low, Low, Medium, High, Very High, Ultra: each level's anti-aliasing.
        static readonly int[] levelAntiAliasing = { 0, 0, 0, 2, 4, 8 };
        // Like the screen size, the level is kept in PlayerPrefs and read back at first use.
        static int? level;
        static int aa;

        public static int antiAliasing { get { GetQualityLevel(); return aa; } set { GetQualityLevel(); aa = value; } }

        public static int GetQualityLevel()
        {
            if (level == null) Apply(PlayerPrefs.GetInt("UnityGraphicsQuality", 5));
            return level.Value;
        }

        /// <summary>
        /// This stub ignores applyExpensiveChanges, while in Unity false holds back costly changes
        /// such as anti-aliasing.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            Apply(index);
            PlayerPrefs.SetInt("UnityGraphicsQuality", level.Value);
        }

        static void Apply(int index)
        {
            level = Math.Clamp(index, 0, levelAntiAliasing.Length - 1);
            aa = levelAntiAliasing[level.Value];
        }

        internal static void Reset() { level = null; }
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

        /// <summary>
        /// Save is internal in this stub and runs only through the Quit hook, whereas Unity's
        /// PlayerPrefs.Save is public.
        /// </summary>
        internal static void Save()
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
