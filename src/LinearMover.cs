using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// After Trigger, moves this object in a straight line at constant speed toward DesiredPosition for
/// duration seconds, then fires OnDone. Trigger starts the move once per component, because
/// triggered is never cleared.
/// </summary>
public class LinearMover : MonoBehaviour
{
    public float duration = 1;
    public Vector3 DesiredPosition;
    public bool useTransform;
    public Transform target;
    bool triggered;
    float speed;
    public UnityEvent OnDone;
    // Use this for initialization
    void Start()
    {
        // DesiredPosition is entered as an offset from the start position; with useTransform, the
        // target's position replaces it.
        DesiredPosition += transform.position;
        if (useTransform)
        {
            DesiredPosition = target.position;
        }
        // Speed is set so the distance takes duration seconds; for example, 6 units over 2 s gives
        // 3 units per second. Move then counts duration down as its timer, which uses it up.
        speed = Vector3.Distance(DesiredPosition, transform.position) / duration;
    }

    IEnumerator Move()
    {
        bool working = true;
        while (working)
        {
            yield return null;
            transform.position = Vector3.MoveTowards(transform.position, DesiredPosition, speed * Time.deltaTime);
            duration -= Time.deltaTime;
            if (duration < 0)
            {
                working = false;
            }
        }
        OnDone.Invoke();
    }

    public void Trigger()
    {
        if (!triggered)
        {
            triggered = true;
            StartCoroutine(Move());
        }
    }
}
