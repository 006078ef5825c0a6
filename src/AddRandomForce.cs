/*
 * Gives the rigidbody one random push, a random time after Start, but only if it is nearly at rest
 * by then. The coroutine runs once and is stopped if the component is disabled first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AddRandomForce : MonoBehaviour
{
    Rigidbody rb;
    public float minTime = 1.0f;
    public float maxTime = 2.0f;
    public float strength = 5.0f;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        StartCoroutine(addForce());
    }

    IEnumerator addForce()
    {
        // With float arguments Random.Range can return either end, so the wait lies between
        // minTime and maxTime inclusive.
        yield return new WaitForSeconds(Random.Range(minTime, maxTime));

        // A squared speed of 0.1 means a speed below about 0.32 units per second.
        if (rb.velocity.sqrMagnitude < 0.1f)
        {
            // Each component lies in [0,1], so the push always points into the positive octant.
            // Scaling by mass makes the resulting acceleration independent of the body's mass.
            rb.AddForce(new Vector3(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f)) * rb.mass * strength);

        }
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
