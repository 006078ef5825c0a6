using UnityEngine;
using System;

// A packet of voice chat audio data with a consistent ID and timestamp
public class VoiceChatPacket {
    public ulong PacketId;
    public int Length;
    public Byte[] Data;

    public float[] DecodedData;

    public bool IsSilence;

    /// <summary>
    /// Reads Length/2 signed 16-bit samples and scales them by 32767, so 32767 gives 1.0. An odd
    /// trailing byte is ignored.
    /// </summary>
    public void Decode() {
        DecodedData = new float[Length / 2];
        for (int i = 0; i < DecodedData.Length; i++) {
            float f = BitConverter.ToInt16(Data, i * 2);
            DecodedData[i] = f / 32767.0f;
        }
    }
}
