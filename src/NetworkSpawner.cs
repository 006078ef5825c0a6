using UnityEngine;

public class NetworkSpawner : NetworkObject
{
    ItemSpawner itemspawn;

    void Start()
    {
        setID();
        itemspawn = GetComponent<ItemSpawner>();
    }
    //use this object to send enumeration of what item the player grabbed from this spawner (since we have separate lockkey sends). then call the itemSpawner 
    public override void parse(ulong senderid, byte[] msg)
    {
        // The first int is the item to spawn and extra ints are ignored. Fewer than 4 bytes is
        // dropped.
        int[] myData = new int[msg.Length / 4];
        if (myData.Length < 1)
        {
            return;
        }
        System.Buffer.BlockCopy(msg, 0, myData, 0, myData.Length * 4);
        itemspawn.networkSpawn(myData[0]);
    }
}
