using UnityEngine;

/// <summary>
/// Marks a player's hand; the player code and playerWrapper find hands by this component.
/// </summary>
public class handFinder : MonoBehaviour
{
    public bool isLeft;
}
