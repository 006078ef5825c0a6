/*
 * Shares an on/off use state as a 2-byte short. sendData sends 1 for true and 0 for false, and
 * parse passes the decoded state to the InteractableUsable's networkUse.
 */
using UnityEngine;

public class NetworkUsable : NetworkObject
{
    int shortSize;
    InteractableUsable myInt;
    void Start()
    {
        myInt = GetComponent<InteractableUsable>();
        shortSize = sizeof(short);

        setID();
    }

    public void sendData(bool state)
    {
        // sendUpdate checks this flag too; checking it here skips building the message.
        if (suspendNetwork){return;}
        short[] shortTarget = new short[1];
        
        shortTarget[0] = 0;
        if (state)
        {
            shortTarget[0] = 1;
        }
        byte[] tempTarget = new byte[shortSize];
        System.Buffer.BlockCopy(shortTarget, 0, tempTarget, 0, shortSize);
        sendUpdate(tempTarget);
    }

    public override void parse(ulong senderid, byte[] msg)
    {
        if (msg.Length < shortSize)
        {
            return;
        }
        short[] shortTarget = new short[1];
        System.Buffer.BlockCopy(msg, 0, shortTarget, 0, shortSize);

        bool toSet = false;
        // Only exactly 1 means on; any other value means off.
        if (shortTarget[0] == 1)
        {
            toSet = true;
        }
        myInt.networkUse(toSet);
    }

}
