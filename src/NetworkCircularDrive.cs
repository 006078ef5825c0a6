/*
 * Syncs a circular drive over the network. Each message is a single float that is a busy marker, a
 * not-busy marker or a drive position.
 */
using UnityEngine;
using Valve.VR.InteractionSystem;

public class NetworkCircularDrive : NetworkObject
{
    CircularDriveEvents myDrive;
    LinearMapping myMap;

    int floatSize;
    /// <summary>
    /// Exact equality with these markers works in parse because sender and receiver use these same
    /// constants.
    /// </summary>
    float[] busyFloat = new float[1] { -999.99f };
    float[] notBusyFloat = new float[1] { -989.99f };

    private void Start()
    {
        myDrive = GetComponent<CircularDriveEvents>();
        floatSize = sizeof(float);
        setID();
    }

    /// <summary>
    /// Reads the first four bytes as a float in the machine's byte order and ignores null or short
    /// messages. The two markers set the inherited networkBusy flag, and any other value goes to
    /// RefreshGameObject.
    /// </summary>
    public override void parse(ulong senderid, byte[] msg)
    {
        if (myMap == null)
        {
            myMap = GetComponent<LinearMapping>();
        }
        if (msg == null || msg.Length < sizeof(float))
        {
            return;
        }
        float[] newVal = new float[1];
        System.Buffer.BlockCopy(msg, 0, newVal, 0, sizeof(float));
        if (newVal[0] == busyFloat[0])
        {
            networkBusy = true;
        } else if(newVal[0] == notBusyFloat[0])
        {
            networkBusy = false;
        }
        else
        {
            myDrive.RefreshGameObject(newVal[0]);
        }
    }

    /// <summary>
    /// Tells the other clients whether this drive is in use, by sending one of the markers that
    /// parse checks for.
    /// </summary>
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
