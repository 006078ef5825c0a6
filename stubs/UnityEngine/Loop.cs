// Stand-in for the Unity engine: the frame loop (stand-in only), the scene-content registry and the world's object lists.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Stand-in only: steps frames as the engine's player loop does; registers scene contents and makes prefabs.</summary>
    public static class Loop
    {
        public static float frameTime = 1f / 60f;
        public static bool Running { get; internal set; } = true;

        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static double now, fixedNow;
        static int building, makingAsset;

        /// <summary>True while a scene builder runs: Awake/OnEnable wait until it returns.</summary>
        internal static bool Deferring { get { return building > 0; } }
        internal static bool MakingAsset { get { return makingAsset > 0; } }

        /// <summary>The scene asset stand-in: loading buildIndex runs build, which makes the scene's objects.</summary>
        public static void RegisterScene(int buildIndex, Action build) { scenes[buildIndex] = build; }

        /// <summary>Makes a prefab: every GameObject made while build runs is an asset (no messages, not found, kept).</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            makingAsset++;
            try { return build(); }
            finally { makingAsset--; }
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && Running; i++) Frame();
        }

        public static void RunSeconds(float seconds)
        {
            Step((int)Math.Ceiling(seconds / frameTime - 1e-4));
        }

        /// <summary>Steps frames until condition holds (checked before and after each frame) or maxSeconds pass.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            if (condition()) return true;
            for (double t = 0; t < maxSeconds - 1e-6 && Running; t += frameTime)
            {
                Frame();
                if (condition()) return true;
            }
            return false;
        }

        /// <summary>For tests: drops every object without messages and clears all engine state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in World.objects) World.MarkDestroyed(go);
            foreach (GameObject go in World.assets) World.MarkDestroyed(go);
            World.objects.Clear(); World.assets.Clear(); World.behaviours.Clear();
            World.coroutines.Clear(); World.invokes.Clear(); World.pendingDestroys.Clear();
            scenes.Clear();
            SceneManager.ClearHandlers();
            SceneManager.pendingIndex = -1; SceneManager.pendingOp = null; SceneManager.activeIndex = -1;
            now = fixedNow = 0;
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0; Time.fixedDeltaTime = 0.02f;
            frameTime = 1f / 60f;
            building = makingAsset = 0;
            Application.targetFrameRate = -1;
            Running = true;
            Hook(EngineHooks.Reset);
        }

        static void Hook(Action hook)
        {
            try { hook?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Frame()
        {
            Time.frameCount++;
            // Every frame lasts exactly frameTime, so time and deltaTime advance by a fixed
            // amount. In Unity they follow the real duration of each frame.
            now += frameTime;
            Time.time = (float)now;
            Time.deltaTime = frameTime;
            if (SceneManager.pendingOp != null) LoadPending();
            RunStarts();
            float fdt = Time.fixedDeltaTime;
            // Fixed steps catch up on all elapsed time with no cap. Unity limits a frame's
            // catch-up by Time.maximumDeltaTime.
            while (fixedNow + fdt <= now + 1e-6)
            {
                fixedNow += fdt;
                Time.time = (float)fixedNow;
                Time.deltaTime = fdt;
                Broadcast("FixedUpdate");
                Hook(EngineHooks.AfterFixedUpdate);
            }
            Time.time = (float)now;
            Time.deltaTime = frameTime;
            Broadcast("Update");
            RunCoroutines();
            RunInvokes();
            Broadcast("LateUpdate");
            Hook(EngineHooks.BeforeOnGUI);
            // OnGUI is called once per frame here. Unity calls it at least twice per frame, for
            // layout and repaint, plus once for each input event.
            Broadcast("OnGUI");
            while (World.pendingDestroys.Count > 0)
            {
                Object[] batch = World.pendingDestroys.ToArray();
                World.pendingDestroys.Clear();
                foreach (Object o in batch) World.DestroyNow(o);
            }
            Hook(EngineHooks.EndFrame);
        }

        /// <summary>Unloads every object not kept by DontDestroyOnLoad, builds the registered content, Awake/OnEnable, sceneLoaded.</summary>
        static void LoadPending()
        {
            int index = SceneManager.pendingIndex;
            AsyncOperation op = SceneManager.pendingOp;
            SceneManager.pendingIndex = -1;
            SceneManager.pendingOp = null;
            Action build;
            if (!scenes.TryGetValue(index, out build))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                op.isDone = true;
                return;
            }
            foreach (GameObject go in World.objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy) World.DestroyNow(go);
            SceneManager.activeIndex = index;
            building++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building--; }
            foreach (GameObject go in World.objects.ToArray())
                foreach (Component c in go.m_Components.ToArray())
                    if (go.IsLiveActive) Lifecycle.Activate(c);
            op.isDone = true;
            SceneManager.RaiseSceneLoaded(SceneManager.GetActiveScene());
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<MonoBehaviour> due = World.behaviours.FindAll(mb => mb.m_EnableCalled && !mb.m_Started && !mb.m_Destroyed);
                if (due.Count == 0) return;
                foreach (MonoBehaviour mb in due)
                {
                    if (mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    Messages.Send(mb, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in World.behaviours.ToArray())
                if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed && Messages.Has(mb, message))
                    Messages.Send(mb, message);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in World.coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.m_Destroyed || !co.owner.m_GameObject.IsLiveActive) co.done = true;
                else if (Coroutines.Ready(co)) Coroutines.Advance(co);
            }
            World.coroutines.RemoveAll(co => co.done);
        }

        static void RunInvokes()
        {
            List<World.PendingInvoke> due = World.invokes.FindAll(i => i.due <= Time.time);
            World.invokes.RemoveAll(i => i.due <= Time.time);
            foreach (World.PendingInvoke i in due)
            {
                if (i.owner.m_Destroyed) continue;
                if (!Messages.Send(i.owner, i.method))
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }
    }

    /// <summary>The engine's object lists: live objects in creation order, prefab assets, scripts, coroutines, invokes, destroys.</summary>
    internal static class World
    {
        internal sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();

        internal static void Register(GameObject go)
        {
            go.m_IsAsset = Loop.MakingAsset;
            (go.m_IsAsset ? assets : objects).Add(go);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
        }

        /// <summary>Destroys at once: OnDisable for the enabled scripts, then OnDestroy for the awoken ones (children too).</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (!go.m_IsAsset && go.activeInHierarchy) Lifecycle.DeactivateTree(go);
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
                foreach (GameObject g in tree) MarkDestroyed(g);
                Transform parent = go.m_Transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.m_Transform);
                objects.RemoveAll(g => g.m_Destroyed);
                assets.RemoveAll(g => g.m_Destroyed);
                Forget();
                return;
            }
            Component comp = obj as Component;
            if (comp != null && (object)comp.m_GameObject != null)
            {
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null && mb.m_EnableCalled) { mb.m_EnableCalled = false; Messages.Send(mb, "OnDisable"); }
                if (mb != null && mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                comp.m_Destroyed = true;
                // A Transform component is removed like any other component here. Unity refuses to
                // destroy a Transform and logs an error instead.
                comp.m_GameObject.m_Components.Remove(comp);
                Forget();
                return;
            }
            obj.m_Destroyed = true;
        }

        static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) CollectTree(child.m_GameObject, tree);
        }

        static void Forget()
        {
            behaviours.RemoveAll(b => b.m_Destroyed);
            invokes.RemoveAll(i => i.owner.m_Destroyed);
            foreach (Coroutine co in coroutines) if (co.owner.m_Destroyed) co.done = true;
        }
    }
}
