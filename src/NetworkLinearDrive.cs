/*
 * Mirrors a linear drive's position across players. Each message is one float that is either a
 * busy flag or a new mapping value for the drive.
 */
using UnityEngine;
using Valve.VR.InteractionSystem;

public class NetworkLinearDrive : NetworkObject
{
    LinearDriveEvents myDrive;
    LinearMapping myMap;
    int floatSize;
    /// <summary>
    /// The sentinels -1 and -2 mark busy and not busy, so those two values can't be sent as
    /// positions.
    /// </summary>
    private float[] busyFloat = { -1f };
    private float[] notBusyFloat = { -2f };


    // Start is called before the first frame update
    void Start()
    {
        myDrive = GetComponent<LinearDriveEvents>();
        floatSize = sizeof(float);
        
        setID();
    }

    public override void parse(ulong senderid, byte[] msg)
    {
        // The mapping is fetched on the first message rather than in Start.
        if (myMap == null)
        {
            myMap = GetComponent<LinearMapping>();
        }
        if (msg.Length < floatSize)
        {
            return;
        }
        float[] temp = new float[1];
        System.Buffer.BlockCopy(msg, 0, temp, 0, floatSize);
        if (temp[0] == busyFloat[0])
        {
            networkBusy = true;
        }
        else if (temp[0] == notBusyFloat[0])
        {
            networkBusy = false;
        }
        else
        {
            // Any other value becomes the mapping value, and the drive refreshes itself from it.
            myMap.value = temp[0];
            myDrive.RefreshLinearMapping();
        }
    }

    public void sendBusy(bool toSet)
    {
        if (toSet)
        {
            sendUpdate(busyFloat);
        }
        else
        {
            sendUpdate(notBusyFloat);
        }
    }
}
