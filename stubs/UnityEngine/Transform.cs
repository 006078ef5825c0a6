// Stand-in for the Unity engine: Transform (local TRS with a parent chain; world values computed from it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> m_Children = new List<Transform>();
        [NonSerialized] internal Vector3 m_LocalPosition;
        [NonSerialized] internal Quaternion m_LocalRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        /// <summary>
        /// localScale is internal in this stub, whereas in Unity it is public.
        /// </summary>
        internal Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        /// <summary>
        /// lossyScale is internal in this stub, whereas Unity exposes it publicly.
        /// </summary>
        internal Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }

        internal Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent) return;
            for (Transform t = parent; t != null; t = t.m_Parent)
                if (t == this) { Debug.LogError("Cannot make a transform its own descendant."); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = m_GameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (parent != null) parent.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = m_GameObject.activeInHierarchy;
            if (wasActive != isActive && !m_GameObject.m_IsAsset)
            {
                // Moving under an inactive parent (or out of one) changes the active state like SetActive.
                if (isActive) Lifecycle.ActivateTree(m_GameObject);
                else Lifecycle.DeactivateTree(m_GameObject);
            }
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        /// <summary>
        /// TransformPoint and InverseTransformPoint are internal in this stub, whereas Unity's are
        /// public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 point)
        {
            for (Transform t = this; t != null; t = t.m_Parent)
                point = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, point) + t.m_LocalPosition;
            return point;
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            if (m_Parent != null) point = m_Parent.InverseTransformPoint(point);
            point = Quaternion.Inverse(m_LocalRotation) * (point - m_LocalPosition);
            return new Vector3(Div(point.x, m_LocalScale.x), Div(point.y, m_LocalScale.y), Div(point.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        /// <summary>Rotates by Euler angles (degrees) about the local axes.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        /// <summary>
        /// Only direct children are matched by exact name here, while Unity's Transform.Find also
        /// follows slash-separated paths.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (Transform c in m_Children) if (c.m_GameObject.m_Name == n) return c;
            return null;
        }
    }
}
