using UnityEngine;

/// <summary>
///     Event Payload
/// </summary>
/// <param name="controllerIndex">The index of the controller within the system that this event relates to.</param>
/// <param name="flags">The specific button press flags that are set.</param>
public struct ClickedEventArgs
{
    public uint controllerIndex;
    public uint flags;
    public float padX;
    public float padY;
}
/// <summary>
/// Handlers get the sending object and a copy of the struct payload.
/// </summary>
public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);
