/*
 * Captures the local user's voice through Steam while in a lobby with voice on and sends it every
 * frame as a network update. It also decodes updates from other players into their playback
 * queues. Each message begins with an 8-byte counter from mypacketID, followed by compressed voice
 * or, when nothing was captured, a single zero byte.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class voiceChat : NetworkObject {

	private bool recording = false;

    private ulong mypacketID = 0;

	// Use this for initialization
	void Start () {
		netID = 2;
		setID();
	}

	void OnDisable() {
		SteamUser.StopVoiceRecording();
		// Clearing recording lets Update start capture again after the object is re-enabled.
		recording = false;
	}

	// Update is called once per frame
	void Update () {
		if (NetworkManager.instance) {
			if (NetworkManager.instance.GetInLobby() && NetworkManager.instance.voice) {
				if (!recording) {
					recording = true;
					SteamUser.StartVoiceRecording();
				}
				uint bytesCaptured = 0;
				byte[] voiceBuffer = new byte[10000];
				// The counter is read before it is incremented, so every frame's message, silent
				// or not, gets a new number.
				ulong[] origIndex = { mypacketID };
				mypacketID++;
				EVoiceResult result = SteamUser.GetVoice(true, voiceBuffer, (uint)voiceBuffer.Length, out bytesCaptured);
				if (result == EVoiceResult.k_EVoiceResultOK && bytesCaptured > 0) {
					// The message is 8 counter bytes followed by the captured bytes, so 300
					// captured bytes give a 308-byte message.
					byte[] sendData = new byte[8 * origIndex.Length + bytesCaptured];
					Buffer.BlockCopy(origIndex, 0, sendData, 0, 8 * origIndex.Length);
					Buffer.BlockCopy(voiceBuffer, 0, sendData, 8 * origIndex.Length, (int)bytesCaptured);
					voiceBuffer = null;
					sendUpdate(sendData, true);
				}
				else {
					// When nothing was captured or GetVoice did not return OK, a 9-byte message of
					// counter plus one zero byte still goes out.
					byte[] sendData = new byte[8 * origIndex.Length + 1];
					byte[] silenceByte = { 0 };
					Buffer.BlockCopy(origIndex, 0, sendData, 0, 8 * origIndex.Length);
					Buffer.BlockCopy(silenceByte, 0, sendData, 8 * origIndex.Length, 1);
					voiceBuffer = null;
					sendUpdate(sendData, true);
				}
			} else {
				recording = false;
				SteamUser.StopVoiceRecording();
			}
		}
	}

	private IEnumerator receiveVoice(ulong senderid, byte[] origmsg) {
		
			byte[] dest = new byte[32000];
			uint bytesnew = 0;
			ulong[] origin = new ulong[1];
			Buffer.BlockCopy(origmsg, 0, origin, 0, 8 * origin.Length);

			byte[] data = new byte[origmsg.Length - 8 * origin.Length];
			Buffer.BlockCopy(origmsg, 8 * origin.Length, data, 0, data.Length);
			EVoiceResult result = EVoiceResult.k_EVoiceResultOK;

			// A 9-byte message is treated as silence: it is not decoded, and its one zero byte is
			// queued with the silence flag set.
			if (origmsg.Length == 8 * origin.Length + 1) {
                bytesnew = 1;
            } else { 
                // Other messages are decoded at 11025 samples per second into a 32000-byte buffer,
                // and only the bytes written are queued.
                result = SteamUser.DecompressVoice(data, (uint)data.Length, dest, (uint)dest.Length, out bytesnew, 11025);
            }

			if (result == EVoiceResult.k_EVoiceResultOK && bytesnew > 0) {
				byte[] newsnippet = new byte[bytesnew];
				Buffer.BlockCopy(dest, 0, newsnippet, 0, (int)bytesnew);
				dest = null;
				playerWrapper player = PlayerManager.instance.GetPlayer(senderid);
				if (bytesnew == 1) {
					player.addQueue(origin[0], newsnippet, true);
				} else {
					player.addQueue(origin[0], newsnippet, false);
				}
			}
		yield return null;

	}

	public override void parse(ulong senderid, byte[] msg)
	{
		// Each message gets its own coroutine, whose work up to the yield runs at once inside
		// StartCoroutine.
		StartCoroutine(receiveVoice(senderid, msg));
	}
}
