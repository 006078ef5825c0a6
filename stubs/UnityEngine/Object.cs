// Stand-in for the Unity engine: UnityEngine.Object (names, destroyed-is-null, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_DestroyPending;

        public string name
        {
            get { Component c = this as Component; return c != null && (object)c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set { Component c = this as Component; if (c != null && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        /// <summary>
        /// RuntimeHelpers.GetHashCode values can collide between live objects, so unlike Unity's
        /// instance IDs these are not guaranteed to be unique.
        /// </summary>
        internal int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        /// <summary>
        /// Two different Objects are never equal here, even when both are destroyed, while Unity's
        /// Equals follows its == operator and treats two destroyed objects as equal.
        /// </summary>
        public override bool Equals(object other) { return other is Object ? ReferenceEquals(this, other) : other == null && m_Destroyed; }
        public override int GetHashCode() { return GetInstanceID(); }

        static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Serialization.Instantiate(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Serialization.Instantiate(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Serialization.Instantiate(original, null, position, rotation);
        }

        /// <summary>Destroys the object (a GameObject with its children, or a component) at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.m_DestroyPending) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            obj.m_DestroyPending = true;
            World.pendingDestroys.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in World.FindAll(type)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in World.FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }
}
