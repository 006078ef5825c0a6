using UnityEngine;

/// <summary>
/// Marks the avatar's name tag; playerWrapper writes the member's name into the TextMesh below it.
/// </summary>
public class playerName : MonoBehaviour
{
}
