using UnityEngine;

/// <summary>
/// Base for synced objects. netID is both the message header and the registry index.
/// </summary>
public class NetworkObject : MonoBehaviour
{
    [SerializeField]
    public int netID;
    //we try to prevent recieves from doing logic here as we might not have the object until later in networking
    //lobby might use this to lock this object and prevent remote stuff

    public bool networkBusy = false;

    public bool selfDisable = false;
    public bool suspendNetwork = false;


    // Start is called before the first frame update
    void Start()
    {
        
        //ideally this is the networkID index in the prefab list (we also will use this to make sure the prefab list is aligned). 
        //In the scene we should have a pluginstance that adds itself to the network at the same index value
        setID();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void setID()
    {
        // A suspended object neither registers nor sends.
        if (suspendNetwork)
        {
            return;
        }
        // A netID of 0 or below is never registered, so it never receives, though sends still use
        // it as their header.
        if (NetworkManager.instance != null && netID > 0)
        {
            NetworkManager.instance.connectObject(this, netID);
        }
        // Deactivation happens after registration, so the object stays reachable by index while
        // inactive.
        if (selfDisable)
        {
            gameObject.SetActive(false);
        }
    }

    public void sendUpdate(byte[] msg, bool unreliable = false)
    {
        if (suspendNetwork)
        {
            return;
        }
        if (NetworkManager.instance != null)
        {
            NetworkManager.instance.sendToAll(netID, msg, unreliable);
        }
    }
    public void sendUpdate(float[] msg, bool unreliable = false)
    {
        if (suspendNetwork)
        {
            return;
        }
        if (NetworkManager.instance != null)
        {
            NetworkManager.instance.sendToAll(netID, msg, unreliable);
        }
    }

    public void sendUpdate(int[] msg, bool unreliable = false)
    {
        if (suspendNetwork)
        {
            return;
        }
        if (NetworkManager.instance != null)
        {
            NetworkManager.instance.sendToAll(netID, msg, unreliable);
        }
    }

    //overwritten by prefabs, function for reconstructing messages in the form of bytes into their respective co-routine or otherwise logical consequences
    public virtual void parse(ulong senderid, byte[] msg){}
}
