/*
 * Drives the local VR rig in the room scene through simulated SteamVR controllers. Each test boots
 * a VR room, sets presses, touches, touchpad axes or velocities on the left or right device, steps
 * the frame loop, and checks the rig, the hands, the menu or the held objects. The helpers build
 * on each other: Tap holds a button for one frame and then releases it for one, Press points the
 * touchpad before clicking it, and Walk keeps the left pad touched for a span of seconds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Valve.VR.InteractionSystem;
using Xunit;
using static World;
using Dev = SteamVR_Controller.Device;

public class VRTests
{
    const EVRButtonId Trigger = EVRButtonId.k_EButton_SteamVR_Trigger, Grip = EVRButtonId.k_EButton_Grip,
        A = EVRButtonId.k_EButton_A, B = EVRButtonId.k_EButton_ApplicationMenu, Pad = EVRButtonId.k_EButton_SteamVR_Touchpad;
    /// <summary>
    /// Looked up again on each access through the device index the scenes registered, so every test
    /// gets the device of its own freshly booted world.
    /// </summary>
    static Dev L => SteamVR_Controller.Input(Scenes.LeftDevice);
    static Dev R => SteamVR_Controller.Input(Scenes.RightDevice);
    static Transform Rig => PlayerManager.instance.GetLocalPlayer().transform;
    /// <summary>
    /// Hand(false) is the right hand, which most tests use.
    /// </summary>
    static Transform Hand(bool left) => Rig.Find(left ? "LeftHand" : "RightHand");
    /// <summary>
    /// Passing true to GetComponentInChildren also finds inactive objects, so the menu and hint
    /// panel can be reached while hidden and their activeSelf asserted false.
    /// </summary>
    static GameObject Menu => Rig.GetComponentInChildren<OptionsMenu>(true).GetGameObject();
    static GameObject HintPanel => Rig.GetComponentInChildren<hintGetter>(true).gameObject;

    /// <summary>
    /// The release frame matters: the press edge and the release edge both reach the receivers
    /// before the next assertion runs.
    /// </summary>
    static void Tap(Dev d, EVRButtonId b) => Hold(on => d.SetPress(b, on));

    /// <summary>
    /// The axis is set before the click so the click reads that direction. It is zeroed afterwards
    /// so later frames see no leftover direction.
    /// </summary>
    static void Press(Dev d, Vector2 axis)
    {
        d.SetAxis(axis);
        Tap(d, Pad);
        d.SetAxis(Vector2.zero);
    }

    /// <summary>
    /// Only touches the pad without clicking it. The step after the touch ends lets movement stop
    /// before the caller asserts.
    /// </summary>
    static void Walk(Vector2 axis, float seconds)
    {
        L.SetAxis(axis);
        L.SetTouch(Pad, true);
        Loop.RunSeconds(seconds);
        L.SetTouch(Pad, false);
        Loop.Step();
    }

    /// <summary>
    /// A tenth of a second of frames lets the touch, and any outline it causes, take effect.
    /// </summary>
    static void Touch(Transform hand, Component target)
    {
        hand.position = target.transform.position;
        Loop.RunSeconds(0.1f);
    }

    /// <summary>
    /// True when any outline among the component's children is highlighted.
    /// </summary>
    static bool Outlined(Component c) => c.GetComponentsInChildren<cakeslice.Outline>().Any(o => o.highlighted);

    [Fact]
    public void ButtonEdgesReachTheReceiversOfTheirOwnHand()
    {
        World.Room(vr: true);
        GameObject light = Hand(false).GetComponent<InteractUse>().flashlight;
        // Holding the right grip for four frames switches the right flashlight on. Tapping the
        // left grip afterwards leaves it on, because that edge goes to the left hand only.
        R.SetPress(Grip, true);
        Loop.Step(4);
        R.SetPress(Grip, false);
        Loop.Step();
        Assert.True(light.activeSelf);
        Tap(L, Grip);
        Assert.True(light.activeSelf);

        Tap(R, B);
        Assert.True(Menu.activeSelf);
        Assert.True(HintPanel.activeSelf);
        Tap(L, A);
        Assert.False(Menu.activeSelf);
    }

    [Fact]
    public void TouchOutlinesTheTriggerGrabsAndReleaseThrows()
    {
        World.Room(vr: true);
        Transform hand = Hand(false);
        InteractableObject cube = Scenes.Grabbable;
        cube.isUsable = true;   // the grip uses it while held
        Touch(hand, cube);
        Assert.True(Outlined(cube));
        R.SetPress(Trigger, true);
        Loop.Step();
        Assert.Same(hand, cube.transform.parent);
        Assert.False(Outlined(cube));
        // Holding the grip while the cube is held uses it. During that use, touching the key
        // outlines nothing.
        R.SetPress(Grip, true);

        Touch(hand, Scenes.Key);
        Assert.False(Outlined(Scenes.Key));
        // The velocities set before release are the ones the thrown rigidbody must carry.
        R.SetVelocity(new Vector3(0, 2, 3), new Vector3(1, 0, 0));
        R.SetPress(Trigger, false);
        Loop.Step();
        Rigidbody rb = cube.GetComponent<Rigidbody>();
        Assert.Null(cube.transform.parent);
        Assert.False(rb.isKinematic);
        Assert.Equal(new Vector3(0, 2, 3), rb.velocity);
        Assert.Equal(new Vector3(1, 0, 0), rb.angularVelocity);
        R.SetPress(Grip, false);   // the use ended with the drop, so the hand touches again
        Loop.RunSeconds(0.1f);
        Assert.True(Outlined(Scenes.Key));
    }

    [Fact]
    public void TriggerUsesAUsableAndDrivesTheOpenMenuInstead()
    {
        World.Room(vr: true);
        Transform hand = Hand(false);
        TextMesh digit = Scenes.Display.texts[0];
        Touch(hand, Scenes.DigitWheels[0]);
        R.SetPress(Trigger, true);
        Loop.Step();
        Assert.Equal("1", digit.text);
        // The trigger is still held, so a second wheel is neither outlined nor used.
        Touch(hand, Scenes.DigitWheels[1]);
        Assert.False(Outlined(Scenes.DigitWheels[1]));
        R.SetPress(Trigger, false);
        Loop.Step();

        // With the menu open, the right trigger drives the menu, and the second digit stays at
        // "0".
        Tap(L, A);
        Tap(R, Trigger);
        Assert.Equal("0", Scenes.Display.texts[1].text);
        Assert.NotEqual("", Scenes.RoomManager.getHint());
    }

    [Fact]
    public void ForcedGrabIsKeptWhenTheHeldTriggerIsReleased()
    {
        World.Room(vr: true);
        Transform hand = Hand(false);
        Touch(hand, Scenes.Spawner);
        R.SetPress(Trigger, true);
        // Three held frames at the spawner place a new item in the hand.
        Loop.Step(3);
        InteractableObject item = hand.GetComponentInChildren<InteractableObject>();
        Assert.NotNull(item);
        R.SetPress(Trigger, false);
        Loop.Step();
        Assert.Same(hand, item.transform.parent);
        Tap(R, Trigger);
        Assert.Null(item.transform.parent);
    }

    [Fact]
    public void OnlyTheLeftTouchpadMovesThroughTheMenuAndOnlyRightBShowsHints()
    {
        World.Room(vr: true);
        Tap(L, B);
        Assert.True(Menu.activeSelf);
        Assert.False(HintPanel.activeSelf);
        // Index 1 is the walking option.
        UIGroupElement walking = Menu.GetComponentsInChildren<UIGroupElement>()[1];
        Press(R, new Vector2(0, -1));
        Assert.False(walking.transform.Find("Highlight").gameObject.activeSelf);
        // An axis of (0.2, -1) points mostly down, so it moves the highlight one row, just as (0,
        // -1) does.
        Press(L, new Vector2(0.2f, -1));
        Assert.True(walking.transform.Find("Highlight").gameObject.activeSelf);
        Press(L, new Vector2(1, 0));
        Assert.Equal("On", walking.GetComponent<Text>().text);
        Assert.Equal(1, PlayerPrefs.GetInt("dpadmove", 0));

        Tap(R, B);
        Assert.False(Menu.activeSelf);
        Assert.True(HintPanel.activeSelf);
    }

    [Fact]
    public void LeftTouchpadWalksOnAllowedAreasAtTheAdjustedHeight()
    {
        World.Room(vr: true);
        PlayerPrefs.SetInt("dpadmove", 1);   // the saved walking choice, applied as the menu first opens
        Tap(L, A);
        // Three downs reach the height row. Each left press lowers it by 0.1, so six presses give
        // the -0.6 checked at the end.
        for (int i = 0; i < 3; i++) Press(L, new Vector2(0, -1));
        for (int i = 0; i < 6; i++) Press(L, new Vector2(-1, 0));
        Tap(L, A);
        // The small sideways value leaves x at 0, and one second forward gives a z near 1. The
        // later check shows the rig stays there once the touch ends.
        Walk(new Vector2(0.1f, 1), 1);
        Assert.InRange(Rig.position.z, 0.9f, 1.1f);
        Assert.Equal(0, Rig.position.x, 3);
        Loop.RunSeconds(0.5f);
        Assert.InRange(Rig.position.z, 0.9f, 1.1f);

        // Five seconds forward stop between 4 and 4.6 at the edge of the allowed area. Allowing
        // "Exit" lets the rig walk past 5.
        Walk(new Vector2(0, 1), 5);
        Assert.InRange(Rig.position.z, 4, 4.6f);
        Scenes.RoomManager.allowNavArea("Exit");
        Walk(new Vector2(0, 1), 1);
        Assert.True(Rig.position.z > 5);
        Assert.Equal(-0.6f, Rig.position.y, 3);
    }

    [Fact]
    public void RightTouchpadSnapsNinetyDegreesAboutTheHeadOutsideTheDeadZone()
    {
        World.Room(vr: true);
        Transform head = Rig.GetComponentInChildren<headFinder>().transform;
        // Moving the head 0.5 off the rig's origin shows whether the turn pivots about the head
        // instead of the rig.
        head.localPosition = new Vector3(0.5f, 1.6f, 0);
        Vector3 at = head.position;
        // Neither a mostly vertical right axis nor a left pad press turns the rig.
        Press(R, new Vector2(0.3f, 1));
        Press(L, new Vector2(1, 0));
        Assert.Equal(0, Rig.eulerAngles.y, 3);
        Press(R, new Vector2(0.5f, 0));
        Assert.Equal(90, Rig.eulerAngles.y, 3);
        Assert.True((head.position - at).magnitude < 1e-4f);
        Press(R, new Vector2(-0.5f, 0));
        Assert.Equal(0, Rig.eulerAngles.y, 3);
    }

    [Fact]
    public void HeightAdjustStepsTheRigWithinPlusMinusOnePointFive()
    {
        World.Room(vr: true);
        Tap(L, A);
        for (int i = 0; i < 3; i++) Press(L, new Vector2(0, -1));
        // From 0, fifteen steps of 0.1 reach 1.5, so the sixteenth shows the upper clamp.
        // Thirty-one downward steps likewise pass -1.5 and stop there.
        for (int i = 0; i < 16; i++) Press(L, new Vector2(1, 0));
        Assert.Equal(1.5f, Rig.position.y, 3);
        Assert.Equal(1.5f, World.Net.heightAdjust, 3);
        for (int i = 0; i < 31; i++) Press(L, new Vector2(-1, 0));
        Assert.Equal(-1.5f, Rig.position.y, 3);
        Assert.Equal("-1.5", Menu.GetComponentsInChildren<HeightAdjust>()[0].valueText.text);
    }

    [Fact]
    public void VrOptionsApplySavedChoicesAndSaveNewOnes()
    {
        World.Room(vr: true);
        Teleport tp = Rig.GetComponentInChildren<Teleport>();
        InteractUse right = Hand(false).GetComponent<InteractUse>();
        dpadMovement walk = Rig.GetComponent<dpadMovement>();
        dpadTurner turn = Rig.GetComponent<dpadTurner>();
        PlayerPrefs.SetInt("dpadmove", 1);   // as an earlier session saved them
        PlayerPrefs.SetInt("tpgrip", 1);
        PlayerPrefs.SetInt("tpmarker", 0);
        // Opening the menu applies the saved choices. Bit 2 of the mask is the grip button's id.
        Tap(L, A);
        Assert.False(tp.enabled);
        Assert.True(walk.enabled && !turn.enabled && !tp.showPlayAreaMarker);
        Assert.Equal(1ul << 2, tp.teleportButtonMask);
        // Clicking the right pad with a zero axis turns nothing and switches on the right
        // flashlight.
        Press(R, Vector2.zero);
        Assert.True(right.flashlight.activeSelf);

        // Walks down five rows, pressing left or right on every row except the third.
        foreach (float x in new float[] { -1, 1, 0, -1, 1 })
        {
            Press(L, new Vector2(0, -1));
            if (x != 0) Press(L, new Vector2(x, 0));
        }
        Tap(L, A);
        Assert.True(tp.enabled);
        Assert.True(!walk.enabled && turn.enabled && tp.showPlayAreaMarker);
        // Bit 32 is the touchpad's id, so teleport has moved from the grip to the touchpad, and
        // neither hand teleports on grip any more.
        Assert.Equal(1ul << 32, tp.teleportButtonMask);
        Assert.False(right.teleportOnGrip || Hand(true).GetComponent<InteractUse>().teleportOnGrip);
        Assert.Equal((0, 1, 0, 1), (PlayerPrefs.GetInt("dpadmove", 9), PlayerPrefs.GetInt("dpad", 9),
            PlayerPrefs.GetInt("tpgrip", 9), PlayerPrefs.GetInt("tpmarker", 9)));

        // Walking is off, so the rig stays at the origin while the right pad snaps a turn.
        Walk(new Vector2(0, 1), 0.5f);
        Assert.Equal(Vector3.zero, Rig.position);
        Press(R, new Vector2(1, 0));
        Assert.Equal(90, Rig.eulerAngles.y, 3);
        Tap(R, Grip);
        Assert.False(right.flashlight.activeSelf);
    }
}
