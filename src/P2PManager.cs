/*
 * Sends and receives the player-sync packets for this client, using the first 4 bytes of each
 * packet as an int header: 0 is a host kick and 1 is pose data. StartSendingData runs a coroutine
 * that packs the local player's float pose every sendRate seconds and broadcasts it. Parse sends
 * kicks to LeaveLobby and pose floats to the matching remote wrapper's setData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class P2PManager : Singleton<P2PManager> {
    /// <summary>
    /// True while the send coroutine is running. StartSendingData checks it so a second call does
    /// not start a second loop.
    /// </summary>
    private bool sendMyDataBool = false;

    private int netID = 1;

    public float sendRate = 0.03f;

    private void Start() {

    }

    void Update() {
    }

    public void SendKick(ulong playerId) {
        if(NetworkManager.instance.IsLocalOwner()) {
            //Host has kicked a player
            byte[] data = new byte[16];

            // The header is written as a zero ulong, so its first 4 bytes read back as header int
            // 0 in Parse, and the kicked id sits at byte offset 8.
            ulong[] longs = new ulong[2];
            longs[0] = 0;
            longs[1] = playerId;

            Buffer.BlockCopy(longs, 0, data, 0, 8 * longs.Length);

            NetworkManager.instance.sendToAll(netID, data, false);
        }
    }

    public void Parse(ulong remoteId, byte[] data) {
        // Kick packets count only when the sender is the lobby owner. Otherwise any member could
        // force others out.
        ulong owner = NetworkManager.instance.GetOwner();

        //0 - Leave (Host send id of player to kick)

        if(data == null || data.Length < 4) {
            return;
        }

        int[] header = new int[1];
        Buffer.BlockCopy(data, 0, header, 0, 4);

        int head = header[0];

        if(head == 0) {
            //Leave Id
            if(owner == remoteId && data.Length >= 16) {
                ulong leaveID = BitConverter.ToUInt64(data, 8);

                if(leaveID == NetworkManager.instance.GetLocalId()) {
                    NetworkManager.instance.LeaveLobby();
                }
            }
        } else if(head == 1) {
            //Actual Pos Data
            playerWrapper player = PlayerManager.instance.GetPlayer(remoteId);

            if(player == null) {
                return;
            }

            // Integer division drops trailing bytes that do not fill a whole float. A 76-byte
            // packet gives (76-4)/4 = 18 floats, the VR layout. A 24-byte packet gives 5, the
            // non-VR layout.
            float[] floats = new float[(data.Length - 4) / 4];

            Buffer.BlockCopy(data, 4, floats, 0, floats.Length * 4);

            player.setData(floats);
        }
    }

    public void StartSendingData() {
        if(!sendMyDataBool) {
            StartCoroutine(sendMyData());
        }
    }
    public void StopSendingData() {
        // Stops the running send loop at once, so a restart never leaves two loops sending.
        sendMyDataBool = false;
        StopAllCoroutines();
    }

    IEnumerator sendMyData() {
        // Set before the first yield, so it is true as soon as StartCoroutine returns.
        sendMyDataBool = true;

        int[] head = { 1 };

        // Read once. If it is still null, the loop re-fetches it each tick until a local player
        // exists.
        playerWrapper localPlayer = PlayerManager.instance.GetLocalPlayer();

        yield return new WaitForSeconds(0.5f);

        // Cached, so sendRate is read only once. A change takes effect only after the loop is
        // restarted.
        var waitTime = new WaitForSeconds(sendRate);

        while(sendMyDataBool) {
            if(localPlayer != null) {
                float[] data = localPlayer.getData();

                // 4 header bytes plus 4 bytes per float. 18 VR floats make 76 bytes.
                byte[] data2 = new byte[data.Length * 4 + 4];

                Buffer.BlockCopy(head, 0, data2, 0, 4);
                Buffer.BlockCopy(data, 0, data2, 4, data.Length * 4);

                NetworkManager.instance.sendToAll(netID, data2, false);
            } else {
                localPlayer = PlayerManager.instance.GetLocalPlayer();
            }

            yield return waitTime;
        }
    }
}
