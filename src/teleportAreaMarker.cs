/*
 * Two-state option that shows or hides the SteamVR Teleport play area marker, saved under
 * PlayerPrefs key "tpmarker" with 1, shown, as the default. Start finds the Teleport below the
 * enclosing Player and applies the saved value, then Left hides the marker and Right shows it,
 * each saving the choice.
 */
using UnityEngine;

using UnityEngine.UI;
using Valve.VR.InteractionSystem;
using Valve.VR;
public class teleportAreaMarker : MonoBehaviour {
    int value = 1;
    Teleport tp;
    public string[] textValues;
    public Text valueText;
    // Use this for initialization
    void Start ()
    {
        value = PlayerPrefs.GetInt("tpmarker", 1);
        Player player = gameObject.GetComponentInParent<Valve.VR.InteractionSystem.Player>();
        if(player)
        {
            tp = player.GetComponentInChildren<Teleport>();
        }
        // textValues must hold at least two entries because it is indexed by the saved value.
        valueText.text = textValues[value];
        valueChanged();
    }

    public void valueChanged()
    {
        // Without a Teleport under an enclosing Player, only the label and the saved value change.
        if(tp)
        {
            if(value == 0)
            {
                tp.showPlayAreaMarker = false;
            }
            else
            {
                tp.showPlayAreaMarker = true;
            }
        }
        valueText.text = textValues[value];
        PlayerPrefs.SetInt("tpmarker", value);
    }

    public void Left()
    {
        value = 0;
        valueChanged();
    }

    public void Right()
    {
        value = 1;
        valueChanged();
    }
}
