/*
 * Tests for the game flow inside the room: timer, hints, tips, win and loss, achievements,
 * challenge progress, digit and key locks, teleports, triggers and video, with a simulated Steam
 * peer on the other end. Host makes the local player the lobby owner, and Guest joins a lobby the
 * peer owns. Both wait until the room scene is loaded and the local player exists. Each network
 * message is an Int32 header made with BitConverter, followed by a payload. Send pushes a message
 * in from the peer and steps two frames, and Got filters what the peer received by header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Valve.VR;
using Xunit;
using static World;

public class RoomTests
{
    /// <summary>
    /// Header values for the time/hint, digit lock, key lock and challenge messages. Under TimeNet,
    /// the first payload byte is 1 for a time value, followed by a float, and 0 for a hint,
    /// followed by an Int32 index.
    /// </summary>
    const int TimeNet = 10, DigitNet = 11, KeyNet = 17, ChallengeNet = 3;
    static GameManager GM => Scenes.RoomManager;
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    static playerWrapper Me => PlayerManager.instance.GetLocalPlayer();
    const string KeyHint = "Look for the key that fits this lock.";

    // Own lobby with a remote member, then the room (or another build index) started.
    static RemotePeer Host(bool vr = false, Action setup = null, int level = Scenes.Room, Action build = null)
    {
        // build is registered before the level is chosen, so loading that build index uses it.
        // setup runs after the peer joins but before the level is set and ready is toggled, so
        // lobby toggles apply when the room starts. The wait fails the test after 3 seconds.
        World.Lobby(vr);
        if (build != null) Loop.RegisterScene(level, build);
        RemotePeer peer = RemoteJoins("Rival");
        setup?.Invoke();
        World.Net.SetLevel(level);
        World.Net.ToggleReady();
        Assert.True(Loop.RunUntil(() => Scene == level && Me != null, 3f));
        Loop.Step(2);
        return peer;
    }

    // Joins a lobby the remote peer owns; the peer then starts the room.
    static RemotePeer Guest(bool challenge)
    {
        World.Boot();
        RemotePeer peer = new RemotePeer("Rival");
        // The lobby data holds level 2, hints on, and challenge mode.
        CSteamID lobby = peer.CreateLobby(new Dictionary<string, string> { { "level", "2" }, { "HintsOn", "t" }, { "challengeMode", challenge ? "t" : "f" } });
        World.Net.JoinLobby(lobby.m_SteamID);
        Assert.True(Loop.RunUntil(() => World.Net.GetInLobby(), 2f));
        // Only once the owner marks the game as started does the member load the room.
        peer.SetLobbyData(lobby, "gameStarted", "t");
        Assert.True(Loop.RunUntil(() => Scene == Scenes.Room && Me != null, 3f));
        Loop.Step(2);
        return peer;
    }

    static void Send(RemotePeer peer, int header, byte[] payload)
    {
        // Prepends the header's four bytes to the payload. The two steps let the receiver handle
        // the message before the test checks anything.
        peer.Send(BitConverter.GetBytes(header).Concat(payload).ToArray());
        Loop.Step(2);
    }

    static byte[] Ints(params int[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();
    static byte[] TimeMsg(float t) => new byte[] { 1 }.Concat(BitConverter.GetBytes(t)).ToArray();
    static List<byte[]> Got(RemotePeer peer, int header) => peer.Received.Where(p => BitConverter.ToInt32(p, 0) == header).ToList();
    /// <summary>
    /// Skips the 4-byte header and decodes every whole Int32 after it. A 16-byte message gives (16
    /// − 4) / 4 = 3 values.
    /// </summary>
    static int[] IntsOf(byte[] p) => Enumerable.Range(0, (p.Length - 4) / 4).Select(i => BitConverter.ToInt32(p, 4 + 4 * i)).ToArray();

    static void Challenge() => World.Net.ToggleChallengeMode();

    static void SolveDigits()
    {
        // Each StartUsing turns wheel i one step, so Solution[i] uses take it from 0 to its digit.
        for (int i = 0; i < Scenes.Solution.Length; i++)
            for (int n = 0; n < Scenes.Solution[i]; n++)
                Scenes.DigitWheels[i].StartUsing(null);
    }

    static string Digits() => string.Concat(Scenes.Display.texts.Select(t => t.text));

    [Fact]
    public void TimerCountsDownTakesReceivedTimeAndTheOwnerBroadcastsEachMinute()
    {
        RemotePeer peer = Host();
        // The clock starts at 30 minutes and has already run down a little by the time setup is
        // done.
        Assert.Equal("29:59", GM.getTime());
        Send(peer, TimeNet, TimeMsg(1740.5f));
        // Taking in a received time does not echo it back.
        Assert.Empty(Got(peer, TimeNet));
        Loop.RunSeconds(1.5f);
        byte[] sent = Assert.Single(Got(peer, TimeNet));
        Assert.Equal(1, sent[4]);
        // Within 1.5 s the clock has counted down from 1740.5 into [1739, 1740], and exactly one
        // time message has been sent, carrying kind byte 1.
        Assert.InRange(BitConverter.ToSingle(sent, 5), 1739f, 1740f);
        Send(peer, TimeNet, TimeMsg(125.7f));
        // 125.7 s is shown as 02:05, so the fraction is dropped.
        Assert.Equal("02:05", GM.getTime());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TimeOutFiresOnceOnlyInTimeMode(bool timeMode)
    {
        Host(setup: () => { if (!timeMode) World.Net.ToggleTime(); });
        Func<int> timeOuts = Count(GM.eventsConfig.OnTimeOut);
        // With 0.05 s left, a second of play runs the clock out. OnTimeOut fires once in time mode
        // and never once time is toggled off.
        GM.setTime(0.05f);
        Loop.RunSeconds(1f);
        Assert.Equal(timeMode ? 1 : 0, timeOuts());
    }

    [Fact]
    public void MenuHintIsShownOnThePanelAndSentToTheOthers()
    {
        RemotePeer peer = Host();
        Func<int> hints = Count(GM.eventsConfig.OnHintRecieved);
        Press("Pause");
        // Opening the menu and using its selected entry asks for a hint. It goes out as kind 0
        // with index 0, which is five zero bytes.
        Press("Use");
        Press("Pause");
        string hint = "The digits of the lock are written somewhere in the room.";
        Assert.Equal(hint, GM.getHint());
        Assert.Equal(1, hints());
        Assert.Equal(new byte[5], Got(peer, TimeNet).Single().Skip(4));
        Key(KeyCode.H);
        Text panel = Me.GetComponentInChildren<hintGetter>().GetComponent<Text>();
        // H shows the hint panel, with a 60-second wait before the next hint.
        Assert.Equal(hint + "\nNext Hint: 60 seconds", panel.text);

        Assert.False(GM.requestNewHint());   // cooldown
        // A hint received from the peer is shown and raises OnHintRecieved even while the local
        // cooldown refuses new requests.
        Send(peer, TimeNet, new byte[] { 0 }.Concat(BitConverter.GetBytes(1)).ToArray());
        Assert.Equal(KeyHint, GM.getHint());
        Assert.Equal(2, hints());
    }

    [Theory]
    [InlineData(false, false, true)]
    [InlineData(true, false, false)]
    [InlineData(true, true, true)]
    public void OnlyTheOwnerOrChallengersGetHintsAndOnlyTheOwnerSendsTime(bool guest, bool challenge, bool given)
    {
        // Cases: the owner gets a hint and sends it; a normal guest is refused; a challenge guest
        // gets a hint but sends nothing. Only the owner sends the time.
        RemotePeer peer = guest ? Guest(challenge) : Host(setup: challenge ? Challenge : null);
        Assert.Equal(given, GM.requestNewHint());
        Assert.Equal(given && !challenge, Got(peer, TimeNet).Any(p => p[4] == 0));
        Send(peer, TimeNet, TimeMsg(1741f));
        Loop.RunSeconds(1.5f);
        Assert.Equal(!guest, Got(peer, TimeNet).Any(p => p[4] == 1));
    }

    [Fact]
    public void HintsOffRefusesAndSolvedLocksAreSkipped()
    {
        // Hints are turned off in the lobby, so requests are refused until they are turned back on
        // in the room. Once the digits are solved, the digit lock's hint is skipped and the key
        // hint comes next.
        Host(setup: () => World.Net.ToggleHints());
        Assert.False(GM.requestNewHint());
        World.Net.ToggleHints();
        SolveDigits();
        Assert.True(GM.requestNewHint());
        Assert.Equal(KeyHint, GM.getHint());
    }

    [Fact]
    public void TipIsLocalizedShownOnceHiddenAndSubtitlesTurnOnForGerman()
    {
        World.Room();
        GameObject box = Me.GetComponentInChildren<tipGetter>(true).gameObject;
        Text text = box.GetComponent<Text>();
        Assert.False(box.activeSelf);
        Assert.False(text.enabled);
        GM.onGameTip("Room.Lock.Key.Hint");
        Assert.True(box.activeSelf);
        // A tip is shown with a leading space and a trailing line break. OnTipOff hides the box
        // and clears its text.
        Assert.Equal(" " + KeyHint + "\n", text.text);
        GM.OnTipOff();
        Assert.False(box.activeSelf);
        box.SetActive(true);
        Assert.Equal("", text.text);

        Scenes.Languages.Next();
        // Switching to German turns the tip text on and saves subtitles as 1.
        Assert.True(text.enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("subtitles", 0));
        GM.onGameTip("Room.Lock.Key.Hint");
        Assert.Equal(" Suche den Schlüssel, der in dieses Schloss passt.\n", text.text);
    }

    [Fact]
    public void WinRaisesVictoryRecordsHintsAndMinutesAndReturnsAfterTheDelay()
    {
        Host();
        Func<int> wins = Count(GM.eventsConfig.OnVictory);
        Assert.True(GM.requestNewHint());
        Loop.RunSeconds(6f);
        // the owner's locale writes the minutes taken; a member with another locale reads them back
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        SolveDigits();
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(1, wins());
        Assert.Equal(1, World.Net.hintsUsed);
        // About six seconds pass between the start and the win, roughly 0.1 minutes. The value
        // reads the same under both cultures.
        Assert.InRange(World.Net.timeLeft, 0.09f, 0.12f);
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Assert.InRange(World.Net.timeLeft, 0.09f, 0.12f);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(1, PlayerPrefs.GetInt("levelCompleted", -1));
        Assert.Contains("CC_TIME", SteamStandIn.StoredAchievements);
        // A hint was used, so CC_MASTER is not set. The hint-free wins in the scene-index test
        // store it.
        Assert.DoesNotContain("CC_MASTER", SteamStandIn.SetAchievements);
        // The return to the lobby comes between 2.8 and 3.3 seconds after the win. After a loss it
        // comes between 3.8 and 4.3 seconds.
        Loop.RunSeconds(2.8f);
        Assert.Equal(Scenes.Room, Scene);
        Assert.True(Loop.RunUntil(() => Scene == Scenes.Lobby, 0.5f));
    }

    [Fact]
    public void LoseRaisesDefeatAndReturnsAfterFourSeconds()
    {
        World.Room();
        Func<int> losses = Count(GM.eventsConfig.OnDefeat);
        GM.Lose();
        Assert.Equal(1, losses());
        Loop.RunSeconds(3.8f);
        Assert.Equal(Scenes.Room, Scene);
        Assert.True(Loop.RunUntil(() => Scene == Scenes.Lobby, 0.5f));
    }

    [Theory]
    [InlineData(1, null, 0, false)]
    [InlineData(4, "CC_PACK", 2, false)]
    [InlineData(6, "CC_RUIN", 3, false)]
    [InlineData(2, "CC_TIME", 1, true)]
    public void WinAchievementAndLevelFollowTheSceneIndex(int index, string achievement, int level, bool noNetwork)
    {
        // Build index maps to the saved level and achievement: 1 gives 0 and none, 2 gives 1 and
        // CC_TIME, 4 gives 2 and CC_PACK, 6 gives 3 and CC_RUIN. Every one of these hint-free wins
        // also stores CC_MASTER, so the lists are compared sorted.
        Host(level: index, build: Scenes.BuildRoom);
        if (noNetwork) { UnityEngine.Object.Destroy(World.Net); Loop.Step(); }   // the room goes on with no network manager
        SolveDigits();
        Assert.Equal(level, PlayerPrefs.GetInt("levelCompleted", -1));
        Assert.Equal(new[] { "CC_MASTER", achievement }.Where(a => a != null), SteamStandIn.StoredAchievements.OrderBy(a => a));
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void FiveLocksInHintOrderWithoutAHintGiveSkilled(bool hintBetween, bool noLanguages)
    {
        LockDigit[] extra = null;
        // Five extra locks with a one-digit solution are each opened by a single nextDigit(0), in
        // hint order. A hint taken after the second lock blocks CC_SKILLED. The noLanguages case
        // removes localization before the room starts.
        Host(level: 3, setup: () => { if (noLanguages) { UnityEngine.Object.Destroy(LocalizationManager.instance.gameObject); Loop.Step(); } }, build: () =>
        {
            Scenes.BuildRoom();
            extra = Enumerable.Range(0, 5).Select(_ => new GameObject().AddComponent<LockDigit>()).ToArray();
            foreach (LockDigit l in extra) l.solution = new[] { 1 };
            GM.roomConfig.locksInHintOrder = extra.Select(l => l.gameObject).ToArray();   // exactly five, the last counts too
        });
        for (int i = 0; i < 5; i++)
        {
            extra[i].nextDigit(0);
            if (i == 1 && hintBetween)
            {
                Loop.RunSeconds(1.1f);
                Assert.True(GM.requestNewHint());
            }
        }
        Loop.RunSeconds(1.1f);
        Assert.Equal(!hintBetween, SteamStandIn.StoredAchievements.Contains("CC_SKILLED"));
    }

    [Fact]
    public void ChallengeProgressIsSentReceivedAndTipped()
    {
        RemotePeer peer = Host(setup: Challenge);
        ChallengeManager cm = ChallengeManager.instance;
        // The progress array has two entries, both starting at 0.
        Assert.Equal(new[] { 0, 0 }, cm.progress);
        SolveDigits();
        Assert.Equal(1, cm.localProgress);
        // Solving the digit lock raises local progress to 1 and sends it as one Int32.
        Assert.Equal(new[] { 1 }, IntsOf(Got(peer, ChallengeNet).Single()));
        Text tip = Me.GetComponentInChildren<tipGetter>(true).GetComponent<Text>();
        Send(peer, ChallengeNet, Ints(12));
        // 12 out of the 23 that makes lost true gives 52%.
        Assert.Equal(" Rival is 52% done\n", tip.text);
        Assert.Equal(52, cm.getBestPercentage());
        Assert.False(cm.lost);
        Send(peer, ChallengeNet, Ints(23));
        Assert.True(cm.lost);
    }

    [Fact]
    public void ChallengeIgnoresUnknownSendersAndNegativeProgress()
    {
        RemotePeer peer = Host(setup: Challenge);
        ChallengeManager cm = ChallengeManager.instance;
        // Negative progress and progress from a peer outside the lobby both leave progress, best
        // percentage and tip unchanged.
        Send(peer, ChallengeNet, Ints(-4));
        Send(new RemotePeer("Stranger"), ChallengeNet, Ints(20));
        Assert.Equal(new[] { 0, 0 }, cm.progress);
        Assert.Equal(0, cm.getBestPercentage());
        Assert.Equal("", GM.getTip());
    }

    [Fact]
    public void DigitWheelsStepTheDisplayOpenTheLockAndSyncIt()
    {
        RemotePeer peer = Host();
        FirstPersonController fpc = Me.GetComponent<FirstPersonController>();
        Func<int> wins = Count(GM.eventsConfig.OnVictory);
        for (int i = 0; i < Scenes.Solution.Length; i++)
        {
            // Aims the controller at each wheel, then clicks it Solution[i] times. The last digit
            // message carries the full state, 1, 2, 3.
            Program.Aim(fpc, Scenes.DigitWheels[i].transform.position);
            for (int n = 0; n < Scenes.Solution[i]; n++)
                Hold(on => InputDevice.SetMouseButton(0, on));
        }
        Assert.Equal("123", Digits());
        Assert.True(Scenes.DigitLock.done());
        Assert.Equal(1, wins());
        Assert.Equal(new[] { 1, 2, 3 }, IntsOf(Got(peer, DigitNet).Last()));
    }

    [Fact]
    public void DigitLockWrapsAndAppliesRemoteDigitsWithoutEchoing()
    {
        RemotePeer peer = Host();
        Send(peer, DigitNet, Ints(9, 0, 0));
        Assert.Equal("900", Digits());
        // The wheel wraps from 9 to 0.
        Scenes.DigitLock.nextDigit(0);
        Assert.Equal("000", Digits());
        int sent = Got(peer, DigitNet).Count;
        Send(peer, DigitNet, Ints(1, 2, 3));
        Assert.True(Scenes.DigitLock.done());
        // Remote digits open the lock without sending a new digit message.
        Assert.Equal(sent, Got(peer, DigitNet).Count);
    }

    [Fact]
    public void KeyEnteringTheLockIsAcceptedSyncedAndOpensIt()
    {
        RemotePeer peer = Host();
        // A grabbable object in the lock does not open it. Only the key does, and that sends [0,
        // KeyID].
        Scenes.Grabbable.transform.position = Scenes.KeyLock.transform.position;
        Loop.RunSeconds(0.1f);
        Assert.False(Scenes.KeyLock.done());
        Scenes.Key.transform.position = Scenes.KeyLock.transform.position;
        Loop.RunSeconds(0.1f);
        Assert.True(Scenes.KeyLock.done());
        Assert.Equal(new[] { 0, Scenes.KeyID }, IntsOf(Got(peer, KeyNet).Single()));
    }

    [Fact]
    public void RemoteKeyOpensTheLockOnlyWithTheMatchingID()
    {
        RemotePeer peer = Host();
        // A wrong ID, or a first value other than 0, is ignored. Applying a remote key sends
        // nothing back.
        Send(peer, KeyNet, Ints(0, Scenes.KeyID + 1));
        Send(peer, KeyNet, Ints(1, Scenes.KeyID));
        Assert.False(Scenes.KeyLock.done());
        Send(peer, KeyNet, Ints(0, Scenes.KeyID));
        Assert.True(Scenes.KeyLock.done());
        Assert.Empty(Got(peer, KeyNet));
    }

    [Fact]
    public void TeleportAreaEventsRunOnceOnEntering()
    {
        World.Room();
        UnityEvent[] areas = { new UnityEvent(), new UnityEvent(), new UnityEvent() };
        GM.OnTeleportEvents = areas;
        Func<int>[] runs = areas.Select(Count).ToArray();
        // The area number is the array index. Entering the same area twice in a row runs its event
        // only once, and numbers outside 0..2 are ignored.
        GM.OnTeleportArea(1);
        GM.OnTeleportArea(1);
        GM.OnTeleportArea(3);
        GM.OnTeleportArea(-1);
        Assert.Equal(new[] { 0, 1, 0 }, runs.Select(r => r()));
        // Moving to another area, then back to 1, runs area 1's event a second time.
        GM.OnTeleportArea(2);
        GM.OnTeleportArea(1);
        Assert.Equal(new[] { 0, 2, 1 }, runs.Select(r => r()));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TeleportMovesTheLocalPlayerStopsItHidesOthersAndRaisesOnTeleport(bool vr)
    {
        Host(vr);
        Transform player = Me.transform;
        if (vr)
        {
            // In VR, the A button opens and closes the menu, and the height option is stepped
            // before the teleport.
            SteamVR_Controller.Device left = SteamVR_Controller.Input(Scenes.LeftDevice);
            Hold(on => left.SetPress(EVRButtonId.k_EButton_A, on));
            player.GetComponentInChildren<HeightAdjust>().Right();
            Hold(on => left.SetPress(EVRButtonId.k_EButton_A, on));
        }
        Func<int> teleports = Count(GM.eventsConfig.OnTeleport);
        TeleportLocalPlayer tp = new GameObject("Teleporter").AddComponent<TeleportLocalPlayer>();
        tp.target = tp.transform;
        tp.transform.position = new Vector3(2, 0, -1);
        tp.stopMovement = tp.hideOthers = true;
        tp.Trigger();
        Assert.Equal(1, teleports());
        // Positions are compared as strings, so only Vector3.ToString precision counts. The
        // expected height is 0.1 in VR and 0.5 otherwise.
        Assert.Equal(new Vector3(2, vr ? 0.1f : 0.5f, -1).ToString(), player.position.ToString());
        if (vr) Assert.False(player.GetComponentInChildren<Valve.VR.InteractionSystem.Teleport>().enabled);
        else Assert.False(player.GetComponent<FirstPersonController>().moving);
        FirstPersonController other = UnityEngine.Object.FindObjectsOfType<FirstPersonController>().Single(f => !f.isLocalPlayer);
        // hideOthers hides the remote player's avatar.
        Assert.False(other.Avatar.activeSelf);
    }

    [Fact]
    public void PlayerTriggerFiresForThePlayerOnly()
    {
        World.Room();
        PlayerTrigger trigger = new GameObject("Area").AddComponent<PlayerTrigger>();
        trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        Func<int> fired = Count(trigger.OnTrigger);
        // The grabbable does not fire the trigger, but the player does.
        trigger.transform.position = Scenes.Grabbable.transform.position;
        Loop.RunSeconds(0.1f);
        Assert.Equal(0, fired());
        trigger.transform.position = Me.transform.position;
        Loop.RunSeconds(0.1f);
        Assert.Equal(1, fired());
    }

    [Fact]
    public void PlayVideoReachesThePlayerAndTheScreenWhichBuildsItsPlayerOnce()
    {
        World.Room();
        GameObject screen = World.Find<VideoPlayerRuntimeCreator>().gameObject;
        GM.PlayVideo();
        // Calling twice still leaves exactly one VideoPlayer on the screen, playing the intro
        // clip. It also turns on the player's video object and the screen light.
        GM.PlayVideo();
        Assert.True(Me.GetComponentInChildren<VideoPlayer>(true).gameObject.activeSelf);
        Assert.True(screen.transform.Find("ScreenLight").gameObject.activeSelf);
        VideoPlayer v = Assert.Single(screen.GetComponents<VideoPlayer>());
        Assert.Equal("intro", v.clip.name);
        Assert.True(v.isPlaying);
    }

}
