/*
 * Left and right buttons step a look sensitivity level between 1 and 30, which is saved in
 * PlayerPrefs under "Sensitivity" and applied to the local player's FirstPersonController as the
 * level divided by ten.
 */
using UnityEngine;

using UnityEngine.UI;

public class SensitivitySlider : MonoBehaviour
{
    int sens = 10;
    public Text data;
    FirstPersonController fpc;
    // Use this for initialization
    void Start()
    {
        playerWrapper localplayer = Singleton<PlayerManager>.instance.GetLocalPlayer();
        fpc = localplayer.GetComponentInChildren<FirstPersonController>();
        // A missing key gives 10, which applies sensitivity 1.0; a saved 15 would apply 1.5.
        sens = PlayerPrefs.GetInt("Sensitivity", 10);
        updateSensitivity();
    }

    public void Left()
    {
        sens--;
        if (sens < 1)
            sens = 1;
        updateSensitivity();
    }
    public void Right()
    {
        sens++;
        if (sens > 30)
            sens = 30;
        updateSensitivity();
    }
    private void updateSensitivity()
    {
        // In VR mode, or without a NetworkManager or controller, nothing is applied, saved or
        // displayed, so the stepped level stays only in the field.
        if (Singleton<NetworkManager>.instance && !Singleton<NetworkManager>.instance.isVR && fpc != null)
        {
            fpc.setSensitivity(sens / 10.0f);
            PlayerPrefs.SetInt("Sensitivity", sens);
            data.text = "" + sens;
        }
    }
}
