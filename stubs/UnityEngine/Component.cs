// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (messages by name, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentInParent<T>(includeInactive); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null || !mb.m_Awoken || Loop.Deferring || m_GameObject == null || !m_GameObject.IsLiveActive) return;
                if (value && !mb.m_EnableCalled) { mb.m_EnableCalled = true; Messages.Send(mb, "OnEnable"); }
                else if (!value && mb.m_EnableCalled) { mb.m_EnableCalled = false; Messages.Send(mb, "OnDisable"); }
            }
        }

        internal bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_EnableCalled;
        [NonSerialized] internal bool m_Started;

        /// <summary>Runs the routine at once up to its first yield, then after Update each frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_GameObject == null || !m_GameObject.IsLiveActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = this };
            co.stack.Push(routine);
            World.coroutines.Add(co);
            Coroutines.Advance(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in World.coroutines)
                if ((object)co.owner == this) co.done = true;
        }

        /// <summary>Calls the named method after the delay (seconds of Time.time); runs while disabled too.</summary>
        public void Invoke(string methodName, float time)
        {
            World.invokes.Add(new World.PendingInvoke { owner = this, method = methodName, due = Time.time + time });
        }
    }

    /// <summary>Finds messages by name (private or public, most-derived declaration) and sends them, logging exceptions.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo mi;
            if (cache.TryGetValue((type, name), out mi)) return mi;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) { mi = m; break; }
                if (mi != null) break;
            }
            cache[(type, name)] = mi;
            return mi;
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name) != null; }

        /// <summary>Calls the message if the script has it; an IEnumerator result runs as a coroutine.</summary>
        internal static bool Send(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo mi = Find(mb.GetType(), name);
            if (mi == null) return false;
            try
            {
                object r = mi.Invoke(mb, mi.GetParameters().Length == 0 ? null : new object[] { arg });
                if (r is IEnumerator e && mb.m_GameObject.IsLiveActive) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }
    }

    /// <summary>Awake/OnEnable/OnDisable as objects and components become active or inactive.</summary>
    internal static class Lifecycle
    {
        internal static void Activate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.m_Destroyed || !mb.m_GameObject.IsLiveActive) return;
            }
            if (mb.m_Enabled && !mb.m_EnableCalled)
            {
                mb.m_EnableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy || Loop.Deferring || !go.IsLiveActive) return;
            foreach (Component c in go.m_Components.ToArray())
                if (go.IsLiveActive) Activate(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                ActivateTree(child.m_GameObject);
        }

        /// <summary>OnDisable for enabled scripts under go (which is about to go inactive); stops their coroutines.</summary>
        internal static void DeactivateTree(GameObject go)
        {
            if (!go.m_ActiveSelf) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                mb.StopAllCoroutines();
                if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Messages.Send(mb, "OnDisable"); }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                DeactivateTree(child.m_GameObject);
        }
    }

    internal static class Coroutines
    {
        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        internal static void Advance(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            co.waitFor = null; co.waitOp = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is WaitForSeconds w) { co.wakeTime = Time.time + w.m_Seconds; return; }
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine other) { if (other.done) continue; co.waitFor = other; return; }
                if (y is AsyncOperation op) { if (op.isDone) continue; co.waitOp = op; return; }
                // Any other yielded value, null included, resumes after the next frame's Update
                // here. In Unity, WaitForEndOfFrame resumes at the end of the frame and
                // WaitForFixedUpdate resumes after FixedUpdate.
                return;
            }
        }

        internal static bool Ready(Coroutine co)
        {
            if (co.done || co.steppedFrame == Time.frameCount || Time.time < co.wakeTime) return false;
            if (co.waitFor != null && !co.waitFor.done) return false;
            return co.waitOp == null || co.waitOp.isDone;
        }
    }
}
