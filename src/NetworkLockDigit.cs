/*
 * Sends a combination lock's digits to all players as an int array; on receipt it writes each
 * digit into the lock in order and asks the lock to try unlocking.
 */
using UnityEngine;

public class NetworkLockDigit : NetworkObject
{
    IUnlockable myLock;
    // Start is called before the first frame update
    void Start()
    {
        myLock = GetComponent<IUnlockable>();
        setID();
    }
	public void onUse(int[] combination)
    {
        if (NetworkManager.instance != null)
        {
            NetworkManager.instance.sendToAll(netID, combination);
        }
        
    }
    public override void parse(ulong senderid, byte[] msg)
    {
        // Four bytes make one digit, so trailing bytes past a multiple of 4 are dropped; an empty
        // message still calls tryUnlock.
        int[] myData = new int[msg.Length / 4];
        System.Buffer.BlockCopy(msg, 0, myData, 0, myData.Length * 4);
        if (myLock == null)
        {
            myLock = GetComponent<IUnlockable>();
        }
        for (int i = 0; i < myData.Length; i++)
        {
            myLock.changeDigit(i, myData[i]);
        }
        myLock.tryUnlock(true);
    }
}
