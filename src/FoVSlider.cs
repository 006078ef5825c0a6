/*
 * Steps field of view by one degree, clamped to 60..90, pushes it to the parent
 * FirstPersonController and saves it under "fov". A stored -1, the default when the key is
 * missing, means the main camera's current field of view is used. Without the controller,
 * valueChanged neither shows nor saves anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class FoVSlider : MonoBehaviour {

	FirstPersonController fpc;
	float value;
	public Text valueText;

	// Use this for initialization
	public void Start () {
		fpc = GetComponentInParent<FirstPersonController>();
		value = PlayerPrefs.GetFloat("fov", -1);
		if (value == -1)
		{
			value = Camera.main.fieldOfView;
		}
		valueChanged();
	}
	
	public void valueChanged () {
		if (fpc)
		{
            fpc.fov = value;
            valueText.text = ((int)value).ToString();
			PlayerPrefs.SetFloat("fov", value);
		}
	}

	public void Left() {
		value--;
		if (value < 60)
		{
			value = 60;
		}
		valueChanged();
	}
	public void Right() {
		value++;
		if (value > 90)
		{
			value = 90;
		}
		valueChanged();
	}
}
