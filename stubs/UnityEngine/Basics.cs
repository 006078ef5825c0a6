// Stand-in for the Unity engine: ScriptableObject, Time, Debug, Application and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Time only changes through internal setters, Debug writes level-tagged lines to standard
    /// output and draws nothing, and Quit stops the engine loop after sending OnApplicationQuit to
    /// scripts not destroyed.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serialization.ApplyDefaults(so);
            return so;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static int frameCount { get; set; }
    }

    internal enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public static class Debug
    {
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        internal static void LogException(Exception exception) { Write("Error", exception); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }

        static void Write(string level, object message)
        {
            Console.Out.WriteLine("[" + level + "] " + (message == null ? "Null" : message.ToString()));
        }
    }

    public static class Application
    {
        static string persistent;

        public static int targetFrameRate { get; set; } = -1;
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    // Lives beside the program and is created on first read, unlike Unity, which
                    // uses a per-user folder named after the company and product.
                    persistent = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                    Directory.CreateDirectory(persistent);
                }
                return persistent;
            }
        }

        /// <summary>OnApplicationQuit to every live script, then the stand-ins' quit hook, then the loop stops.</summary>
        public static void Quit()
        {
            if (!Loop.Running) return;
            foreach (MonoBehaviour mb in World.behaviours.ToArray())
                if (!mb.m_Destroyed) Messages.Send(mb, "OnApplicationQuit");
            EngineHooks.Quit?.Invoke();
            Loop.Running = false;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones run inside) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal float wakeTime;
        internal Coroutine waitFor;
        internal AsyncOperation waitOp;
        internal int steppedFrame = -1;
    }
}
