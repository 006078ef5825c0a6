// Stand-in for SteamVR 1.x controller input: devices by index, with stand-in setters for buttons, touchpad and motion.
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

/// <summary>
/// Devices are fed through the Set methods rather than polled from hardware; Down and Up edges last
/// until the end-of-frame hook clears them, and the reset hook drops every device.
/// </summary>
public class SteamVR_Controller
{
    static readonly Dictionary<int, Device> devices = new Dictionary<int, Device>();

    public static Device Input(int deviceIndex)
    {
        Device d;
        if (!devices.TryGetValue(deviceIndex, out d))
        {
            d = new Device();
            devices[deviceIndex] = d;
        }
        return d;
    }

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook()
    {
        EngineHooks.EndFrame += () =>
        {
            foreach (Device d in devices.Values)
                d.pressDown = d.pressUp = d.touchDown = d.touchUp = 0;
        };
        EngineHooks.Reset += () => devices.Clear();
    }

    public class Device
    {
        internal ulong press, pressDown, pressUp, touch, touchDown, touchUp;
        Vector2 axis;

        internal Device() { }

        public Vector3 velocity { get; private set; }
        public Vector3 angularVelocity { get; private set; }

        static ulong Mask(EVRButtonId id) { return 1ul << (int)id; }

        internal bool GetPress(EVRButtonId id) { return (press & Mask(id)) != 0; }
        public bool GetPressDown(EVRButtonId id) { return (pressDown & Mask(id)) != 0; }
        public bool GetPressUp(EVRButtonId id) { return (pressUp & Mask(id)) != 0; }
        public bool GetTouchDown(EVRButtonId id) { return (touchDown & Mask(id)) != 0; }
        public bool GetTouchUp(EVRButtonId id) { return (touchUp & Mask(id)) != 0; }

        public Vector2 GetAxis(EVRButtonId id = EVRButtonId.k_EButton_SteamVR_Touchpad)
        {
            // Other ids give zero here, unlike SteamVR, which returns the axis matching the id.
            return id == EVRButtonId.k_EButton_SteamVR_Touchpad ? axis : Vector2.zero;
        }

        // Stand-in only: feed the device. A change shows as Down/Up for the next frame only.
        public void SetPress(EVRButtonId id, bool down) { Set(ref press, ref pressDown, ref pressUp, Mask(id), down); }
        public void SetTouch(EVRButtonId id, bool down) { Set(ref touch, ref touchDown, ref touchUp, Mask(id), down); }
        public void SetAxis(Vector2 touchpad) { axis = touchpad; }
        public void SetVelocity(Vector3 v, Vector3 angular) { velocity = v; angularVelocity = angular; }

        static void Set(ref ulong held, ref ulong downEdge, ref ulong upEdge, ulong m, bool down)
        {
            if (down == ((held & m) != 0))
                return;
            if (down) { held |= m; downEdge |= m; }
            else { held &= ~m; upEdge |= m; }
        }
    }
}
