/*
 * Sends a key lock's rule values to all players; on receipt the first two ints go to the lock's
 * networkUnlock.
 */
using UnityEngine;

public class NetworkLockKey : NetworkObject
{
    LockKey myLock;

    // Start is called before the first frame update
    void Start()
    {
        myLock = GetComponent<LockKey>();
        setID();
    }
    public void onUse(int[] ruleIndex)
    {
        if(NetworkManager.instance != null)
        {
            NetworkManager.instance.sendToAll(netID, ruleIndex);
        }
        
    }
    public override void parse(ulong senderid, byte[] msg)
    {
        int[] myData = new int[msg.Length / 4];
        // Messages under 8 bytes are ignored, and any ints after the second are unused.
        if (myData.Length < 2)
        {
            return;
        }
        System.Buffer.BlockCopy(msg, 0, myData, 0, myData.Length * 4);
        myLock.networkUnlock(myData[0], myData[1]);
    }
}
