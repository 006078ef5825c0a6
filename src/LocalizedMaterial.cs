/*
 * Swaps this renderer's material to match the active language, and does so again whenever
 * localization changes.
 */
using UnityEngine;

public class LocalizedMaterial : MonoBehaviour 
{
	Renderer myR;

	[System.Serializable]
	public class LocMat
	{
		public LocalizationManager.LangCodes lang_Code;
		public Material mat;
	}

	public LocMat[] materials;

	string key = "General.ActiveLang";

	// Use this for initialization
	void Awake () 
	{
		myR = GetComponent<Renderer>();
		if (Singleton<LocalizationManager>.instance)
		{
			Singleton<LocalizationManager>.instance.myEvents.OnChange.AddListener(UpdateContents);
			UpdateContents();
		}
	}

	void Start()
	{
	}
	
	public void UpdateContents()
	{
		int result;
		// The value stored under General.ActiveLang must parse as an integer equal to a LangCodes
		// value, or the material stays as it is. If several entries share that code, the last one
		// wins.
		if (!int.TryParse(Singleton<LocalizationManager>.instance.GetLocalizedValue(key), out result))
		{
			return;
		}

		for (int i = 0; i < materials.Length; i++)
		{
			if ((int)materials[i].lang_Code == result)
			{
				myR.material = materials[i].mat;
			}
		}
	}

	void OnDestroy()
	{
		if (Singleton<LocalizationManager>.instance)
		{
			Singleton<LocalizationManager>.instance.myEvents.OnChange.RemoveListener(UpdateContents);
		}
	}
}
