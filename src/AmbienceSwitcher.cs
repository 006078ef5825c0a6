/*
 * Runs a timed ambience swap between two audio sources. After a random wait taken from interval,
 * amb1 fades down toward amb1TargetVolume while amb2 fades up from silence to amb2TargetVolume.
 * After a random wait taken from duration, both fade back to the volumes recorded in Start, so
 * those volumes must be set before this component starts. The sequence begins from Start when
 * autoTrigger is set, or from Trigger, and repeats when loop is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmbienceSwitcher : MonoBehaviour {

    public AudioSource amb1;
    public AudioSource amb2;
    float currentTime = 0;
    float amb1OrigVol, amb2OrigVol;
    /// <summary>
    /// x and y are the lowest and highest seconds of the hold before fading back; interval works
    /// the same way for the wait before the first fade.
    /// </summary>
    public Vector2 duration;
    public Vector2 interval;
    public float transitionDuration = 5f;
    public bool autoTrigger;
    bool triggered;
    public float amb1TargetVolume = .01f; //The volume to fade to as the main volume dips
    public float amb2TargetVolume = .05f;
    public bool loop;

	// Use this for initialization
	void Start () {
		amb1OrigVol = amb1.volume;
		amb2OrigVol = amb2.volume;
		if (autoTrigger)
        {
            StartCoroutine(nextPlay());
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (triggered)
        {
        }
	}

    IEnumerator nextPlay()
    {
        yield return new WaitForSeconds(Random.Range(interval[0], interval[1]));
        currentTime = 0;
        triggered = true;
        float temp;
        while (triggered)
        {
            currentTime += Time.deltaTime;
            if (currentTime > transitionDuration)
            {
                triggered = false;
            }
            // Mathf.Lerp clamps t to 0..1, so the last pass, where currentTime has just passed
            // transitionDuration, lands exactly on the target. For example, with 5 s, 2.5 s in
            // gives the halfway volume.
            temp = currentTime / transitionDuration;
            amb1.volume = Mathf.Lerp(amb1OrigVol, amb1TargetVolume, temp);
            amb2.volume = Mathf.Lerp(0, amb2TargetVolume, temp);
            yield return null;
        }
        yield return new WaitForSeconds(Random.RandomRange(duration[0], duration[1]));
        currentTime = 0;
        triggered = true;
        while (triggered)
        {
            currentTime += Time.deltaTime;
            if (currentTime > transitionDuration)
            {
                triggered = false;
            }
            temp = currentTime / transitionDuration;
            amb1.volume = Mathf.Lerp(amb1TargetVolume, amb1OrigVol, temp);
            amb2.volume = Mathf.Lerp(amb2TargetVolume, amb2OrigVol, temp);
            yield return null;
        }
		if (loop)
		{
			StartCoroutine(nextPlay());
		}
    }

    public void Trigger()
    {
        StartCoroutine(nextPlay());
    }
}
