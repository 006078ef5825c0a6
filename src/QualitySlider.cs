/*
 * Steps the Unity quality level between 0 and the last textValues index, clamping rather than
 * wrapping, and keeps the current anti-aliasing setting across level changes. While the
 * "qualitychanged" flag is unset, Start applies the highest level. Once Left or Right has set the
 * flag, Start adopts the level that is already active.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualitySlider : MonoBehaviour {

	public string[] textValues;
	public Text valueText;
	int value;

	void Start () {
		value = textValues.Length - 1;
		int qualityLevel = QualitySettings.GetQualityLevel();
		if (PlayerPrefs.GetInt("qualitychanged", 0) == 0)
		{
			valueChanged();
		}
		else if(qualityLevel != value)
		{
			value = qualityLevel;
			valueChanged();
			valueText.text = textValues[value];
		}
	}

	public void valueChanged () {
		if (value != QualitySettings.GetQualityLevel())
		{
			// SetQualityLevel applies the level's own anti-aliasing, so the earlier setting is put
			// back afterwards.
			int temp = QualitySettings.antiAliasing;
			QualitySettings.SetQualityLevel(value, true);
			QualitySettings.antiAliasing = temp;
		}
		valueText.text = textValues[value];
	}

	public void Left() {
		value--;
		if (value < 0)
		{
			value = 0;
		}
		PlayerPrefs.SetInt("qualitychanged", 1);
		valueChanged();
	}
	public void Right() {
		value++;
		if (value >= textValues.Length)
		{
			value = textValues.Length-1;
		}
		PlayerPrefs.SetInt("qualitychanged", 1);
		valueChanged();
	}
}
