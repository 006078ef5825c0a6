/*
 * Steps a renderer through materials by index, stopping at both ends instead of wrapping. Both
 * steps do nothing while the component is disabled.
 */
using UnityEngine;

public class MaterialProgressor : MonoBehaviour
{
    public Material[] materials;
    /// <summary>
    /// Starts at 0, but materials[0] is not assigned here, so the renderer keeps its own material
    /// until next or prev changes it.
    /// </summary>
    int counter;
    MeshRenderer myRenderer;
    // Start is called before the first frame update
    void Start()
    {
        myRenderer = GetComponent<MeshRenderer>();
    }
    public void next()
    {
        if (this.enabled && counter < materials.Length - 1)
        {
            counter++;
            myRenderer.material = materials[counter];
        }
    }
    public void prev()
    {
        if (this.enabled && counter > 0)
        {
            counter--;
            myRenderer.material = materials[counter];
        }
    }
}
