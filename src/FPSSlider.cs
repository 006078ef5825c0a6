/*
 * Cycles through frame-rate labels in textValues, wrapping at both ends, and passes the parsed
 * number to the Resolution component in res, which applies it. Each entry must parse as an int.
 * Start selects the entry whose text equals the current Application.targetFrameRate; if none
 * matches, the index stays 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSSlider : MonoBehaviour {

	public string[] textValues;
	public Text valueText;
	int value;
	public Resolution res;

	// Use this for initialization
	void Start () {
		valueText.text = Application.targetFrameRate.ToString();
		for(int i = 0; i < textValues.Length; i++)
		{
			if(textValues[i].CompareTo(valueText.text) == 0)
			{
				value = i;
				return;
			}
		}
	}

	public void valueChanged () {
		valueText.text = textValues[value];
		res.setFramerate(int.Parse(textValues[value]));
	}

	public void Left() {
		value--;
		if (value < 0)
		{
			value = textValues.Length-1;
		}
		valueChanged();
	}
	public void Right() {
		value++;
		if (value >= textValues.Length)
		{
			value = 0;
		}
		valueChanged();
	}
}
