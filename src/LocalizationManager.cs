/*
 * Loads a JSON table of localized strings from StreamingAssets and answers lookups by key, raising
 * OnChange after every load so listeners refresh. The object persists across scenes and shows its
 * buttons object only in build index 0.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class LocalizationManager : Singleton<LocalizationManager>
{
	public enum LangCodes
	{
		EN = 0,
		GR = 1,
		PL = 2,
		RU = 3,
		CH = 4,
		FR = 5,
		DE = 6,
		IT = 7,
		JP = 8,
		PT = 9,
		SP = 10,
		KO = 11
	};

	[System.Serializable]
	public class Events
	{
		public UnityEvent OnChange;
	}
	public string defaultLang;
	public GameObject buttons;

	private Dictionary<string, string> localizedText;
	private string missingTextString = "Localized text not found";
	private bool isReady = false;
	private string lastFilename;
	public Events myEvents;

	// Use this for initialization
	void Awake ()
	{
		lastFilename = defaultLang;

		SceneManager.sceneLoaded += sceneLoaded;
		DontDestroyOnLoad(this.gameObject);

		LoadLocalizedText(defaultLang);
	}

    private void OnDestroy()
    {
		SceneManager.sceneLoaded -= sceneLoaded;
		base.OnDestroy();
    }

    /// <summary>
    /// Replaces the whole table. A missing file leaves the table empty but still marks it ready and
    /// raises OnChange. A duplicate key in the file makes Dictionary.Add throw, which ends the load
    /// before OnChange is raised.
    /// </summary>
    public void LoadLocalizedText (string fileName)
	{
		lastFilename = fileName;
		localizedText = new Dictionary<string, string>();
		string filePath = Path.Combine (Application.streamingAssetsPath, fileName);
		if (File.Exists (filePath)) {
			string dataAsJson = File.ReadAllText (filePath);
			LocalizationData loadedData = JsonUtility.FromJson<LocalizationData> (dataAsJson);

			for (int i = 0; i < loadedData.items.Length; i++) {
				localizedText.Add (loadedData.items [i].key, loadedData.items [i].value);
			}
		} else {
			Debug.LogError ("Cannot find file!");
		}

		isReady = true;
		myEvents.OnChange.Invoke ();
	}

	public string GetLocalizedValue(string key)
	{
		// The key "-1" returns a fixed test string without looking in the table.
		if(key.CompareTo("-1") == 0)
		{
		return "TestTextASDFGHJKLZXCVBNMQWERTYUIOP";
		}
		string output = missingTextString;

		// A missing key logs an error and returns the key itself, so callers show the key instead
		// of missingTextString.
		if (localizedText.ContainsKey (key)) {
			output = localizedText [key];
		} else {
			Debug.LogError ("Could not find " + key + " in " + lastFilename);
			return key;
		}

		return output;
	}

	void sceneLoaded(Scene s1, LoadSceneMode s2)
	{
		if (s1.buildIndex == 0)
		{
			buttons.SetActive(true);
		}
		else
		{
			buttons.SetActive(false);

		}
	}

	public bool GetIsReady()
	{
		return isReady;
	}

}
