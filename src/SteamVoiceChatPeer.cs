using UnityEngine;

/// <summary>
/// Plays a remote member's voice on its avatar: packets arrive in order of PacketId, older ones
/// are dropped, silence is skipped, and each other packet is played as 11025 Hz mono samples.
/// </summary>
public class SteamVoiceChatPeer : MonoBehaviour
{
    const int sampleRate = 11025;

    private AudioSource source;
    private bool gotPacket;
    private ulong lastPacketId;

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
        if (source == null)
        {
            source = GetComponent<AudioSource>();
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
            }
        }
        AudioClip clip = AudioClip.Create("voice" + packet.PacketId, packet.DecodedData.Length, 1, sampleRate, false);
        clip.SetData(packet.DecodedData, 0);
        source.clip = clip;
        source.Play();
    }
}
