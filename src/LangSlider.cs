/*
 * Cycles through the languages on Next. It shows the filenames entry, loads the langNames entry at
 * the same index through the localization singleton, and saves that index as "Lang".
 */
using UnityEngine;

public class LangSlider : MonoBehaviour
{
    public string[] filenames;
    public string[] langNames;
    int curr;
    TextMesh text;
    // Start is called before the first frame update
    void Start()
    {
        curr = PlayerPrefs.GetInt("Lang", 0);

        text = GetComponent<TextMesh>();
        // Stepping back one lets Next's increment land on the saved index, so startup applies the
        // saved language without advancing.
        curr--;
        Next();
    }
    public void Next()
    {

        curr++;
        // Wraps to 0 past the end. langNames must be at least as long as filenames.
        if (curr >= filenames.Length)
        {
            curr = 0;
        }

        text.text = filenames[curr];
        Singleton<LocalizationManager>.instance.LoadLocalizedText(langNames[curr]);
        PlayerPrefs.SetInt("Lang", curr);
    }
}
