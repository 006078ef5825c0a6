// The start: loads the lobby, creates a lobby, starts the room and plays it with scripted input
// (desktop, or the VR rig with -inVR) until the lock opens, the room is won and the lobby is back.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valve.VR;

/// <summary>
/// Runs the whole scripted session. Each step either prints its line through Say or throws
/// StepFailed, so the first unmet step ends the run. The steps must stay in this order: the level
/// is picked and readiness toggled only once the local player owns a lobby, and the room's objects
/// exist only after the room has loaded.
/// </summary>
public static class Program
{
    /// <summary>
    /// Thrown by Check with the step's text. Main catches only this type, prints it after "FAILED:
    /// " and returns 1; any other exception leaves Main uncaught.
    /// </summary>
    class StepFailed : Exception { public StepFailed(string message) : base(message) { } }

    public static int Main()
    {
        try
        {
            Scenes.Register();
            // Register has to come first, because it registers the builders for the lobby and room
            // indices that LoadScene and the later buildIndex checks depend on.
            SceneManager.LoadScene(Scenes.Lobby);
            Loop.Step();
            // Until hands the condition and a limit in seconds to Loop.RunUntil; here the lobby
            // gets 1 s to show a local player.
            Until("the lobby scene is up with the local player", () => PlayerManager.instance.GetLocalPlayer() != null, 1);
            NetworkManager.instance.CreateLobby();
            Until("we own a new lobby", () => NetworkManager.instance.GetInLobby() && NetworkManager.instance.IsLocalOwner(), 5);
            Loop.Step(2);
            Scenes.Levels.Next();
            Say("level " + NetworkManager.instance.GetLevel() + " picked: " + Scenes.Levels.GetComponent<TextMesh>().text);
            NetworkManager.instance.ToggleReady();
            // The wait covers both the scene index and the local player, because the play code
            // below reads the room's objects and that player at once.
            Until("the room is loaded and the player spawned", () => SceneManager.GetActiveScene().buildIndex == Scenes.Room
                && PlayerManager.instance.GetLocalPlayer() != null, 5);
            // Scenes.RoomManager is reassigned by BuildRoom on each room load, so the listener can
            // only be attached after the wait above; attached earlier, it would go to no manager
            // or to a previous one.
            Scenes.RoomManager.eventsConfig.OnVictory.AddListener(() => Say("victory!"));
            Loop.RunSeconds(0.5f);
            Say("time left " + Scenes.RoomManager.getTime());
            // isVR starts as the vr argument that Scenes.Register gave the network manager prefab;
            // Main calls Register without one, which passes false.
            if (NetworkManager.instance.isVR)
                PlayVR();
            else
                PlayDesktop();
            Until("the lock opened", () => Scenes.DigitLock.done(), 1);
            Say("achievements stored: " + string.Join(", ", Steamworks.SteamStandIn.StoredAchievements));
            // The limit is read when Until is called, while the room is still loaded:
            // sceneLoadDelay is 3 in BuildRoom, so the lobby gets 3 + 2 = 5 s.
            Until("back in the lobby", () => SceneManager.GetActiveScene().buildIndex == Scenes.Lobby
                && PlayerManager.instance.GetLocalPlayer() != null, Scenes.RoomManager.sceneConfig.sceneLoadDelay + 2);
            Application.Quit();
            return 0;
        }
        catch (StepFailed e)
        {
            Console.WriteLine("FAILED: " + e.Message);
            Application.Quit();
            return 1;
        }
    }

    static void PlayDesktop()
    {
        FirstPersonController fpc = PlayerManager.instance.GetLocalPlayer().GetComponent<FirstPersonController>();
        Vector3 start = fpc.transform.position;
        // Vertical is held at 1 for one frame plus 0.3 s. The check needs only 1 m of +z progress,
        // and Ground leaves the room's spawn point unrotated.
        Hold(on => InputDevice.SetAxis("Vertical", on ? 1 : 0), 0.3f);
        Check("walked from " + start + " to " + fpc.transform.position, fpc.transform.position.z > start.z + 1);

        Transform cube = Scenes.Grabbable.transform;
        Aim(fpc, cube.position);
        // The outline sits on the cube or a child of it, and its highlighted flag shows whether
        // the crosshair is on the cube.
        cakeslice.Outline outline = cube.GetComponentInChildren<cakeslice.Outline>();
        Check("pointing at the cube (outlined)", outline != null && outline.highlighted);
        Press("Use");
        // A grab counts as the cube being reparented to the Hand object that BuildDesktopPlayer
        // puts under the camera.
        Check("grabbed the cube", cube.parent == fpc.GetComponentInChildren<handFinder>().transform);
        Press("Inspect");
        // The printed distance is to the camera, but the check uses the inspect point 0.8 m in
        // front of it and allows up to 0.6 m.
        Check("inspecting it " + Vector3.Distance(cube.position, Camera.main.transform.position).ToString("F2") + " m before the eyes",
            Vector3.Distance(cube.position, fpc.inspectingTransform.position) < 0.6f);
        Quaternion before = cube.rotation;
        // The check only asks that holding Mouse X while inspecting changed the cube's rotation at
        // all.
        Hold(on => InputDevice.SetAxis("Mouse X", on ? 1 : 0), 0.25f);
        Check("turned it by " + Quaternion.Angle(before, cube.rotation).ToString("F0") + " degrees", cube.rotation != before);
        Press("Inspect");
        // The second Inspect press comes first; then a tap of mouse button 1 must leave the cube
        // with no parent.
        Tap(on => InputDevice.SetMouseButton(1, on));
        Check("dropped the cube", cube.parent == null);

        // Passing true lets GetComponentInChildren find the menu even while its object is
        // inactive.
        GameObject menu = fpc.GetComponentInChildren<OptionsMenu>(true).GetGameObject();
        Press("Pause");
        Check("options menu open", menu.activeSelf);
        float fov = Camera.main.fieldOfView;
        // In the desktop menu that Scenes.Menu builds, Hint is the first entry and Field of view
        // the second, so Down then Right changes the field of view, and Up goes back to Hint
        // before Use.
        Key(KeyCode.DownArrow);
        Key(KeyCode.RightArrow);
        Say("field of view " + fov + " -> " + Camera.main.fieldOfView);
        Key(KeyCode.UpArrow);
        Press("Use");
        Check("hint asked through the menu: " + Scenes.RoomManager.getHint(), Scenes.RoomManager.getHint() != "");
        Press("Pause");
        Check("options menu closed", !menu.activeSelf);
        Key(KeyCode.H);
        Say("hint panel: " + fpc.GetComponentInChildren<hintGetter>().GetComponent<Text>().text.Replace("\n", " | "));

        // Wheel i gets Solution[i] taps, so with { 1, 2, 3 } the wheels get 1, 2 and 3 taps; each
        // tap calls DigitLock.nextDigit with that wheel's index.
        for (int i = 0; i < Scenes.Solution.Length; i++)
        {
            Aim(fpc, Scenes.DigitWheels[i].transform.position);
            for (int n = 0; n < Scenes.Solution[i]; n++)
                Tap(on => InputDevice.SetMouseButton(0, on));
            Say("turned wheel " + i + ", the lock shows " + Digits());
        }
    }

    static void PlayVR()
    {
        // The right hand is looked up by the name VRHand gives it, so renaming that object makes
        // Find return null here.
        Transform rig = PlayerManager.instance.GetLocalPlayer().transform, right = rig.Find("RightHand");
        // Indices 1 and 2 are Scenes.LeftDevice and RightDevice, the same ones the rig's hands are
        // built with.
        SteamVR_Controller.Device l = SteamVR_Controller.Input(Scenes.LeftDevice), r = SteamVR_Controller.Input(Scenes.RightDevice);
        const EVRButtonId trigger = EVRButtonId.k_EButton_SteamVR_Trigger, A = EVRButtonId.k_EButton_A;
        Vector3 start = rig.position;
        // The stick direction is set before the touch and cleared after it, so the walk lasts only
        // while the touchpad is touched.
        l.SetAxis(new Vector2(0, 1));
        Hold(on => l.SetTouch(EVRButtonId.k_EButton_SteamVR_Touchpad, on), 1.5f);
        l.SetAxis(Vector2.zero);
        Check("walked on the nav mesh from " + start + " to " + rig.position, rig.position.z > start.z + 1);
        Touchpad(r, new Vector2(1, 0));
        // The check expects one 90 degree snap from a yaw of 0; the press with (-1, 0) that
        // follows turns the rig back.
        Check("snap-turned to " + rig.eulerAngles.y.ToString("F0"), Mathf.Abs(rig.eulerAngles.y - 90) < 1);
        Touchpad(r, new Vector2(-1, 0));

        // The hand's pose is what tracking would give: it is set, and the engine's trigger boxes do the rest.
        Transform cube = Scenes.Grabbable.transform;
        Vector3 table = cube.position;
        // The hand's position is set directly, and the 0.1 s wait lets its trigger box meet the
        // cube before the trigger is pressed.
        right.position = table;
        Loop.RunSeconds(0.1f);
        r.SetPress(trigger, true);
        Loop.Step();
        Check("grabbed the cube", cube.parent == right);
        right.position = Camera.main.transform.position + Camera.main.transform.forward * 0.4f;
        Loop.Step();
        Say("holding it before the eyes at " + cube.position);
        // The hand returns to the table spot before the trigger is released, so the cube is let go
        // where it was taken.
        right.position = table;
        Loop.Step();
        r.SetPress(trigger, false);
        Loop.Step();
        Check("put the cube back", cube.parent == null);

        GameObject menu = rig.GetComponentInChildren<OptionsMenu>(true).GetGameObject();
        Tap(on => l.SetPress(A, on));
        Check("options menu open", menu.activeSelf);
        // In the VR menu Touchpad walking is the second entry, so Down then Right changes it, and
        // the stored "dpadmove" preference shows the result; Up returns to Hint for the trigger
        // tap.
        Touchpad(l, new Vector2(0, -1));
        Touchpad(l, new Vector2(1, 0));
        Say("touchpad walking option: " + PlayerPrefs.GetInt("dpadmove", 0));
        Touchpad(l, new Vector2(0, 1));
        Tap(on => r.SetPress(trigger, on));
        Check("hint asked through the menu: " + Scenes.RoomManager.getHint(), Scenes.RoomManager.getHint() != "");
        Tap(on => l.SetPress(A, on));
        Check("options menu closed", !menu.activeSelf);
        Tap(on => r.SetPress(EVRButtonId.k_EButton_ApplicationMenu, on));
        Say("hint panel: " + rig.GetComponentInChildren<hintGetter>().GetComponent<Text>().text.Replace("\n", " | "));
        Tap(on => l.SetPress(A, on));

        for (int i = 0; i < Scenes.Solution.Length; i++)
        {
            right.position = Scenes.DigitWheels[i].transform.position;
            Loop.RunSeconds(0.1f);
            for (int n = 0; n < Scenes.Solution[i]; n++)
                Hold(on => r.SetPress(trigger, on), 0.05f);   // fixed steps between, so the hand touches the wheel again
            Say("turned wheel " + i + ", the lock shows " + Digits());
        }
    }

    // Turns the body (Mouse X) and the camera (Mouse Y) in one frame so the crosshair is on target.
    public static void Aim(FirstPersonController fpc, Vector3 target)
    {
        Transform cam = Camera.main.transform;
        Vector3 d = target - cam.position;
        float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
        float pitch = -Mathf.Atan2(d.y, Mathf.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
        // The yaw of 0 faces +z, and pitch is negated because a positive x angle looks down. For d
        // = (1, 0, 1) the yaw is 45; with the body at 350, Signed(45 - 350) is 55, and at
        // sensitivity 2 the axis is 27.5 for the single frame.
        InputDevice.SetAxis("Mouse X", Signed(yaw - fpc.transform.eulerAngles.y) / fpc.getSensitivity());
        InputDevice.SetAxis("Mouse Y", -Signed(pitch - cam.localEulerAngles.x) / fpc.getSensitivity());
        Loop.Step();
        // Both axes are zeroed after one frame, so the whole turn happens in that frame; 0.1 s
        // then passes before the caller checks what is aimed at.
        InputDevice.SetAxis("Mouse X", 0);
        InputDevice.SetAxis("Mouse Y", 0);
        Loop.RunSeconds(0.1f);
    }

    /// <summary>
    /// Maps any angle into [-180, 180). C#'s % keeps the dividend's sign, so adding 540 makes it
    /// positive: -305 gives (-305 + 540) % 360 - 180 = 55, and 190 gives 730 % 360 - 180 = -170.
    /// </summary>
    static float Signed(float angle) => (angle % 360 + 540) % 360 - 180;
    /// <summary>
    /// Joins the display's digit texts in order, for example "123".
    /// </summary>
    static string Digits() => string.Join("", Array.ConvertAll(Scenes.Display.texts, t => t.text));
    static void Press(string button) => Tap(on => InputDevice.SetButton(button, on));
    static void Key(KeyCode key) => Tap(on => InputDevice.SetKey(key, on));
    /// <summary>
    /// With zero seconds, the input is down for one frame and up for the next.
    /// </summary>
    static void Tap(Action<bool> set) => Hold(set, 0);
    static void Say(string what) => Console.WriteLine("> " + what);

    // Holds an input for a frame plus the given time, then releases it for as long.
    static void Hold(Action<bool> set, float seconds)
    {
        set(true);
        // Each phase steps once before waiting, so even a zero-length hold is seen as a press and
        // a release in separate frames.
        Loop.Step();
        Loop.RunSeconds(seconds);
        set(false);
        Loop.Step();
        Loop.RunSeconds(seconds);
    }

    static void Touchpad(SteamVR_Controller.Device device, Vector2 axis)
    {
        // The direction is set before the press so the press reads it, and it is cleared
        // afterwards.
        device.SetAxis(axis);
        Tap(on => device.SetPress(EVRButtonId.k_EButton_SteamVR_Touchpad, on));
        device.SetAxis(Vector2.zero);
    }

    static void Check(string what, bool happened)
    {
        if (!happened)
            throw new StepFailed(what);
        Say(what);
    }

    static void Until(string what, Func<bool> condition, float seconds)
    {
        bool happened = Loop.RunUntil(condition, seconds);
        // The time-limit note is added only on failure, so a passing step prints just its text.
        Check(what + (happened ? "" : " (not within " + seconds + " s)"), happened);
    }
}
