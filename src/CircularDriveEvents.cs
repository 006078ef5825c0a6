using System.Collections.Generic;
using UnityEngine;
using Valve.VR.InteractionSystem;

/// <summary>
/// Turns its transform about axis (local) between minAngle and maxAngle, from the pose it starts
/// in. The angle is mirrored on linearMapping (0 at minAngle, 1 at maxAngle) for the events and is
/// what gets sent to the other clients.
/// </summary>
[RequireComponent(typeof(NetworkCircularDrive))]
[RequireComponent(typeof(Interactable))]
public class CircularDriveEvents : MonoBehaviour
{
    public bool isLocked = false;
    public GameObject[] myLockObjs;
    private List<IUnlockable> myLocks;

    public LinearDriveEvents.ButtonEvents events;

    public LinearMapping linearMapping;
    public Vector3 axis = Vector3.up;
    public float minAngle = 0f;
    public float maxAngle = 90f;

    public bool maintainMomemntum = true;
    public float momemtumDampenRate = 5.0f;
    public float networkUpdateRate = 0.005f;

    private float angle;
    private Quaternion startRotation;
    private float prevSyncedMapping = 0.0f;
    private bool wasGreater;

    /// <summary>
    /// Degrees per second of the last driven frame; it carries on, dampened, once driving stops.
    /// </summary>
    private float angleChangeRate;
    private bool driven;
    private bool drivenNoVR;
    private Vector3 lastHandDirection;
    private NetworkCircularDrive networkScript;

    void Awake()
    {
        networkScript = GetComponent<NetworkCircularDrive>();
    }

    void Start()
    {
        if (linearMapping == null)
        {
            linearMapping = GetComponent<LinearMapping>();
        }
        if (linearMapping == null)
        {
            linearMapping = gameObject.AddComponent<LinearMapping>();
        }

        startRotation = transform.localRotation;
        UpdateAngle(Mathf.Lerp(minAngle, maxAngle, linearMapping.value), false);

        myLocks = new List<IUnlockable>();
        foreach (GameObject g in myLockObjs)
        {
            IUnlockable newLock = g != null ? g.GetComponentInChildren<IUnlockable>() : null;
            if (newLock != null)
            {
                myLocks.Add(newLock);
            }
            else
            {
                Debug.LogError(name + " could not find a lock on " + (g != null ? g.name : "an empty lock object"));
            }
        }
    }

    void checkUnlocked()
    {
        // As in LinearDriveEvents: unlocked once every lock is done, and never locked again.
        if (isLocked)
        {
            bool gameLocked = false;
            foreach (IUnlockable il in myLocks)
            {
                if (!il.done())
                {
                    gameLocked = true;
                    break;
                }
            }

            isLocked = gameLocked;
        }
    }

    /// <summary>
    /// The desktop path: InteractableCircularDrive turns the drive by delta degrees every frame it
    /// is used. The drive is sent as busy from the first such frame to the first frame without.
    /// </summary>
    public void NoVRUse(float delta)
    {
        checkUnlocked();
        if (!networkScript.networkBusy && !isLocked)
        {
            if (!drivenNoVR)
            {
                drivenNoVR = true;
                networkScript.sendBusy(true);
            }
            Drive(delta);
        }
    }

    //-------------------------------------------------
    // Called every Update() while a Hand is hovering over this object
    //-------------------------------------------------
    private void HandHoverUpdate(Hand hand)
    {
        checkUnlocked();

        if (!networkScript.networkBusy && !isLocked)
        {
            if (hand.GetStandardInteractionButtonDown())
            {
                hand.HoverLock(GetComponent<Interactable>());
                lastHandDirection = HandDirection(hand.transform);
                networkScript.sendBusy(true);
            }

            if (hand.GetStandardInteractionButton())
            {
                // The drive turns as far as the hand turned about the axis since the last frame.
                Vector3 dir = HandDirection(hand.transform);
                float turn = Vector3.Angle(lastHandDirection, dir);
                if (Vector3.Dot(Vector3.Cross(lastHandDirection, dir), transform.TransformDirection(axis)) < 0)
                {
                    turn = -turn;
                }
                Drive(turn);
                lastHandDirection = dir;
            }

            if (hand.GetStandardInteractionButtonUp())
            {
                hand.HoverUnlock(GetComponent<Interactable>());
                networkScript.sendBusy(false);
            }
        }
    }

    /// <summary>
    /// Applies an angle received from the network: turns and fires the events without sending.
    /// </summary>
    public void RefreshGameObject(float newAngle)
    {
        UpdateAngle(newAngle, false);
    }

    private Vector3 HandDirection(Transform hand)
    {
        return Vector3.ProjectOnPlane(hand.position - transform.position, transform.TransformDirection(axis));
    }

    private void Drive(float delta)
    {
        UpdateAngle(angle + delta, true);
        angleChangeRate = delta / Time.deltaTime;
        driven = true;
    }

    private void UpdateAngle(float newAngle, bool send)
    {
        angle = Mathf.Clamp(newAngle, minAngle, maxAngle);
        transform.localRotation = startRotation * Quaternion.AngleAxis(angle, axis);
        linearMapping.value = (angle - minAngle) / (maxAngle - minAngle);

        // The same hysteresis as LinearDriveEvents: above 0.85 fires OnGreaterThan once, and the
        // value must fall below 0.15 before OnLessThan fires. A crossing is sent at once.
        bool crossed = false;
        if (!wasGreater && linearMapping.value > 0.85f)
        {
            wasGreater = true;
            crossed = true;
            events.OnGreaterThan.Invoke();
        }
        else if (wasGreater && linearMapping.value < 0.15f)
        {
            wasGreater = false;
            crossed = true;
            events.OnLessThan.Invoke();
        }

        if (send && (crossed || Mathf.Abs(prevSyncedMapping - linearMapping.value) > networkUpdateRate))
        {
            networkScript.sendUpdate(new float[] { angle }, false);
            prevSyncedMapping = linearMapping.value;
        }
    }

    private void Update()
    {
        // Momentum runs from the first frame nobody drives the drive; another client taking over
        // cancels it.
        if (!driven && drivenNoVR)
        {
            drivenNoVR = false;
            networkScript.sendBusy(false);
        }
        if (!driven && maintainMomemntum && angleChangeRate != 0.0f)
        {
            if (networkScript.networkBusy)
            {
                angleChangeRate = 0.0f;
            }
            else
            {
                angleChangeRate = Mathf.Lerp(angleChangeRate, 0.0f, momemtumDampenRate * Time.deltaTime);
                UpdateAngle(angle + angleChangeRate * Time.deltaTime, true);
            }
        }
        driven = false;
    }
}
