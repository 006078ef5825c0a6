// Stand-in for the Unity engine: physics (world-space axis-aligned boxes, raycasts, contact messages, no simulation).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

    public enum ForceMode { Force = 0, Impulse = 1 }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal Bounds bounds
        {
            get { Vector3 min, max; GetBox(out min, out max); return new Bounds((min + max) * 0.5f, max - min); }
        }

        // The world-space box: local center and size scaled by the parents' scales, rotation ignored.
        internal virtual void GetBox(out Vector3 min, out Vector3 max)
        {
            // Any Collider other than a box or character controller is a zero-size box at its
            // position, unlike Unity, where sphere, capsule and mesh colliders keep their shape.
            min = max = transform.position;
        }

        internal Vector3 WorldScale()
        {
            Vector3 s = Vector3.one;
            for (Transform t = transform; t != null; t = t.parent)
            {
                Vector3 l = t.localScale;
                s = new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
            }
            return s;
        }

        internal void BoxAt(Vector3 localCenter, Vector3 halfSize, out Vector3 min, out Vector3 max)
        {
            Vector3 s = WorldScale();
            Vector3 c = transform.position + new Vector3(localCenter.x * s.x, localCenter.y * s.y, localCenter.z * s.z);
            Vector3 h = new Vector3(Math.Abs(halfSize.x * s.x), Math.Abs(halfSize.y * s.y), Math.Abs(halfSize.z * s.z));
            min = c - h;
            max = c + h;
        }

        internal bool Active { get { return this != null && enabled && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        internal Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            BoxAt(center, size * 0.5f, out min, out max);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Velocity changes at once, even on a kinematic body; in Unity a kinematic body
            // ignores forces, and a Force-mode force only takes effect in the next physics step.
            velocity += mode == ForceMode.Impulse ? force / mass : force * (Time.fixedDeltaTime / mass);
        }

        // The torque part (position off the centre of mass) is not modelled: only the velocity changes.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        [NonSerialized] private bool grounded;
        [NonSerialized] private Vector3 lastVelocity;
        public bool isGrounded { get { return grounded; } }
        public Vector3 velocity { get { return lastVelocity; } }

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = WorldScale();
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            float h = Math.Max(height * Math.Abs(s.y) * 0.5f, r);
            Vector3 c = transform.position + new Vector3(center.x * s.x, center.y * s.y, center.z * s.z);
            min = c - new Vector3(r, h, r);
            max = c + new Vector3(r, h, r);
        }

        // Moves along x and z (stopped by boxes beside it), then along y (resting on a box whose top is
        // below its centre, pushed out of it if sunk in; stopped under a box above it).
        public CollisionFlags Move(Vector3 motion)
        {
            // An inactive controller returns None without any message, whereas Unity logs a
            // warning when Move is called on an inactive controller.
            if (!Active) return CollisionFlags.None;
            const float eps = 1e-4f;
            Vector3 bmin, bmax;
            GetBox(out bmin, out bmax);
            float[] min = Physics.ToArray(bmin), max = Physics.ToArray(bmax), move = Physics.ToArray(motion);
            List<Collider> obstacles = new List<Collider>();
            // Obstacles are not filtered by layer, unlike Unity, which skips colliders that its
            // layer collision matrix excludes.
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.Active && !c.isTrigger && !Physics.Within(c.transform, transform)) obstacles.Add(c);
            }
            CollisionFlags flags = CollisionFlags.None;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            // There is no slope limit, step offset or skin width: any box edge beside the
            // controller stops its sideways motion, where Unity lets it climb ledges up to
            // stepOffset.
            foreach (int axis in new[] { 0, 2, 1 })
            {
                float m = move[axis];
                if (m == 0f && axis != 1) continue;
                Collider hitCol = null;
                float normal = 0f;
                foreach (Collider c in obstacles)
                {
                    Vector3 cmin, cmax;
                    c.GetBox(out cmin, out cmax);
                    float[] omin = Physics.ToArray(cmin), omax = Physics.ToArray(cmax);
                    bool overlapOthers = true;
                    for (int k = 0; k < 3; k++)
                    {
                        if (k != axis && !((k == 1 ? min[k] + eps : min[k]) < omax[k] && omin[k] < max[k])) overlapOthers = false;
                    }
                    if (!overlapOthers) continue;
                    if (axis == 1 && omax[1] <= (min[1] + max[1]) * 0.5f)
                    {
                        if (min[1] + m < omax[1]) { m = omax[1] - min[1]; hitCol = c; normal = 1f; flags |= CollisionFlags.Below; }
                    }
                    else if (m > 0f && max[axis] <= omin[axis] + eps && max[axis] + m > omin[axis])
                    {
                        m = omin[axis] - max[axis]; hitCol = c; normal = -1f;
                        flags |= axis == 1 ? CollisionFlags.Above : CollisionFlags.Sides;
                    }
                    else if (m < 0f && axis != 1 && min[axis] >= omax[axis] - eps && min[axis] + m < omax[axis])
                    {
                        m = omax[axis] - min[axis]; hitCol = c; normal = 1f; flags |= CollisionFlags.Sides;
                    }
                }
                move[axis] = m;
                min[axis] += m;
                max[axis] += m;
                if (hitCol != null)
                {
                    float[] p = new float[3];
                    for (int k = 0; k < 3; k++) p[k] = (min[k] + max[k]) * 0.5f;
                    p[axis] = normal > 0f ? min[axis] : max[axis];
                    hits.Add(new ControllerColliderHit { collider = hitCol, point = Physics.ToVector(p) });
                }
            }
            Vector3 moved = Physics.ToVector(move);
            transform.position = transform.position + moved;
            grounded = (flags & CollisionFlags.Below) != 0;
            float dt = Time.deltaTime;
            lastVelocity = dt > 0f ? moved / dt : Vector3.zero;
            foreach (ControllerColliderHit h in hits)
            {
                gameObject.SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
            }
            return flags;
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit
    {
        public Vector3 normal { get; set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public const int AllLayers = ~0;
        internal const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        // A sphere sweep taken as a ray against the boxes grown by the radius.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        // Nearest box entered along the ray within the distance; a box the ray starts in is skipped.
        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction qti)
        {
            hitInfo = new RaycastHit();
            float[] o = ToArray(origin), dir = ToArray(direction.normalized);
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Active || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && qti == QueryTriggerInteraction.Ignore) continue;
                Vector3 bmin, bmax;
                c.GetBox(out bmin, out bmax);
                float[] min = ToArray(bmin), max = ToArray(bmax);
                float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
                int enterAxis = -1;
                bool miss = false;
                for (int k = 0; k < 3; k++)
                {
                    float lo = min[k] - radius, hi = max[k] + radius;
                    if (dir[k] == 0f)
                    {
                        if (o[k] < lo || o[k] > hi) miss = true;
                        continue;
                    }
                    float t1 = (lo - o[k]) / dir[k], t2 = (hi - o[k]) / dir[k];
                    if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                    if (t1 > tEnter) { tEnter = t1; enterAxis = k; }
                    tExit = Math.Min(tExit, t2);
                }
                if (miss || tEnter < 0f || tEnter > tExit || tEnter > best) continue;
                float[] n = new float[3];
                n[enterAxis] = dir[enterAxis] > 0f ? -1f : 1f;
                Vector3 normal = ToVector(n);
                best = tEnter;
                found = true;
                // The hit holds only the normal and the collider; unlike Unity, no point or
                // distance is filled in.
                hitInfo = new RaycastHit { normal = normal, collider = c };
            }
            return found;
        }

        internal static float[] ToArray(Vector3 v) { return new[] { v.x, v.y, v.z }; }
        internal static Vector3 ToVector(float[] a) { return new Vector3(a[0], a[1], a[2]); }

        internal static bool Within(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root) return true;
            }
            return false;
        }

        // Contact messages: each fixed step, overlapping pairs of boxes.
        struct Pair : IEquatable<Pair>
        {
            public Collider a, b;
            public bool Equals(Pair o)
            {
                return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);
            }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }

        static Dictionary<Pair, bool> contacts = new Dictionary<Pair, bool>();

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineHooks.AfterFixedUpdate += Step;
            EngineHooks.Reset += () => { contacts.Clear(); gravity = new Vector3(0f, -9.81f, 0f); };
        }

        static bool Moving(Collider c) { return c.attachedRigidbody != null || c is CharacterController; }

        static void Step()
        {
            List<Collider> cols = new List<Collider>();
            List<Vector3> mins = new List<Vector3>(), maxs = new List<Vector3>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Active) continue;
                Vector3 min, max;
                c.GetBox(out min, out max);
                cols.Add(c); mins.Add(min); maxs.Add(max);
            }
            Dictionary<Pair, bool> now = new Dictionary<Pair, bool>();
            // Layers are not checked, so pairs that Unity's layer collision matrix excludes still
            // exchange messages here.
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (trigger ? !(Moving(a) || Moving(b)) : !(ra != null && !ra.isKinematic || rb != null && !rb.isKinematic)) continue;
                    Vector3 minA = mins[i], maxA = maxs[i], minB = mins[j], maxB = maxs[j];
                    bool overlap = minA.x < maxB.x && minB.x < maxA.x && minA.y < maxB.y && minB.y < maxA.y && minA.z < maxB.z && minB.z < maxA.z;
                    if (overlap) now[new Pair { a = a, b = b }] = trigger;
                }
            }
            foreach (KeyValuePair<Pair, bool> old in new List<KeyValuePair<Pair, bool>>(contacts))
            {
                bool kind;
                if (now.TryGetValue(old.Key, out kind) && kind == old.Value) continue;
                if (old.Value)
                {
                    Send(old.Key.a, "OnTriggerExit", old.Key.b);
                    Send(old.Key.b, "OnTriggerExit", old.Key.a);
                }
            }
            foreach (KeyValuePair<Pair, bool> p in now)
            {
                bool kind;
                bool known = contacts.TryGetValue(p.Key, out kind) && kind == p.Value;
                Collider a = p.Key.a, b = p.Key.b;
                if (p.Value)
                {
                    string msg = known ? "OnTriggerStay" : "OnTriggerEnter";
                    Send(a, msg, b);
                    Send(b, msg, a);
                }
                else if (!known)
                {
                    // Solid contacts only raise OnCollisionEnter; Unity also sends OnCollisionStay
                    // while they touch and OnCollisionExit when they part, which this stub never
                    // does.
                    Send(a, "OnCollisionEnter", new Collision { collider = b });
                    Send(b, "OnCollisionEnter", new Collision { collider = a });
                }
            }
            contacts = now;
        }

        // To the collider's GameObject and, if elsewhere, to its Rigidbody's (when still there and active).
        static void Send(Collider to, string message, object arg)
        {
            if (to == null) return;
            GameObject go = to.gameObject;
            if (go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
            {
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
