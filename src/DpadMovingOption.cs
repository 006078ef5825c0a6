/*
 * A two-state setting that switches a parent dpadMovement component on or off, shows the matching
 * label, and saves the choice under the dpadmove PlayerPrefs key.
 */
using UnityEngine;
using UnityEngine.UI;

public class DpadMovingOption : MonoBehaviour
{
    dpadMovement toActivate;
    int value = 0;
    public string[] textValues;

    public Text valueText;
    // Start is called before the first frame update
    void Start()
    {
        // The stored value indexes textValues, which needs entries at 0 and 1.
        value = PlayerPrefs.GetInt("dpadmove", 0);
        toActivate = gameObject.GetComponentInParent<dpadMovement>();
        valueText.text = textValues[value];
        valueChanged();
    }

    public void valueChanged()
    {
        // With no parent dpadMovement there is nothing to toggle, but the label still updates and
        // the value is still saved.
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
        PlayerPrefs.SetInt("dpadmove", value);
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
