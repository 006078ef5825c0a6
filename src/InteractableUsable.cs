/*
 * Acts as a toggle switch. Each local use flips state, fires OnTrueState or OnFalsState and then
 * OnUse, and sends the new state through NetworkUsable. networkUse applies a received state with
 * the same events. StopUsing does nothing, so each use is a single press.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(NetworkUsable))]
public class InteractableUsable : InteractableGeneric
{
    private GameObject currentGrabObj;

    [HideInInspector]
    private NetworkUsable networkScript;

    [Tooltip("Events that will run every time.")]
    public UnityEvent OnUse;
    [Tooltip("Events that will run every other use.")]
    public UnityEvent OnTrueState;
    [Tooltip("Events that will run every other use.")]
    public UnityEvent OnFalsState;
    [Tooltip("If the network sends a state that we are already in, should we trigger reverse events and then normal ones or just stay as is? True will cause OnUse to trigger twice in such a case. Only press this if you know what you are doing")]
    public bool TriggerOnNetworkDesync;

    [Tooltip("Starting state of this switch.")]
    public bool state;

    /// <summary>
    /// Resetting the component in the editor marks new switches as usable.
    /// </summary>
    public override void Reset()
    {
        isUsable = true;
    }

    protected override void Awake()
    {
        networkScript = GetComponent<NetworkUsable>();
    }

    protected override void Start() { }

    protected override void Update() { }

    public override void StartUsing(GameObject touchingObject)
    {
        // state flips before the events fire. A switch that starts false therefore fires
        // OnTrueState and then OnUse on its first use.
        state = !state;

        if (state)
        {
            OnTrueState.Invoke();
        }
        else
        {
            OnFalsState.Invoke();
        }
        OnUse.Invoke();
        networkScript.sendData(state);
    }

    public void networkUse(bool newState)
    {
        // The incoming state matches the local one. If TriggerOnNetworkDesync is set, the reverse
        // state is applied first and then the incoming one, so OnUse fires twice.
        if (newState == state && TriggerOnNetworkDesync)
        {
            networkUse(!newState);
        }
        // If the incoming state matches and TriggerOnNetworkDesync is off, nothing changes, but
        // OnUse still fires.
        if (newState != state)
        {
            state = newState;
            if (state)
            {
                OnTrueState.Invoke();
            }
            else
            {
                OnFalsState.Invoke();
            }
        }
        OnUse.Invoke();
    }
    
    public override void StopUsing()
    {
    }

    public override void ForceStopTouching()
    {
        StopTouching();
    }
}
