using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a remote member's voice on its avatar: packets arrive in order of PacketId, older ones
/// are dropped, silence is skipped, and the others are queued and played one after another as
/// 11025 Hz mono samples.
/// </summary>
public class SteamVoiceChatPeer : MonoBehaviour
{
    const int sampleRate = 11025;

    private AudioSource source;
    private bool gotPacket;
    private ulong lastPacketId;
    private Queue<VoiceChatPacket> queue = new Queue<VoiceChatPacket>();

    public void OnNewSample(VoiceChatPacket packet)
    {
        if (gotPacket && packet.PacketId <= lastPacketId)
        {
            return;
        }
        gotPacket = true;
        lastPacketId = packet.PacketId;
        if (packet.IsSilence)
        {
            return;
        }

        packet.Decode();
        queue.Enqueue(packet);
    }

    void Update()
    {
        if (source == null)
        {
            source = GetComponent<AudioSource>();
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
            }
        }
        if (queue.Count == 0 || source.isPlaying)
        {
            return;
        }
        VoiceChatPacket next = queue.Dequeue();
        AudioClip clip = AudioClip.Create("voice" + next.PacketId, next.DecodedData.Length, 1, sampleRate, false);
        clip.SetData(next.DecodedData, 0);
        source.clip = clip;
        source.Play();
    }
}
