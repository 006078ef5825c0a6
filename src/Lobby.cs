/*
 * Holds one lobby's listing data as an asset: name, ID, member count, started, private and
 * challenge flags, and a level that defaults to 2.
 */
using UnityEngine;

public class Lobby : ScriptableObject
{
    public string LobbyName;
    public ulong lobbyID;
    public int memberCount;
    public bool gameStarted;
    public bool isPrivate;

    public bool challengeMode;

    public int level = 2;
}
