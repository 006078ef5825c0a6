/*
 * Plays a random start clip, then switches to a random clip from loopSounds shortly before the
 * start clip ends. Stop plays a random stop clip if any exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartStopSound : MonoBehaviour
{

    public AudioClip[] startSounds, loopSounds, stopSounds;
    public float startReduceDelay;
    AudioSource myAC;
    public bool autoStart;
    // Use this for initialization
    void Start()
    {
        myAC = GetComponent<AudioSource>();
        if (autoStart)
        {
            StartPlay();
        }
    }

    IEnumerator playNext(float delay, AudioClip clip)
    {
        yield return new WaitForSeconds(delay);
        myAC.clip = clip;
        myAC.Play();
    }

    public void StartPlay()
    {
        if (myAC == null)
        {
            myAC = GetComponent<AudioSource>();
        }
        myAC.clip = startSounds[Random.Range(0, startSounds.Length)];
        myAC.Play();
        myAC.loop = true;
        // The switch comes startReduceDelay seconds before the start clip ends; for example, a 3 s
        // clip with 0.5 switches at 2.5 s.
        StartCoroutine(playNext(myAC.clip.length - startReduceDelay, loopSounds[Random.Range(0, loopSounds.Length)]));
    }

    public void Stop()
    {
        myAC.Stop();
        // Cancels a pending switch to the loop clip, and clearing loop lets the stop clip play
        // once.
        StopAllCoroutines();
        myAC.loop = false;
        if (stopSounds.Length > 0)
        {
            myAC.clip = stopSounds[Random.Range(0, stopSounds.Length)];
            myAC.Play();
        }
    }
}
