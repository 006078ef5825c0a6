/*
 * Turns one VR controller's button events into touch, grab and use actions on InteractableGeneric
 * objects, and routes the face buttons and touchpad to an options menu, a hint panel, turning and
 * movement. Trigger colliders choose one touched object. TriggerPressed then passes it to
 * StartUsing or StartGrabbing with attachPoint, and TriggerReleased and GripReleased undo those
 * actions. The fields inGrab, inUse, touchingObj, grabbingObj and usingObj form a small state
 * machine: touching is tracked only while neither flag is set, and primeRelease decides whether a
 * trigger release drops the held object. While CaptureInputMenuItem is active, trigger and
 * touchpad input drive the OptionsMenu.
 */
using UnityEngine;
using Valve.VR;
using Valve.VR.InteractionSystem;
using UnityEngine.Events;

public class InteractUse : MonoBehaviour, IInputReceiver, IPlayer
{
    public Transform attachPoint;

    /// <summary>
    /// Either flag freezes touch tracking in the trigger callbacks. Both are true when a grabbed
    /// object is also being used through the grip.
    /// </summary>
    private bool inGrab = false;
    private bool inUse = false;

    /// <summary>
    /// At most one object is touched at a time, because each new touch first calls StopTouching on
    /// the previous one.
    /// </summary>
    private InteractableGeneric touchingObj = null;
    private InteractableGeneric grabbingObj = null;
    private InteractableGeneric usingObj = null;

    private Collider touchingCol; //used to optimize exit trigger

    private Hand myHand = null;
    private SteamVR_Controller.Device myDevice = null;

    public Collider[] myColliders;

    /// <summary>
    /// When true, the next trigger release drops grabbingObj. A grab, reprimeRelease, ForceRelease
    /// and a trigger press while already holding all set it. forceStartGrabbing clears it, so after
    /// a network-driven grab the next trigger release does not drop the object; the press after
    /// that sets it again.
    /// </summary>
    private bool primeRelease;

    public Animator handAnimator;

    public bool isLeft;

    public UnityEvent OnTriggerPressed;

    public GameObject CaptureInputMenuItem;
    private OptionsMenu omc;

    public SteamVR_Controller.Device getDevice { get { return myHand.controller; } }

    private ulong memberID; //multiplayer stuff

    public GameObject flashlight;
    private Player pl;
    private dpadTurner dpadTurn;
    private dpadMovement dpadMove;
    /// <summary>
    /// teleportOnGrip swaps the grip and touchpad roles. When it is set, a grip press sets
    /// allowTeleport and a touchpad press toggles the flashlight. Otherwise the grip uses the held
    /// object or toggles the flashlight, and a touchpad press clears allowTeleport.
    /// </summary>
    public bool teleportOnGrip = false;
    public bool allowTeleport = true;

    public void hideAvatar() { }
    public void showAvatar() { }
    public bool isHoldingItem()
    {
        return grabbingObj != null;
    }

    void Start()
    {
        Debug.Log("Interact use started, isLeft: " + isLeft);
        // Hand, OptionsMenu, the dpad components and Player are all looked up among the parents.
        // CaptureInputMenuItem has to be assigned in the inspector before Start runs.
        myHand = GetComponentInParent<Hand>();
        omc = CaptureInputMenuItem.GetComponentInParent<OptionsMenu>();

        if (myColliders.Length < 1)
        {
            Debug.LogWarning("No colliders set on InteractUse on: " + name + ". Collider flashing won't be possible");
        }

        if (attachPoint == null)
        {
            attachPoint = this.transform;
        }

        // Only the right hand finds a dpadTurner and only the left hand finds a dpadMovement; the
        // other field stays null.
        if (!isLeft)
        {
            dpadTurn = GetComponentInParent<dpadTurner>();
        }
        else
        {
            dpadMove = GetComponentInParent<dpadMovement>();
        }

        pl = GetComponentInParent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    //Can be called by animation event to fix weird glitch where grasping collider is disabled for some reason
    private void flashColliders()
    {
        // Each collider is switched off and straight back on. TriggerReleased and GripReleased
        // call this after every release, once the hand is free to touch again.
        foreach (Collider c in myColliders)
        {
            c.enabled = false;
            c.enabled = true;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Point colliders only switch the hand animation to pointing and never become touch
        // targets.
        if (other.CompareTag("pointCollider"))
        {
            if (handAnimator != null)
            {
                if (isLeft)
                {
                    handAnimator.SetBool("L_Point", true);
                }
                else
                {
                    handAnimator.SetBool("R_Point", true);
                }
            }
            return;
        }

        if (!inUse && !inGrab)
        {
            // The interactable can sit on a parent of the collider that was hit, so several
            // colliders can lead to the same object.
            InteractableGeneric touchedObject = other.gameObject.GetComponentInParent<InteractableGeneric>();

            if (touchedObject != null)
            {
                // Clearing the old touch first keeps a single highlight. Touching the same object
                // again runs StopTouching and then StartTouching on it.
                StopTouching();
                touchedObject.StartTouching();
                touchingObj = touchedObject;
                touchingCol = other;
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("pointCollider"))
        {
            if (handAnimator != null)
            {
                if (isLeft)
                {
                    handAnimator.SetBool("L_Point", true);
                }
                else
                {
                    handAnimator.SetBool("R_Point", true);
                }
            }
            return;
        }

        // This repeats the enter logic on every physics step while the colliders overlap. An
        // object already under the hand is therefore picked up again as soon as a grab or use
        // ends, without a new enter. When several colliders overlap, the last one processed wins.
        if (!inUse && !inGrab)
        {
            InteractableGeneric touchedObject = other.gameObject.GetComponentInParent<InteractableGeneric>();

            if (touchedObject != null)
            {
                StopTouching();
                touchedObject.StartTouching();
                touchingObj = touchedObject;
                touchingCol = other;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("pointCollider"))
        {
            if (handAnimator != null)
            {
                if (isLeft)
                {
                    handAnimator.SetBool("L_Point", false);
                }
                else
                {
                    handAnimator.SetBool("R_Point", false);
                }
            }
            return;
        }

        if (!inUse && !inGrab)
        {
            // Only leaving the collider that set the current touch clears it. Leaving any other
            // collider, even one on the same object, changes nothing.
            if (other == touchingCol)
            {
                StopTouching();
            }
        }
    }

    public void TriggerPressed()
    {
        // While the capture-input menu is open, the trigger only confirms in the menu, and
        // OnTriggerPressed is not raised.
        if (CaptureInputMenuItem.activeSelf)
        {
            omc.Use();
            return;
        }

        OnTriggerPressed.Invoke();

        // A touched object that is not grabbable is used directly if it is usable. One that is
        // neither grabbable nor usable is ignored.
        if (touchingObj != null && !touchingObj.isGrabbable)
        {
            if (touchingObj.isUsable)
            {
                usingObj = touchingObj;
                StopTouching();
                usingObj.StartUsing(attachPoint.gameObject);
                inUse = true;
            }
        }
        else if(!inGrab)
        {
            // An object flagged networkGrabbed cannot be grabbed here.
            if (touchingObj != null && touchingObj.isGrabbable && !touchingObj.networkGrabbed)
            {
                if (handAnimator != null)
                {
                    if (isLeft)
                    {
                        handAnimator.SetBool("L_Grab", true);
                    }
                    else
                    {
                        handAnimator.SetBool("R_Grab", true);
                    }
                }
                grabbingObj = touchingObj;
                StopTouching();
                grabbingObj.StartGrabbing(attachPoint.gameObject);
                inGrab = true;

                // Priming straight away lets the release of this same press drop the object, so
                // carrying an object means holding the trigger.
                reprimeRelease();
            }
        }
        else
        {
            // A press while already holding only re-arms the release.
            primeRelease = true;
        }
    }

    public void TriggerReleased()
    {
        if (handAnimator != null)
        {
            if (isLeft)
            {
                handAnimator.SetBool("L_Grab", false);
            }
            else
            {
                handAnimator.SetBool("R_Grab", false);
            }
        }

        // Releases are resolved in this order. An inUse flag with no object is simply cleared. A
        // used object that is not grabbable is stopped. Otherwise a primed release drops the held
        // object.
        if (inUse && usingObj == null)
        {
            inUse = false;
        }
        else if (inUse && !usingObj.isGrabbable)
        {
            inUse = false;
            myDevice = myHand.controller;
            usingObj.StopUsing();
            usingObj = null;
            flashColliders();
        }
        else if(primeRelease)
        {
            if (grabbingObj != null)
            {
                GripReleased(); // a grip use of the dropped object ends with it
                myDevice = myHand.controller;
                // The controller's linear and angular velocity at release are handed to the
                // object, so it can be thrown.
                grabbingObj.StopGrabbing(myDevice.velocity, myDevice.angularVelocity);
                grabbingObj = null;
                inGrab = false;
            }
            flashColliders();
        }
    }

    public void GripPressed()
    {
        if (!teleportOnGrip)
        {
            // A grip press on a held usable object starts using it while it stays grabbed, which
            // sets both inGrab and inUse. If nothing usable is held, the grip toggles the
            // flashlight.
            if (grabbingObj != null && grabbingObj.isUsable)
            {
                usingObj = grabbingObj;
                grabbingObj.StartUsing(attachPoint.gameObject);
                inUse = true;
            }
            else if (flashlight != null)
            {
                flashlight.SetActive(!flashlight.activeSelf);
            }
        }
        else
        {
            if (dpadTurn != null && dpadTurn.enabled)
            {
                allowTeleport = true;
            }
            else if (dpadMove != null && dpadMove.enabled)
            {
                allowTeleport = true;
            }
        }
    }

    public void GripReleased()
    {
        // This only ends a use that started on a grabbed object. A trigger use of a non-grabbable
        // object has no grabbingObj, so TriggerReleased handles it.
        if (!teleportOnGrip && grabbingObj != null && grabbingObj.isUsable && inUse)
        {
            inUse = false;
            if (usingObj != null)
            {
                myDevice = myHand.controller;
                usingObj.StopUsing();
                usingObj = null;
            }
            flashColliders();
        }
    }

    /// <summary>
    /// This function is used to re-prime the effects of button release. 
    /// For example, a player grabs, then you force them to let go, and then they continue to hold to button - we don't want them to grab again.
    /// This overcomes by resetting their state to "Grabbing" ready to let go.
    /// </summary>
    public void reprimeRelease()
    {
        primeRelease = true;
    }

    /// <summary>
    /// Called exclusively by network event to grab an object who's grabbed state is set elsewhere
    /// </summary>
    public GameObject forceStartGrabbing(InteractableGeneric ig)
    {
        // Returns the attach point only when the hand is free and ig is not flagged
        // networkGrabbed, and null otherwise. It sets the grab state and moves the object to the
        // attach point, but it does not call StartGrabbing.
        if (!inGrab)
        {
            if (touchingObj != null) { StopTouching(); }
            if (!ig.networkGrabbed)
            {
                GripReleased();
                inGrab = true;
                grabbingObj = ig;

                primeRelease = false;
                ig.transform.position = attachPoint.position;
                return attachPoint.gameObject;
            }
        }

        return null;
    }

    private void StopTouching()
    {
        if (touchingObj != null)
        {
            touchingObj.StopTouching();
        }
        touchingObj = null;
        touchingCol = null;
    }

    public void ForceRelease()
    {
        // All grab and use state is cleared without calling StopGrabbing, so the object's physics
        // and parenting are left to the caller, as in InteractableObject.ResetItem.
        primeRelease = true;
        // GripReleased has to run before grabbingObj is cleared, because it only acts while
        // grabbingObj is set.
        GripReleased(); //stop using if we are using

        inUse = false;
        inGrab = false;
        grabbingObj = null;
        usingObj = null;
    }

    //this is how we open "Capture input" menu
    //This also fixes a weird bug where B button was passing B press through to activate use button in room scene
    //Do not remove this method unless thoroughly tested in all conditions - will cause weird stuff to happen in scenes
    public void ButtonAPressed()
    {
        // SetActive(!activeSelf) runs only while the menu is closed, so it always opens it. While
        // the menu is open, A calls Unuse instead.
        if (CaptureInputMenuItem.activeSelf)
        {
            if (omc)
            {
                omc.Unuse();
            }
        }
        else
        {
            CaptureInputMenuItem.SetActive(!CaptureInputMenuItem.activeSelf);
        }
    }
    public void ButtonAReleased()
    {

    }

    public void ButtonBPressed()
    {
        if (CaptureInputMenuItem.activeSelf)
        {
            if (omc)
            {
                omc.Unuse();
            }
        }
        else
        {
            CaptureInputMenuItem.SetActive(!CaptureInputMenuItem.activeSelf);
        }

        // The right hand's B also toggles the hint object under the Player. Passing true lets it
        // be found while inactive.
        if (!isLeft)
        {
            hintGetter hg = pl.gameObject.GetComponentInChildren<hintGetter>(true);
            if (hg != null)
            {
                hg.gameObject.SetActive(!hg.gameObject.activeSelf);
            }
        }
    }
    public void ButtonBReleased()
    {

    }

    public void TouchpadPressed(Vector2 axis)
    {
        if (CaptureInputMenuItem.activeSelf)
        {
            // The dominant axis picks the direction. For example, (0.3, -0.8) gives Down, and a
            // tie such as (0.5, 0.5) counts as vertical. Only the left hand moves through the
            // menu.
            if (Mathf.Abs(axis.x) > Mathf.Abs(axis.y))
            {
                if (axis.x > 0)
                {
                    if (isLeft)
                    {
                        omc.Right();
                    }
                }
                else
                {
                    if (isLeft)
                    {
                        omc.Left();
                    }
                }
            }
            else
            {
                if (axis.y > 0)
                {
                    if (isLeft)
                    {
                        omc.Up();
                    }
                }
                else
                {
                    if (isLeft)
                    {
                        omc.Down();
                    }
                }
            }
        }

        // Right-hand turning uses a 0.4 dead zone on x and runs whether or not the menu is open.
        // For example, x = 0.5 turns right and x = 0.3 does nothing.
        if (!isLeft)
        {
            if (axis.x > 0.4f)
            {
                dpadTurn.TurnRight();
            }
            else if (axis.x < -0.4f)
            {
                dpadTurn.TurnLeft();
            }
        }

        if (teleportOnGrip)
        {
            if (flashlight != null)
            {
                flashlight.SetActive(!flashlight.activeSelf);
            }
        }
        else
        {
            if (dpadTurn != null && dpadTurn.enabled)
            {
                allowTeleport = false;
            }
            else if (dpadMove != null && dpadMove.enabled)
            {
                allowTeleport = false;
            }
        }
    }
    public void TouchpadReleased(Vector2 axis)
    {

    }

    private bool busy()
    {
        return inUse || inGrab;
    }

    public void toggleFlashlight()
    {
    }

    public bool isLocal()
    {
        return true;
    }

    public ulong getMemberID()
    {
        return memberID;
    }

    public void setMemberID(ulong toSet)
    {
        memberID = toSet;
    }

    /// <summary>
    /// Touches drive left-hand movement only while the menu is closed. Untouched is forwarded in
    /// every case, so a touch that began before the menu opened still ends.
    /// </summary>
    public void TouchpadTouched(Vector2 axis)
    {
        if (!CaptureInputMenuItem.activeSelf)
        {
            if (isLeft)
            {
                dpadMove.Touched();
            }
        }
    }

    public void TouchpadUntouched(Vector2 axis)
    {
        if (isLeft)
        {
            dpadMove.Untouched();
        }
    }
}
