/*
 * Two-state option choosing how the SteamVR Teleport is triggered. Start reads the saved choice
 * from PlayerPrefs key "tpgrip", finds the enclosing Player and its Teleport, and applies the
 * choice. Left selects 0 and Right selects 1, and each reapplies the choice and saves it.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.VR.InteractionSystem;
using Valve.VR;
public class TeleportButtonOption : MonoBehaviour
{
    int value = 1;
    Teleport tp;
    InteractUse[] allInteracts;
    Player parent;
    public string[] textValues;
    public Text valueText;
    // Use this for initialization
    void Start()
    {
        // A missing key gives 0, overriding the field's initial 1; textValues must hold at least
        // two entries because it is indexed by value.
        value = PlayerPrefs.GetInt("tpgrip", 0);
        parent = gameObject.GetComponentInParent<Player>();
        allInteracts = GetComponentsInParent<InteractUse>();
        if (parent)
        {
            tp = parent.GetComponentInChildren<Teleport>();
        }
        valueText.text = textValues[value];
        valueChanged();
    }

    public void valueChanged()
    {
        // Without a Teleport under an enclosing Player, only the label and the saved value change.
        if (tp)
        {
            if (value == 0)
            {
                // Value 0 sets the mask to the single bit 32 and clears teleportOnGrip on every
                // InteractUse under the player; value 1 sets bit 2 and sets the flag.
                tp.teleportButtonMask = 1UL << 32;
                // InteractUse components are searched again under the player here, because
                // allInteracts holds only those on this object and its ancestors.
                InteractUse[] parentInteract = parent.GetComponentsInChildren<InteractUse>();
                for (int i = 0; i < parentInteract.Length; i++)
                {
                    parentInteract[i].teleportOnGrip = false;
                }
            }
            else
            {
                tp.teleportButtonMask = 1UL<<2;
                InteractUse[] parentInteract = parent.GetComponentsInChildren<InteractUse>();
                for (int i = 0; i < parentInteract.Length; i++)
                {
                    parentInteract[i].teleportOnGrip = true;
                }
            }
        }
        valueText.text = textValues[value];
        PlayerPrefs.SetInt("tpgrip", value);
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
