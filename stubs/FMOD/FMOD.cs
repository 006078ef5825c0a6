// Stand-in for FMOD Studio and its Unity integration: buses keep their volume per path; nothing is played.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK = 0 }
}

namespace FMOD.Studio
{
    public struct Bus
    {
        readonly string path;

        internal Bus(string path) { this.path = path; }

        public RESULT setVolume(float volume)
        {
            FMODUnity.RuntimeManager.volumes[path] = volume;
            return RESULT.OK;
        }
    }

    public struct EventInstance { }
}

namespace FMODUnity
{
    public static class RuntimeManager
    {
        internal static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();

        public static FMOD.Studio.Bus GetBus(string path) { return new FMOD.Studio.Bus(path); }

        // Stand-in only: the volume last set on the bus at path (1 if never set).
        public static float BusVolume(string path)
        {
            float v;
            return volumes.TryGetValue(path, out v) ? v : 1f;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() { EngineHooks.Reset += () => volumes.Clear(); }
    }

    public class StudioListener : MonoBehaviour { }
}
