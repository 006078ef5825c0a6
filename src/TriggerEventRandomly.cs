/*
 * Invokes ToTrigger after a random delay taken from times, optionally repeating. Enabling (when
 * triggerOnEnable is set) or calling Trigger restarts the timer, and disabling cancels it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TriggerEventRandomly : MonoBehaviour
{
    public Vector2 times;
    public bool loop;
    public UnityEvent ToTrigger;
    public bool triggerOnEnable = true;
    private void OnEnable()
    {
        if (triggerOnEnable)
        {
            // Stopping first leaves only one pending timer, so re-enabling never stacks delays.
            StopAllCoroutines();
            StartCoroutine(runOnce());
        }

    }
    public void Trigger()
    {
        StopAllCoroutines();
        StartCoroutine(runOnce());
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    private IEnumerator runOnce()
    {

        // times.x is the shortest and times.y the longest delay. The float Random.Range can return
        // either end.
        float random_time = Random.Range(times[0], times[1]);
        yield return new WaitForSeconds(random_time);
        ToTrigger.Invoke();
        if (loop)
        {
            // Each repeat starts a fresh coroutine on this component, so StopAllCoroutines in
            // Trigger or OnDisable still ends the loop.
            StartCoroutine(runOnce());
        }

    }
}
