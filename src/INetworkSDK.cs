/*
 * Abstraction over a lobby-based multiplayer service. It covers creating, listing, joining and
 * leaving lobbies, and reading each member's name, ready state and VR state. It also holds
 * lobby-wide game settings such as privacy, challenge mode, hints and time, and offers raw byte
 * messaging to one remote member and checks on DLC ownership.
 */
using System.Collections.Generic;
using UnityEngine;

public interface INetworkSDK {
    int LobbyLevel { get; set; }
    string LocalName { get; }
    bool MyReady { get; }
    ulong LobbyOwner { get; }
    bool IsLocalOwner { get; }
    bool LobbyPrivacy { get; set; }
    bool ChallengeMode { get; set; }
    bool HintsOn { get; set; }
    bool TimeOn { get; set; }
    int HintsUsed { get; set; }
    float TimeLeft { get; set; }
    ulong LocalId { get; }
    bool GameStarted { get; set; }
    void Init();
    bool GetMemberVRState(ulong memberId);
    List<ulong> GetMembers();
    bool GetMemberReady(ulong memberId);
    List<Lobby> GetLobbies();
    void CreateLobby(string name);
    void JoinLobby(ulong lobbyId, bool isInvited = false);
    void LeaveLobby();
    string GetMemberName(ulong member);
    void SetReady(bool toSet);
    void SetGameStarted(bool toSet);
    /// <summary>
    /// The unreliable flag selects an unreliable send for this payload instead of a reliable one.
    /// </summary>
    void sendData(ulong remoteId, byte[] data, bool unreliable);
    void RequestList();
    Lobby GetLobbyByID(ulong lobbyID);
    void ActivateInviteOverlay();
    bool OwnsDLC(uint dlc, bool prompt = true);
}
