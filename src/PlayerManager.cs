/*
 * Keeps the lobby roster as parallel lists that share one index per member: id, VR flag, ready
 * flag, name and avatar wrapper. Remote members get an avatar spawned at the spawn point. The
 * local member's objects slot holds null, because its wrapper is kept in LocalPlayer instead.
 * ResetScene rebuilds the local player and every remote avatar for a new scene, then starts pose
 * sending through P2PManager. The getters answer for the local id from local state and search the
 * lists for everyone else.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerManager : Singleton<PlayerManager> {
    /// <summary>
    /// Every add and remove must touch all five lists together, or indices stop matching between
    /// them.
    /// </summary>
    List<ulong> members;
    List<bool> areVR;
    List<bool> ready;
    List<playerWrapper> objects;
    List<string> names;

    bool isVR;

    GameObject myObject;
    /// <summary>
    /// Local copy of this client's ready flag. GetMemberReady returns it for the local id instead
    /// of reading the list.
    /// </summary>
    bool myReady;

    public GameObject NoVRPrefab;
    public GameObject VRLocalPrefab;
    public GameObject VROtherPrefab;

    playerWrapper LocalPlayer;

    private ulong myID {
        get { return NetworkManager.instance.GetLocalId(); }
    }

    /// <summary>
    /// Set only by ResetScene. Spawning a remote avatar dereferences it, so ResetScene must run
    /// before AddPlayer is called for a remote member.
    /// </summary>
    GameObject spawn;

    private void Awake() {
        myReady = false;

        members = new List<ulong>();
        areVR = new List<bool>();
        objects = new List<playerWrapper>();
        names = new List<string>();
        ready = new List<bool>();
    }

    // Start is called before the first frame update
    void Start() {
        isVR = NetworkManager.instance.isVR;

        myReady = false;
    }

    public void SetPlayerReady(ulong member, bool toSet) {
        for(int i = 0; i < members.Count; i++) {
            if(member == members[i]) {
                ready[i] = toSet;
                if(member == myID) {
                    myReady = toSet;
                }
                break;
            }
        }
    }

    //Add player to our list of players
    public void AddPlayer(ulong member, string name, bool isVR) {
        // The new member goes at the end of the lists, so objects receives its entry at the same
        // index: either a spawned wrapper or null for the local member.
        members.Add(member);
        areVR.Add(isVR);
        ready.Add(false);
        names.Add(name);

        if(member != myID) {
            SpawnNetworkPlayer(members.Count - 1);
        } else {
            objects.Add(null);
        }
    }

    public void SetVR(ulong member, bool toSet) {
        for(int i = 0; i < members.Count; i++) {
            if(member == members[i]) {
                if(areVR[i] != toSet) {
                    areVR[i] = toSet;
                }
                break;
            }
        }
    }

    public void SetName(ulong member, string name) {
        for(int i = 0; i < members.Count; i++) {
            if(member == members[i]) {
                names[i] = name;
                break;
            }
        }
    }

    public bool ExistsPlayer(ulong member) {
        return members.Contains(member);
    }

    /// <summary>
    /// Returns a copy, so callers can change it without touching the roster.
    /// </summary>
    public List<ulong> GetPlayers() {
        List<ulong> toRet = new List<ulong>();

        foreach(ulong id in members) {
            toRet.Add(id);
        }

        return toRet;
    }

    //Remove and destroy Game Object
    public void RemovePlayer(ulong member) {
        // IndexOf gives -1 for an unknown id, and RemoveAt(-1) then throws.
        int index = members.IndexOf(member);
        members.RemoveAt(index);
        areVR.RemoveAt(index);
        ready.RemoveAt(index);
        names.RemoveAt(index);

        // The wrapper lives on the avatar object itself, so this destroys the avatar, and the
        // wrapper's OnDestroy releases anything it held.
        Destroy(objects[index].gameObject);

        objects.RemoveAt(index);
    }

    public void RemoveAllPlayers() {
        int count = members.Count;

        // Removal shifts the later entries down, so the loop always inspects index offset, and
        // offset moves past only the local entry. With [A, me, B]: A is removed, me is skipped
        // (offset 1), then B is removed, leaving [me].
        int offset = 0;

        //Keep Me if Staying
        for(int index = 0; index < count; index++) {
            if(members[offset] != myID) {
                //Player is someone else, remove
                RemovePlayer(members[offset]);
            } else {
                //Player is self, skip deletion and increment counter
                offset++;
            }
        }
    }

    public void ResetScene() {
        // Emptied so the loop below can append wrappers in member order, keeping objects aligned
        // with members.
        objects.Clear();

        spawn = GameObject.FindGameObjectWithTag("SpawnPoint");

        if(spawn == null) {
            //use self; fine for testing, will be null on real scene though
            spawn = gameObject;
        }

        //We're part of a net scene
        GameObject playerObject;
        if(NetworkManager.instance.isVR) {
            playerObject = Instantiate(VRLocalPrefab, spawn.transform.position, spawn.transform.rotation);
        } else {
            Vector3 newPos = spawn.transform.position;

            // Non-VR bodies are raised half a unit above the spawn point, the same offset
            // teleportPlayer uses.
            newPos.y += 0.5f;

            playerObject = Instantiate(NoVRPrefab, newPos, spawn.transform.rotation);
            playerObject.GetComponent<FirstPersonController>().isLocalPlayer = true;
        }
        // The local player has no entry in objects. GetPlayer and GetLocalPlayer return this
        // wrapper instead.
        LocalPlayer = playerObject.AddComponent<playerWrapper>();
        LocalPlayer.construct(playerObject, NetworkManager.instance.isVR);

        for(int i = 0; i < members.Count; i++) {
            if(members[i] != myID) {
                SpawnNetworkPlayer(i);
            } else {
                objects.Add(null);
            }
        }

        // Calling StartSendingData while a send loop already runs has no effect.
        if(NetworkManager.instance.GetInLobby()) {
            //Start Sending Data from your local player
            P2PManager.instance.StartSendingData();

            //Reset Challenges
            ChallengeManager.instance.Reset();

            //Hide Avatars in Challenge Rooms
            if(NetworkManager.instance.isChallenge && NetworkManager.instance.currScene != 0) {
                // In challenge scenes other than scene 0, every renderer under each remote avatar
                // is disabled.
                foreach(playerWrapper player in objects) {
                    if(player != null) {
                        Renderer[] rends = player.gameObject.GetComponentsInChildren<Renderer>();

                        foreach(Renderer rend in rends) {
                            rend.enabled = false;
                        }
                    }
                }
            }
        } else {
            Debug.Log("Scene reset but was not in a lobby, did not start sending data");
        }
    }

    /// <summary>
    /// Skips the local null slot and any avatar without an IPlayer child.
    /// </summary>
    public void HideAllAvatars() {
        foreach(playerWrapper other in objects) {
            if(other != null) {
                IPlayer interfaceChild = other.GetComponentInChildren<IPlayer>();

                if(interfaceChild != null) {
                    interfaceChild.hideAvatar();
                }
            }
        }
    }

    //Spawn a network player
    void SpawnNetworkPlayer(int index) {
        // Appends to objects, so callers must spawn in index order with every earlier slot already
        // filled.
        bool vr = areVR[index];

        GameObject player;

        if(vr) {
            player = Instantiate(VROtherPrefab, spawn.transform.position, spawn.transform.rotation);
        } else {
            player = Instantiate(NoVRPrefab, spawn.transform.position, spawn.transform.rotation);
        }

        var interfaceChild = player.GetComponentInChildren<IPlayer>();

        if(interfaceChild != null) {
            interfaceChild.setMemberID(members[index]);
        } else {
            Debug.LogError("Did not find IPlayer on nonlocal prefab. Could not set member id");
        }

        playerWrapper playerWrapper = player.AddComponent<playerWrapper>();
        // Passing the name makes construct write it to the avatar's label. The local player is
        // built without one.
        playerWrapper.construct(player, vr, names[index]);

        //Add wrapper to GO of list
        objects.Add(playerWrapper);
    }

    public string GetMemberName(ulong member) {
        // The local name comes from NetworkManager, not from the names list.
        if(member == myID) {
            return NetworkManager.instance.GetMemberName(myID);
        } else {
            for(int i = 0; i < members.Count; i++) {
                if(member == members[i]) {
                    return names[i];
                }
            }
        }

        // An unknown member gives an empty string. The VR and ready getters give false, and
        // GetPlayer gives null.
        return string.Empty;
    }

    public bool GetMemberVR(ulong member) {
        if(member == myID) {
            return isVR;
        } else {
            for(int i = 0; i < members.Count; i++) {
                if(member == members[i]) {
                    return areVR[i];
                }
            }
        }

        return false;
    }

    public bool GetMemberReady(ulong member) {
        if(member == myID) {
            return myReady;
        } else {
            for(int i = 0; i < members.Count; i++) {
                if(member == members[i]) {
                    return ready[i];
                }
            }
        }

        return false;
    }

    public playerWrapper GetLocalPlayer() {
        return LocalPlayer;
    }

    public playerWrapper GetPlayer(ulong member) {
        if(member == myID) {
            return LocalPlayer;
        } else {
            for(int i = 0; i < members.Count; i++) {
                if(member == members[i]) {
                    return objects[i];
                }
            }
        }

        return null;
    }

    public int GetMemberCount() {
        return members.Count;
    }
}
