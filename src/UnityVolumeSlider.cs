using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Audio;
/// <summary>
/// Volume step from 0 to 10 for one AudioMixer parameter. The parameter's initial level counts as
/// full volume.
/// </summary>
public class UnityVolumeSlider : MonoBehaviour {
	int value = 10;
	public AudioMixer myMixer;
	float defaultValue = 0;
	public string floatName = "VoiceVolume";
	public Text data;
	// Use this for initialization
	void Start ()
	{
		myMixer.ClearFloat(floatName);
		myMixer.GetFloat(floatName, out defaultValue);
		
		int read = PlayerPrefs.GetInt(floatName, -1);
		// -1 means no saved value: full volume (10) is shown, set and stored.
		if(read != -1)
		{
			value = read;
		}
		updateVolume();
    }

	void setMixer()
	{
		float percentage = (value / 10.0f) * 100.0f;
        if (percentage < 0)
            percentage = 0;
        else if (percentage > 100)
            percentage = 100;
        if(percentage == 0)
        {
            // Step 0 uses -80 dB, the mixer's lowest level, instead of the formula.
            myMixer.SetFloat(floatName, -80);
        }
        else
        {
            // With a default of 0 dB, step 5 gives 0 - 60*0.5 = -30 dB.
            myMixer.SetFloat(floatName, defaultValue-(60 + defaultValue)*(1 - percentage/100));
        }
        PlayerPrefs.SetInt(floatName, value);
    }

	public void Left()
	{
		value--;
		if(value < 0)
		{
			value = 0;
		}
		updateVolume();
	}
	
	public void Right()
	{
		value++;
		if(value > 10)
		{
			value = 10;
		}
		updateVolume();
	}

	void updateVolume()
	{
		data.text = value+"";
		setMixer();
	}
}
