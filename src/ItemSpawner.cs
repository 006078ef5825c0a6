using System.Collections;
using UnityEngine;

/// <summary>
/// Using it puts a new copy of item into the user's hand; the copy gets a new dynamic net id,
/// which is sent so that the other clients make the same item.
/// </summary>
[RequireComponent(typeof(NetworkSpawner))]
public class ItemSpawner : InteractableGeneric
{
    public GameObject item;

    private NetworkSpawner networkScript;

    public override void Reset()
    {
        isUsable = true;
        isGrabbable = false;
    }

    protected override void Awake()
    {
        networkScript = GetComponent<NetworkSpawner>();
    }

    public override void StartUsing(GameObject touchingObject)
    {
        IPlayer player = touchingObject.GetComponentInParent<IPlayer>();
        if (player == null || player.isHoldingItem())
        {
            return;
        }
        int id = NetworkManager.instance ? NetworkManager.instance.latestConnectedObject : 0;
        InteractableGeneric spawned = Spawn(id).GetComponent<InteractableGeneric>();
        GameObject hand = player.forceStartGrabbing(spawned);
        if (hand != null)
        {
            StartCoroutine(grabWhenStarted(spawned, hand));
        }
        networkScript.sendUpdate(new int[] { id });
    }

    /// <summary>
    /// Makes the item spawned on another client, with the id it was given there.
    /// </summary>
    public void networkSpawn(int id)
    {
        Spawn(id);
    }

    private GameObject Spawn(int id)
    {
        GameObject spawned = Instantiate(item, transform.position, transform.rotation);
        // Set before the item's Start, where its NetworkObjects connect under netID.
        foreach (NetworkObject netObj in spawned.GetComponentsInChildren<NetworkObject>(true))
        {
            netObj.netID = id;
        }
        return spawned;
    }

    /// <summary>
    /// StartGrabbing needs the item's own Start to have run, so it waits one frame.
    /// </summary>
    private IEnumerator grabWhenStarted(InteractableGeneric spawned, GameObject hand)
    {
        yield return null;
        spawned.StartGrabbing(hand);
    }
}
