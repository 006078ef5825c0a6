// Stand-in for the Unity engine: the points where the frame loop (Loop.cs) calls into the other
// stand-in parts. Each part adds its handlers from a [ModuleInitializer] method in its own file.
using System;

namespace UnityEngine
{
    public static class EngineHooks
    {
        /// <summary>After each fixed step's FixedUpdate calls: trigger and collision messages.</summary>
        internal static Action AfterFixedUpdate;
        /// <summary>Before the frame's OnGUI calls: clears the frame's GUI draws.</summary>
        internal static Action BeforeOnGUI;
        /// <summary>Last in the frame, after the destroys: ends input edges (Down/Up last one frame).</summary>
        internal static Action EndFrame;
        /// <summary>The world is reset for a test: every stand-in clears its state.</summary>
        public static Action Reset;
        /// <summary>Application.Quit, after OnApplicationQuit went to all objects (PlayerPrefs saves).</summary>
        internal static Action Quit;
    }
}
