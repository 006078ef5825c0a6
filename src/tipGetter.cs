/*
 * Shows tips from GameManager in a Text box. Each time the object is enabled it fetches the
 * current tip, and GameManager's tip events re-show or hide it. The subtitles preference turns the
 * child Text on, and a language change to a non-zero active language turns that preference on and
 * saves it. Start registers the listeners and then deactivates the object until a tip arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class tipGetter : MonoBehaviour {

	Text tipText;
	bool userSelection;
	bool overriden;

	// Use this for initialization
	void Start () {
		userSelection = PlayerPrefs.GetInt("subtitles", 0) == 1;
		if (userSelection)
		{
			tipText = GetComponentInChildren<Text>(true);
			tipText.enabled = true;
		}
		if (Singleton<GameManager>.instance)
		{			
			Singleton<GameManager>.instance.eventsConfig.OnTipRecieved.AddListener(forceTipBoxOn);
			Singleton<GameManager>.instance.eventsConfig.OnTipOff.AddListener(forceTipBoxOff);
		}
		if (Singleton<LocalizationManager>.instance)
		{
			Singleton<LocalizationManager>.instance.myEvents.OnChange.AddListener(langchange);
		}
		gameObject.SetActive(false);
	}
	public void langchange()
	{
		if (!userSelection)
		{
			int lang;
			// A value that does not parse as a number leaves the preference unchanged.
			if(!int.TryParse(Singleton<LocalizationManager>.instance.GetLocalizedValue("General.ActiveLang"), out lang)) 
			{
				return;
			}
			if (lang != 0)
			{
				setUserSelection(true);
				tipText = GetComponentInChildren<Text>(true);
				if(tipText != null)
				{
					tipText.enabled = true;
				}
			}
		}
	}

	public void setUserSelection(bool toSet)
	{
		userSelection = toSet;
		PlayerPrefs.SetInt("subtitles", userSelection ? 1 : 0);
	}

	void OnEnable () {
		if (Singleton<GameManager>.instance)
		{
			tipText = GetComponent<Text>();
			if (tipText != null)
			{
				string temp = Singleton<GameManager>.instance.getTip();
				if (temp != string.Empty)
				{
					tipText.text = " " + temp + "\n";
				}
				else
				{
					tipText.text = temp;
				}
			}
		}
	}

	void forceTipBoxOn()
	{
		// Turning the object off and on reruns OnEnable, which refreshes the text even when the
		// box is already showing.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}
	void forceTipBoxOff()
	{
		gameObject.SetActive(false);
	}
}
