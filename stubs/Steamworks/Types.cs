// Stand-in for Steamworks.NET: the id structs, enums and callback structs the game uses.
using System;

namespace Steamworks
{
    /// <summary>
    /// Steamworks.NET ids, enums and callback structs, with only the members the game uses.
    /// </summary>
    public struct CSteamID : IEquatable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID();
        public ulong m_SteamID;

        public CSteamID(ulong id) { m_SteamID = id; }
        /// <summary>
        /// Any nonzero id counts as valid here, unlike Steamworks, which also checks the id's
        /// universe and account type.
        /// </summary>
        public bool IsValid() { return m_SteamID != 0; }
        public static explicit operator CSteamID(ulong value) { return new CSteamID(value); }
        public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
        public static bool operator !=(CSteamID x, CSteamID y) { return !(x == y); }
        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object other) { return other is CSteamID && Equals((CSteamID)other); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AppId_t
    {
        internal uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public struct SteamAPICall_t
    {
    }

    public enum EResult { k_EResultOK = 1 }
    public enum ELobbyType { k_ELobbyTypePublic = 2 }

    public enum EChatRoomEnterResponse
    {
        k_EChatRoomEnterResponseSuccess = 1,
        k_EChatRoomEnterResponseDoesntExist = 2,
        k_EChatRoomEnterResponseFull = 4,
    }

    public enum EChatMemberStateChange
    {
        k_EChatMemberStateChangeEntered = 1,
        k_EChatMemberStateChangeLeft = 2,
    }

    public enum EP2PSend { k_EP2PSendUnreliable = 0, k_EP2PSendReliable = 2 }
    public enum EOverlayToStoreFlag { k_EOverlayToStoreFlag_None = 0 }

    public enum EVoiceResult
    {
        k_EVoiceResultOK = 0,
        k_EVoiceResultNotRecording = 2,
        k_EVoiceResultNoData = 3,
        k_EVoiceResultBufferTooSmall = 4,
    }

    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
        public uint m_EChatRoomEnterResponse;
    }

    /// <summary>
    /// Carries no fields here, unlike Steamworks, whose update names the lobby and member and
    /// reports success.
    /// </summary>
    public struct LobbyDataUpdate_t
    {
    }

    public struct LobbyChatUpdate_t
    {
        public ulong m_ulSteamIDUserChanged;
        public uint m_rgfChatMemberStateChange;
    }

    public struct LobbyChatMsg_t
    {
    }

    public struct LobbyMatchList_t
    {
        public uint m_nLobbiesMatching;
    }

    public struct LobbyKicked_t
    {
    }

    public struct GameLobbyJoinRequested_t
    {
        public CSteamID m_steamIDLobby;
    }

    public struct P2PSessionRequest_t
    {
        public CSteamID m_steamIDRemote;
    }

    public struct P2PSessionConnectFail_t
    {
        public const int k_iCallback = 1203;
        public CSteamID m_steamIDRemote;
        public byte m_eP2PSessionError;
    }

    public struct SocketStatusCallback_t
    {
        public const int k_iCallback = 1201;
        public uint m_hSocket;
        public uint m_hListenSocket;
        public CSteamID m_steamIDRemote;
        public int m_eSNetSocketState;
    }
}
