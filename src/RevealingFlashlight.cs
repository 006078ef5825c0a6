using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the material follows the light in the scene view.
/// </summary>
[ExecuteInEditMode]
public class RevealingFlashlight : MonoBehaviour {

    public Material reveal;
    public Light myLight;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        reveal.SetVector("_LightPosition", myLight.transform.position);
        // The direction is inverted.
        reveal.SetVector("_LightDirection", -myLight.transform.forward);
        reveal.SetFloat("_LightAngle", myLight.spotAngle);
	}
}
