/*
 * Implements INetworkSDK on Steamworks, using SteamMatchmaking for lobby creation, listing,
 * joining and leaving, and SteamNetworking P2P packets for game traffic. Init must run before
 * lobby calls, because it records the local Steam ID and registers the Steam callbacks; Steam
 * delivers those callbacks during the SteamAPI.RunCallbacks call in Update. Update also passes
 * every waiting P2P packet to NetworkManager.instance.ParseMessage. Shared lobby settings are
 * stored as lobby data strings, with booleans written as t or f, and per-member state such as
 * ready and isVR is stored as member data. The members list tracks the current lobby's member IDs
 * and decides which P2P session requests are accepted.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Steamworks;

public class SteamworksSDK : MonoBehaviour, INetworkSDK {

    /*
     * Steam app id (placeholder)
     */
    private const uint SteamAppId = 0;

    /*
     * Internal variables
     */
    private List<ulong> members;

    /*
     * Steam values
     */
    private CSteamID currentLobby = CSteamID.Nil;
    /// <summary>
    /// Set in Init; MyReady, IsLocalOwner and LocalId read it, so they depend on Init having run.
    /// </summary>
    private CSteamID myId;
    /// <summary>
    /// True from a CreateLobby or JoinLobby request until OnLobbyCreated or OnLobbyEntered clears
    /// it, and both request methods do nothing while it is set.
    /// </summary>
    private bool steamWorking;

    /*
     * Callbacks
     */
    protected Callback<P2PSessionRequest_t> p2pSessionRequestCallback;
    protected Callback<P2PSessionConnectFail_t> p2pSessionConnectFailCallback;
    protected Callback<SocketStatusCallback_t> socketStatusCallback;
    protected Callback<LobbyCreated_t> Callback_lobbyCreated;
    protected Callback<LobbyMatchList_t> Callback_lobbyList;
    protected Callback<LobbyEnter_t> Callback_lobbyEnter;
    protected Callback<LobbyDataUpdate_t> Callback_lobbyInfo;
    protected Callback<LobbyKicked_t> Callback_lobbyKicked;
    protected Callback<LobbyChatUpdate_t> Callback_LobbyChatUpdate;
    protected Callback<LobbyChatMsg_t> Callback_LobbyChatMsg;
    protected Callback<GameLobbyJoinRequested_t> Callback_JoinRequested;

    /// <summary>
    /// Held between CreateLobby and OnLobbyCreated, which writes it as the lobby's name data.
    /// </summary>
    private string lobbyName;

    /// <summary>
    /// Match count from the last lobby list result; GetLobbies reads that many entries by index.
    /// </summary>
    private int lobbyCount;

    [System.Serializable]
    public class Events
    {
        public UnityEvent OnGetLobbyList;
        public UnityEvent OnLobbyListInfo;
        public UnityEvent OnLobbyInfo;
        public UnityEvent OnPlayerChange;
        public UnityEvent OnJoinLobby;
        public UnityEvent OnExitLobby;
    }

    public Events myEvents;

    private void Awake()
    {
        members = new List<ulong>();

        // If the Steam API cannot start, this asks Steam to relaunch the app if needed and then
        // quits; Init repeats the same check.
        if (!SteamAPI.Init()) {
            SteamAPI.RestartAppIfNecessary(new AppId_t(SteamAppId));
            Application.Quit();
        }        
    }

    void Update() {
        // Steam callbacks registered in Init are dispatched here, once per frame.
        SteamAPI.RunCallbacks();

        uint packetSize;
        // Reads every packet already waiting this frame, sizing each buffer to the packet's
        // reported size and handing it with the sender's ID to NetworkManager.
        while (SteamNetworking.IsP2PPacketAvailable(out packetSize)) {
            byte[] recBuf = new byte[packetSize];
            uint readIn;
            CSteamID senderID;
            if (SteamNetworking.ReadP2PPacket(recBuf, packetSize, out readIn, out senderID)) {
                NetworkManager.instance.ParseMessage(senderID.m_SteamID, recBuf);
            }
        }
    }

    /// <summary>
    /// Returns whether the DLC is installed; when it is not and prompt is true, it also opens that
    /// DLC's store page in the Steam overlay.
    /// </summary>
    public bool OwnsDLC(uint dlc, bool prompt = true) {
        bool OwnsDLC = SteamApps.BIsDlcInstalled(new AppId_t(dlc));
        if (!OwnsDLC && prompt) {
            SteamFriends.ActivateGameOverlayToStore(new AppId_t(dlc), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
        }
        return OwnsDLC;
    }

    /**
     * Initialize the Steam SDK
     */
    public void Init() {
        if (!SteamAPI.Init()) {
            SteamAPI.RestartAppIfNecessary(new AppId_t(SteamAppId));
            Application.Quit();
        }

        // Recorded before the callbacks are created, so handlers that read MyReady or IsLocalOwner
        // compare against the local ID.
        myId = SteamUser.GetSteamID();

        /* Register our callbacks */
        p2pSessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
        p2pSessionConnectFailCallback = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConenctFail);
        socketStatusCallback = Callback<SocketStatusCallback_t>.Create(OnSocketStatusCallback);
        Callback_lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
        Callback_lobbyEnter = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
        Callback_JoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnJoinRequested);
        Callback_LobbyChatUpdate = Callback<LobbyChatUpdate_t>.Create(OnChatUpdate);
        Callback_lobbyInfo = Callback<LobbyDataUpdate_t>.Create(OnGetLobbyInfo);
        Callback_lobbyList = Callback<LobbyMatchList_t>.Create(OnGetLobbiesList);
    }

    public bool GetMemberVRState(ulong memberId) {
        // Set by OnLobbyEntered from NetworkManager.instance.isVR; any value other than exactly t
        // counts as false.
        return SteamMatchmaking.GetLobbyMemberData(currentLobby, (CSteamID)memberId, "isVR").CompareTo("t") == 0;
    }

    /**
     * Gets a list of all member IDs
     */
    public List<ulong> GetMembers() {
        return members;
    }

    /**
     * Get a specific member's ready state
     */
    public bool GetMemberReady(ulong memberId) {
        // Any value other than exactly t counts as not ready, and OnLobbyEntered and LeaveLobby
        // write f.
        return SteamMatchmaking.GetLobbyMemberData(currentLobby, (CSteamID) memberId, "ready").CompareTo("t") == 0;
    }

    /**
     * Life Cycle Stuff - Steam Callbacks
     */
    private void OnGetLobbiesList(LobbyMatchList_t param) {
        // Stores the match count for GetLobbies and requests each lobby's data. Each answer
        // arrives in OnGetLobbyInfo, which signals LobbyListUpdate while this user is not in a
        // lobby.
        lobbyCount = (int)param.m_nLobbiesMatching;

        for (int i = 0; i < param.m_nLobbiesMatching; i++) {
            CSteamID lobbyId = SteamMatchmaking.GetLobbyByIndex(i);
            SteamMatchmaking.RequestLobbyData(lobbyId);
        }
    }

    /// <summary>
    /// The result comes back through OnGetLobbiesList.
    /// </summary>
    public void RequestList() {
        SteamMatchmaking.RequestLobbyList();
    }

    /// <summary>
    /// Builds Lobby objects from the last list result and skips any entry whose ID is invalid, so
    /// the list can be shorter than lobbyCount.
    /// </summary>
    public List<Lobby> GetLobbies() {
        List<Lobby> myLobbies = new List<Lobby>();
        for (int i = 0; i < lobbyCount; i++) {
            CSteamID lobbyId = SteamMatchmaking.GetLobbyByIndex(i);
            

            if (lobbyId.IsValid()) {
                string name = SteamMatchmaking.GetLobbyData(lobbyId, "name");
                int members = SteamMatchmaking.GetNumLobbyMembers(lobbyId);
                // Each flag is true only when its data is exactly t.
                bool started = SteamMatchmaking.GetLobbyData(lobbyId, "gameStarted").CompareTo("t") == 0;
                bool isPrivate = SteamMatchmaking.GetLobbyData(lobbyId, "inviteOnly").CompareTo("t") == 0;
                bool challengeMode = SteamMatchmaking.GetLobbyData(lobbyId, "challengeMode").CompareTo("t") == 0;
                int level = 0;
                // A missing or non-numeric level reads as 0, while OnLobbyCreated stores -1 until
                // a level is set.
                if(!int.TryParse(SteamMatchmaking.GetLobbyData(lobbyId, "level"), out level)){
					level = 0;
				}

				Lobby toAdd = ScriptableObject.CreateInstance<Lobby>();
				toAdd.LobbyName = name;
				toAdd.lobbyID = lobbyId.m_SteamID;
				toAdd.memberCount = members;
				toAdd.gameStarted = started;
                toAdd.isPrivate = isPrivate;
                toAdd.level = level;
                toAdd.challengeMode = challengeMode;
				myLobbies.Add(toAdd);
            }

            
        }
        return myLobbies;
    }


    /// <summary>
    /// Get lobby data for one lobby by id.
    /// </summary>
    public Lobby GetLobbyByID(ulong lobbyID) {
        Lobby toreturn = ScriptableObject.CreateInstance<Lobby>();
        // When the ID is invalid, the returned Lobby has only this name set.
        toreturn.name = "Invalid Lobby";
        CSteamID lobbyId = (CSteamID)lobbyID;
        if (lobbyId.IsValid()) {
            string name = SteamMatchmaking.GetLobbyData(lobbyId, "name");
            int members = SteamMatchmaking.GetNumLobbyMembers(lobbyId);
            bool started = SteamMatchmaking.GetLobbyData(lobbyId, "gameStarted").CompareTo("t") == 0;
            bool isPrivate = SteamMatchmaking.GetLobbyData(lobbyId, "inviteOnly").CompareTo("t") == 0;
            bool challengeMode = SteamMatchmaking.GetLobbyData(lobbyId, "challengeMode").CompareTo("t") == 0;

            // As in GetLobbies, a missing or non-numeric level reads as 0.
            int level;
            int.TryParse(SteamMatchmaking.GetLobbyData(lobbyId, "level"), out level);

            toreturn.name = name;
            toreturn.lobbyID = lobbyId.m_SteamID;
            toreturn.memberCount = members;
            toreturn.gameStarted = started;
            toreturn.isPrivate = isPrivate;
            toreturn.level = level;
            toreturn.challengeMode = challengeMode;
        }
        return toreturn;
    }

    public void CreateLobby(string name) {
        // A create starts only when not in a lobby and with no other request pending. It makes a
        // public lobby sized by NetworkManager.lobbySize, and the answer arrives in
        // OnLobbyCreated.
        if(currentLobby == CSteamID.Nil && !steamWorking) {
            lobbyName = name;
            members.Clear();
            steamWorking = true;
            
            SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, NetworkManager.lobbySize);
            
        }
    }

    private void OnLobbyCreated(LobbyCreated_t param) {
        steamWorking = false;
        // On success this writes the initial settings: level, hintsUsed and timeLeft start at -1,
        // hints and time start on, and the other flags start off.
        if (param.m_eResult == EResult.k_EResultOK) {
            currentLobby = (CSteamID) param.m_ulSteamIDLobby;
            SteamMatchmaking.SetLobbyData(currentLobby, "name", lobbyName);
            SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "f");
            SteamMatchmaking.SetLobbyData(currentLobby, "level", "-1");
            SteamMatchmaking.SetLobbyData(currentLobby, "inviteOnly", "f");
            SteamMatchmaking.SetLobbyData(currentLobby, "challengeMode", "f");
            SteamMatchmaking.SetLobbyData(currentLobby, "HintsOn", "t");
            SteamMatchmaking.SetLobbyData(currentLobby, "TimeOn", "t");
            SteamMatchmaking.SetLobbyData(currentLobby, "hintsUsed", "-1");
            SteamMatchmaking.SetLobbyData(currentLobby, "timeLeft", "-1");


		} else {
            // On failure the result code is logged and NetworkManager is told, and currentLobby
            // stays Nil.
            Debug.LogError(param.m_eResult);
            NetworkManager.instance.LobbyCreationFailure();
        }
    }

    public void JoinLobby(ulong lobbyId, bool isInvited = false) {
        // Ignored while a create or join is pending; a lobby this user is already in is left
        // first.
        if (!steamWorking) {
            if (currentLobby != CSteamID.Nil) {
                LeaveLobby();
            }
            members.Clear();

            CSteamID desiredLobby = (CSteamID)lobbyId;

            // Invited joins skip the invite-only check, while uninvited ones fail at once if the
            // lobby's inviteOnly data is t.
            if (!isInvited) {
                bool inviteOnly = SteamMatchmaking.GetLobbyData(desiredLobby, "inviteOnly").CompareTo("t") == 0;
                
                if (inviteOnly) {
                    NetworkManager.instance.LobbyJoinFailure();
                    return;
                }
            }  

            bool gameStarted = SteamMatchmaking.GetLobbyData(desiredLobby, "gameStarted").CompareTo("t") == 0;

            // A lobby that has already started is refused, so steamWorking stays false.
            if (!gameStarted) {
                SteamMatchmaking.JoinLobby(desiredLobby);
                steamWorking = true;
            } else {
                NetworkManager.instance.LobbyJoinFailure();
            }

            
        }
    }

    private void OnJoinRequested(GameLobbyJoinRequested_t param) {
        // NetworkManager is told about the invite first, and then the join runs as invited, which
        // bypasses the invite-only check.
        NetworkManager.instance.requestedLobbyByInvite();
        JoinLobby(param.m_steamIDLobby.m_SteamID, true);
    }

    private void OnLobbyEntered(LobbyEnter_t param) {
        // The pending flag is cleared whatever the outcome.
        steamWorking = false;
        if (param.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) {
            currentLobby = (CSteamID) param.m_ulSteamIDLobby;
            // This user's member data starts as not ready and without handshakes, and records the
            // local VR state.
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "allHandshakes", "f");
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "isVR", (NetworkManager.instance.isVR) ? "t" : "f");

            bool started = SteamMatchmaking.GetLobbyData(currentLobby, "gameStarted").CompareTo("t") == 0;

            // The game may have started between the check in JoinLobby and entering. This leaves
            // again and reports the join as failed.
            if (started) { //We tried to join a started game
                LeaveLobby();
                NetworkManager.instance.LobbyJoinFailure();
                return;
            } else { //We can join
                // Seeds members with everyone Steam lists in the lobby on entry.
                int numMembers = SteamMatchmaking.GetNumLobbyMembers(currentLobby);
                for (int i = 0; i < numMembers; i++) {
                    CSteamID memberId = SteamMatchmaking.GetLobbyMemberByIndex(currentLobby, i);
                    members.Add(memberId.m_SteamID);
                }
            }
            

            NetworkManager.instance.LobbyJoinSuccess();
        } else {
            NetworkManager.instance.LobbyJoinFailure();
            Debug.LogError(param.m_EChatRoomEnterResponse);
        }

        
    }

    /**
     * Leaves the current lobby. Can also be used to close a P2P game.
     */
    public void LeaveLobby() {
        // Closes the P2P session with every tracked member, leaves the lobby if in one and
        // refreshes the lobby list. When not in a lobby, it only closes sessions and requests the
        // list.
        foreach (ulong member in members) {
            SteamNetworking.CloseP2PSessionWithUser((CSteamID)member);
        }
        members.Clear();

        if (currentLobby != CSteamID.Nil) {
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
            SteamMatchmaking.LeaveLobby(currentLobby);
        }

        currentLobby = CSteamID.Nil;
        SteamMatchmaking.RequestLobbyList();
    }

    private void OnChatUpdate(LobbyChatUpdate_t param) {

        // Requests fresh lobby data on any membership change, so OnGetLobbyInfo later reconciles
        // members against Steam's list.
        SteamMatchmaking.RequestLobbyData(currentLobby);

        // members changes only when the value is exactly Entered for an unknown ID or exactly Left
        // for a known ID; anything else, such as Disconnected, is only logged.
        if (param.m_rgfChatMemberStateChange == (uint)EChatMemberStateChange.k_EChatMemberStateChangeEntered && !members.Contains(param.m_ulSteamIDUserChanged)) {
            members.Add(param.m_ulSteamIDUserChanged);
        } else if (param.m_rgfChatMemberStateChange == (uint)EChatMemberStateChange.k_EChatMemberStateChangeLeft && members.Contains(param.m_ulSteamIDUserChanged)) {
            members.Remove(param.m_ulSteamIDUserChanged);
        } else {
            Debug.LogWarning("Chat Update " + param.m_rgfChatMemberStateChange + " was not understood");
        }

        // Any roster change clears the local user's ready flag, so the user must mark ready again.
        if (MyReady) {
            SetReady(false);
        }
    }

    private void OnGetLobbyInfo(LobbyDataUpdate_t param) {

        // While in a lobby this rebuilds members from Steam's list; outside a lobby the update
        // belongs to a listed lobby, and the list is refreshed.
        if (currentLobby != CSteamID.Nil) {

            int numMembers = SteamMatchmaking.GetNumLobbyMembers(currentLobby);

            List<ulong> temp = new List<ulong>();

            for (int i = 0; i < numMembers; i++) {
                CSteamID member = SteamMatchmaking.GetLobbyMemberByIndex(currentLobby, i);
                temp.Add(member.m_SteamID);
                if (!members.Contains(member.m_SteamID)) {
					members.Add(member.m_SteamID);
				}
			}

            // Removes tracked IDs that Steam no longer lists. q advances only when nothing was
            // removed, because a removal shifts the next ID into position q. Example: with members
            // [A,B,C] and temp [A,C], B is removed at q=1 and C is then checked at q=1.
            int q = 0;
            while (q < members.Count){
                if (!temp.Contains(members[q])){
					members.Remove(members[q]);
				} else {
                    q++;
                }
            }
            
			NetworkManager.instance.LobbyDataUpdate();
		} else {
            NetworkManager.instance.LobbyListUpdate();
        }
    }

    public string GetMemberName(ulong member) {
        return SteamFriends.GetFriendPersonaName((CSteamID)member);
    }

    /**
     * Sets the local user's ready status
     */
    public void SetReady(bool toSet) {
        if(toSet) {
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "t");
        } else {
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
        }
    }

    public void SetGameStarted(bool toSet) {
        // Only the lobby owner changes gameStarted through this method, while the GameStarted
        // setter has no such check.
        if (IsLocalOwner) {
            if (toSet) {
                SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "t");
            } else {
                SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "f");
            }
        }
    }

    /**
     * Send data to a specific user
     */
    public void sendData(ulong remoteId, byte[] data, bool unreliable) {
        // Packets addressed to the local ID are never sent, and delivery is reliable unless
        // unreliable is true.
        if (remoteId != LocalId) {
            if (!unreliable) {
                SteamNetworking.SendP2PPacket((CSteamID)remoteId, data, (uint)data.Length, EP2PSend.k_EP2PSendReliable);
            } else {
                SteamNetworking.SendP2PPacket((CSteamID)remoteId, data, (uint)data.Length, EP2PSend.k_EP2PSendUnreliable);
            }
        }
    }

    /*
     **************************************************************************
     * Getters and Setters
     **************************************************************************
     */

    /*
     * Lobby Level getters and setters
     */
    public int LobbyLevel {
        get {
            // Unreadable level data reads as 0, and the setter stores the number as decimal text.
            int ret = 0;
            if (!int.TryParse(SteamMatchmaking.GetLobbyData(currentLobby, "level"), out ret)) {
				ret = 0;
			}
            return ret;
        } set {
            SteamMatchmaking.SetLobbyData(currentLobby, "level", value.ToString());
        }
    }

    /*
     * Local name getter
     */
    public string LocalName {
        get {
            return SteamFriends.GetPersonaName();
        }
    }

    /*
     * Gets localuser's ready state
     */
    public bool MyReady {
        get {
            // Reads this user's own ready data through myId.
            return SteamMatchmaking.GetLobbyMemberData(currentLobby, myId, "ready").CompareTo("t") == 0;
        }
    }

    /*
     * Gets the owner of the lobby
     */
    public ulong LobbyOwner {
        get {
            return SteamMatchmaking.GetLobbyOwner(currentLobby).m_SteamID;
        }
    }

    /*
     * Is the local user the owner
     */
    public bool IsLocalOwner {
        get {
            // True only when the current lobby's owner ID equals this user's 64-bit ID.
            return SteamMatchmaking.GetLobbyOwner(currentLobby).m_SteamID == myId.m_SteamID;
        }
    }

    public bool LobbyPrivacy {
        get {
            return SteamMatchmaking.GetLobbyData(currentLobby, "inviteOnly").CompareTo("t") == 0;
        } set {
            if (value) {
                SteamMatchmaking.SetLobbyData(currentLobby, "inviteOnly", "t");
            }  else {
                SteamMatchmaking.SetLobbyData(currentLobby, "inviteOnly", "f");
            }
        }
    }

    public bool ChallengeMode {
        get {
            return SteamMatchmaking.GetLobbyData(currentLobby, "challengeMode").CompareTo("t") == 0;
        } set {
            if (value) {
                SteamMatchmaking.SetLobbyData(currentLobby, "challengeMode", "t");
            }
            else {
                SteamMatchmaking.SetLobbyData(currentLobby, "challengeMode", "f");
            }
        }
    }

	public bool HintsOn{
		get {
			return SteamMatchmaking.GetLobbyData(currentLobby, "HintsOn").CompareTo("t") == 0;
		} set {
			if (value) {
				SteamMatchmaking.SetLobbyData(currentLobby, "HintsOn", "t");
			}
			else {
				SteamMatchmaking.SetLobbyData(currentLobby, "HintsOn", "f");
			}
		}
	}

	public bool TimeOn{
		get {
			return SteamMatchmaking.GetLobbyData(currentLobby, "TimeOn").CompareTo("t") == 0;
		} set {
			if (value) {
				SteamMatchmaking.SetLobbyData(currentLobby, "TimeOn", "t");
			}
			else {
				SteamMatchmaking.SetLobbyData(currentLobby, "TimeOn", "f");
			}
		}
	}

	public int HintsUsed{
		get {
			
			int amnt = 0;
			// When parsing fails, TryParse leaves amnt at 0.
			int.TryParse(SteamMatchmaking.GetLobbyData(currentLobby, "hintsUsed"), out amnt);
			return amnt;
			
		} set {
			SteamMatchmaking.SetLobbyData(currentLobby, "hintsUsed", value.ToString());
		}
	}

	public float TimeLeft{
		get {
			
			float amnt = 0;
			// Parsed with the invariant culture to match the setter; unreadable data gives 0.
			float.TryParse(SteamMatchmaking.GetLobbyData(currentLobby, "timeLeft"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out amnt);
			return amnt;
			
		} set {
			// Written and read in the invariant float format, so every member's locale reads the same value.
			SteamMatchmaking.SetLobbyData(currentLobby, "timeLeft", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}

    public ulong LocalId {
        get { return myId.m_SteamID; }
    }

    public bool GameStarted {
        get {
            return SteamMatchmaking.GetLobbyData(currentLobby, "gameStarted").CompareTo("t") == 0;
        } set {
            if (value) {
                SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "t");
            } else {
                SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "f");
            }
        }
    }

    /*
     **************************************************************************
     * Callbacks
     **************************************************************************
     */

    private void OnP2PSessionConenctFail(P2PSessionConnectFail_t result)
    {
        Debug.Log("[" + P2PSessionConnectFail_t.k_iCallback + " - P2PSessionConnectFail] - " + result.m_steamIDRemote + " -- " + result.m_eP2PSessionError);
    }

    private void OnSocketStatusCallback(SocketStatusCallback_t result)
    {
       Debug.Log("[" + SocketStatusCallback_t.k_iCallback + " - SocketStatusCallback] - " + result.m_hSocket + " -- " + result.m_hListenSocket + " -- " + result.m_steamIDRemote + " -- " + result.m_eSNetSocketState);
    }

    private void OnP2PSessionRequest(P2PSessionRequest_t request) {

        CSteamID someoneId = request.m_steamIDRemote;

        // Only peers in members get a session; a request from anyone else is not accepted and is
        // logged.
        if (members.Contains(someoneId.m_SteamID)) { //From someone in our lobby
            SteamNetworking.AcceptP2PSessionWithUser(someoneId);
        } else {
            Debug.LogError("P2P Error: Unexpected session request from " + SteamFriends.GetFriendPersonaName(someoneId));
        }
    }

    private void OnApplicationQuit() {
        // Repeats LeaveLobby's cleanup without requesting a new lobby list.
        foreach (ulong member in members) {
            SteamNetworking.CloseP2PSessionWithUser((CSteamID)member);
        }
        members.Clear();
        if (currentLobby != CSteamID.Nil) {
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
            SteamMatchmaking.LeaveLobby(currentLobby);
        }
    }

    public void ActivateInviteOverlay(){
        // Only the lobby owner can open the Steam invite dialog for the current lobby.
        if (IsLocalOwner) {
            SteamFriends.ActivateGameOverlayInviteDialog(currentLobby);
        }
    }
}
