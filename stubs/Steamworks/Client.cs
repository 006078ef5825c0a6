// Stand-in for Steamworks.NET: the API classes the game calls, answered by the in-process
// stand-in client (SteamStandIn) with its lobby server, P2P queues and voice.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// The API classes read and change the shared state in SteamStandIn directly; their callbacks
    /// are queued and reach live Callback objects only on the next RunCallbacks.
    /// </summary>
    public static class SteamAPI
    {
        /// <summary>
        /// Always succeeds here, unlike Steamworks, whose Init fails without a running Steam
        /// client.
        /// </summary>
        public static bool Init() { return true; }
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return false; }

        public static void RunCallbacks()
        {
            SteamStandIn.Callbacks.RemoveAll(w => !w.IsAlive);
            Action[] now = SteamStandIn.Pending.ToArray();
            SteamStandIn.Pending.Clear();
            foreach (Action deliver in now) deliver();
        }
    }

    /// <summary>Registered while referenced (the registry holds it weakly, as a finalizer would unregister it).</summary>
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);
        private DispatchDelegate func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> c = new Callback<T> { func = func };
            SteamStandIn.Callbacks.Add(new WeakReference(c));
            return c;
        }

        internal static void Dispatch(T value)
        {
            foreach (WeakReference w in SteamStandIn.Callbacks.ToArray())
            {
                Callback<T> c = w.Target as Callback<T>;
                if (c != null) c.func(value);
            }
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(SteamStandIn.LocalUserId); }
        public static void StartVoiceRecording() { SteamStandIn.recording = true; }
        public static void StopVoiceRecording() { SteamStandIn.recording = false; }

        public static EVoiceResult GetVoice(bool bWantCompressed, byte[] pDestBuffer, uint cbDestBufferSize, out uint nBytesWritten)
        {
            nBytesWritten = 0;
            List<byte> mic = SteamStandIn.Microphone;
            if (!SteamStandIn.recording) return EVoiceResult.k_EVoiceResultNotRecording;
            if (mic.Count < 2) return EVoiceResult.k_EVoiceResultNoData;
            // Raw microphone bytes are handed out whatever bWantCompressed says, unlike Steam,
            // which gives compressed voice; the count rounds down to even, so 5 queued bytes into
            // an 8-byte buffer copies 4 and keeps 1.
            int n = (int)Math.Min(cbDestBufferSize, (uint)mic.Count) & ~1;
            if (n == 0) return EVoiceResult.k_EVoiceResultBufferTooSmall;
            mic.CopyTo(0, pDestBuffer, 0, n);
            mic.RemoveRange(0, n);
            nBytesWritten = (uint)n;
            return EVoiceResult.k_EVoiceResultOK;
        }

        public static EVoiceResult DecompressVoice(byte[] pCompressed, uint cbCompressed, byte[] pDestBuffer, uint cbDestBufferSize, out uint nBytesWritten, uint nDesiredSampleRate)
        {
            // Copies the bytes unchanged and ignores the sample rate, unlike Steam, which decodes
            // voice into PCM.
            nBytesWritten = cbCompressed;
            if (cbCompressed > cbDestBufferSize) return EVoiceResult.k_EVoiceResultBufferTooSmall;
            Array.Copy(pCompressed, pDestBuffer, cbCompressed);
            return EVoiceResult.k_EVoiceResultOK;
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return SteamStandIn.LocalName; }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend.m_SteamID == SteamStandIn.LocalUserId) return SteamStandIn.LocalName;
            string name;
            return SteamStandIn.Names.TryGetValue(steamIDFriend.m_SteamID, out name) ? name : "[unknown]";
        }

        // The overlay is Steam's own UI: nothing to show here.
        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby) { }
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag) { }
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID) { return SteamStandIn.Dlc.Contains(appID.m_AppId); }
    }

    public static class SteamUserStats
    {
        /// <summary>
        /// Any name succeeds here, unlike Steam, which returns false for an achievement the app
        /// does not define.
        /// </summary>
        public static bool SetAchievement(string pchName) { SteamStandIn.SetAchievements.Add(pchName); return true; }
        public static bool StoreStats() { SteamStandIn.StoredAchievements.UnionWith(SteamStandIn.SetAchievements); return true; }
    }

    public static class SteamNetworking
    {
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            byte[] copy = new byte[cubData];
            Array.Copy(pubData, copy, cubData);
            SteamStandIn.SentPackets.Add((steamIDRemote, copy));
            return true;
        }

        /// <summary>Only packets from users whose session was accepted are available.</summary>
        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            int i = SteamStandIn.IndexOfReadable(nChannel);
            pcubMsgSize = i < 0 ? 0 : (uint)SteamStandIn.Incoming[i].data.Length;
            return i >= 0;
        }

        /// <summary>Takes the next packet on the channel; one that does not fit is dropped (false).</summary>
        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            int i = SteamStandIn.IndexOfReadable(nChannel);
            pcubMsgSize = 0;
            psteamIDRemote = CSteamID.Nil;
            if (i < 0) return false;
            var packet = SteamStandIn.Incoming[i];
            SteamStandIn.Incoming.RemoveAt(i);
            pcubMsgSize = (uint)packet.data.Length;
            psteamIDRemote = new CSteamID(packet.from);
            if (packet.data.Length > cubDest) return false;
            Array.Copy(packet.data, pubDest, packet.data.Length);
            return true;
        }

        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
        {
            SteamStandIn.Accepted.Add(steamIDRemote.m_SteamID);
            return true;
        }

        public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote)
        {
            SteamStandIn.Accepted.Remove(steamIDRemote.m_SteamID);
            SteamStandIn.Requested.Remove(steamIDRemote.m_SteamID);
            SteamStandIn.Incoming.RemoveAll(p => p.from == steamIDRemote.m_SteamID);
            return true;
        }
    }

    public static class SteamMatchmaking
    {
        private static ulong Local { get { return SteamStandIn.LocalUserId; } }

        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            // The lobby type is ignored, so every lobby shows in RequestLobbyList, unlike Steam,
            // which leaves private lobbies out of lobby lists.
            LobbyRecord l = SteamStandIn.Create(Local, cMaxMembers);
            SteamStandIn.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = l.Id });
            SteamStandIn.Post(new LobbyEnter_t { m_ulSteamIDLobby = l.Id, m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess });
            return new SteamAPICall_t();
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            EChatRoomEnterResponse r = SteamStandIn.Join(SteamStandIn.Find(steamIDLobby), Local);
            SteamStandIn.Post(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)r });
            return new SteamAPICall_t();
        }

        public static void LeaveLobby(CSteamID steamIDLobby) { SteamStandIn.Leave(SteamStandIn.Find(steamIDLobby), Local); }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            return SteamStandIn.SetData(SteamStandIn.Find(steamIDLobby), Local, pchKey, pchValue);
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            LobbyRecord l = SteamStandIn.Find(steamIDLobby);
            string value;
            return l != null && l.Data.TryGetValue(pchKey, out value) ? value : "";
        }

        public static void SetLobbyMemberData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            SteamStandIn.SetMemberData(SteamStandIn.Find(steamIDLobby), Local, pchKey, pchValue);
        }

        public static string GetLobbyMemberData(CSteamID steamIDLobby, CSteamID steamIDUser, string pchKey)
        {
            LobbyRecord l = SteamStandIn.Find(steamIDLobby);
            Dictionary<string, string> d;
            string value;
            if (l == null || !l.MemberData.TryGetValue(steamIDUser.m_SteamID, out d)) return "";
            return d.TryGetValue(pchKey, out value) ? value : "";
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            // Any known lobby gives its owner here, while Steam gives Nil unless the local user is
            // a member.
            LobbyRecord l = SteamStandIn.Find(steamIDLobby);
            return l == null ? CSteamID.Nil : new CSteamID(l.Owner);
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            LobbyRecord l = SteamStandIn.Find(steamIDLobby);
            return l == null ? 0 : l.Members.Count;
        }

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember)
        {
            LobbyRecord l = SteamStandIn.Find(steamIDLobby);
            return l == null || iMember < 0 || iMember >= l.Members.Count ? CSteamID.Nil : new CSteamID(l.Members[iMember]);
        }

        public static SteamAPICall_t RequestLobbyList()
        {
            SteamStandIn.ListResult = SteamStandIn.Lobbies.ConvertAll(l => l.Id);
            SteamStandIn.Post(new LobbyMatchList_t { m_nLobbiesMatching = (uint)SteamStandIn.ListResult.Count });
            return new SteamAPICall_t();
        }

        public static CSteamID GetLobbyByIndex(int iLobby)
        {
            List<ulong> list = SteamStandIn.ListResult;
            return iLobby < 0 || iLobby >= list.Count ? CSteamID.Nil : new CSteamID(list[iLobby]);
        }

        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            if (!steamIDLobby.IsValid()) return false;
            SteamStandIn.Post(new LobbyDataUpdate_t());
            return true;
        }
    }
}
