using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fades the sibling AudioSource from the volume it had at Start to targetVolume over duration
/// seconds, after an optional delay. The wait coroutine only raises the triggered flag, and Update
/// interpolates each frame. Once duration has passed, Update snaps to targetVolume and disables the
/// component so Update stops running. Without autoTrigger the component disables itself in Start,
/// and Trigger re-enables it.
/// </summary>
public class FadeInSound : MonoBehaviour
{

    public float duration;
    public float targetVolume;
    AudioSource myAC;
    float originalVolume;
    float currentTime;
    public bool autoTrigger;
    bool triggered;
    public float delay;

    // Use this for initialization
    void Start()
    {
        myAC = GetComponent<AudioSource>();
        originalVolume = myAC.volume;
        if (autoTrigger)
        {
            StartCoroutine(wait());
        }
        else
        {
            this.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (triggered)
        {
            currentTime += Time.deltaTime;
            if (currentTime > duration)
            {
                myAC.volume = targetVolume;
                currentTime = 0;
                triggered = false;
                this.enabled = false;
                return;
            }
            myAC.volume = Mathf.Lerp(originalVolume, targetVolume, currentTime / duration);
        }
    }

    public void Trigger()
    {
        this.enabled = true;
        StartCoroutine(wait());
    }

    IEnumerator wait()
    {
        // Skipping the yield sets the flag in the same frame, instead of after a zero-second wait.
        if (delay == 0)
        {
            triggered = true;
        }
        else
        {
            yield return new WaitForSeconds(delay);
            triggered = true;
        }
    }
}
