/*
 * Makes a physics object follow a hand while it is held and return to rigidbody physics when
 * released, and mirrors grab, release and reset to other clients through NetworkGrabbable.
 * StartGrabbing makes the rigidbody kinematic and parents the object under the grabbing attach
 * point. StopGrabbing restores gravity, unparents the object and applies the hand's throw
 * velocity. Touch highlighting adds outline components to every child renderer the first time it
 * is needed. Entering a resetSpace trigger, or a call to forceReset, returns the object to its
 * starting pose after first releasing the hand through ForceRelease.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(NetworkGrabbable))]
public class InteractableObject : InteractableGeneric
{
    private Rigidbody rb;

    private Vector3 originalPosition;
    private Quaternion originalRotation;
    public bool resetUnderTransform = false;
    public Transform resetHere;
    public bool freezeRigidbody = false;

    /// <summary>
    /// forceReset sets this flag. The next StopGrabbing then only clears it and skips the physics
    /// restore and the release message. StartGrabbing also clears it.
    /// </summary>
    private bool releaseWasNetworkReset;

    /// <summary>
    /// Holds the attach point that currently holds this object, or null. It is used to find the
    /// holding InteractUse and the hand side.
    /// </summary>
    private GameObject currentGrabObj = null;

    [HideInInspector]
    public bool isDirty = false;

    private NetworkGrabbable networkScript;

    public UnityEvent OnPickup;

    /// <summary>
    /// Reset runs when the component is added or reset in the editor, so new objects default to
    /// grabbable.
    /// </summary>
    public override void Reset()
    {
        isGrabbable = true;
    }

    protected override void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // ResetItem returns the object to the pose it had at Awake.
        originalPosition = transform.position;
        originalRotation = transform.rotation;

        networkScript = GetComponent<NetworkGrabbable>();
    }

    protected override void Start() { }

    protected override void Update() { }

    public override void StartTouching()
    {
        // Outlines are created once, one for each child renderer, and reused after that.
        // StopTouching does the same, so either method may be called first.
        if (myOutline == null)
        {
            Renderer[] rends = GetComponentsInChildren<Renderer>();
            myOutline = new cakeslice.Outline[rends.Length];
            for (int i = 0; i < rends.Length; i++)
            {
                myOutline[i] = rends[i].gameObject.AddComponent<cakeslice.Outline>();
            }
        }

        // No highlight is shown while another client holds the object.
        if (!networkGrabbed)
        {
            foreach (cakeslice.Outline o in myOutline)
            {
                o.toggleHighlight(true);
            }
        }
    }

    public override void StopTouching()
    {
        if (myOutline == null)
        {
            Renderer[] rends = GetComponentsInChildren<Renderer>();
            myOutline = new cakeslice.Outline[rends.Length];
            for (int i = 0; i < rends.Length; i++)
            {
                myOutline[i] = rends[i].gameObject.AddComponent<cakeslice.Outline>();
            }
        }
        foreach (cakeslice.Outline o in myOutline)
        {
            o.toggleHighlight(false);
        }
    }

    public override void StartGrabbing(GameObject touchingObject)
    {
        if (!networkGrabbed)
        {
            // A grab while the object is already held first force-releases the previous holder.
            if (currentGrabObj != null) { ForceRelease(); }
            currentGrabObj = touchingObject;

            rb.useGravity = false;
            rb.isKinematic = true;
            if (touchingObject != null)
            {
                transform.parent = touchingObject.transform;

                releaseWasNetworkReset = false;
                // The hand side comes from a handFinder above the attach point. The branch with no
                // holder sends false.
                networkScript.sendGrab(touchingObject, touchingObject.GetComponentInParent<handFinder>().isLeft);
            }
            else
            {
                transform.parent = null;

                releaseWasNetworkReset = false;
                networkScript.sendGrab(touchingObject, false);
            }
            OnPickup.Invoke();
        }
    }

    public override void StopGrabbing(Vector3 velocity = new Vector3(), Vector3 angularVelocity = new Vector3())
    {
        if (releaseWasNetworkReset)
        {
            releaseWasNetworkReset = false;
        }
        else if (!networkGrabbed)
        {
            rb.useGravity = true;
            rb.isKinematic = false;
            transform.parent = null;

            rb.velocity = velocity;
            rb.angularVelocity = angularVelocity;
            
            // currentGrabObj is read before being cleared; with no holder, as in StartGrabbing, the
            // release is sent as not left.
            networkScript.sendRelease(currentGrabObj, currentGrabObj != null && currentGrabObj.GetComponentInParent<handFinder>().isLeft);
            currentGrabObj = null;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The reset happens locally first; sendTransform then sends the new pose, and it is
        // skipped when no NetworkGrabbable exists.
        if (other.CompareTag("resetSpace"))
        {
            ResetItem();
            if (networkScript) { networkScript.sendTransform(); }
        }
    }

    private void ResetItem()
    {
        // Releasing first clears the holding hand's state before the object is moved away.
        ForceRelease();

        transform.position = originalPosition;
        transform.rotation = originalRotation;
        transform.parent = null;
        // resetHere replaces the original pose and becomes the parent, so it must be set whenever
        // resetUnderTransform is.
        if (resetUnderTransform)
        {
            transform.position = resetHere.position;
            transform.rotation = resetHere.rotation;
            transform.parent = resetHere;
        }
        // Only freezeRigidbody changes the physics mode here. Velocities are zeroed on every
        // reset.
        if (freezeRigidbody)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
    }

    public override void ForceRelease()
    {
        if (currentGrabObj != null)
        {
            InteractUse interactScript = currentGrabObj.GetComponentInParent<InteractUse>();
            if (interactScript != null)
            {
                interactScript.ForceRelease();
            }
        }

        StopUsing();
    }

    public override void ForceStopTouching()
    {
        StopTouching();
    }

    public override void forceReset(bool networked = false)
    {
        ResetItem();
        releaseWasNetworkReset = true;
        // Passing networked = true skips the resetItem message. isDirty is cleared after every
        // forced reset.
        if (networkScript && !networked) { networkScript.resetItem(); }
        isDirty = false;
    }
}
