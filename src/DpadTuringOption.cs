/*
 * Two-state option that saves its choice under the "dpad" PlayerPrefs key and shows
 * textValues[choice] as the label. It disables the parent dpadTurner for 0 and enables it for any
 * other value. Start applies the saved choice, and textValues needs an entry for each possible
 * choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class DpadTuringOption : MonoBehaviour {

	dpadTurner toActivate;
	int value;
	public string[] textValues;
	public Text valueText;


	// Use this for initialization
	void Start () {

		value = PlayerPrefs.GetInt("dpad", 0);
		toActivate = gameObject.GetComponentInParent<dpadTurner>();
		valueText.text = textValues[value];
		valueChanged();
	}

	public void valueChanged () {
		if (toActivate)
		{
			if (value == 0)
			{
				toActivate.enabled = false;
			}
			else
			{
				toActivate.enabled = true;
			}
		}
		valueText.text = textValues[value];
		PlayerPrefs.SetInt("dpad", value);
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
