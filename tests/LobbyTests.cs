using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static World;

public class LobbyTests
{
    const ulong Me = SteamStandIn.LocalUserId;
    /// <summary>
    /// Header 0 with one zero ulong, twelve bytes in all; a joiner's first frame to the owner must
    /// equal it.
    /// </summary>
    static readonly byte[] Hello = Msg(0, new ulong[] { 0 });

    static byte[] Msg(int header, params Array[] parts)
    {
        List<byte> b = new List<byte>(BitConverter.GetBytes(header));
        foreach (Array p in parts)
        {
            // Buffer.ByteLength counts the bytes of a primitive array, so a ulong adds eight and a
            // char two.
            byte[] raw = new byte[Buffer.ByteLength(p)];
            Buffer.BlockCopy(p, 0, raw, 0, raw.Length);
            b.AddRange(raw);
        }
        return b.ToArray();
    }

    static (RemotePeer, CSteamID) PeerLobby(string inviteOnly = "f", string started = "f", int max = 6)
    {
        RemotePeer owner = new RemotePeer("Bob");
        // Bob's lobby has level 2, challenge mode on and the given privacy, started flag and
        // member limit.
        return (owner, owner.CreateLobby(new Dictionary<string, string> { { "name", "Bob's game" }, { "level", "2" },
            { "inviteOnly", inviteOnly }, { "gameStarted", started }, { "challengeMode", "t" } }, max));
    }

    static List<byte[]> Sent(RemotePeer p, int header)
    {
        return p.Received.Where(d => BitConverter.ToInt32(d, 0) == header).ToList();
    }

    static int PlaceListeners()
    {
        // The listener list is private, so it is read by reflection to count the runtime listeners
        // on the place-changed hook.
        return ((System.Collections.IList)typeof(UnityEngine.Events.UnityEventBase).GetField("m_Listeners",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(World.Net.networkplacechangedhook)).Count;
    }

    static Color PlaceColour(RemotePeer p)
    {
        // The material colour of the avatar's place text shows which place its member holds.
        return Avatar(p).GetComponentInChildren<NetPlaceTextColor>().GetComponent<MeshRenderer>().material.color;
    }

    [Fact]
    public void BootMakesTheNetworkManagerOnceAndSpawnsTheLocalPlayer()
    {
        World.Boot();
        Assert.NotNull(World.Net);
        Assert.NotNull(World.Net.GetComponent<SteamworksSDK>());
        Assert.Equal(60, Application.targetFrameRate);
        FirstPersonController player = World.Find<FirstPersonController>();
        Assert.True(player.isLocalPlayer);
        Transform spawn = GameObject.FindGameObjectWithTag("SpawnPoint").transform;
        // The player spawns half a unit above the tagged spawn point, facing the same way.
        Assert.Equal(spawn.position + new Vector3(0, 0.5f, 0), player.transform.position);
        Assert.Equal(spawn.rotation, player.transform.rotation);

        // Reloading the lobby scene must not create a second NetworkManager.
        SceneManager.LoadScene(Scenes.Lobby);
        Loop.Step(2);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<NetworkManager>());
    }

    [Fact]
    public void CreateLobbyOwnsItWithTheDefaultDataAndShowsTheLobbyPanel()
    {
        World.Lobby();
        CSteamID lobby = MyLobby();
        // The default data joined by |: the name, level -1, three flags off, then hints and time
        // on.
        Assert.Equal("Escapist's game|-1|f|f|f|t|t", string.Join("|", new[] { "name", "level", "gameStarted", "inviteOnly",
            "challengeMode", "HintsOn", "TimeOn" }.Select(k => SteamMatchmaking.GetLobbyData(lobby, k))));
        // The local user owns the lobby and holds place 0.
        Assert.Equal((Me, Me), (SteamMatchmaking.GetLobbyOwner(lobby).m_SteamID, World.Net.GetGivenPlaceByIndex(0)));
        Assert.True(Scenes.LobbyUI.lobbyPanel.activeSelf);
        Assert.False(Scenes.LobbyUI.lobbyBrowserPanel.activeSelf);

        // Creating again while already in a lobby makes no second one, so index 1 stays invalid.
        World.Net.CreateLobby();
        Loop.Step(2);
        MyLobby();
        Assert.False(SteamMatchmaking.GetLobbyByIndex(1).IsValid());
    }

    [Fact]
    public void ListsAndJoinsARemoteLobbyAndAdoptsTheOwnersPlaces()
    {
        World.Boot();
        var (bob, _) = PeerLobby();
        bool listed = false;
        World.Net.myEvents.OnLobbyListInfo.AddListener(() => listed = true);
        World.Net.RefreshList();
        Loop.Step(3);
        Lobby found = World.Net.GetLobbies().Single();
        Assert.True(listed);
        // memberCount 1 is Bob alone; the "t" and "f" strings read as true and false.
        Assert.Equal(("Bob's game", 1, 2, true, false, false), (found.LobbyName, found.memberCount, found.level, found.challengeMode, found.isPrivate, found.gameStarted));

        World.Net.JoinLobby(found.lobbyID);
        Loop.Step(4);
        Assert.Equal(bob.Id.m_SteamID, World.Net.GetOwner());
        Assert.Equal("Bob", Avatar(bob).GetComponentInChildren<playerName>().GetComponent<TextMesh>().text);
        // The first frame Bob receives is the hello.
        Assert.Equal(Hello, bob.Received.First());

        // Bob's list puts the local user at index 1, so the local place becomes 1 and Bob at index
        // 0 shows red.
        bob.Send(Msg(0, new ulong[] { bob.Id.m_SteamID, Me, 0, 0, 0, 0 }));
        Loop.Step(2);
        Assert.Equal(1, World.Net.LocalNetworkPlace);
        Assert.Equal(new Color(1, 0, 0), PlaceColour(bob));
        // A lobby with no level data reads as level 0.
        Assert.Equal(0, World.Net.GetLobbyByID(new RemotePeer("Cat").CreateLobby().m_SteamID).level);

        // joining another lobby closes the sessions with the old one's members
        World.Net.JoinLobby(PeerLobby().Item2.m_SteamID);
        Loop.Step(4);
        // A place list from the old lobby's owner is ignored after switching, so the place stays
        // 1.
        bob.Send(Msg(0, new ulong[] { bob.Id.m_SteamID, 0, Me, 0, 0, 0 }));
        Loop.Step(2);
        Assert.Equal(1, World.Net.LocalNetworkPlace);
    }

    [Theory]
    [InlineData("invite"), InlineData("started"), InlineData("full"), InlineData("starts while joining")]
    public void RefusedJoinsLeaveTheUserOutOfTheLobby(string kind)
    {
        World.Boot();
        // Each case sets one reason for refusal: invite only, already started or a one-member
        // limit; the last flips gameStarted after the join request.
        var (bob, lobby) = PeerLobby(kind == "invite" ? "t" : "f", kind == "started" ? "t" : "f", kind == "full" ? 1 : 6);
        World.Net.JoinLobby(lobby.m_SteamID);
        if (kind == "starts while joining") bob.SetLobbyData(lobby, "gameStarted", "t");
        Loop.Step(3);
        Assert.False(World.Net.GetInLobby());
        Assert.Equal(1, SteamMatchmaking.GetNumLobbyMembers(lobby));
        Assert.False(Scenes.LobbyUI.lobbyPanel.activeSelf);
        Assert.Equal("The lobby could not be joined.", Scenes.LobbyUI.messageText.GetComponent<TextMesh>().text);
    }

    [Fact]
    public void AnInviteJoinsAnInviteOnlyLobby()
    {
        World.Boot();
        var (bob, lobby) = PeerLobby("t");
        // The invite gets past the invite-only flag, and exactly one hello is sent to Bob.
        bob.InviteLocalUser(lobby);
        Loop.Step(3);
        Assert.True(World.Net.GetInLobby());
        Assert.Equal(2, SteamMatchmaking.GetNumLobbyMembers(lobby));
        Assert.Single(Sent(bob, 0));
    }

    [Fact]
    public void TheOwnerChangesTheSettingsAndCyclesLevelsUpToOnePastTheLastCompleted()
    {
        World.Boot();
        // With level 1 completed, Next cycles 2, 3, 4 and back to 2, so the fourth level, 5 (D),
        // is never offered; the trace reads 3B, 4C, 2A.
        PlayerPrefs.SetInt("levelCompleted", 1);
        Scenes.Levels.levels = new[] { 2, 3, 4, 5 };
        Scenes.Levels.textValues = new[] { "A", "B", "C", "D" };
        World.Net.CreateLobby();
        Loop.Step(4);
        CSteamID lobby = MyLobby();
        // Each toggle flips one flag from its default: inviteOnly and challengeMode to t, hints
        // and time to f.
        World.Net.TogglePrivacy();
        World.Net.ToggleChallengeMode();
        World.Net.ToggleHints();
        World.Net.ToggleTime();
        Assert.Equal("ttff", string.Concat(new[] { "inviteOnly", "challengeMode", "HintsOn", "TimeOn" }.Select(k => SteamMatchmaking.GetLobbyData(lobby, k))));

        string seen = "";
        for (int i = 0; i < 3; i++)
        {
            Scenes.Levels.Next();
            seen += SteamMatchmaking.GetLobbyData(lobby, "level") + Scenes.Levels.GetComponent<TextMesh>().text;
        }
        Assert.Equal("3B4C2A", seen);
    }

    [Fact]
    public void ANonOwnerCannotSetTheLevelAndFollowsTheOwners()
    {
        World.Boot();
        Scenes.Levels.levels = new[] { 2, 3 };
        Scenes.Levels.textValues = new[] { "A", "B" };
        var (bob, lobby) = PeerLobby();
        World.Net.JoinLobby(lobby.m_SteamID);
        Loop.Step(4);
        TextMesh text = Scenes.Levels.GetComponent<TextMesh>();
        // From a non-owner, SetLevel and Next change neither the lobby data nor the shown text.
        World.Net.SetLevel(3);
        Scenes.Levels.Next();
        Loop.Step(2);
        Assert.Equal(("2", "A"), (SteamMatchmaking.GetLobbyData(lobby, "level"), text.text));

        // The shown text follows the owner's level data.
        bob.SetLobbyData(lobby, "level", "3");
        Loop.Step(2);
        Assert.Equal("B", text.text);
    }

    [Fact]
    public void MembersJoiningAndLeavingSpawnAndRemoveTheirAvatars()
    {
        World.Lobby();
        CSteamID lobby = MyLobby();
        // The ready flags come from each member's data: Ann ready, Ben not.
        RemotePeer ann = RemoteJoins("Ann", vr: true), ben = RemoteJoins("Ben", ready: false);
        GameObject annAvatar = Avatar(ann);
        Assert.Equal(ann.Id.m_SteamID, annAvatar.GetComponent<InteractUse>().getMemberID());
        Assert.Equal("Ann", annAvatar.GetComponentInChildren<playerName>().GetComponent<TextMesh>().text);
        Assert.True(PlayerManager.instance.GetMemberReady(ann.Id.m_SteamID));
        Assert.False(PlayerManager.instance.GetMemberReady(ben.Id.m_SteamID));

        ann.LeaveLobby(lobby);
        Loop.Step(2);
        // Unity's overloaded == is needed to see the destroyed avatar as null.
        Assert.True(annAvatar == null);
        Assert.False(PlayerManager.instance.ExistsPlayer(ann.Id.m_SteamID));
    }

    [Fact]
    public void TheOwnerGivesEachHandshakeTheFirstFreePlaceAndAvatarsTakeItsColour()
    {
        World.Lobby();
        CSteamID lobby = MyLobby();
        // a user outside the lobby: its session is refused, so its hello is never read
        new RemotePeer("Eve").Send(Hello);
        RemotePeer ann = RemoteJoins("Ann", vr: true), ben = RemoteJoins("Ben");
        ann.Send(Hello);
        ben.Send(Hello);
        Loop.Step(2);
        ulong a = ann.Id.m_SteamID, b = ben.Id.m_SteamID;
        // Ann and Ben take the first free places, 1 and 2, after the owner's 0, and every member
        // gets the six-slot list.
        Assert.Equal(Msg(0, new ulong[] { Me, a, b, 0, 0, 0 }), Sent(ben, 0).Last());
        // Place 1 colours blue and place 2 green.
        Assert.Equal(new Color(0, 0, 1), Avatar(ann).GetComponentInChildren<NetPlaceMaterial>().GetComponent<Renderer>().material.color);
        Assert.Equal(new Color(0, 1, 0), PlaceColour(ben));

        ann.LeaveLobby(lobby);
        Loop.Step(2);
        RemotePeer cat = RemoteJoins("Cat");
        cat.Send(Hello);
        Loop.Step(2);
        // Ann's leaving frees place 1, so Cat takes it while Ben keeps 2.
        Assert.Equal(Msg(0, new ulong[] { Me, cat.Id.m_SteamID, b, 0, 0, 0 }), Sent(cat, 0).Last());
    }

    [Fact]
    public void ANonOwnersReadyIsSeenAndItFollowsTheOwnersStartAndEnd()
    {
        World.Boot();
        var (bob, lobby) = PeerLobby();
        World.Net.JoinLobby(lobby.m_SteamID);
        Loop.RunSeconds(1.1f);
        World.Net.ToggleReady();
        Loop.Step(2);
        Assert.Equal("t", SteamMatchmaking.GetLobbyMemberData(lobby, new CSteamID(Me), "ready"));
        Assert.True(PlayerManager.instance.GetMemberReady(Me));

        // The owner's gameStarted flag moves this member to the room and back to the lobby scene,
        // and it stays in the lobby.
        bob.SetLobbyData(lobby, "gameStarted", "t");
        Assert.True(InScene(Scenes.Room));
        bob.SetLobbyData(lobby, "gameStarted", "f");
        Assert.True(InScene(Scenes.Lobby));
        Assert.True(World.Net.GetInLobby());
    }

    [Fact]
    public void TheOwnerStartsAndEndsTheRoomForAllAndLeavingReturnsToTheLobbyScene()
    {
        World.Lobby();
        CSteamID lobby = MyLobby();
        RemotePeer ann = RemoteJoins("Ann", ready: false);
        // Counted before the room starts and compared again once it has ended.
        int hooked = PlaceListeners();
        World.Net.SetLevel(Scenes.Room);
        World.Net.ToggleReady();
        // Ann is not ready, so the owner's own ready does not start the game.
        Loop.Step(2);
        Assert.Equal("f", SteamMatchmaking.GetLobbyData(lobby, "gameStarted"));
        World.Net.ToggleReady();
        ann.SetMemberData(lobby, "ready", "t");
        StartRoom();
        Assert.Equal("t", SteamMatchmaking.GetLobbyData(lobby, "gameStarted"));
        Assert.NotNull(Avatar(ann));
        World.Net.SetGameStarted(false);
        Assert.True(InScene(Scenes.Lobby));
        Assert.Equal("f", SteamMatchmaking.GetLobbyData(lobby, "gameStarted"));
        // the destroyed avatars' place colourings no longer listen for place changes
        Assert.Equal(hooked, PlaceListeners());

        World.Net.Kick(ann.Id.m_SteamID);
        // A kick is header 1 with a zero ulong and then the kicked member's id.
        Assert.Equal(Msg(1, new ulong[] { 0, ann.Id.m_SteamID }), ann.Received.Last());

        StartRoom();
        // Leaving from the room returns to the lobby scene and removes Ann's avatar.
        World.Net.LeaveLobby();
        Assert.True(InScene(Scenes.Lobby));
        Assert.False(World.Net.GetInLobby());
        Assert.Null(Avatar(ann));
    }

    [Fact]
    public void AKickIsObeyedOnlyFromTheOwner()
    {
        World.Boot();
        var (bob, lobby) = PeerLobby();
        World.Net.JoinLobby(lobby.m_SteamID);
        Loop.Step(3);
        RemotePeer ann = RemoteJoins("Ann");
        // A non-owner's Kick sends nothing, so no 20-byte kick frame reaches Ann.
        World.Net.Kick(ann.Id.m_SteamID);
        // A kick from a member who is not the owner is ignored.
        ann.Send(Msg(1, new ulong[] { 0, Me }));
        Loop.Step(2);
        Assert.True(World.Net.GetInLobby());
        Assert.DoesNotContain(ann.Received, d => d.Length == 20);

        bob.Send(Msg(1, new ulong[] { 0, Me }));
        Loop.Step(2);
        Assert.False(World.Net.GetInLobby());
        // Bob's kick removes the local user, leaving Bob and Ann.
        Assert.Equal(2, SteamMatchmaking.GetNumLobbyMembers(lobby));
    }

    [Theory]
    [InlineData(false), InlineData(true)]
    public void MessagesAreRoutedByHeaderAndShortOrUnknownOnesDropped(bool challenge)
    {
        World.Lobby();
        RemotePeer ann = RemoteJoins("Ann");
        if (challenge) World.Net.ToggleChallengeMode();
        StartRoom();

        // Three bytes is shorter than a header, header 1 with two payload bytes is too short, and
        // 60000 is an unknown header; all three are dropped.
        ann.Send(new byte[] { 11, 0, 0 });
        ann.Send(Msg(1, new byte[] { 1, 0 }));
        ann.Send(Msg(60000, new[] { 1 }));
        // Header 11 carries the digit lock's combination 4, 5, 6, and header 3 with 2 counts
        // towards challenge progress.
        ann.Send(Msg(11, new[] { 4, 5, 6 }));
        ann.Send(Msg(3, new[] { 2 }));
        Loop.Step(2);
        // in challenge mode every player solves alone: object updates are dropped
        Assert.Equal(challenge ? new[] { 0, 0, 0 } : new[] { 4, 5, 6 }, Scenes.DigitLock.getCurrCombination());
        // Progress sums to 2 only in challenge mode, from the header 3 frame.
        Assert.Equal(challenge ? 2 : 0, ChallengeManager.instance.progress.Sum());
    }

    [Fact]
    public void SendToAllFramesEachPayloadWithItsHeaderForEveryOtherMember()
    {
        World.Lobby();
        RemotePeer ann = RemoteJoins("Ann"), ben = RemoteJoins("Ben");
        World.Net.sendToAll(7, new byte[] { 9 });
        World.Net.sendToAll(7, new[] { 1.5f });
        World.Net.sendToAll(7, new[] { -3 });
        World.Net.sendToAll(7, new ulong[] { 8 });
        World.Net.sendToAll(7, "hi");
        // Each overload puts the raw payload after the header; the string arrives as UTF-16 chars,
        // two bytes each.
        byte[][] want = { Msg(7, new byte[] { 9 }), Msg(7, new[] { 1.5f }), Msg(7, new[] { -3 }), Msg(7, new ulong[] { 8 }), Msg(7, "hi".ToCharArray()) };
        Assert.Equal(want, Sent(ann, 7));
        Assert.Equal(want, Sent(ben, 7));
        // No packet is addressed to the local user.
        Assert.DoesNotContain(SteamStandIn.SentPackets, p => p.to.m_SteamID == Me);
    }

    [Fact]
    public void ThePoseIsSentEverySendRateAndReceivedPosesMoveTheSendersAvatar()
    {
        World.Lobby();
        RemotePeer ann = RemoteJoins("Ann"), ben = RemoteJoins("Ben", vr: true);
        StartRoom();
        Loop.RunSeconds(1);
        int before = Sent(ann, 1).Count;
        Loop.RunSeconds(1);
        // One second yields between 25 and 35 pose frames.
        Assert.InRange(Sent(ann, 1).Count - before, 25, 35);
        float[] pose = new float[5];
        // The pose floats start at byte 8, after the header and a four-byte int, and the first
        // three are the position.
        Buffer.BlockCopy(Sent(ann, 1).Last(), 8, pose, 0, 20);
        Vector3 me = PlayerManager.instance.GetLocalPlayer().transform.position;
        Assert.Equal(new[] { me.x, me.y, me.z }, pose.Take(3));

        ann.Send(Msg(1, new[] { 1 }, new[] { 1f, 2, 3, 0, 90 }));
        // Ben's eighteen floats are three groups of six; the third and fourth of each group stay
        // 0, giving head 4, 5, 6 and right hand 16, 17, 18, while Ann's three-float frame does not
        // move her.
        ben.Send(Msg(1, new[] { 1 }, Enumerable.Range(0, 18).Select(i => i % 6 < 3 ? 4f + i : 0).ToArray()));
        ann.Send(Msg(1, new[] { 1 }, new[] { 7f, 7, 7 }));
        Loop.Step(2);
        Transform annBody = Avatar(ann).transform;
        Assert.Equal((new Vector3(1, 2, 3), 90f), (annBody.position, Mathf.Round(annBody.eulerAngles.y)));
        Assert.Equal(new Vector3(4, 5, 6), Avatar(ben).GetComponentInChildren<headFinder>().transform.position);
        Assert.Equal(new Vector3(16, 17, 18), Avatar(ben).GetComponentsInChildren<handFinder>().Single(h => !h.isLeft).transform.position);
    }

    [Fact]
    public void VoiceIsSentWhileOnAndReceivedVoiceIsPlayedOnTheSendersAvatar()
    {
        World.Lobby();
        RemotePeer ann = RemoteJoins("Ann");
        StartRoom();
        VoiceOption option = PlayerManager.instance.GetLocalPlayer().GetComponentInChildren<VoiceOption>(true);
        option.Right();
        Loop.Step(2);
        Assert.True(SteamStandIn.VoiceRecording);
        // With no mic data a voice frame is 13 bytes, and 300 bytes of mic data make it 312.
        Assert.Equal(13, Sent(ann, 2).Last().Length);
        SteamStandIn.FeedMicrophone(new byte[300]);
        Loop.Step();
        Assert.Equal(312, Sent(ann, 2).Last().Length);
        option.Left();
        Loop.Step();
        int count = Sent(ann, 2).Count;
        Loop.Step(3);
        Assert.False(SteamStandIn.VoiceRecording);
        Assert.Equal(count, Sent(ann, 2).Count);

        // Each voice frame is a ulong followed by samples; the first clip plays 5000 samples, and
        // half a second later the clip holds 3000.
        ann.Send(Msg(2, new ulong[] { 5 }, new short[5000]));
        ann.Send(Msg(2, new ulong[] { 4 }, new short[4000]));
        ann.Send(Msg(2, new ulong[] { 6 }, new byte[] { 0 }));
        ann.Send(Msg(2, new ulong[] { 7 }, new short[3000]));
        Loop.Step(2);
        AudioSource voice = Avatar(ann).GetComponent<AudioSource>();
        Assert.True(voice.isPlaying);
        Assert.Equal(5000, voice.clip.samples);
        Loop.RunSeconds(0.5f);
        Assert.True(voice.isPlaying);
        Assert.Equal(3000, voice.clip.samples);

        // back in the lobby scene, whose own voiceChat takes the voice slot
        World.Net.SetGameStarted(false);
        Assert.True(InScene(Scenes.Lobby));
        PlayerManager.instance.GetLocalPlayer().GetComponentInChildren<VoiceOption>(true).Right();
        count = Sent(ann, 2).Count;
        Loop.Step(2);
        Assert.True(Sent(ann, 2).Count > count);
        // A voice frame received in the lobby scene is played on Ann's avatar too.
        ann.Send(Msg(2, new ulong[] { 8 }, new short[2000]));
        Loop.RunSeconds(0.3f);
        Assert.Equal(2000, Avatar(ann).GetComponent<AudioSource>().clip.samples);
    }
}
