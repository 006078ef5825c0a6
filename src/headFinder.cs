using UnityEngine;

/// <summary>
/// Marks a player's head (the VR camera), found by playerWrapper, dpadMovement and dpadTurner.
/// </summary>
public class headFinder : MonoBehaviour
{
}
