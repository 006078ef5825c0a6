// Stand-in for the Unity engine: UnityEvent and UnityAction (persistent calls stand in for the inspector's wiring).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // A persistent call: target and method (so Instantiate can remap the target), with a fixed
        // argument when hasArgument, else the event's own arguments.
        internal sealed class PersistentCall
        {
            public Object target;
            public MethodInfo method;
            public bool hasArgument;
            public object argument;
        }

        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_Listeners = new List<Delegate>();

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }

        /// <summary>Stand-in only: a call the inspector would hold.</summary>
        public void AddPersistentListener(UnityAction call) { AddPersistent(call, false, null); }

        /// <summary>Stand-in only: a call with a fixed argument (the inspector's int/float/string/bool/Object argument).</summary>
        public void AddPersistentListener<TArg>(UnityAction<TArg> call, TArg argument) { AddPersistent(call, true, argument); }

        internal void AddPersistent(Delegate call, bool hasArgument, object argument)
        {
            Object target = call.Target as Object;
            if ((object)target == null)
                throw new ArgumentException("A persistent listener must be a method of a UnityEngine.Object");
            m_PersistentCalls.Add(new PersistentCall { target = target, method = call.Method, hasArgument = hasArgument, argument = argument });
        }

        internal void InvokeAll(object[] args)
        {
            foreach (PersistentCall pc in m_PersistentCalls.ToArray())
            {
                if (pc.target == null) continue;
                object[] a = pc.hasArgument ? new object[] { pc.argument } : (pc.method.GetParameters().Length == 0 ? null : args);
                // An exception thrown by a call is logged, and the remaining calls still run. In
                // Unity the exception leaves Invoke, and later listeners are not called.
                try { pc.method.Invoke(pc.target, a); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            foreach (Delegate d in m_Listeners.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.m_Listeners = new List<Delegate>();
            copy.m_PersistentCalls = new List<PersistentCall>();
            foreach (PersistentCall pc in m_PersistentCalls)
                copy.m_PersistentCalls.Add(new PersistentCall { target = remap(pc.target), method = pc.method, hasArgument = pc.hasArgument, argument = pc.argument is Object o ? remap(o) : pc.argument });
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        public void Invoke() { InvokeAll(null); }
    }
}
