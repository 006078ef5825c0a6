/*
 * Each time the object is enabled, waits one second and then turns off every Renderer on it and
 * its children, hiding them while the objects stay active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class disableRenderers : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(waitTimeDeactivate(1f));
    }

    IEnumerator waitTimeDeactivate(float time)
    {
        yield return new WaitForSeconds(time);
        Renderer[] allRenderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in allRenderers)
        {
            r.enabled = false;
        }
    }

}
