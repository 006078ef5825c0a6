/*
 * Applies startingColor to the renderer's material, and change replaces it with each new color,
 * which then becomes the new startingColor.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class TextColorChanger : MonoBehaviour
{
    /// <summary>
    /// Lets the color be edited as HDR, with alpha shown in the inspector.
    /// </summary>
    [ColorUsage(true)]
    public Color startingColor;

    MeshRenderer mr;
    // Start is called before the first frame update
    void Start()
    {
        mr = GetComponent<MeshRenderer>();
        mr.material.color = startingColor;
    }

    public void change(Color newColor)
    {
        // Covers change being called before Start: it applies the initial color first, then the
        // new one.
        if (mr == null)
        {
            mr = GetComponent<MeshRenderer>();
            mr.material.color = startingColor;
        }
        // Asking for the current color does nothing, so repeated calls with the same color make no
        // material writes.
        if (newColor != startingColor)
        {
            mr.material.color = newColor;
            startingColor = newColor;
        }

    }
}
