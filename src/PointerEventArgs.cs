using UnityEngine;

/// <summary>
///     Event Payload
/// </summary>
/// <param name="distance">The distance of the controller.</param>
public struct PointerEventArgs
{
    public uint controllerIndex;
    public uint flags;
    public float distance;
    public Transform target;
}
/// <summary>
/// Same sender-plus-struct handler shape as the clicked and gaze events.
/// </summary>
public delegate void PointerEventHandler(object sender, PointerEventArgs e);
