/*
 * Tests the desktop first-person player by feeding simulated axes, buttons and keys through
 * InputDevice and the World helpers. Each test starts from World.Room or World.Lobby. The tests
 * check the player's transforms, how held objects are parented, the cursor lock, menu groups,
 * remote avatars and the rectangles recorded in GUI.Draws. Fpc, Cam and Cube read the current
 * local player, main camera and grabbable cube fresh each time, so they follow scene reloads.
 * Rectangles are worked out for a 1920×1080 screen.
 */
using System;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static World;

public class DesktopTests
{
    static FirstPersonController Fpc => PlayerManager.instance.GetLocalPlayer().GetComponent<FirstPersonController>();
    static Transform Cam => Camera.main.transform;
    static Transform Cube => Scenes.Grabbable.transform;
    /// <summary>
    /// This is a 32-pixel square centred on the screen: 960 − 16 = 944 and 540 − 16 = 524.
    /// </summary>
    static Rect Centre = new Rect(944, 524, 32, 32);

    /// <summary>
    /// Hold gets on = true to set the axis to value and false to reset it to 0. frames is handed on
    /// to Hold.
    /// </summary>
    static void Axis(string axis, float value, int frames = 1) => Hold(on => InputDevice.SetAxis(axis, on ? value : 0), frames);

    static void Aim(Vector3 target) => Program.Aim(Fpc, target);

    /// <summary>
    /// Returns the screen rect of the first draw this frame whose texture has this name, or null
    /// when nothing with that name was drawn. A null result is how the tests check that an icon is
    /// hidden.
    /// </summary>
    static Rect? Drawn(string texture)
    {
        foreach (var d in GUI.Draws) if (d.texture.name == texture) return d.position;
        return null;
    }

    [Fact]
    public void WalksTurnsAndCrouches()
    {
        World.Room();
        Vector3 start = Fpc.transform.position;
        // One frame of Mouse X 45 is expected to turn the body to a yaw of 90 degrees. Walking
        // forward afterwards then moves along +x.
        Axis("Mouse X", 45);
        Assert.Equal(90, Fpc.transform.eulerAngles.y, 1);
        Axis("Vertical", 1, 30);
        Vector3 moved = Fpc.transform.position - start;
        Assert.InRange(moved.x, 2.3f, 2.7f);
        Assert.Equal(0, moved.z, 2);
        Assert.Equal(0, moved.y, 2);

        // Mouse Y 10 pitches only the camera, to 340 (that is, −20 degrees), and leaves the body
        // level.
        Axis("Mouse Y", 10);
        Assert.Equal(340, Cam.localEulerAngles.x, 1);
        Assert.Equal(0, Fpc.transform.eulerAngles.x, 1);
        Press("Crouch");
        Assert.Equal(0.1f, Cam.localPosition.y, 3);
        Press("Crouch");
        Assert.Equal(0.8f, Cam.localPosition.y, 3);
    }

    [Fact]
    public void FallsToTheFloorAndLands()
    {
        World.Room();
        AudioSource audio = Fpc.GetComponent<AudioSource>();
        Loop.RunSeconds(0.2f);
        Vector3 start = Fpc.transform.position;
        // The player is lifted 2 units. The land sound must start within 1 s, and the player must
        // come back down to the floor height measured before.
        Fpc.transform.position = start + Vector3.up * 2;
        Assert.True(Loop.RunUntil(() => audio.isPlaying, 1));
        Assert.Same(Fpc.m_LandSound, audio.clip);
        Assert.Equal(start.y, Fpc.transform.position.y, 2);
    }

    [Fact]
    public void RemoteAvatarGetsNoCameraListenerOrController()
    {
        World.Lobby();
        Camera mine = Camera.main;
        GameObject avatar = Avatar(RemoteJoins("Ann"));
        Assert.False(avatar.GetComponentInChildren<Camera>().enabled);
        Assert.False(avatar.GetComponentInChildren<AudioListener>().enabled);
        Assert.False(avatar.GetComponentInChildren<FMODUnity.StudioListener>().enabled);
        Assert.False(avatar.GetComponent<CharacterController>().enabled);
        // The remote avatar's camera is disabled, so Camera.main must remain the local player's
        // camera.
        Assert.Same(mine, Camera.main);
    }

    [Fact]
    public void PointsGrabsInspectsAndDrops()
    {
        World.Room();
        Aim(Cube.position);
        cakeslice.Outline outline = Cube.GetComponent<cakeslice.Outline>();
        Assert.True(outline.highlighted);
        Aim(Cube.position + Vector3.right);
        Assert.False(outline.highlighted);
        Aim(Cube.position);
        Press("Use");
        Assert.Same(Fpc.GetComponentInChildren<handFinder>().transform, Cube.parent);
        Assert.False(outline.highlighted);

        Press("Inspect");
        // While inspecting, the cube is held 0.3 units in front of the camera and the crosshair is
        // not drawn. Ten frames of Mouse X 1 turn the cube by 30 degrees.
        Assert.Equal(0.3f, Vector3.Distance(Cube.position, Cam.position), 2);
        Assert.Null(Drawn("crosshair"));
        Quaternion before = Cube.rotation;
        Axis("Mouse X", 1, 10);
        Assert.Equal(30, Quaternion.Angle(before, Cube.rotation), 1);

        Vector3 held = Cube.position;
        Press("Unuse");
        Assert.Null(Cube.parent);
        // Letting go leaves the cube where it was held, with physics active again.
        Assert.Equal(held, Cube.position);
        Assert.False(Cube.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(Centre, Drawn("crosshair"));
    }

    [Fact]
    public void ZoomStaysWithinItsSteps()
    {
        World.Room();
        Aim(Cube.position);
        Press("Use");
        Press("Inspect");
        // Eight frames of scrolling in bring the cube onto the inspect point. One step out gives
        // 0.1, and a scroll of 0.04 is too small to move it.
        Axis("Mouse ScrollWheel", -1, 8);
        Assert.Equal(0, Vector3.Distance(Cube.position, Fpc.inspectingTransform.position), 3);
        Axis("Mouse ScrollWheel", 1);
        Assert.Equal(0.1f, Vector3.Distance(Cube.position, Fpc.inspectingTransform.position), 3);
        Axis("Mouse ScrollWheel", 0.04f);
        Assert.Equal(0.1f, Vector3.Distance(Cube.position, Fpc.inspectingTransform.position), 3);
    }

    [Fact]
    public void ObjectHeldByAnotherPlayerCannotBeTaken()
    {
        World.Room();
        RemotePeer peer = RemoteJoins("Ann");
        Aim(Cube.position);
        // The netID goes into bytes 0–3 and byte 4 is set to 1; all other bytes stay zero. After
        // the remote peer sends this message, the local Use press must leave the cube in the
        // peer's hand.
        byte[] grab = new byte[4 + 2 + 48];
        BitConverter.GetBytes(Scenes.Grabbable.GetComponent<NetworkGrabbable>().netID).CopyTo(grab, 0);
        grab[4] = 1;
        peer.Send(grab);
        Press("Use");
        Assert.Same(Avatar(peer).GetComponentInChildren<handFinder>().transform, Cube.parent);
    }

    [Fact]
    public void LockRotationUseDrivesTheValveUntilReleased()
    {
        World.Room();
        Transform valve = Scenes.ValveDrive.transform, drive = Fpc.driveTransform;
        Quaternion shut = valve.localRotation;
        Aim(valve.position);
        float yaw = Fpc.transform.eulerAngles.y;
        Vector3 drivePos = drive.localPosition;
        InputDevice.SetButton("Use", true);
        Loop.Step();
        InputDevice.SetAxis("Mouse Y", -1);
        // Holding Use while pulling Mouse Y −1 for 1.2 s turns the valve 90 degrees. Yaw stays
        // fixed and the drive point moves. The arrow icon is a 0.32-pixel square centred on the
        // screen (960 − 0.16 = 959.84).
        Loop.RunSeconds(1.2f);
        Assert.Equal(90, Quaternion.Angle(shut, valve.localRotation), 1);
        Assert.Equal(yaw, Fpc.transform.eulerAngles.y, 3);
        Assert.NotEqual(drivePos, drive.localPosition);
        Assert.Equal(new Rect(959.84f, 539.84f, 0.32f, 0.32f), Drawn("arrowUpDown"));

        InputDevice.SetButton("Use", false);
        Loop.Step();
        Assert.Equal(drivePos, drive.localPosition);
        Assert.Equal(Centre, Drawn("crosshair"));
        Quaternion turned = valve.localRotation;
        // After Use is released, Mouse Y pitches the camera and leaves the valve alone.
        InputDevice.SetAxis("Mouse Y", 1);
        Loop.RunSeconds(1);
        Assert.Equal(turned, valve.localRotation);
        Assert.NotEqual(0, Cam.localEulerAngles.x);
    }

    [Fact]
    public void SecondaryUseUsesThePointedObjectWhileHoldingAUsableOne()
    {
        World.Room();
        Scenes.Grabbable.isUsable = true;
        Aim(Cube.position);
        Press("Use");
        Aim(Scenes.DigitWheels[1].transform.position);
        // A plain Use on the wheel while holding the usable cube leaves the digit at 0.
        // SecondaryUse advances it to 1, and the cube stays held.
        Press("Use");
        Assert.Equal("0", Scenes.Display.texts[1].text);
        Press("SecondaryUse");
        Assert.Equal("1", Scenes.Display.texts[1].text);
        Assert.NotNull(Cube.parent);
    }

    [Fact]
    public void FlashlightAndHintPanelToggle()
    {
        World.Room();
        GameObject light = Fpc.myFlashlight, hint = Fpc.GetComponentInChildren<hintGetter>(true).gameObject;
        Press("Flashlight");
        Assert.True(light.activeSelf);
        // Inspecting turns the flashlight off, whether or not an object is held.
        Press("Inspect");
        Assert.False(light.activeSelf);
        Aim(Cube.position);
        Press("Use");
        Press("Inspect");
        Assert.False(light.activeSelf);

        Key(KeyCode.H);
        Assert.True(hint.activeSelf);
        Key(KeyCode.H);
        Assert.False(hint.activeSelf);
    }

    [Fact]
    public void PauseOpensTheMenuWithAFreeCursorAndClosesItBackToTheCrosshair()
    {
        World.Room();
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        // a remote desktop avatar's controller frees the cursor as it goes; the local look locks it again
        RemoteJoins("Ann").LeaveLobby(MyLobby());
        Loop.Step(2);
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        GameObject menu = Fpc.GetComponentInChildren<OptionsMenu>(true).GetGameObject();
        Press("Pause");
        Assert.True(menu.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        // Nothing is drawn through GUI while the menu is open.
        Assert.Empty(GUI.Draws);

        Press("Pause");
        Assert.False(menu.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(Centre, Drawn("crosshair"));
    }

    [Fact]
    public void MenuWrapsBacksOutAndHoldsGameplayInput()
    {
        World.Room();
        Aim(Cube.position);
        Vector3 at = Fpc.transform.position;
        Quaternion look = Cam.rotation;
        Press("Pause");
        OptionsMenu omc = Fpc.GetComponentInChildren<OptionsMenu>();
        GameObject main = omc.groups[0].groupParent, warning = omc.groups[1].groupParent;
        // Up from the first item wraps around to the last child, and Down wraps back to the first.
        // The highlighted item is seen through its first child being active.
        Key(KeyCode.UpArrow);
        Assert.True(main.transform.GetChild(main.transform.childCount - 1).GetChild(0).gameObject.activeSelf);
        Key(KeyCode.DownArrow);
        Assert.True(main.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        Key(KeyCode.UpArrow);
        // While the menu is open, walking, looking and Use must not move the player, turn the
        // camera or pick up the aimed-at cube. Use only opens the warning group.
        Axis("Vertical", 1, 20);
        Axis("Mouse X", 30);
        Press("Use");
        Assert.True(warning.activeSelf && !main.activeSelf);
        Assert.Null(Cube.parent);
        Assert.Equal(at, Fpc.transform.position);
        Assert.Equal(look, Cam.rotation);

        Press("Unuse");
        Assert.True(main.activeSelf && !warning.activeSelf);
        Press("Unuse");
        Assert.False(omc.GetGameObject().activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    /// <summary>
    /// The cases cover, in order: the item two steps up confirmed on the warning returns to the
    /// lobby; one step up quits; two up with one down on the warning does neither.
    /// </summary>
    [Theory]
    [InlineData(2, 0, true, false)]
    [InlineData(1, 0, false, true)]
    [InlineData(2, 1, false, false)]
    public void WarningConfirmsLeavingOrQuitting(int ups, int downs, bool left, bool quit)
    {
        World.Room();
        Press("Pause");
        Key(KeyCode.UpArrow, ups);
        Press("Use");
        Key(KeyCode.DownArrow, downs);
        Press("Use");
        Loop.Step(3);
        Assert.Equal(left, World.Net != null && !World.Net.GetInLobby() && SceneManager.GetActiveScene().buildIndex == Scenes.Lobby);
        Assert.Equal(quit, !Loop.Running);
    }

    [Fact]
    public void CrosshairIsDrawnCentredAtItsScale()
    {
        World.Room();
        Assert.Equal(Centre, Drawn("crosshair"));
        Fpc.GetComponentInChildren<CrossHair>().baseScale = 2;
        Loop.Step();
        // baseScale 2 gives a 64-pixel square, still centred: 960 − 32 = 928 and 540 − 32 = 508.
        Assert.Equal(new Rect(928, 508, 64, 64), Drawn("crosshair"));
    }

    [Fact]
    public void AvatarHandsFollowGAndCWithTheMouseButtons()
    {
        World.Lobby();
        Animator anim = Avatar(RemoteJoins("Ann")).GetComponentInChildren<Animator>();
        InputDevice.SetKey(KeyCode.G, true);
        Hold(on => InputDevice.SetMouseButton(1, on));
        InputDevice.SetKey(KeyCode.G, false);
        InputDevice.SetKey(KeyCode.C, true);
        Hold(on => InputDevice.SetMouseButton(0, on));
        InputDevice.SetKey(KeyCode.C, false);
        Hold(on => InputDevice.SetMouseButton(0, on));
        // G with the right button and C with the left button each fire one trigger plus its
        // return. The last left click, with no key held, must fire none of the checked triggers.
        foreach (string t in new[] { "R_H_Trigger_Grab", "R_H_Trigger_GrabReturn", "L_H_Trigger_Click", "L_H_Trigger_ClickReturn" })
            Assert.Equal(1, anim.TriggerCount(t));
        Assert.Equal(0, anim.TriggerCount("R_H_Trigger_Click") + anim.TriggerCount("L_H_Trigger_Grab"));
    }
}
