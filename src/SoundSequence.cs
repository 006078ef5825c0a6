/*
 * Plays audioClips one after another on the required AudioSource. Before starting the next clip,
 * it waits either the clip's length or the matching entry in delays, and after the last clip it
 * fires OnEnd. Each step is a new coroutine started by the one before, sharing currentClip as the
 * position. OnStart fires after the first clip has started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(AudioSource))]
public class SoundSequence : MonoBehaviour
{

    public AudioClip[] audioClips;
    public bool useCustomDelays;
    public float[] delays;
    int currentClip;
    AudioSource mySource;
    public UnityEvent OnStart;
    public UnityEvent OnEnd;

    public bool singleUse = true;
    // Use this for initialization
    void Awake()
    {
        mySource = GetComponent<AudioSource>();
    }

    public void Trigger()
    {
        // After any start, currentClip stays above 0, so a single-use sequence ignores later
        // calls. Otherwise the restart stops the running chain first.
        if (singleUse && currentClip != 0)
            return;
        currentClip = 0;
        StopAllCoroutines();
        StartCoroutine(startNext());
        OnStart.Invoke();
    }

    IEnumerator startNext()
    {
        mySource.clip = audioClips[currentClip];
        currentClip++;
        mySource.Play();
        // currentClip has already been advanced, so currentClip - 1 is the clip that just started.
        yield return useCustomDelays ? new WaitForSeconds(delays[currentClip - 1]) :
                                       new WaitForSeconds(audioClips[currentClip - 1].length);
        if (currentClip < audioClips.Length)
        {
            StartCoroutine(startNext());
        }
        else
        {
            OnEnd.Invoke();
        }
    }

    /// <summary>
    /// Editor validation: resizes delays to match audioClips, keeping the existing values and
    /// padding with zeros.
    /// </summary>
    void OnValidate()
    {
        if (useCustomDelays && delays.Length != audioClips.Length)
        {
            float[] temp = new float[audioClips.Length];
            for (int i = 0; i < Mathf.Min(temp.Length, delays.Length); i++)
            {
                temp[i] = delays[i];
            }
            delays = temp;
        }
    }
}
