/*
 * Moves an object along the line from startPosition to endPosition according to a hand's position.
 * The 0 to 1 value is kept in a LinearMapping, and OnGreaterThan and OnLessThan fire as the value
 * crosses thresholds. A Hand drives it through the private HandHoverUpdate. The public overload
 * takes a Transform, which Update then follows each frame. While held, NetworkLinearDrive is
 * marked busy and values are sent once they move far enough; after release the motion can carry on
 * with damped momentum. Locks in myLockObjs hold it still until each of them reports done.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Valve.VR.InteractionSystem;

[RequireComponent(typeof(NetworkLinearDrive))]
[RequireComponent(typeof(Interactable))]                //Without an Interactable attached, we won't be able to use the Hand methods
public class LinearDriveEvents : MonoBehaviour
{
    /// <summary>
    /// checkUnlocked only ever clears this flag and never sets it back to true.
    /// </summary>
    public bool isLocked = false;
    public GameObject[] myLockObjs;
    private List<IUnlockable> myLocks;

    public ButtonEvents events;

    public Transform startPosition;
    public Transform endPosition;
    public LinearMapping linearMapping;

    public bool repositionGameObject = true;
    public bool maintainMomemntum = true;
    public float momemtumDampenRate = 5.0f;

    /// <summary>
    /// Stores the gap between the value and the hand's projection at grab time, so the drive does
    /// not jump to the hand. For example, a value of 0.6 with the hand projected at 0.4 gives an
    /// offset of 0.2.
    /// </summary>
    private float initialMappingOffset;
    /// <summary>
    /// Holds a ring of the last five per-second rates of change, which are averaged on release into
    /// mappingChangeRate.
    /// </summary>
    private int numMappingChangeSamples = 5;
    private float[] mappingChangeSamples;
    private float prevMapping = 0.0f;
    /// <summary>
    /// Holds the last value sent by the distance rule. The threshold sends in UpdateLinearMapping
    /// leave it unchanged.
    /// </summary>
    private float prevSyncedMapping = 0.0f;
    private float mappingChangeRate;
    private int sampleCount = 0;

    /// <summary>
    /// Stays true from the moment the value rises above 0.85 until it falls below 0.15. This gap
    /// makes each event fire once per crossing.
    /// </summary>
    private bool wasGreater;

    private bool updateNoVR;
    private Transform NoVRHand;
    /// <summary>
    /// This is a distance in mapping units, not a time. With 0.005, a send happens once the value
    /// moves more than 0.005 from the last sent value.
    /// </summary>
    public float networkUpdateRate = 0.005f;
    private NetworkLinearDrive networkScript;

    //-------------------------------------------------
    void Awake()
    {
        mappingChangeSamples = new float[numMappingChangeSamples];

        if (networkScript == null)
        {
            networkScript = GetComponent<NetworkLinearDrive>();
        }
    }

    //-------------------------------------------------
    // Use this for initialization
    void Start()
    {
        // After these two steps linearMapping always refers to a component; one is added when none
        // is found.
        if (linearMapping == null)
        {
            linearMapping = GetComponent<LinearMapping>();
        }

        if (linearMapping == null)
        {
            linearMapping = this.gameObject.AddComponent<LinearMapping>();
        }

        initialMappingOffset = linearMapping.value;

        // At Start the value becomes the stored value plus this object's own projection, clamped
        // to 0 to 1. The object then moves to match, which also records a sample and may send the
        // value.
        if (repositionGameObject)
        {
            UpdateLinearMapping(transform);
        }

        myLocks = new List<IUnlockable>();
        foreach (GameObject g in myLockObjs)
        {
            if (g != null)
            {
                IUnlockable newLock = g.GetComponentInChildren<IUnlockable>();
                if (newLock != null)
                {
                    myLocks.Add(newLock);
                }
                else
                {
                    Debug.LogError("Could not find a lock on object: " + g.name);
                }
            }
            else
            {
                Debug.LogWarning(this.name + " has an empty lock object");
            }
        }
    }

    void checkUnlocked()
    {
        // The drive stays locked while any lock is not done. With an empty lock list, the first
        // check unlocks it.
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
    //-------------------------------------------------
    // Called every Update() while a Hand is hovering over this object
    //-------------------------------------------------
    private void HandHoverUpdate(Hand hand)
    {
        checkUnlocked();

        // All input is ignored while the network reports the drive busy or while it is locked.
        if (!networkScript.networkBusy && !isLocked)
        {

            if (hand.GetStandardInteractionButtonDown())
            {
                hand.HoverLock(GetComponent<Interactable>());

                // Samples and momentum are reset when a hold begins, so earlier motion does not
                // carry into the new hold.
                initialMappingOffset = linearMapping.value - CalculateLinearMapping(hand.transform);
                sampleCount = 0;
                mappingChangeRate = 0.0f;

                networkScript.sendBusy(true);
            }

            if (hand.GetStandardInteractionButtonUp())
            {
                hand.HoverUnlock(GetComponent<Interactable>());

                // On release the average of the recent rates becomes the momentum that Update
                // keeps applying.
                CalculateMappingChangeRate();

                networkScript.sendBusy(false);
            }

            if (hand.GetStandardInteractionButton())
            {
                UpdateLinearMapping(hand.transform);
            }
        }
    }

    /// <summary>
    /// This is the entry for driving without VR. With stop = false, Update starts following the
    /// hand each frame. With stop = true, following ends and momentum begins.
    /// </summary>
    public void HandHoverUpdate(Transform hand, bool stop=false)
    {
        checkUnlocked();

        if (!networkScript.networkBusy && !isLocked)
        {
            if (!stop)
            {
                initialMappingOffset = linearMapping.value - CalculateLinearMapping(hand);
                sampleCount = 0;
                mappingChangeRate = 0.0f;

                networkScript.sendBusy(true);

                updateNoVR = true;
                NoVRHand = hand;
            }
            else
            {
                CalculateMappingChangeRate();

                networkScript.sendBusy(false);

                updateNoVR = false;
                NoVRHand = null;
            }
        }
    }

    //-------------------------------------------------
    private void CalculateMappingChangeRate()
    {
        //Compute the mapping change rate
        mappingChangeRate = 0.0f;
        // Only the recorded samples are averaged, at most five. For example, three updates with
        // rates 1, 2 and 3 give a momentum of 2. With no samples the rate stays 0.
        int mappingSamplesCount = Mathf.Min(sampleCount, mappingChangeSamples.Length);
        if (mappingSamplesCount != 0)
        {
            for (int i = 0; i < mappingSamplesCount; ++i)
            {
                mappingChangeRate += mappingChangeSamples[i];
            }
            mappingChangeRate /= mappingSamplesCount;
        }
    }

    //-------------------------------------------------
    private void UpdateLinearMapping(Transform tr)
    {
        prevMapping = linearMapping.value;
        // Clamping pins the value at 0 or 1 when the hand goes past either end.
        linearMapping.value = Mathf.Clamp01(initialMappingOffset + CalculateLinearMapping(tr));

        //Store away the sample for future mapping change rate calculations
        mappingChangeSamples[sampleCount % mappingChangeSamples.Length] = (1.0f / Time.deltaTime) * (linearMapping.value - prevMapping);
        // sampleCount keeps counting past the ring length, so the modulo above overwrites the
        // oldest sample. For example, a change of 0.01 over a 0.02 s frame stores 0.5.
        sampleCount++;

        if (repositionGameObject)
        {
            transform.position = Vector3.Lerp(startPosition.position, endPosition.position, linearMapping.value);
        }

        // Crossing a threshold sends the value even when it moved less than networkUpdateRate.
        if (!wasGreater && linearMapping.value > 0.85)
        {
            events.OnGreaterThan.Invoke();
            wasGreater = true;
            SyncMapping();
        }
        else if (wasGreater && linearMapping.value < 0.15)
        {
            events.OnLessThan.Invoke();
            wasGreater = false;
            SyncMapping();
        }
        else if(Mathf.Abs(prevSyncedMapping - linearMapping.value) > networkUpdateRate)
        {
            SyncMapping();
            prevSyncedMapping = linearMapping.value;
        }
    }

    public void RefreshLinearMapping()
    {
        if (repositionGameObject)
        {
            transform.position = Vector3.Lerp(startPosition.position, endPosition.position, linearMapping.value);
        }

        if (!wasGreater && linearMapping.value > 0.85)
        {
            events.OnGreaterThan.Invoke();
            wasGreater = true;
        }
        else if (wasGreater && linearMapping.value < 0.15)
        {
            events.OnLessThan.Invoke();
            wasGreater = false;
        }
    }

    //-------------------------------------------------
    private void SyncMapping()
    {
        if(networkScript == null)
        {
            networkScript = GetComponent<NetworkLinearDrive>();
        }

        networkScript.sendUpdate(new float[] { linearMapping.value }, false);
    }

    //-------------------------------------------------
    private float CalculateLinearMapping(Transform tr)
    {
        // Projects the point onto the start-to-end line and divides by the line's length. This
        // gives 0 at the start, 1 at the end and values beyond that range past either end. For
        // example, a point 0.5 m along a 2 m track gives 0.25. Any offset off the line does not
        // count.
        Vector3 v = endPosition.position - startPosition.position;
        float mag = v.magnitude;

        v.Normalize();

        Vector3 caV = tr.position - startPosition.position;

        var dot = Vector3.Dot(caV, v);

        return dot / mag;
    }

    //-------------------------------------------------
    private void Update()
    {
        // The non-VR hand is followed every frame until HandHoverUpdate is called with stop =
        // true.
        if (updateNoVR)
        {
            UpdateLinearMapping(NoVRHand);
        }

        // Momentum decays by momemtumDampenRate each second and is cancelled when another client
        // takes over. The drift sends updates and applies its value as a received one is applied.
        if(maintainMomemntum && mappingChangeRate != 0.0f)
        {
            if (networkScript.networkBusy)
            {
                mappingChangeRate = 0.0f;
            }
            else
            {
                //Dampen the mapping change rate and apply it to the mapping
                mappingChangeRate = Mathf.Lerp(mappingChangeRate, 0.0f, momemtumDampenRate * Time.deltaTime);
                // For example, a rate of 1.0, a damping rate of 5 and a 0.02 s frame leave a rate
                // of 0.9, which moves the value by 0.018.
                linearMapping.value = Mathf.Clamp01(linearMapping.value + (mappingChangeRate * Time.deltaTime));

                if (Mathf.Abs(prevSyncedMapping - linearMapping.value) > networkUpdateRate)
                {
                    SyncMapping();
                    prevSyncedMapping = linearMapping.value;
                }

                RefreshLinearMapping();
            }
        }
    }

    /// <summary>
    /// Serializable, so the two events appear as one group in the inspector.
    /// </summary>
    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnGreaterThan;
        public UnityEvent OnLessThan;
    }
}
