/*
 * Reads the AutoExposure and ScreenSpaceReflections settings from this object's PostProcessVolume
 * profile in Start and overrides them when the setters are called.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class EditPostProcessProfile : MonoBehaviour
{
    PostProcessProfile profile;
    AutoExposure at;
    ScreenSpaceReflections ssr;

    private void Start()
    {
        profile = GetComponent<PostProcessVolume>().profile;
        profile.TryGetSettings(out ssr);
        profile.TryGetSettings(out at);
    }

    public void SetAutoExposure(float toSet)
    {
        if(toSet == 1) //when 1 we dont disable it as it doesnt look great
        {
        }
        else
        {
            at.enabled.Override(true);
        }
        at.keyValue.Override(toSet);
    }

    public void SetScreenSpaceReflections(bool toSet)
    {
        // Reflections change only when a NetworkManager singleton exists and is not in VR, and the
        // profile held the setting.
        if (Singleton<NetworkManager>.instance && !Singleton<NetworkManager>.instance.isVR && ssr != null) //dont want this in vr
        {
            ssr.enabled.Override(toSet);

        }
    }

    private void Update()
    {
    }

}
