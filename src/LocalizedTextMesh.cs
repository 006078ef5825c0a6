/*
 * Fills a TextMesh from a localization key at start, after every language change and whenever
 * SetKey swaps the key.
 */
using UnityEngine;

public class LocalizedTextMesh : MonoBehaviour {
	
	public string key;

	TextMesh text;
	int fontSize;

	bool oneWord;

	public int lineLength = -1;
	public int lineCount = 1;
	
	void Awake()
	{
		text = GetComponent<TextMesh>();
		fontSize = text.fontSize;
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

	public void SetKey(string newKey)
	{
		key = newKey;
		UpdateContents();
	}

	public void UpdateContents()
	{
		string output = string.Empty;
		string rawText = Singleton<LocalizationManager>.instance.GetLocalizedValue(key);

		output = rawText;

		text.text = output;
	}	

	void OnDestroy()
	{
		if (Singleton<LocalizationManager>.instance)
		{
			Singleton<LocalizationManager>.instance.myEvents.OnChange.RemoveListener(UpdateContents);
		}
	}

	/// <summary>
	/// Greedy word wrap: words are appended after a space until the line would exceed lineLength,
	/// and then the line is flushed. Lines start empty, so the result begins with a space or
	/// newline that Substring drops. With lineLength 10, "aa bb cc dddd" becomes "aa bb cc", a
	/// newline, then "dddd". Input with fewer than two words sets oneWord.
	/// </summary>
	private string ResolveTextSize(string input, int lineLength)
	{
		string[] wordArray = input.Split(' ');

		if(wordArray.Length < 2)
		{
			oneWord = true;
		}

		string result = string.Empty;
		string line = string.Empty;

		foreach (var word in wordArray)
		{
			string lineOverflow = line + " " + word;
			if (lineOverflow.Length > lineLength)
			{
				result += line + "\n";
				line = word;
			}
			else
			{
				line = lineOverflow;
			}
		}

		result += line;
		return result.Substring(1, result.Length - 1);
	}
}
