using UnityEngine;

/// <summary>
/// Receives text to announce; what announcing does is left to implementers.
/// </summary>
public interface IAnnouncers
{
    /// <summary>
    ///     Used to Announce the targeted text object.
    /// </summary>
    /// <param name="text">Text to announce to the object.</param>
    void Announce(string text);
}
