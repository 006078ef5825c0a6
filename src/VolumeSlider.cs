/*
 * Steps an FMOD bus volume between 0 and 10, applying the level divided by ten to the bus named
 * "bus:/" plus busname and saving the level in PlayerPrefs under the bus name.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeSlider : MonoBehaviour
{
    int volume = 10;
	FMOD.Studio.EventInstance VolumeEvent;
    FMOD.Studio.Bus MASTER;
    public string busname = "MASTER";
    public Text data;
    // Use this for initialization
    void Start()
    {
		MASTER = FMODUnity.RuntimeManager.GetBus("bus:/"+busname);
		// Defaults to full volume, 10, when nothing is saved; a level of 7 sets the bus volume to
		// 0.7.
		volume = PlayerPrefs.GetInt(busname, 10);
        updateVolume();
    }

    public void Left()
    {
        volume --;
        if (volume < 0)
            volume = 0;

        updateVolume();
    }
    public void Right()
    {
        volume++;
        if (volume > 10)
            volume = 10;

        updateVolume();
    }

    private void updateVolume()
    {
        MASTER.setVolume(volume / 10.0f);
        PlayerPrefs.SetInt(busname, volume);
        data.text = ""+volume;
	}
}
