/*
 * Exercises the room's interactable objects (grabbable cube, key, digit-wheel switches, lever,
 * valve, spawner, laser pointer and look triggers) by driving simulated input and frames from a
 * remote peer, then checking both the scene and what was sent back. Every frame is a four-byte int
 * header followed by a payload; the helpers build payloads and filter the peer's received frames
 * by header. Send redirects Console.Out into a StringWriter while the loop steps, so any error
 * logged while the frame is handled fails the test. Each test first sets up the world with
 * World.Room or World.Boot, then reaches objects through Scenes.
 */
using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Valve.VR;
using Xunit;
using static World;

public class InteractableTests
{
    /// <summary>
    /// Held on the right controller in the VR tests to grab a drive or fire a use.
    /// </summary>
    const EVRButtonId Trigger = EVRButtonId.k_EButton_SteamVR_Trigger;

    // The room with a remote member who joined the lobby.
    static RemotePeer Room(bool vr = false, bool peerVR = false)
    {
        World.Room(vr);
        // peerVR is passed on to the joining member, whose avatar supplies the hands RemoteHand
        // looks up.
        return RemoteJoins("Mate", peerVR);
    }

    // Delivers a framed message from the peer; a thrown exception (logged as an error) fails the test.
    static void Send(RemotePeer peer, int id, byte[] payload)
    {
        // The previous writer is kept so it can be restored once the frame has been handled.
        TextWriter console = Console.Out, log = new StringWriter();
        Console.SetOut(log);
        // The frame is the BitConverter bytes of the header id followed by the payload, so header
        // 15 with a 50-byte grab gives 54 bytes.
        peer.Send(BitConverter.GetBytes(id).Concat(payload).ToArray());
        // Two frames are stepped so the message is read and applied before the log is inspected.
        Loop.Step(2);
        Console.SetOut(console);
        Assert.DoesNotContain("[Error]", log.ToString());
    }

    /// <summary>
    /// Copies the floats' raw bytes, four per value, in array order.
    /// </summary>
    static byte[] Floats(params float[] f) { byte[] b = new byte[f.Length * 4]; Buffer.BlockCopy(f, 0, b, 0, b.Length); return b; }
    /// <summary>
    /// A grab payload is 50 bytes: a two-byte code, the three position floats, then nine zero
    /// floats; At reads the position back from offsets 2, 6 and 10.
    /// </summary>
    static byte[] Grab(short code, Vector3 p) => BitConverter.GetBytes(code).Concat(Floats(p.x, p.y, p.z, 0, 0, 0, 0, 0, 0, 0, 0, 0)).ToArray();
    /// <summary>
    /// Strips the four-byte header from each frame the peer received with this id, keeping arrival
    /// order.
    /// </summary>
    static byte[][] Sent(RemotePeer peer, int id) => peer.Received.Where(d => BitConverter.ToInt32(d, 0) == id).Select(d => d.Skip(4).ToArray()).ToArray();
    /// <summary>
    /// Codes reads the leading short of each payload, Values its leading float.
    /// </summary>
    static short[] Codes(RemotePeer peer, int id) => Sent(peer, id).Select(m => BitConverter.ToInt16(m, 0)).ToArray();
    static float[] Values(RemotePeer peer, int id) => Sent(peer, id).Select(m => BitConverter.ToSingle(m, 0)).ToArray();
    static Vector3 At(byte[] m) => new Vector3(BitConverter.ToSingle(m, 2), BitConverter.ToSingle(m, 6), BitConverter.ToSingle(m, 10));
    /// <summary>
    /// Picks the avatar's hand by handFinder.isLeft; First throws if the avatar has no such hand.
    /// </summary>
    static Transform RemoteHand(RemotePeer peer, bool left = false) =>
        Avatar(peer).GetComponentsInChildren<handFinder>().First(h => h.isLeft == left).transform;

    static void Aim(Transform target) =>
        Program.Aim(PlayerManager.instance.GetLocalPlayer().GetComponent<FirstPersonController>(), target.position);
    /// <summary>
    /// Mouse X is zeroed so only vertical motion drives levers and valves.
    /// </summary>
    static void Mouse(float y) { InputDevice.SetAxis("Mouse X", 0); InputDevice.SetAxis("Mouse Y", y); }
    /// <summary>
    /// The step lets the button change be seen before further input.
    /// </summary>
    static void Use(bool on) { InputDevice.SetButton("Use", on); Loop.Step(); }

    // Holds Use on what is aimed at, moving the mouse, and lets go while it still moves.
    static void Drag(float mouseY, float seconds) { Use(true); Mouse(mouseY); Loop.RunSeconds(seconds); Use(false); Mouse(0); }
    /// <summary>
    /// Moving the key onto its lock solves the lock; two steps let it react before the lever is
    /// tried.
    /// </summary>
    static void Unlock() { Scenes.Key.transform.position = Scenes.KeyLock.transform.position; Loop.Step(2); }

    [Fact]
    public void GrabAndReleaseAreSentAndMirroredInTheRemoteHandUnlessHeldHereOrShort()
    {
        RemotePeer peer = Room(peerVR: true);
        Transform cube = Scenes.Grabbable.transform;
        // 49 bytes is one short of a full grab, so the frame is dropped and the cube stays
        // unparented.
        Send(peer, 15, Grab(1, Vector3.one).Take(49).ToArray());
        Assert.Null(cube.parent);
        Aim(cube);
        Press("Use");
        // A remote grab arriving while the cube is held here does not take it from the local
        // player.
        Send(peer, 15, Grab(1, Vector3.one));
        Assert.NotNull(cube.GetComponentInParent<FirstPersonController>());
        Press("Unuse");
        // Local pickup and release send codes 1 then 3, each a full 50-byte payload, and the
        // release carries the cube's position.
        Assert.Equal(new short[] { 1, 3 }, Codes(peer, 15));
        Assert.All(Sent(peer, 15), m => Assert.Equal(50, m.Length));
        Assert.Equal(cube.position, At(Sent(peer, 15)[1]));

        // With no local holder, code 1 reparents the cube to the peer's right hand, moves it to
        // the sent position and disables its collider.
        Send(peer, 15, Grab(1, new Vector3(1, 2, 3)));
        Assert.Equal(RemoteHand(peer), cube.parent);
        Assert.Equal(new Vector3(1, 2, 3), cube.position);
        Assert.False(cube.GetComponent<Collider>().enabled);
        // Header 16 drives the key; code 0 places it in the peer's left hand, where code 1 used
        // the right.
        Send(peer, 16, Grab(0, Vector3.one));
        Assert.Equal(RemoteHand(peer, left: true), Scenes.Key.transform.parent);
        // Code 3 unparents the cube at the sent position and re-enables its collider.
        Send(peer, 15, Grab(3, new Vector3(2, 1, 0)));
        Assert.Null(cube.parent);
        Assert.Equal(new Vector3(2, 1, 0), cube.position);
        Assert.True(cube.GetComponent<Collider>().enabled);

        int n = Sent(peer, 15).Length;   // held and let go with no holder, sent as not left
        Scenes.Grabbable.StartGrabbing(null);
        Scenes.Grabbable.StopGrabbing();
        // Skip(n) compares only the codes produced by this start and stop.
        Assert.Equal(new short[] { 1, 3 }, Codes(peer, 15).Skip(n));

        // a grab from a sender who has left still updates the object
        peer.LeaveLobby(MyLobby());
        Loop.Step(2);
        // The cube still moves to the sent position even though the sender is gone.
        Send(peer, 15, Grab(1, Vector3.one));
        Assert.Equal(Vector3.one, cube.position);
    }

    [Fact]
    public void ResetSpaceMenuAndRemoteResetPutTheObjectBack()
    {
        RemotePeer peer = Room();
        Transform cube = Scenes.Grabbable.transform;
        Vector3 start = cube.position;
        // Dropping the cube to y = -3 makes it snap back to its start within two steps and sends
        // code 4 with the start position.
        cube.position = new Vector3(0, -3, 0);
        Loop.Step(2);
        Assert.Equal(start, cube.position);
        Assert.Equal(4, Codes(peer, 15).Last());
        Assert.Equal(start, At(Sent(peer, 15).Last()));

        Aim(cube);
        Press("Use");
        Press("Unuse");
        cube.position = new Vector3(1, 0.5f, 1);
        int n = Sent(peer, 15).Length;
        // Pause, three Up presses and Use pick the reset entry; the cube returns to its start and
        // codes 5 then 4 go out.
        Press("Pause");
        Key(KeyCode.UpArrow, 3);
        Press("Use");
        Assert.Equal(start, cube.position);
        Assert.Equal(new short[] { 5, 4 }, Codes(peer, 15).Skip(n).Take(2));

        n = Sent(peer, 15).Length;
        cube.position = Vector3.one;
        // A received code 5 resets the cube too, but nothing is echoed, so the sent count is
        // unchanged.
        Send(peer, 15, Grab(5, Vector3.zero));
        Assert.Equal(start, cube.position);
        Assert.Equal(n, Sent(peer, 15).Length);
    }

    [Fact]
    public void SwitchUseTogglesFiresItsEventsAndSyncs()
    {
        RemotePeer peer = Room();
        // Local use of the first wheel is sent on header 12 with code 1, while header 13 carries
        // the peer's state for the second wheel.
        Aim(Scenes.DigitWheels[0].transform);
        Press("Use");
        Assert.True(Scenes.DigitWheels[0].state);
        Assert.Equal("1", Scenes.Display.texts[0].text);
        Assert.Equal(new short[] { 1 }, Codes(peer, 12));

        Send(peer, 13, BitConverter.GetBytes((short)1));
        // A one-byte payload is too short for a short and is ignored.
        Send(peer, 13, new byte[1]);
        Assert.True(Scenes.DigitWheels[1].state);
        Assert.Equal("1", Scenes.Display.texts[1].text);
        // Received states are applied without being echoed on header 13.
        Assert.Empty(Sent(peer, 13));
    }

    [Theory]
    [InlineData(false, "2", 0)]
    [InlineData(true, "3", 1)]
    public void ARemoteStateTheSwitchIsInReplaysOnlyWithTheDesyncOption(bool desync, string digit, int offs)
    {
        RemotePeer peer = Room();
        InteractableUsable wheel = Scenes.DigitWheels[1];
        // The same on-state arrives twice: without the option the display shows 2 and OnFalsState
        // never runs, with it the display shows 3 and OnFalsState runs once.
        wheel.TriggerOnNetworkDesync = desync;
        Func<int> off = Count(wheel.OnFalsState);
        Send(peer, 13, BitConverter.GetBytes((short)1));
        Send(peer, 13, BitConverter.GetBytes((short)1));
        Assert.True(wheel.state);
        Assert.Equal(digit, Scenes.Display.texts[1].text);
        Assert.Equal(offs, off());
    }

    [Fact]
    public void LeverMovesOnceItsLockIsSolvedAndSyncsValueBusyAndMomentum()
    {
        RemotePeer peer = Room();
        LinearDriveEvents lever = Scenes.Lever;
        GameObject hatch = UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.name == "Hatch").gameObject;
        Func<int> greater = Count(lever.events.OnGreaterThan), less = Count(lever.events.OnLessThan);
        Aim(lever.transform);
        // Before the key is in its lock, a drag leaves the value at 0 and nothing goes out on
        // header 18.
        Drag(1, 0.3f);
        Assert.Equal(0, lever.linearMapping.value);
        Assert.Empty(Sent(peer, 18));

        Unlock();
        // After unlocking, a 0.6 s upward drag takes the lever to its end and hides the hatch; the
        // 1.2 s drag back shows it again.
        Drag(1, 0.6f);
        Assert.False(hatch.activeSelf);
        Assert.Equal(lever.endPosition.position, lever.transform.position);
        Aim(lever.transform);
        Drag(-1, 1.2f);
        Assert.True(hatch.activeSelf);
        Assert.Equal((1, 1), (greater(), less()));
        Aim(lever.transform);
        // A 0.06 s flick releases mid-travel, between 0.5 and 0.85, and the lever keeps rising on
        // its momentum.
        Drag(1, 0.06f);
        float released = lever.linearMapping.value;
        Loop.RunSeconds(0.3f);
        Assert.InRange(released, 0.5f, 0.85f);
        Assert.True(lever.linearMapping.value > released);
        Loop.RunSeconds(0.7f);
        Assert.False(hatch.activeSelf);   // the drift crossed the top, as a received value would
        Assert.Equal(2, greater());
        // The first value sent is -1, marking the lever busy while held; -2 appears later to free
        // it, and the last value matches the lever's position.
        float[] sent = Values(peer, 18);
        Assert.Equal(-1, sent[0]);
        Assert.Contains(-2f, sent);
        Assert.Equal(lever.linearMapping.value, sent.Last(), 0.01f);
    }

    [Fact]
    public void RemoteLeverValuesFireOncePerCrossingAndBusyShutsLocalUse()
    {
        RemotePeer peer = Room();
        LinearDriveEvents lever = Scenes.Lever;
        Func<int> greater = Count(lever.events.OnGreaterThan), less = Count(lever.events.OnLessThan);
        // 0.9 and 0.95 both sit above the top, so OnGreaterThan fires once; 0.5, 0.1 and 0.05
        // cross the bottom once for OnLessThan.
        foreach (float v in new[] { 0.9f, 0.95f, 0.5f, 0.1f, 0.05f }) Send(peer, 18, Floats(v));
        // A three-byte payload is too short for a float and is dropped.
        Send(peer, 18, new byte[3]);
        Assert.Equal((1, 1), (greater(), less()));
        Assert.Empty(Sent(peer, 18));
        // The lever is placed by lerping from start to end with the received value, here 0.05.
        Assert.Equal(Vector3.Lerp(lever.startPosition.position, lever.endPosition.position, 0.05f), lever.transform.position);

        Unlock();
        Aim(lever.transform);
        // The peer's -1 marks the lever busy, so the local drag leaves the value at 0.05 until -2
        // frees it.
        Send(peer, 18, Floats(-1));
        Drag(1, 0.2f);
        Assert.Equal(0.05f, lever.linearMapping.value);
        Send(peer, 18, Floats(-2));
        Drag(1, 0.2f);
        Assert.True(lever.linearMapping.value > 0.3f);
    }

    [Fact]
    public void VrHandPullsTheLeverAndMarksItBusy()
    {
        RemotePeer peer = Room(vr: true);
        Unlock();
        Transform hand = PlayerManager.instance.GetLocalPlayer().transform.Find("RightHand");
        SteamVR_Controller.Device right = SteamVR_Controller.Input(Scenes.RightDevice);
        hand.position = Scenes.Lever.transform.position;
        Loop.Step(2);
        right.SetPress(Trigger, true);
        // Six steps of 0.05 raise the hand 0.3 units while the trigger is held.
        for (int i = 0; i < 6; i++) { hand.position += new Vector3(0, 0.05f, 0); Loop.Step(); }
        right.SetPress(Trigger, false);
        Loop.Step();
        float released = Scenes.Lever.linearMapping.value;
        Loop.RunSeconds(0.3f);
        Assert.InRange(released, 0.4f, 0.6f);
        Assert.True(Scenes.Lever.linearMapping.value > released);
        Assert.Equal(-1, Values(peer, 18)[0]);
        Assert.Contains(-2f, Values(peer, 18));
    }

    [Fact]
    public void ValveTurnsWithinItsRangeSyncsItsAngleAndWaitsWhileBusy()
    {
        RemotePeer peer = Room();
        CircularDriveEvents valve = Scenes.ValveDrive;
        Func<int> greater = Count(valve.events.OnGreaterThan), less = Count(valve.events.OnLessThan);
        Func<float> angle = () => valve.transform.localEulerAngles.z;
        Aim(valve.transform);
        Use(true);
        Mouse(-1);
        // The valve turns one way for 1.5 s and back for 0.5 s; after release it settles at least
        // 5 degrees below the release angle but not under 15.
        Loop.RunSeconds(1.5f);
        Mouse(1);
        Loop.RunSeconds(0.5f);
        Use(false);
        Mouse(0);
        float released = angle();
        Loop.RunSeconds(0.3f);
        Assert.InRange(angle(), 15, released - 5);
        Assert.Equal(angle(), Values(peer, 20).Last(), 2);
        // Among the angles, exactly two values fall below -900: -999.99 marks the valve busy and
        // -989.99 frees it, as the received half shows.
        Assert.Equal(new[] { -999.99f, -989.99f }, Values(peer, 20).Where(v => v < -900));

        Send(peer, 20, Floats(-999.99f));
        int sent = Values(peer, 20).Length;
        // A received angle is applied without being echoed.
        Send(peer, 20, Floats(5));
        Assert.Equal(sent, Values(peer, 20).Length);
        Assert.Equal(5, angle(), 2);
        Assert.Equal((1, 1), (greater(), less()));
        Use(true);
        // While the peer holds it busy, local turning leaves the angle at 5 until -989.99 arrives.
        Mouse(-1);
        Loop.RunSeconds(0.2f);
        Assert.Equal(5, angle(), 2);
        Send(peer, 20, Floats(-989.99f));
        Loop.RunSeconds(0.2f);
        Assert.True(angle() > 15);
    }

    [Fact]
    public void SpawnerPutsANewItemInTheHandAndPeersMakeTheSameItem()
    {
        RemotePeer peer = Room();
        // a whole budget of dynamic ids already given out: the next one starts the range again
        for (int i = 0; i < 2000; i++) _ = World.Net.latestConnectedObject;
        Aim(Scenes.Spawner.transform);
        Press("Use");
        Press("Use");
        // Two presses still send exactly one spawn on header 19, whose payload is the new item's
        // int id.
        int id = BitConverter.ToInt32(Sent(peer, 19).Single(), 0);
        // After 2000 ids have been handed out, the spawned item gets 65536, and grab codes for it
        // travel on a header equal to that id.
        Assert.Equal(65536, id);
        Assert.NotNull(World.Net.connectedObjects[id].GetComponentInParent<FirstPersonController>());
        Assert.Equal(new short[] { 1 }, Codes(peer, id));

        // A peer's spawn of 63536 creates a copy at the spawner registered under that id, so grabs
        // sent on header 63536 reach it.
        Send(peer, 19, BitConverter.GetBytes(63536));
        Transform copy = World.Net.connectedObjects[63536].transform;
        Assert.Equal(Scenes.Spawner.transform.position, copy.position);
        Send(peer, 63536, Grab(1, Vector3.one));
        Assert.Equal(RemoteHand(peer), copy.parent);
    }

    [Fact]
    public void LaserOutlinesAndUsesWhatItPointsAtInTheLobbyOnly()
    {
        World.Boot(vr: true);
        Transform laser = World.Find<RaytraceInteract>().transform;
        // A target two units along the laser gets a renderer so an outline can be shown; isUsable
        // lets the trigger fire OnUse.
        InteractableUsable button = Target<InteractableUsable>(laser.position + laser.forward * 2);
        button.gameObject.AddComponent<MeshRenderer>();
        button.isUsable = true;
        Func<int> used = Count(button.OnUse);
        Loop.Step(2);
        cakeslice.Outline outline = button.GetComponent<cakeslice.Outline>();
        Assert.True(outline.highlighted);
        SteamVR_Controller.Input(Scenes.RightDevice).SetPress(Trigger, true);
        Loop.Step();
        Assert.Equal(1, used());
        // Turning the laser 90 degrees away from the target clears the highlight.
        laser.Rotate(0, 90, 0);
        Loop.Step();
        Assert.False(outline.highlighted);

        World.Room(vr: true);
        // In the room the local player's laser object is inactive.
        Assert.False(PlayerManager.instance.GetLocalPlayer().GetComponentInChildren<RaytraceInteract>(true).gameObject.activeSelf);
    }

    /// <summary>
    /// Builds a half-unit box collider at the point so rays can hit it, then adds the component
    /// under test to the same object.
    /// </summary>
    static T Target<T>(Vector3 at) where T : Component
    {
        GameObject go = new GameObject("Target");
        go.transform.position = at;
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
        return go.AddComponent<T>();
    }

    [Fact]
    public void LookTriggersFireOnceAndOnlyAfterTheirDelayWhileLookedAt()
    {
        World.Boot();
        RaytraceTrigger ray = new GameObject("Gaze").AddComponent<RaytraceTrigger>();
        // ~0 sets every layer bit, so the ray can hit the targets on any layer.
        ray.UseMask = ~0;
        Vector3 gaze = Camera.main.transform.position + Camera.main.transform.forward * 2, away = gaze + Vector3.right * 3;
        LookTriggerEvents now = Target<LookTriggerEvents>(gaze), later = Target<LookTriggerEvents>(away);
        later.delay = 0.5f;
        Func<int> nowFired = Count(now.OnLook), laterFired = Count(later.OnLook);
        Loop.RunSeconds(1);
        // now has no delay and fires once in the second it is looked at, not once per frame.
        Assert.Equal(1, nowFired());

        (now.transform.position, later.transform.position) = (away, gaze);
        // later is looked at for 0.3 s, short of its 0.5 s delay, then moved away, so it must not
        // fire.
        Loop.RunSeconds(0.3f);
        (now.transform.position, later.transform.position) = (gaze, away);
        Loop.RunSeconds(0.6f);
        Assert.Equal((1, 0), (nowFired(), laterFired()));
        (now.transform.position, later.transform.position) = (away + Vector3.up, gaze);
        Loop.RunSeconds(0.3f);
        ray.enabled = false;   // the pending wait is dropped; the target can be waited on again
        ray.enabled = true;
        // Looked at again for two full seconds, later fires once.
        Loop.RunSeconds(2);
        Assert.Equal(1, laterFired());
    }
}
