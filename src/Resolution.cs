using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the list of screen resolutions that share the refresh rate of the first entry in
/// Screen.resolutions and selects the one matching the current screen size. valueChanged then
/// applies resolution, fullscreen and frame rate together. setFramerate, used by FPSSlider, and
/// setFullscreen store their value and reapply everything. The frame rate is saved under "fps" and
/// defaults to 60 on first run.
/// </summary>
public class Resolution : MonoBehaviour {

	int currentResolution;
	List<UnityEngine.Resolution> myResolutions;
	public float minValue, maxValue;
	public int startValue;
	public bool fullscreen = true;
	protected int value;
	public Text valueText;
	public int framerate = 60;
	FirstPersonController fpc;

	private void Start()
	{
		fpc = GetComponentInParent<FirstPersonController>();
		framerate = PlayerPrefs.GetInt("fps", -1);
		if (framerate == -1)
		{
			Application.targetFrameRate = 60;
			framerate = 60;
			PlayerPrefs.SetInt("fps", 60);
		}
		else
		{
			Application.targetFrameRate = framerate;
		}
		myResolutions = new List<UnityEngine.Resolution>();
		UnityEngine.Resolution[] temp = Screen.resolutions;
		minValue = 0;
		maxValue = temp.Length-1;
		fullscreen = Screen.fullScreen;
		UnityEngine.Resolution current = Screen.currentResolution;
		int specificRefreshRate = temp[0].refreshRate;
		for (int i = 0; i < temp.Length; i++)
		{
			if (temp[i].refreshRate == specificRefreshRate)
			{
				myResolutions.Add(temp[i]);
				// valueChanged runs mid-loop here; it reads only the matched entry, which is
				// already in the list.
				if (Screen.height == temp[i].height && Screen.width == temp[i].width)
				{
					value = myResolutions.Count-1;
					valueChanged();
				}
			}
		}
	}

	public void setFramerate(int frame)
	{
		framerate = frame;
		valueChanged();
	}

	public void setFullscreen(bool toSet)
	{
		fullscreen = toSet;
		valueChanged();
	}

	public void valueChanged()
	{
		// Without a parent FirstPersonController, the frame rate is forced to 90 and saved,
		// replacing any value from setFramerate.
		if (fpc == null)
		{
		    framerate = 90;        
		}
		PlayerPrefs.SetInt("fps", framerate);
		currentResolution = value;
		UnityEngine.Resolution temp = myResolutions[currentResolution];
		Application.targetFrameRate = framerate;
		Screen.SetResolution(temp.width, temp.height, fullscreen, framerate);
		
		valueText.text = temp.width.ToString() + " x " + temp.height.ToString();
	}

	public void Left() {
		value--;
		if (value < 0)
		{
			// Stepping left from the first resolution wraps to the last, and Right wraps the other
			// way.
			value = myResolutions.Count - 1;
		}
		valueChanged();
	}
	public void Right() {
		value++;
		if (value >= myResolutions.Count)
		{
			value = 0;
		}
		valueChanged();
	}
}
