// Stand-in for SteamVR/OpenVR: the OpenVR types the project's code names but src/Valve/VR/openvr_api.cs lacks.
using System;

namespace Valve.VR
{
    public enum EVRButtonId
    {
        k_EButton_ApplicationMenu = 1,
        k_EButton_Grip = 2,
        k_EButton_A = 7,
        k_EButton_Axis0 = 32,
        k_EButton_Axis1 = 33,
        k_EButton_SteamVR_Touchpad = k_EButton_Axis0,
        k_EButton_SteamVR_Trigger = k_EButton_Axis1
    }

    // Only named as field types in openvr_api.cs; no values or fields are read.
    public enum EVRTrackedCameraFrameType { }

    public struct TrackedDevicePose_t { }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}

// Stand-in for the SteamVR runtime: nothing to shut down here.
public class SteamVR
{
    public static void SafeDispose() { }
}
