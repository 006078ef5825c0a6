/*
 * Fills a UI Text from a localization key at start and again after every language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {

	public string key;

	Text text;

	void Awake()
	{
		text = GetComponent<Text>();
	}

	// Use this for initialization
	void Start () 
	{
		if (Singleton<LocalizationManager>.instance)
		{
			Singleton<LocalizationManager>.instance.myEvents.OnChange.AddListener(UpdateContents);
			UpdateContents();
		}
	}

	public void UpdateContents()
	{
		text.text = Singleton<LocalizationManager>.instance.GetLocalizedValue(key);
		var temp = text.color;
		// A fully transparent color is made opaque so the text shows once it has been filled in.
		if (temp.a == 0)
		{
			temp.a = 1;
		}
		text.color = temp;
	}

	void OnDestroy()
	{
		if (Singleton<LocalizationManager>.instance)
		{
			Singleton<LocalizationManager>.instance.myEvents.OnChange.RemoveListener(UpdateContents);
		}
	}
}
