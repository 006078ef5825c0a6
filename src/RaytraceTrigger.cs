/*
 * Every runEveryFrames+1 frames, casts a 4-unit ray from the main camera and triggers the
 * LookTriggerEvents on whatever it hits. Targets with no delay fire at once. Targets with a delay
 * fire only if a second raycast after the delay still hits the same component. The waitingfordelay
 * flag and the pending list keep a target to one wait at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaytraceTrigger : MonoBehaviour
{

    public int runEveryFrames = 10;
    int framecount;

    public LayerMask UseMask;

    private void OnDisable()
    {
        StopAllCoroutines();
        // The stopped waits never reach their end, so their targets are freed here.
        foreach (LookTriggerEvents ev in pending) { ev.waitingfordelay = false; }
        pending.Clear();
    }
    List<LookTriggerEvents> pending = new List<LookTriggerEvents>();
    Transform mainCam;
    void Start()
    {
        mainCam = Camera.main.transform;
    }

    // Update is called once per frame
    void Update()
    {
        framecount++;
        // The test is greater-than, so with runEveryFrames at 10 the ray is cast on every 11th
        // frame.
        if (framecount > runEveryFrames)
        {
            framecount = 0;
            Debug.DrawRay(mainCam.position, mainCam.forward * 4, Color.green, 0.1f);
            RaycastHit hit;
            if (Physics.Raycast(mainCam.position, mainCam.forward, out hit, 4.0f, UseMask))
            {
                LookTriggerEvents myEvents = hit.collider.gameObject.GetComponent<LookTriggerEvents>();
                if (myEvents != null)
                {
                    if (myEvents.delay > 0)
                    {
                        if (!myEvents.waitingfordelay)
                        {
                            myEvents.waitingfordelay = true;
                            pending.Add(myEvents);
                            StartCoroutine(delayedTrigger(myEvents.delay, myEvents));
                        }
                    }
                    else
                    {
                        myEvents.Trigger();
                    }
                }
            }
        }
    }

    IEnumerator delayedTrigger(float delay, LookTriggerEvents ev)
    {
        yield return new WaitForSeconds(delay);
        RaycastHit hit;
        // The hit must be the very LookTriggerEvents that started this wait, not just any trigger
        // under the camera.
        if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 4.0f, UseMask))
        {
            LookTriggerEvents trigger = hit.collider.gameObject.GetComponent<LookTriggerEvents>();
            if(trigger == ev)
            {
                ev.Trigger();
            }
        }
        // The flag is cleared whether or not the target fired, so a later look can start a new
        // wait.
        ev.waitingfordelay = false;
        pending.Remove(ev);
    }
}
