// Stand-in for the Steam servers: a simulated remote Steam user (stand-in only) who owns, joins and
// leaves lobbies, sets data, sends P2P packets to the local user and invites it.
using System.Collections.Generic;

namespace Steamworks
{
    public class RemotePeer
    {
        public readonly CSteamID Id;

        public RemotePeer(string personaName)
        {
            Id = new CSteamID(SteamStandIn.NewUser(personaName));
        }

        /// <summary>A public lobby owned by this peer, with its lobby data.</summary>
        public CSteamID CreateLobby(Dictionary<string, string> data = null, int maxMembers = 6)
        {
            LobbyRecord l = SteamStandIn.Create(Id.m_SteamID, maxMembers);
            if (data != null)
                foreach (KeyValuePair<string, string> kv in data) l.Data[kv.Key] = kv.Value;
            return new CSteamID(l.Id);
        }

        public EChatRoomEnterResponse JoinLobby(CSteamID lobby) { return SteamStandIn.Join(SteamStandIn.Find(lobby), Id.m_SteamID); }
        public void LeaveLobby(CSteamID lobby) { SteamStandIn.Leave(SteamStandIn.Find(lobby), Id.m_SteamID); }

        public bool SetLobbyData(CSteamID lobby, string key, string value)
        {
            return SteamStandIn.SetData(SteamStandIn.Find(lobby), Id.m_SteamID, key, value);
        }

        public bool SetMemberData(CSteamID lobby, string key, string value)
        {
            return SteamStandIn.SetMemberData(SteamStandIn.Find(lobby), Id.m_SteamID, key, value);
        }

        /// <summary>A P2P packet from this peer to the local user.</summary>
        public void Send(byte[] data, int channel = 0) { SteamStandIn.Deliver(Id.m_SteamID, data, channel); }

        public void InviteLocalUser(CSteamID lobby)
        {
            SteamStandIn.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = lobby });
        }

        /// <summary>The packets the local user sent to this peer, in order.</summary>
        public List<byte[]> Received
        {
            get { return SteamStandIn.SentPackets.FindAll(p => p.to == Id).ConvertAll(p => p.data); }
        }
    }
}
