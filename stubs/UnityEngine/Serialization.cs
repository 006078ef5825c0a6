// Stand-in for the Unity engine: the serializer's part (Instantiate's cloning, serialization defaults) and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        const int MaxDepth = 10;
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(GameObject) || t == typeof(Transform) || t == typeof(ScriptableObject);
        }

        /// <summary>The fields the serializer keeps: for stand-in types all but [NonSerialized]; for the game's
        /// types public or [SerializeField] fields of serializable types.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (fieldCache.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !IsCore(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly == stubs) list.Add(f);
                    else if (((f.IsPublic && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)) list.Add(f);
                }
            }
            result = list.ToArray();
            fieldCache[type] = result;
            return result;
        }

        static Type ListElement(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            Type elem = t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null) : ListElement(t);
            if (elem != null) return !elem.IsArray && ListElement(elem) == null && IsSerializable(elem);
            if (t.IsValueType) return t.Assembly == stubs || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType);
            return IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsArray && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && !typeof(UnityEventBase).IsAssignableFrom(t);
        }

        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Fills null serialized fields: UnityEvents and [Serializable] classes get instances (recursively),
        /// strings "", arrays empty, lists new.</summary>
        internal static void ApplyDefaults(object obj) { ApplyDefaults(obj, 0); }

        static void ApplyDefaults(object obj, int depth)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type ft = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ListElement(ft) != null) v = Activator.CreateInstance(ft);
                    else if (typeof(UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract) v = Activator.CreateInstance(ft, true);
                    else if (IsSerializableClass(ft) && depth < MaxDepth) v = New(ft);
                    if (v != null) f.SetValue(obj, v);
                }
                if (v != null && depth < MaxDepth && IsSerializableClass(v.GetType())) ApplyDefaults(v, depth + 1);
            }
        }

        internal static void CopyFields(object src, object dst, Func<Object, Object> remap, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), remap, depth));
        }

        static object CopyValue(object v, Func<Object, Object> remap, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return remap(o);
            if (v is UnityEventBase ev) return ev.CloneWith(remap);
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), remap, depth), i);
                return copy;
            }
            if (ListElement(t) != null)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) copy.Add(CopyValue(item, remap, depth));
                return copy;
            }
            if (IsSerializableClass(t) && depth < MaxDepth)
            {
                object copy = New(t);
                CopyFields(v, copy, remap, depth + 1);
                return copy;
            }
            return v;
        }

        /// <summary>Object.Instantiate: clones the whole GameObject hierarchy (or a plain Object) and returns the counterpart.</summary>
        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                Object plain = (Object)New(original.GetType());
                CopyFields(original, plain, x => x, 0);
                plain.m_Name = original.m_Name + "(Clone)";
                ApplyDefaults(plain);
                return plain;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = CloneTree(srcGo, null, map, sources);
            Func<Object, Object> remap = x => { Object r; return map.TryGetValue(x, out r) ? r : x; };
            foreach (Component src in sources)
            {
                Component dst = (Component)map[src];
                CopyFields(src, dst, remap, 0);
                if (src is Behaviour b) ((Behaviour)dst).m_Enabled = b.m_Enabled;
                ApplyDefaults(dst);
            }
            root.m_Name = srcGo.m_Name + "(Clone)";
            Transform rt = root.m_Transform, st = srcGo.m_Transform;
            if (position.HasValue)
            {
                Attach(rt, parent);
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (parent != null) Attach(rt, parent);
            else
            {
                rt.m_LocalPosition = st.position;
                rt.m_LocalRotation = st.rotation;
            }
            if (root.IsLiveActive && !Loop.Deferring) Lifecycle.ActivateTree(root);
            return original is GameObject ? root : map[original];
        }

        static void Attach(Transform t, Transform parent)
        {
            if (parent == null) return;
            t.m_Parent = parent;
            parent.m_Children.Add(t);
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = new GameObject(src.m_Name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Layer = src.m_Layer;
            go.m_Tag = src.m_Tag;
            Transform st = src.m_Transform, t = go.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            Attach(t, parent);
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in st.m_Children) CloneTree(child.m_GameObject, t, map, sources);
            return go;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            // Any type is built here, including MonoBehaviour and ScriptableObject subclasses, for
            // which Unity's FromJson throws an ArgumentException.
            object obj = Serialization.New(type);
            return Read(Parse(json), type, obj);
        }

        /// <summary>Writes the JSON's values into the object's serialized fields; absent keys leave fields as they are.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Overwrite(Parse(json), objectToOverwrite);
        }

        static JsonElement Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                return doc.RootElement.Clone();
        }

        static string Key(FieldInfo f)
        {
            string n = f.Name;
            // An auto-property's backing field "<Speed>k__BackingField" is matched to the key
            // "Speed" here, whereas Unity's JsonUtility keys such fields by the full backing-field
            // name.
            return n.StartsWith("<") ? n.Substring(1, n.IndexOf('>') - 1) : n;
        }

        static void Overwrite(JsonElement e, object obj)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in Serialization.Fields(obj.GetType()))
            {
                JsonElement v;
                if (e.TryGetProperty(Key(f), out v)) f.SetValue(obj, Read(v, f.FieldType, f.GetValue(obj)));
            }
        }

        static object Read(JsonElement v, Type t, object existing)
        {
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return existing;
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? existing : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(ulong)) return v.GetUInt64();
            if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsPrimitive) { long l; return Convert.ChangeType(v.TryGetInt64(out l) ? l : (long)Math.Round(v.GetDouble()), t, CultureInfo.InvariantCulture); }
            Type elem = t.IsArray ? t.GetElementType() : (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null);
            if (elem != null)
            {
                if (v.ValueKind != JsonValueKind.Array) return existing;
                List<object> items = new List<object>();
                foreach (JsonElement item in v.EnumerateArray()) items.Add(Read(item, elem, elem.IsValueType ? Activator.CreateInstance(elem) : null));
                if (t.IsArray)
                {
                    Array arr = Array.CreateInstance(elem, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            object target = existing ?? Serialization.New(t);
            Overwrite(v, target);
            return target;
        }
    }
}
