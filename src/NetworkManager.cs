/*
 * Central hub for the lobby and peer messaging. It wraps a backend, a SteamworksSDK component by
 * default, for lobby creation, joining, members and lobby data, and it routes every incoming
 * packet by its 4-byte header. Headers 0 to 3 are reserved for the handshake, P2PManager, the
 * voice object and ChallengeManager; any other header indexes connectedObjects, where scene
 * NetworkObjects register by netID. The handshake fills givenPlaces, which gives each member a
 * place, and that place selects the band of dynamic object IDs the member hands out. A scene load
 * clears the registry and drops incoming packets until the new scene reports it has loaded.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.XR;
using Valve.VR.InteractionSystem;
using UnityEngine.SceneManagement;


public class NetworkManager : Singleton<NetworkManager>
{
    public static int lobbySize = 6;
    public bool isVR;
    public bool Oculus;
    // number of Steam ids of lobby members in the current game, first slot is reserved for your id 
    private ulong[] givenPlaces; //indicies of participating users, all others will be 0
    public int myNetworkPlace; //used in scoreboard

    [HideInInspector]
    public UnityEvent networkplacechangedhook;
    
    /// <summary>
    /// Local mirrors of lobby settings; the public getters read the backend instead.
    /// </summary>
    bool TimeOn = true;//Ugly hax, tracks UI sent remotely
    bool HintsOn = true;//Ugly hax, tracks UI sent remotely
    bool ChallengeMode = false;
    bool InviteOnly = false;
    INetworkSDK backend;
    //Enums for different header codes
    private int headerSize = 4;
    private int handshakeHeader = 0;
    private int p2pHeader = 1;
    private int voiceHeader = 2;//should be nonchangable over game clones
    private int challengeHeader = 3;//should be non changeable over game clones
    /// <summary>
    /// Size of connectedObjects and so the range of headers that can reach an object;
    /// maxDynamicObjects is the size of each place's band of runtime IDs at the top of that range.
    /// </summary>
    private int maxConnectedObjects = 67536;
    private int maxDynamicObjects = 2000;
    [HideInInspector]
    public NetworkObject[] connectedObjects;
    private int _latestConnectedObject = 0;

    public int LocalNetworkPlace
    {
        get
        {
            return myNetworkPlace;
        }
    }

    /// <summary>
    /// Reads the backend's mode, not the local ChallengeMode field.
    /// </summary>
    public bool isChallenge
    {
        get
        {
            return backend.ChallengeMode;
        }
    }

    public bool hintsAllowed
    {
        get
        {
            return backend.HintsOn;
        }
    }

    public bool timeMode
    {
        get
        {
            return backend.TimeOn;
        }
    }

    public int challengeNetID
    {
        get
        {
            return challengeHeader;
        }
    }

    public int latestConnectedObject
    {
        get
        {
            // The counter cycles from 1 to 2000. Example with 67536 slots: place 0 first gets
            // 67535 - 2000 + 1 = 65536, and place 1 gets 67535 - 4000 + 1 = 63536. The bands of
            // different places don't overlap.
            _latestConnectedObject = _latestConnectedObject % maxDynamicObjects + 1;
            return (connectedObjects.Length -1) - (maxDynamicObjects * (myNetworkPlace+1)) + _latestConnectedObject;
        }
    }

	bool loading = false;

    bool inLobby = false;
    /// <summary>
    /// Set by CreateLobby, JoinLobby or requestedLobbyByInvite, so that LobbyJoinSuccess marks
    /// inLobby and sends the handshake once.
    /// </summary>
    bool requestedLobby = false; //used to tell us if we are to become the lobby owner, or we join other peoples lobbies
    
    int currentScene = 0; //hardcoded for Introduction

    public int currScene
    {
        get
        {
            return currentScene;
        }
    }
    public bool _voice = false;
    public float voicechatdelay = 0.02f;
	[HideInInspector]
	public float heightAdjust;

    bool gameStarted = false;
    /// <summary>
    /// Seconds until a non-owner may toggle ready again; Update counts it down.
    /// </summary>
    float readyDelay = 1f;
    [HideInInspector]
    public int tutorialScene = 1;

    public Events myEvents;
   [System.Serializable]
    public class Events
    {
        public UnityEvent OnLobbyListInfo;
        public UnityEvent OnLobbyInfo;
        public UnityEvent OnPlayerChange;
        public UnityEvent OnJoinLobby;
        public UnityEvent OnExitLobby;
    }
  
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += sceneLoaded;
		// "-inVR" and "-inVROculus" turn VR on, the latter also setting Oculus; other arguments
		// leave isVR as serialized.
		string[] args = System.Environment.GetCommandLineArgs();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i].CompareTo("-inVR") == 0)
			{
				isVR = true;
			}
            else if (args[i].CompareTo("-Viveport") == 0)
            {
                continue;
            }
            else if (args[i].CompareTo("-inVROculus") == 0)
            {
                isVR = true;
                Oculus = true;
            }
        }

        // Voice is flipped here and flipped back outside VR, so only VR runs end with _voice
        // inverted from its serialized value.
        toggleVoice();
        
        if (!isVR)
        {
            
            toggleVoice();
            SteamVR.SafeDispose();
            XRSettings.enabled = false;
            Application.targetFrameRate = 60;
        }
        // With no backend assigned, a SteamworksSDK component is added, and Start calls its Init.
        if (backend == null)
        {
            backend = gameObject.AddComponent<SteamworksSDK>();
        }
    }

    void OnEnable()
    {
        // The registry is allocated on enable so scene NetworkObjects can register through
        // connectObject.
        connectedObjects = new NetworkObject[maxConnectedObjects];
    }

    void Start()
    {
        backend.Init();
    }

    void Update()
    {
        readyDelay -= Time.deltaTime;
    }

    #region extern
    public void CreateLobby()
    {
        string newname = backend.LocalName + "'s game";
        requestedLobby = true;
        //create our lobby of lobbysize. Myself is one of the players.
        givenPlaces = new ulong[lobbySize];
        givenPlaces[0] = backend.LocalId; //(in theory GameAppID)
        for (int i = 1; i < givenPlaces.Length; i++)
        {
            givenPlaces[i] = 0;
        }
        backend.CreateLobby(newname);
    }
    public void JoinLobby(ulong lobbyId, bool isInvited = false)
    {
        requestedLobby = true;
        backend.JoinLobby(lobbyId, isInvited);
        //create our lobby of lobbysize. Myself is one of the players.
        givenPlaces = new ulong[lobbySize];
        for (int i = 0; i < givenPlaces.Length; i++)
        {
            givenPlaces[i] = 0;
        }
    }
    public void LeaveLobby()
    {
        if (LobbyUIManager.instance)
        {
            LobbyUIManager.instance.OnLeaveLobby.Invoke();
        }
        backend.LeaveLobby();
        inLobby = false;
        RefreshList();
        P2PManager.instance.StopSendingData();
        PlayerManager.instance.RemoveAllPlayers();
        // Leaving from inside a game also sends this client back to scene 0.
        if (currScene != 0)
        {
            LoadScene();
        }
    }

    public void RefreshList()
    {
        backend.RequestList();
    }

    public void TogglePrivacy(bool forceoff = false)
    {
        if (forceoff)
        {
            InviteOnly = false;
        } else
        {
            InviteOnly = !InviteOnly;
        }
        backend.LobbyPrivacy = InviteOnly;
    }

    public void ToggleChallengeMode()
    {
        ChallengeMode = !ChallengeMode;
        backend.ChallengeMode = ChallengeMode;
    }

    public void ToggleHints(bool forceoff = false)
    {
        if (forceoff)
        {
            // Passing true forces hints back on rather than toggling them; ToggleTime does the
            // same for the timer.
            HintsOn = true;
        } else
        {
            HintsOn = !HintsOn;
        }
        backend.HintsOn = HintsOn;
    }

    public void ToggleTime(bool forceoff = false)
    {
        if (forceoff)
        {
            TimeOn = true;
        } else
        {
            TimeOn = !TimeOn;
        }
        backend.TimeOn = TimeOn;
    }

    public int hintsUsed
    {
        get { return backend.HintsUsed; }
        set { backend.HintsUsed = value; }
    }

    public float timeLeft
    {
        get { return backend.TimeLeft; }
        set { backend.TimeLeft = value; }
    }

    public void SetLevel(int level)
    {
        //check if owner
        //check if not in game
        if (IsLocalOwner() && !gameStarted)
        {
            backend.LobbyLevel = level;
        }
    }
    #endregion

    #region intern
    //Steamworks functions. each forwards to the backEnd abstract class
    public void LobbyCreationFailure()
    {
        LobbyUIManager.instance.CreateFailed();
    }
    public void LobbyJoinSuccess()
    {
        // Covers joins that didn't pass through JoinLobby or CreateLobby, so givenPlaces is never
        // null here.
        if (givenPlaces == null)
        {
            givenPlaces = new ulong[lobbySize];
            for (int i = 0; i < givenPlaces.Length; i++)
            {
                givenPlaces[i] = 0;
            }
        }
        LobbyUIManager.instance.LobbyJoined();
        LobbyUIManager.instance.SetLevel(GetLevel());
        // The handshake goes out only for a join this client asked for, and only once because the
        // flag is then cleared.
        if (requestedLobby)
        {
            inLobby = true;
            OnJoinLobbySendHandshakes();
            requestedLobby = false;
        }
        P2PManager.instance.StartSendingData();
    }
    public void LobbyJoinFailure()
    {
        LobbyUIManager.instance.JoinFailed();
        Debug.LogError("Was unable to join lobby");
    }
    public void LobbyListUpdate()
    {
        myEvents.OnLobbyListInfo.Invoke();
    }
    public void LobbyDataUpdate()
    {
        //Update level
        if (!IsLocalOwner() && LobbyUIManager.instance)
        {
            LobbyUIManager.instance.SetLevel(GetLevel());
        }
        List<ulong> members = backend.GetMembers();
        foreach (ulong member in members)
        {
            //add new players if needed, possibly do network handshake to get chosen player slot
            if (!PlayerManager.instance.ExistsPlayer(member))
            {
                bool isVR = backend.GetMemberVRState(member);
                string name = backend.GetMemberName(member);
                PlayerManager.instance.AddPlayer(member, name, isVR);
            }
            //update changeable player data
            PlayerManager.instance.SetName(member, backend.GetMemberName(member));
            PlayerManager.instance.SetPlayerReady(member, backend.GetMemberReady(member));
            PlayerManager.instance.SetVR(member, backend.GetMemberVRState(member));
        }

        //remove unpresent players
        List<ulong> cur = PlayerManager.instance.GetPlayers();
        foreach (ulong player in cur)
        {
            // A departed member's place is freed so the owner can give it to the next handshake.
            if (!members.Contains(player))
            {
                for (int i = 0; i < givenPlaces.Length; i++)
                {
                    if (givenPlaces[i] == player)
                    {
                        givenPlaces[i] = 0;
                        break;
                    }
                }
                PlayerManager.instance.RemovePlayer(player);
            }
        }

        // Non-owners follow the backend's started flag: a change to started loads the chosen
        // level, and a change back loads scene 0.
        if (inLobby && !IsLocalOwner())
        {
            if (backend.GameStarted && !gameStarted)
            { gameStarted = true; LoadScene(GetLevel()); }
            else if (!backend.GameStarted && gameStarted)
            { gameStarted = false; LoadScene(); }
        }
        
        myEvents.OnLobbyInfo.Invoke();
    }
    public void ParseMessage(ulong remoteId, byte[] data)
    {
        //pull length of message, header out
        if (data == null || data.Length < headerSize)
        {
            return;
        }
        byte[] restOfData = new byte[data.Length - headerSize];
        System.Buffer.BlockCopy(data, headerSize, restOfData, 0, restOfData.Length);
        // The header is read with BitConverter, the same call sendToAll uses to write it.
        int header = System.BitConverter.ToInt32(data, 0);
        // Packets that arrive during a scene load are dropped, since the registry was just
        // cleared.
        if (loading)
        {
            return;
        }
        //example of handshake parse
        
        if (header == handshakeHeader)
        {
            ulong[] temp = new ulong[restOfData.Length / 8];
            System.Buffer.BlockCopy(restOfData, 0, temp, 0, temp.Length * 8);

            // A joiner's request carries one id, fewer than lobbySize - 1; the owner's reply
            // carries the full table of lobbySize ids and takes the else branch.
            if (temp.Length < lobbySize - 1)
            {
                
                if (IsLocalOwner())
                {
                    // Finds the first free slot. Example: the table [owner, A, 0, 0, 0, 0] puts
                    // the new member at place 2.
                    int nextindex = 0;
                    while( nextindex < givenPlaces.Length && givenPlaces[nextindex] != 0){
                        nextindex ++;
                    }
                    if (nextindex >= givenPlaces.Length)
                    {
                        // When the table is full, the last place is overwritten.
                        nextindex = givenPlaces.Length - 1;
                        Debug.LogError("Next index was longer than lobbysize, did someone leave and we didn't reset their givenplaces?");
                    }
                    givenPlaces[nextindex] = remoteId;
                    sendToAll(handshakeHeader, givenPlaces);
                    networkplacechangedhook.Invoke();
                    myEvents.OnLobbyInfo.Invoke();
                }
            } else
            {
                // Takes the owner's table and finds this client's place in it; myNetworkPlace
                // keeps its old value if the local id isn't listed.
                givenPlaces = temp;
                for (int i = 0; i < givenPlaces.Length; i ++)
                {
                    if (givenPlaces[i] == GetLocalId())
                    {
                        myNetworkPlace = i;
                    }
                }
                networkplacechangedhook.Invoke();
                myEvents.OnLobbyInfo.Invoke();
            }
            return;
        }
        if (header == p2pHeader)
        {
            P2PManager.instance.Parse(remoteId, restOfData);
            return;
        }
        if (header == voiceHeader)
        {
            // Voice packets go to whichever object registered at index 2.
            connectedObjects[voiceHeader].parse(remoteId, restOfData);
            return;
        }
        if (header == challengeHeader)
        {
            ChallengeManager.instance.Parse(remoteId, restOfData);
            return;
        }
        //static ID will call the object's unique call
        if (header >= 0 && header < connectedObjects.Length && connectedObjects[header] != null && !isChallenge)
        {
            connectedObjects[header].parse(remoteId, restOfData);
            return;
        }
        // Uses the local ChallengeMode field, not the backend's isChallenge.
        if (!ChallengeMode)
        {
            Debug.LogError("P2P message Error: Did not understand target! (header is wrong?)");
        }
    }
    public void LoadScene(int level = 0)
    {
        currentScene = level;
        if (level == 0)
        {
            // Returning to scene 0 clears the started flag and un-readies this client, and the
            // owner also turns hints and the timer back on.
            backend.SetGameStarted(false);
            gameStarted = false;
            ToggleReady(true);

            if (IsLocalOwner())
            {
                ToggleHints(true);
                ToggleTime(true);
            }
        }

        // The registry is emptied before the load, and objects in the new scene register again
        // through setID.
        connectedObjects = new NetworkObject[maxConnectedObjects];

        // loading stays true until sceneLoaded fires, so ParseMessage ignores packets in between.
        loading = true;
        P2PManager.instance.StopSendingData();
        SceneManager.LoadSceneAsync(level);
    }

    void sceneLoaded(Scene s1, LoadSceneMode s2)
    {
        loading = false;
        PlayerManager.instance.ResetScene();
    }

    //helper for NetworkObject start
    public void connectObject(NetworkObject temp, int index)
    {
        
        // An index past the registry is ignored; an occupied slot is logged and then overwritten.
        if (index < connectedObjects.Length)
        {
            if (connectedObjects[index] != null)
            {

                    Debug.LogError(index.ToString() + " is being accessed by " + temp.gameObject.name + " but is occupied by " + connectedObjects[index].gameObject.name);
                
            }
            connectedObjects[index] = temp;
        }
    }
    //sends content to all steam ids
    public void sendToAll(int target, byte[] temp, bool unreliable = false)
    {
        // Nothing is sent outside a lobby unless the backend reports a started game.
        if (GetInLobby() || backend.GameStarted)
        {
            // A packet is the 4-byte header followed by the payload, so a 12-byte payload goes out
            // as 16 bytes.
            byte[] headercode = System.BitConverter.GetBytes(target);
            byte[] tosend = new byte[temp.Length + headercode.Length];
            System.Buffer.BlockCopy(headercode, 0, tosend, 0, headercode.Length);
            System.Buffer.BlockCopy(temp, 0, tosend, headercode.Length, temp.Length);
            List<ulong> members = backend.GetMembers();
            foreach (ulong member in members)
            {
            	// Sent separately to each member the backend lists.
            	backend.sendData(member, tosend, unreliable);
            }
        }
    }
    public void sendToAll(int target, string temp, bool unreliable = false)
    {
        char[] target2 = temp.ToCharArray();
        // Strings go as UTF-16 chars, 2 bytes each.
        byte[] tempBytes = new byte[target2.Length * 2];
        System.Buffer.BlockCopy(target2, 0, tempBytes, 0, target2.Length * 2);
        sendToAll(target, tempBytes, unreliable);
    }
    public void sendToAll(int target, float[] temp, bool unreliable = false)
    {
        // Four bytes per float.
        byte[] tempBytes = new byte[temp.Length * 4];
        System.Buffer.BlockCopy(temp, 0, tempBytes, 0, tempBytes.Length);
        sendToAll(target, tempBytes, unreliable);
    }
    public void sendToAll(int target, ulong[] temp, bool unreliable = false)
    {
        // Eight bytes per ulong.
        byte[] tempBytes = new byte[temp.Length * 8];
        System.Buffer.BlockCopy(temp, 0, tempBytes, 0, tempBytes.Length);
        sendToAll(target, tempBytes, unreliable);
    }
    public void sendToAll(int target, int[] temp, bool unreliable = false)
    {
        // Four bytes per int.
        byte[] tempBytes = new byte[temp.Length * 4];
        System.Buffer.BlockCopy(temp, 0, tempBytes, 0, tempBytes.Length);
        sendToAll(target, tempBytes, unreliable);
    }
    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= sceneLoaded;
        // The base Singleton's OnDestroy also runs.
        base.OnDestroy();
    }

    public bool GetInLobby()
    {
        return inLobby;
    }


    bool checkAllReady()
    {
        List<ulong> members = backend.GetMembers();
        // An empty member list counts as all ready.
        foreach (ulong member in members)
        {
            if (backend.GetMemberReady(member) == false)
            {
                return false;
            }
        }
        return true;
    }
    public void ToggleReady(bool forceoff = false)
    {
        if (forceoff)
        {
            backend.SetReady(false);
        } else if (GetLevel() > -1)
        {
            if (backend.IsLocalOwner)
            {
                // The owner's toggle starts the game as soon as every listed member, the owner
                // included, is ready.
                backend.SetReady(!backend.MyReady);
                if (checkAllReady())
                {
                    SetGameStarted(true);
                }
            } else if (readyDelay <= 0)
            {
                //remote stuff has a small ready delay to try and prevent spam
                readyDelay = 1f;
                backend.SetReady(!backend.MyReady);
                myEvents.OnLobbyInfo.Invoke();
            }
        } else
        {
            Debug.Log("Please select a level");
        }
    }

    public int GetLevel()
    {
        return backend.LobbyLevel;
    }

    public void SetGameStarted(bool toSet)
    {
        backend.SetGameStarted(toSet);
        // Starting loads the lobby's level, and stopping loads scene 0.
        if (toSet)
        {
            LoadScene(GetLevel());
        }
        else
        {
            LoadScene(0);
        }
    }
    public void Kick(ulong memberId)
    {
        if (IsLocalOwner())
        {
            P2PManager.instance.SendKick(memberId);
        }
    }
    public void OnJoinLobbySendHandshakes()
    {
        Debug.Log("Sent handshake");
        // The request holds a single zero id; the owner tells a request from a reply by its
        // length, not its value.
        ulong[] handshake = new ulong[1];
        handshake[0] = 0;
        sendToAll(handshakeHeader, handshake);
    }
    public ulong GetOwner()
    {
        return backend.LobbyOwner;
    }
    public bool IsLocalOwner()
    {
        return backend.IsLocalOwner;
    }
    public ulong GetLocalId()
    {
        return backend.LocalId;
    }
    public List<Lobby> GetLobbies()
    {
        return backend.GetLobbies();
    }
    public Lobby GetLobbyByID(ulong lobbyID)
    {
        return backend.GetLobbyByID(lobbyID);
    }
    public void ActivateInviteOverlay()
    {
        backend.ActivateInviteOverlay();
    }
    public string GetMemberName(ulong member)
    {
        return backend.GetMemberName(member);
    }

    public void toggleVoice()
    {
        if (_voice)
        {
            _voice = false;
        }
        else
        {
            _voice = true;
        }
    }

    public void setVoice(bool toSet)
    {
        _voice = toSet;
    }
    public bool voice
    {
        get
        {
            return _voice;
        }
    }
    public int GetMemberCount()
    {
        return backend.GetMembers().Count;
    }

    public void requestedLobbyByInvite()
    {
        requestedLobby = true;
    }
    #endregion

    public ulong GetGivenPlaceByIndex(int index)
    {
        // An out-of-range index returns 0, the same value as a free place.
        if (index < 0 || index > givenPlaces.Length - 1)
        {
            return 0;
        }
        return givenPlaces[index];
    }
}
