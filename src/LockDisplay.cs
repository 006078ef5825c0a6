/*
 * Shows a lock's current digits as text, mapping each digit value to a configurable label. The
 * lock is found in myLockObj's children or, when that is unset, in this object's parents. Start
 * registers for change callbacks, and OnValidate sizes the labels in the editor.
 */
using UnityEngine;

public class LockDisplay : MonoBehaviour, IUpdateCombination {

	public GameObject myLockObj;

	public string[] values;
	public TextMesh[] texts;

	LockDigit myLock;

	public void updateCombination()
	{
		int[] combinations = myLock.getCurrCombination();
		// Only positions covered by both arrays are written, and a negative digit shows as blank.
		for (int i = 0; i < Mathf.Min(combinations.Length, texts.Length); i++)
		{
			if (combinations[i] >= 0)
			{
				texts[i].text = values[combinations[i]];
			}
			else
			{
				texts[i].text = string.Empty;
			}
		}
	}

	void OnValidate()
	{
		if (myLockObj == null)
		{
			myLock = GetComponentInParent<LockDigit>();
		}
		else
		{
			myLock = myLockObj.GetComponentInChildren<LockDigit>();
		}
		if (myLock == null)
		{
			Debug.LogWarning("LockDisplay " + this.name + " did not find a lock");
		}
		else
		{
			// Keeps one label per digit value from 0 to MaxValue; existing labels are kept, and
			// extra ones are dropped when the size shrinks.
			string[] newVals = new string[myLock.MaxValue + 1];

			if (values != null)
			{
				for (int i = 0; i < Mathf.Min(newVals.Length, values.Length); i++)
				{
					newVals[i] = values[i];
				}
			}

			values = newVals;
		}
	}

	void Start () 
	{
		if(myLockObj == null)
        {
			myLock = GetComponentInParent<LockDigit>();
		}
        else
        {
			myLock = myLockObj.GetComponentInChildren<LockDigit>();
		}

		if (myLock == null)
		{
			Debug.LogWarning("LockDisplay " + this.name + " did not find a lock");
		}
		else
		{
			myLock.addOnChange(this);
		}
	}
	
	void Update () 
	{
		
	}
}
