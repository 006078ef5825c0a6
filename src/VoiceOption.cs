/*
 * Left turns voice off and Right turns it on through NetworkManager.setVoice; without a
 * NetworkManager both do nothing, and the choice is not saved here.
 */
using UnityEngine;
using UnityEngine.UI;

public class VoiceOption : MonoBehaviour {
    // Use this for initialization
    void Start()
    {

    }

    public void Left()
    {
        if (Singleton<NetworkManager>.instance)
        {
            Singleton<NetworkManager>.instance.setVoice(false);
        }
    }
    public void Right()
    {
        if (Singleton<NetworkManager>.instance)
        {
            Singleton<NetworkManager>.instance.setVoice(true);
        }
    }
}
