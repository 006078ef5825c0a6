/*
 * Carries two kinds of 5-byte message to GameManager on the other players: the remaining time, and
 * a hint used on a lock.
 */
using UnityEngine;

public class NetworkTimeAndHelp : NetworkObject
{
    // boolean is used for signaling the parse should send to time tract or to help tracker, next four bytes are the data needed
    void Start()
    {
        setID();
    }

    public void sendTime(float timeLeft)
    {
        float[] temp = new float[1];
        temp[0] = timeLeft;
        // Layout: byte 0 is a bool tag, true for time, followed by 4 bytes of float time.
        byte[] tosend = new byte[5];
        bool[] order = new bool[1];
        order[0] = true;
        System.Buffer.BlockCopy(order, 0, tosend, 0, 1);
        System.Buffer.BlockCopy(temp, 0, tosend, 1, 4);
        sendUpdate(tosend);
    }

    public void sendHelp(int lockIndex)
    {
        // Same layout, with the tag false and the 4 bytes holding an int lock index instead of a
        // float.
        byte[] tosend = new byte[5];
        int[] temp = { lockIndex };
        bool[] order = new bool[1];
        order[0] = false;
        System.Buffer.BlockCopy(order, 0, tosend, 0, 1);
        System.Buffer.BlockCopy(temp, 0, tosend, 1, 4);
        sendUpdate(tosend);
    }

    public override void parse(ulong senderid, byte[] msg)
    {
        if (msg.Length < 5)
        {
            return;
        }
        bool[] order = new bool[1];
        System.Buffer.BlockCopy(msg, 0, order, 0, 1);
        // Any nonzero first byte reads as true and is handled as a time update.
        if (order[0])
        {
            float[] time = new float[1];
            System.Buffer.BlockCopy(msg, 1, time, 0, 4);

            GameManager.instance.setTime(time[0]);
        }
        else{

            int[] index = new int[1];
            System.Buffer.BlockCopy(msg, 1, index, 0, 4);
            GameManager.instance.onNetworkHint(index[0]);
        }
    }

}
