// Stand-in for the Unity engine: SceneManager (scene contents come from Loop.RegisterScene; loads happen at the next frame).
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool isDone { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single is defined in this stub; Unity's enum also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        internal int m_BuildIndex;
        public int buildIndex { get { return m_BuildIndex; } }
    }

    public static class SceneManager
    {
        internal static int activeIndex = -1;
        internal static int pendingIndex = -1;
        internal static AsyncOperation pendingOp;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { m_BuildIndex = activeIndex }; }

        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex); }

        /// <summary>The load takes effect at the start of the next Loop.Step.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (pendingOp != null) pendingOp.isDone = true;
            pendingIndex = sceneBuildIndex;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        internal static void RaiseSceneLoaded(Scene scene)
        {
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> h in handlers.GetInvocationList())
            {
                try { h(scene, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ClearHandlers() { sceneLoaded = null; }
    }
}
