// Stand-in for the Unity engine: navigation mesh (named areas and walkable boxes a scene adds; the top face is walked on).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public static int GetAreaFromName(string areaName)
        {
            int area;
            return NavMeshStandIn.areas.TryGetValue(areaName, out area) ? area : -1;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            float best = maxDistance;
            foreach (NavMeshStandIn.Box b in NavMeshStandIn.boxes)
            {
                if ((areaMask & (1 << b.area)) == 0) continue;
                Vector3 p = new Vector3(Math.Clamp(sourcePosition.x, b.min.x, b.max.x), b.max.y, Math.Clamp(sourcePosition.z, b.min.z, b.max.z));
                float d = (p - sourcePosition).magnitude;
                if (d > best) continue;
                best = d;
                hit = new NavMeshHit { position = p, hit = true };
            }
            return hit.hit;
        }
    }

    public static class NavMeshStandIn
    {
        internal struct Box { public Vector3 min, max; public int area; }

        internal static readonly Dictionary<string, int> areas = new Dictionary<string, int>();
        internal static readonly List<Box> boxes = new List<Box>();

        static void Clear()
        {
            areas.Clear();
            areas["Walkable"] = 0;
            areas["Not Walkable"] = 1;
            areas["Jump"] = 2;
            boxes.Clear();
        }

        public static int AddArea(string name)
        {
            int area = areas.Count;
            areas[name] = area;
            return area;
        }

        public static void AddBox(Vector3 center, Vector3 size, int area)
        {
            boxes.Add(new Box { min = center - size * 0.5f, max = center + size * 0.5f, area = area });
        }

        [ModuleInitializer]
        internal static void Hook()
        {
            Clear();
            EngineHooks.Reset += Clear;
        }
    }
}
