using UnityEngine;

/// <summary>
///     Event Payload
/// </summary>
/// <param name="distance">The distance to the controller from the controller starting position.</param>
public struct GazeEventArgs
{
    public float distance;
}
/// <summary>
/// The payload is a struct, so handlers receive a copy of distance.
/// </summary>
public delegate void GazeEventHandler(object sender, GazeEventArgs e);
