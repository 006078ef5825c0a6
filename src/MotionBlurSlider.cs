/*
 * Two-state toggle that reads and writes the motionblur value on the parent FirstPersonController,
 * with textValues giving the labels for 0 and 1. Without that controller it neither changes nor
 * shows anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class MotionBlurSlider : MonoBehaviour {

	FirstPersonController fpc;
	int value;
	public string[] textValues;
	public Text valueText;

	// Use this for initialization
	void Start () {
		fpc = GetComponentInParent<FirstPersonController>();
		if (fpc)
		{
            value = fpc.motionblur;
			valueText.text = textValues[value];
		}
	}

	public void valueChanged () {
		if (fpc)
		{
            fpc.motionblur = value;
			valueText.text = textValues[value];
		}
	}

	public void Left() {
		value = 0;
		valueChanged();
	}
	public void Right() {
		value = 1;
		valueChanged();
	}
}
