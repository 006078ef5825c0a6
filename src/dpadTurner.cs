/*
 * Rotates this object in 90-degree steps around the position of its child headFinder for d-pad
 * turning. While enabled, it turns off teleporting on the first non-left InteractUse among its
 * children, and disabling turns teleporting back on. TestOption enables the component after a
 * short delay when the dpadmove preference is 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class dpadTurner : MonoBehaviour
{
    headFinder myHead;
    Transform headTrans;

    InteractUse myInteract;

    float unfadeTime = 0.5f;
    // Start is called before the first frame update
    void Start()
    {
        myHead = GetComponentInChildren<headFinder>();
        headTrans = myHead.transform;
    }

    public void TestOption()
    {
        StartCoroutine(delayedTest());
    }

    IEnumerator delayedTest()
    {
        yield return null; //wait to let Singleton NetwrokManager function to run first

        yield return new WaitForSeconds(1f); //necesary as this system sometimes breaks
        int value = PlayerPrefs.GetInt("dpadmove", 0);
        if (value == 1)
        {
            this.enabled = true;
        }
    }

    private void OnEnable()
    {
        // The InteractUse is searched for once and cached, so later enables reuse it.
        if(myInteract == null)
        {
            InteractUse[] interacts = GetComponentsInChildren<InteractUse>();
            foreach(InteractUse i in interacts)
            {
                if (!i.isLeft)
                {
                    myInteract = i;
                    break;
                }
            }
        }
        myInteract.allowTeleport = false;
    }

    private void OnDisable()
    {
        myInteract.allowTeleport = true;
    }

    public void TurnLeft()
    {
        if (this.enabled)
        {
            FadeUnfade();
            // Rotating around the head's position rather than this object's origin keeps the head
            // in place while only its facing turns.
            transform.RotateAround(headTrans.position, Vector3.up, -90f);
        }
    }
    public void TurnRight()
    {
        if (this.enabled)
        {
            FadeUnfade();
            transform.RotateAround(headTrans.position, Vector3.up, 90f);
        }
    }

    private void FadeUnfade()
    {
    }
}
