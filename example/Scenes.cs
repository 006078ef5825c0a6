// The game's scenes and prefabs built in code: they stand in for the engine's scene and prefab assets.
// What the inspector would hold is set as fields, with JsonUtility.FromJsonOverwrite for private
// serialized values, and with persistent UnityEvent listeners.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using Valve.VR.InteractionSystem;

/// <summary>
/// The prefab fields are set once by Register. The scene fields are overwritten by BuildLobby and
/// BuildRoom on every load, so they refer to the last built scene, and Program reads them only
/// after waiting for it.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These are build indices: Register maps each one to its builder, and Program compares them
    /// with the active scene's buildIndex.
    /// </summary>
    public const int Lobby = 0;
    public const int Room = 2;
    public const int LeftDevice = 1, RightDevice = 2;   // SteamVR_Controller device indices of the VR hands
    /// <summary>
    /// The same constant goes into the key lock's keyIDs and onto the key item, so the two stay
    /// matched if it changes.
    /// </summary>
    public const int KeyID = 7;
    /// <summary>
    /// The length sets how many wheels and display digits BuildRoom makes, and each value sets how
    /// many taps Program gives that wheel. The lock gets a Clone, a separate array, so the lock's
    /// copy never alters this one.
    /// </summary>
    public static readonly int[] Solution = { 1, 2, 3 };

    // Prefabs.
    public static GameObject NetworkManagerPrefab, DesktopPlayerPrefab, OptionsMenuPrefab, VRLocalPrefab, VROtherPrefab;
    public static GameObject SpawnItemPrefab, RoomMusicPrefab;
    /// <summary>
    /// The index returned for the "Exit" area; it marks the exit box, and BuildRoom opens that area
    /// by the same name.
    /// </summary>
    public static int ExitArea;

    // Objects of the last loaded lobby.
    public static LobbyUIManager LobbyUI;
    public static LevelSlider Levels;
    public static LangSlider Languages;

    // Objects of the last loaded room.
    public static GameManager RoomManager;
    public static LockDigit DigitLock;
    public static InteractableUsable[] DigitWheels;
    public static LockDisplay Display;
    public static InteractableObject Grabbable, Key;
    public static LockKey KeyLock;
    public static LinearDriveEvents Lever;
    public static CircularDriveEvents ValveDrive;
    public static ItemSpawner Spawner;

    /// <summary>
    /// Must run before the first scene load. The vr argument is captured by the network manager
    /// prefab's builder and becomes NetworkManager.isVR.
    /// </summary>
    public static void Register(bool vr = false)
    {
        // Baked nav mesh data: the stand-in keeps it for the whole run, so it is added once here.
        // Both scenes share the floor; the room's exit area opens when its lock is solved.
        NavMeshStandIn.AddBox(new Vector3(0, -0.05f, 0), new Vector3(20, 0.1f, 8), 0);
        ExitArea = NavMeshStandIn.AddArea("Exit");
        NavMeshStandIn.AddBox(new Vector3(0, -0.05f, 5), new Vector3(2, 0.1f, 2), ExitArea);

        RoomMusicPrefab = Loop.Prefab(() =>
        {
            GameObject go = new GameObject("RoomMusic");
            AudioSource music = go.AddComponent<AudioSource>();
            // 44100 × 60 samples at 44100 Hz in one channel make a 60 s clip, which then loops.
            music.clip = AudioClip.Create("music", 44100 * 60, 1, 44100, false);
            music.loop = true;
            return go;
        });
        OptionsMenuPrefab = Loop.Prefab(() =>
        {
            // The desktop menu gets its hint and tip panels as children here, whereas the VR rig
            // puts them on its head.
            OptionsMenu menu = Menu(null, false);
            Panels(menu.transform);
            return menu.gameObject;
        });
        // The fields these builders read, the options menu prefab and then the three player
        // prefabs for the network manager, are assigned before the prefabs that use them.
        DesktopPlayerPrefab = Loop.Prefab(BuildDesktopPlayer);
        VRLocalPrefab = Loop.Prefab(BuildVRPlayer);
        VROtherPrefab = Loop.Prefab(BuildVRAvatar);
        // Spawned candles are grabbable 0.2 cubes with net id 0.
        SpawnItemPrefab = Loop.Prefab(() => Item("Candle", 0, 0, 0, 0).gameObject);
        NetworkManagerPrefab = Loop.Prefab(() =>
        {
            GameObject go = new GameObject("NetworkManager");
            go.AddComponent<NetworkManager>().isVR = vr;
            PlayerManager players = go.AddComponent<PlayerManager>();
            players.NoVRPrefab = DesktopPlayerPrefab;
            players.VRLocalPrefab = VRLocalPrefab;
            players.VROtherPrefab = VROtherPrefab;
            go.AddComponent<P2PManager>();
            go.AddComponent<ChallengeManager>();
            go.AddComponent<AchievementManager>();
            return go;
        });
        Loop.RegisterScene(Lobby, BuildLobby);
        Loop.RegisterScene(Room, BuildRoom);
    }

    static void BuildLobby()
    {
        // A creator is made in every lobby and handed the network manager prefab.
        new GameObject("NetManagerCreator").AddComponent<netManagerCreator>().netManagerPrefab = NetworkManagerPrefab;
        new GameObject("VoiceChat").AddComponent<voiceChat>();   // each scene registers the voice slot

        // The language manager keeps itself and its buttons across scenes (DontDestroyOnLoad), so
        // like the network manager it is made on the first load only.
        LocalizationManager languages = Object.FindObjectOfType<LocalizationManager>();
        if (languages == null)
        {
            // This branch runs only when no LocalizationManager exists yet, that is, on the first
            // lobby load.
            languages = new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
            languages.defaultLang = "EN.json";
            languages.buttons = Obj("LanguageButtons", languages.transform, 0, 2, 3);
            languages.buttons.AddComponent<TextMesh>();
            // Languages is assigned only on that first load, so later lobby loads keep the
            // reference from the first one.
            Languages = languages.buttons.AddComponent<LangSlider>();
            // The two arrays pair by index: "English" with "EN.json" and "Deutsch" with "DE.json".
            Languages.filenames = new[] { "English", "Deutsch" };
            Languages.langNames = new[] { "EN.json", "DE.json" };
            Button(languages.buttons, Languages.Next);
        }

        LobbyUI = new GameObject("LobbyUI").AddComponent<LobbyUIManager>();
        LobbyUI.lobbyBrowserPanel = Obj("LobbyBrowser", LobbyUI.transform, 0, 1.5f, 3);
        // The browser's title line, which also shows why creating or joining a lobby failed.
        GameObject message = Obj("Message", LobbyUI.lobbyBrowserPanel.transform);
        message.AddComponent<TextMesh>();
        LobbyUI.messageText = message.AddComponent<LocalizedTextMesh>();
        LobbyUI.messageText.key = "Lobby.Title";
        // Both panels share the position (0, 1.5, 3); the lobby panel is hidden below, so only the
        // browser shows at first.
        LobbyUI.lobbyPanel = Obj("LobbyPanel", LobbyUI.transform, 0, 1.5f, 3);
        GameObject level = Obj("Level", LobbyUI.lobbyPanel.transform);
        level.AddComponent<TextMesh>();
        // One component is both the UI manager's levelSlider and the Levels field that Program
        // calls Next on.
        Levels = LobbyUI.levelSlider = level.AddComponent<LevelSlider>();
        // levels and textValues pair by index; the only level is the room index 2, shown as "The
        // Study".
        Levels.levels = new[] { Room };
        Levels.textValues = new[] { "The Study" };
        Button(level, Levels.Next);
        LobbyUI.lobbyPanel.SetActive(false);
        // Leaving a lobby brings back the browser and hides the lobby panel; each bool is stored
        // with its persistent listener.
        LobbyUI.OnLeaveLobby.AddPersistentListener<bool>(LobbyUI.lobbyBrowserPanel.SetActive, true);
        LobbyUI.OnLeaveLobby.AddPersistentListener<bool>(LobbyUI.lobbyPanel.SetActive, false);

        Ground();
        // Players start away from the origin, where the network manager stands, and turned.
        Transform spawn = GameObject.FindGameObjectWithTag("SpawnPoint").transform;
        spawn.position = new Vector3(1, 0, -2);
        spawn.rotation = Quaternion.Euler(0, 30, 0);
    }

    public static void BuildRoom()
    {
        Ground();
        new GameObject("VoiceChat").AddComponent<voiceChat>();
        // The table is 0.8 high, so its top is at y 0.8, and the 0.2 cubes placed at y 0.9 rest on
        // it.
        Solid(Obj("Table", null, 0, 0.4f, 2.5f), 2, 0.8f, 0.6f);

        GameObject manager = new GameObject("GameManager");
        RoomManager = manager.AddComponent<GameManager>();
        // GetComponent right after AddComponent<GameManager> relies on a NetworkTimeAndHelp having
        // come with it; if none is there, it returns null and the assignment throws. The network
        // ids set in this method (10 to 20) are distinct, and wheels take 12 + i, so a fourth
        // wheel would take 15, the cube's id.
        manager.GetComponent<NetworkTimeAndHelp>().netID = 10;
        RoomManager.roomConfig.TotalRoomTime = 30;
        RoomManager.roomConfig.HintCooldown = 1;
        RoomManager.roomConfig.RoomMusic = RoomMusicPrefab;
        // Program's last wait allows this value plus 2 seconds.
        RoomManager.sceneConfig.sceneLoadDelay = 3;

        // The digit lock: each wheel steps one digit, the display shows them, the solution wins.
        GameObject digitLock = Obj("DigitLock", null, 0, 1.2f, 3);
        DigitLock = digitLock.AddComponent<LockDigit>();
        DigitLock.MaxValue = 9;
        DigitLock.solution = (int[])Solution.Clone();
        digitLock.GetComponent<NetworkLockDigit>().netID = 11;
        Display = Obj("Display", digitLock.transform, 0, 0.3f, 0).AddComponent<LockDisplay>();
        Display.myLockObj = digitLock;
        // Digits run from 0 to MaxValue, so values gets MaxValue + 1 = 10 entries, "0" to "9".
        Display.values = new string[DigitLock.MaxValue + 1];
        for (int i = 0; i < Display.values.Length; i++)
        {
            Display.values[i] = i.ToString();   // LockDisplay.OnValidate (editor only) would size it
        }
        // Both arrays take the solution's length, one text and one wheel per digit.
        Display.texts = new TextMesh[Solution.Length];
        DigitWheels = new InteractableUsable[Solution.Length];
        for (int i = 0; i < Solution.Length; i++)
        {
            // Centres the wheels: with three, x is -0.3, 0 and 0.3. Each digit text takes its
            // wheel's x, 0.3 above it inside the display.
            float x = 0.3f * (i - 1);
            Display.texts[i] = Obj("Digit" + i, Display.transform, x, 0, 0).AddComponent<TextMesh>();
            GameObject wheel = Obj("Wheel" + i, digitLock.transform, x, 0, 0);
            Solid(wheel, 0.2f, 0.2f, 0.2f);
            DigitWheels[i] = wheel.AddComponent<InteractableUsable>();
            DigitWheels[i].isUsable = true;   // InteractableUsable.Reset (editor only) would set it
            // The wheel's index is stored as the listener's argument, so wheel 2 calls
            // nextDigit(2).
            DigitWheels[i].OnUse.AddPersistentListener<int>(DigitLock.nextDigit, i);
            wheel.GetComponent<NetworkUsable>().netID = 12 + i;
        }
        // Solving the lock wins the room and opens the "Exit" nav area, the name Register gave the
        // exit box.
        DigitLock.OnSolved.AddPersistentListener(RoomManager.Win);
        DigitLock.OnSolved.AddPersistentListener<string>(RoomManager.allowNavArea, "Exit");

        // The key lock opens when the key from the table is put into it; it unlocks the lever.
        GameObject keyLock = Obj("KeyLock", null, -0.8f, 1.1f, 3);
        keyLock.AddComponent<MeshRenderer>();
        KeyLock = keyLock.AddComponent<LockKey>();
        KeyLock.keyIDs = new[] { KeyID };
        keyLock.GetComponent<NetworkLockKey>().netID = 17;
        // The key lock's box is a 0.3 trigger rather than a solid, so the key can be put into it.
        Box(keyLock, 0.3f, 0.3f, 0.3f, true);
        // Hints go through the locks in this order: the digit lock first, then the key lock.
        RoomManager.roomConfig.locksInHintOrder = new[] { digitLock, keyLock };

        Grabbable = Item("Cube", 0.4f, 0.9f, 2.5f, 15);
        Key = Item("Key", -0.4f, 0.9f, 2.5f, 16);
        // Marks the key with KeyID so that it fits the key lock.
        Key.AddKeyID(KeyID);

        GameObject lever = Obj("Lever", null, -1.4f, 0.8f, 3);
        Solid(lever, 0.1f, 0.3f, 0.1f);
        Lever = lever.AddComponent<LinearDriveEvents>();
        InteractableLinearDrive leverUse = lever.AddComponent<InteractableLinearDrive>();
        // Both flags are set on the drive component, and the lever's movement is bounded by the
        // two points below.
        leverUse.isUsable = leverUse.isLockRotation = true;   // Reset (editor only) would set them
        // Start and end are world points 0.6 apart in y (0.8 to 1.4) at the lever's own x and z.
        Lever.startPosition = Obj("LeverStart", null, -1.4f, 0.8f, 3).transform;
        Lever.endPosition = Obj("LeverEnd", null, -1.4f, 1.4f, 3).transform;
        Lever.isLocked = true;
        // The lever stays locked until its one lock object, the key lock, opens.
        Lever.myLockObjs = new[] { keyLock };
        lever.GetComponent<NetworkLinearDrive>().netID = 18;
        GameObject hatch = Obj("Hatch", null, -1.4f, 0.25f, 3.5f);
        Solid(hatch, 0.6f, 0.5f, 0.1f);
        // Once the lever passes its threshold the hatch is hidden; going back below brings it
        // back.
        Lever.events.OnGreaterThan.AddPersistentListener<bool>(hatch.SetActive, false);
        Lever.events.OnLessThan.AddPersistentListener<bool>(hatch.SetActive, true);

        GameObject valve = Obj("Valve", null, 0.9f, 1.1f, 3);
        Solid(valve, 0.25f, 0.25f, 0.05f);
        ValveDrive = valve.AddComponent<CircularDriveEvents>();
        InteractableCircularDrive valveUse = valve.AddComponent<InteractableCircularDrive>();
        valveUse.isUsable = valveUse.isLockRotation = true;
        // The valve is only 0.05 thick along z and turns about that axis.
        ValveDrive.axis = Vector3.forward;
        valve.GetComponent<NetworkCircularDrive>().netID = 20;
        GameObject lamp = Obj("ValveLamp", null, 0.9f, 2, 3);
        lamp.AddComponent<Light>();
        // The lamp starts off, lights when the valve passes its threshold and goes off again below
        // it.
        lamp.SetActive(false);
        ValveDrive.events.OnGreaterThan.AddPersistentListener<bool>(lamp.SetActive, true);
        ValveDrive.events.OnLessThan.AddPersistentListener<bool>(lamp.SetActive, false);

        GameObject spawner = Obj("CandleBox", null, 1.5f, 1, 3);
        Solid(spawner, 0.3f, 0.3f, 0.3f);
        Spawner = spawner.AddComponent<ItemSpawner>();
        // The box spawns the candle prefab that Register built.
        Spawner.item = SpawnItemPrefab;
        Spawner.isUsable = true;   // ItemSpawner.Reset (editor only) would set it
        spawner.GetComponent<NetworkSpawner>().netID = 19;

        GameObject resetSpace = Obj("ResetSpace", null, 0, -3, 0);
        resetSpace.tag = "resetSpace";
        // The 40 × 2 × 40 trigger at y -3 spans y -4 to -2, below the floor, whose bottom is at
        // -1.
        Box(resetSpace, 40, 2, 40, true);

        GameObject screen = Obj("VideoScreen", null, 0, 2, 3.5f);
        screen.AddComponent<VideoPlayerRuntimeCreator>().video = new VideoClip { name = "intro" };
        GameObject screenLight = Obj("ScreenLight", screen.transform);
        screenLight.AddComponent<Light>();
        // The screen light stays off until OnPlayVideo switches it on.
        screenLight.SetActive(false);
        screen.AddComponent<VideoPlayerListener>().OnPlayVideo.AddPersistentListener<bool>(screenLight.SetActive, true);
    }

    // A lobby button that the crosshair or the VR laser uses; it changes local settings only, so it
    // sends nothing.
    static void Button(GameObject go, UnityAction onUse)
    {
        Box(go, 0.6f, 0.2f, 0.05f);
        InteractableUsable button = go.AddComponent<InteractableUsable>();
        button.isUsable = true;
        button.OnUse.AddPersistentListener(onUse);
        // Uses the NetworkUsable that came with the InteractableUsable; GetComponent would return
        // null otherwise.
        go.GetComponent<NetworkUsable>().suspendNetwork = true;
    }

    static GameObject BuildDesktopPlayer()
    {
        GameObject root = new GameObject("DesktopPlayer");
        root.tag = "TeleportAreaPlayer";   // the player's collider that PlayerTrigger areas fire for
        FirstPersonController fpc = root.AddComponent<FirstPersonController>();
        CharacterController body = root.GetComponent<CharacterController>();
        body.center = new Vector3(0, 0.4f, 0);   // feet 0.5 below the body, as PlayerManager spawns it
        body.height = 1.8f;
        body.radius = 0.4f;
        // FromJsonOverwrite sets serialized fields, private ones included, by name; keys that
        // match no field are ignored without an error, so each name must match exactly.
        JsonUtility.FromJsonOverwrite("{\"m_IsWalking\":true,\"m_WalkSpeed\":5,\"m_RunSpeed\":10,\"m_JumpSpeed\":10," +
            "\"m_StickToGroundForce\":10,\"m_GravityMultiplier\":2,\"m_MouseLook\":{\"XSensitivity\":2,\"YSensitivity\":2," +
            "\"clampVerticalRotation\":true,\"MinimumX\":-90,\"MaximumX\":90,\"lockCursor\":true}}", fpc);
        // 4410 samples at 44100 Hz make 0.1 s clips.
        fpc.m_JumpSound = AudioClip.Create("jump", 4410, 1, 44100, false);
        fpc.m_LandSound = AudioClip.Create("land", 4410, 1, 44100, false);
        fpc.optionsMenuPrefab = OptionsMenuPrefab;
        fpc.arrowUpDown = new Texture2D(32, 32) { name = "arrowUpDown" };
        fpc.arrowLeftRight = new Texture2D(32, 32) { name = "arrowLeftRight" };

        GameObject cam = Obj("Camera", root.transform, 0, 0.8f, 0);
        // The tag makes Camera.main return this camera, which Program's aiming and inspect checks
        // read.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        cam.AddComponent<FMODUnity.StudioListener>();
        cam.AddComponent<CrossHair>().crosshairTexture = new Texture2D(32, 32) { name = "crosshair" };
        // The hand hangs under the camera; Program counts the cube being reparented to it as a
        // grab.
        Obj("Hand", cam.transform, 0.3f, -0.3f, 0.7f).AddComponent<handFinder>();
        // Program checks that an inspected item is within 0.6 of this point, 0.8 in front of the
        // camera.
        fpc.inspectingTransform = Obj("InspectPoint", cam.transform, 0, 0, 0.8f).transform;
        fpc.driveTransform = Obj("DrivePoint", cam.transform, 0, 0, 1).transform;
        fpc.myFlashlight = Obj("Flashlight", cam.transform);
        fpc.myFlashlight.AddComponent<Light>();
        fpc.myFlashlight.SetActive(false);

        fpc.Avatar = Obj("Avatar", root.transform);
        fpc.Avatar.AddComponent<MeshRenderer>();
        // One material per place colour, in PlaceColors order.
        fpc.Avatar.AddComponent<NetPlaceMaterial>().materials = PlaceMaterials();
        fpc.Avatar.AddComponent<Animator>();
        fpc.Avatar.AddComponent<AvatarController>();
        Obj("Head", fpc.Avatar.transform, 0, 0.8f, 0).AddComponent<MeshRenderer>();
        NameTag(fpc.Avatar.transform);

        GameObject video = Obj("VideoPlayer", cam.transform, 0, 0, 0.5f);
        video.AddComponent<VideoPlayer>().clip = new VideoClip { name = "intro" };
        // The player's own video object starts inactive.
        video.SetActive(false);
        return root;
    }

    static GameObject BuildVRPlayer()
    {
        GameObject root = new GameObject("VRPlayer");
        root.AddComponent<Player>();
        root.AddComponent<dpadMovement>();
        root.AddComponent<dpadTurner>();
        Obj("Teleporting", root.transform).AddComponent<Teleport>();
        GameObject head = Obj("Head", root.transform, 0, 1.6f, 0);
        // The head, 1.6 above the rig, is tagged so that Camera.main is this view.
        head.tag = "MainCamera";
        head.AddComponent<headFinder>();
        head.AddComponent<Camera>();
        head.AddComponent<AudioListener>();
        head.AddComponent<FMODUnity.StudioListener>();
        Panels(head.transform);

        InteractUse left = VRHand(root.transform, true, LeftDevice);
        InteractUse right = VRHand(root.transform, false, RightDevice);
        // The menu hangs off the left hand, and both hands point their CaptureInputMenuItem at its
        // inner object.
        OptionsMenu menu = Menu(left.transform, true);
        left.CaptureInputMenuItem = right.CaptureInputMenuItem = menu.actualObject;
        right.flashlight = Obj("Flashlight", right.transform);
        right.flashlight.AddComponent<Light>();
        right.flashlight.SetActive(false);
        GameObject laser = Obj("Laser", right.transform);
        RaytraceInteract pointer = laser.AddComponent<RaytraceInteract>();
        pointer.myUI = laser.AddComponent<LineRenderer>();
        // A right trigger press also fires the laser's Trigger.
        right.OnTriggerPressed.AddPersistentListener(pointer.Trigger);
        return root;
    }

    static InteractUse VRHand(Transform rig, bool isLeft, int device)
    {
        // PlayVR finds the right hand by the name "RightHand", so these names must stay.
        GameObject hand = Obj(isLeft ? "LeftHand" : "RightHand", rig, isLeft ? -0.2f : 0.2f, 1.1f, 0.3f);
        hand.AddComponent<Hand>().deviceIndex = device;
        hand.AddComponent<SteamVR_ControllerListener>().handID = device;
        hand.AddComponent<handFinder>().isLeft = isLeft;
        // Trigger events need a rigidbody on one side of the contact; kinematic with gravity off
        // keeps the hand wherever its position is set.
        Rigidbody rb = hand.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        InteractUse use = hand.AddComponent<InteractUse>();
        use.isLeft = isLeft;
        // The hand's single 0.1 trigger box is what touches items and wheels.
        use.myColliders = new Collider[] { Box(hand, 0.1f, 0.1f, 0.1f, true) };
        return use;
    }

    // A remote VR player: head and hands moved by pose packets; InteractUse is the VR IPlayer and
    // here only carries the member id (no controller, its collider off, an empty menu slot).
    static GameObject BuildVRAvatar()
    {
        GameObject root = new GameObject("VRAvatar");
        InteractUse player = root.AddComponent<InteractUse>();
        Collider off = Box(root, 0.1f, 0.1f, 0.1f, true);
        // The disabled collider takes no part in contacts.
        off.enabled = false;
        player.myColliders = new[] { off };
        player.CaptureInputMenuItem = Obj("Menu", root.transform);
        player.CaptureInputMenuItem.SetActive(false);
        GameObject head = Obj("Head", root.transform, 0, 1.6f, 0);
        head.AddComponent<headFinder>();
        head.AddComponent<MeshRenderer>();
        head.AddComponent<NetPlaceMaterial>().materials = PlaceMaterials();
        NameTag(head.transform);
        // Index 0 is the left hand and 1 the right, mirrored at x -0.2 and 0.2.
        for (int i = 0; i < 2; i++)
        {
            GameObject hand = Obj(i == 0 ? "LeftHand" : "RightHand", root.transform, i == 0 ? -0.2f : 0.2f, 1.1f, 0.3f);
            hand.AddComponent<handFinder>().isLeft = i == 0;
            hand.AddComponent<MeshRenderer>();
        }
        return root;
    }

    // The options menu: group 0 holds the options, group 1 asks to confirm leaving or quitting.
    static OptionsMenu Menu(Transform parent, bool vr)
    {
        OptionsMenu omc = Obj("OptionsMenu", parent, 0, 0.1f, 0.1f).AddComponent<OptionsMenu>();
        omc.actualObject = Obj("Menu", omc.transform);
        // Show and Hide are wired to the EventOnFunctions on the inner object, which starts
        // inactive below.
        EventOnFunctions shown = omc.actualObject.AddComponent<EventOnFunctions>();
        shown.Enabled.AddPersistentListener(omc.Show);
        shown.Disabled.AddPersistentListener(omc.Hide);
        if (vr)
        {
            // Only the VR menu gets PauseTeleport on its body.
            omc.actualObject.AddComponent<PauseTeleport>();
        }
        GameObject main = Obj("Main", omc.actualObject.transform);
        List<UIGroupElement> els = new List<UIGroupElement>();
        // One Text variable is reused by every Option call, and each option stores it right after.
        Text t;
        // Hint is the first entry in both menus; Program's menu steps rely on the second being
        // Touchpad walking in VR and Field of view on the desktop.
        Element(els, main, "Hint").OnUse.AddPersistentListener(omc.RequestHint);
        if (vr)
        {
            DpadMovingOption move = Option<DpadMovingOption>(els, main, "Touchpad walking", out t);
            move.textValues = new[] { "Off", "On" };
            move.valueText = t;
            // Arrows wires the entry added last, so it must directly follow its Option call.
            Arrows(els, move.Left, move.Right);
            DpadTuringOption turn = Option<DpadTuringOption>(els, main, "Snap turning", out t);
            turn.textValues = new[] { "Off", "On" };
            turn.valueText = t;
            Arrows(els, turn.Left, turn.Right);
            HeightAdjust height = Option<HeightAdjust>(els, main, "Height", out t);
            height.valueText = t;
            Arrows(els, height.Left, height.Right);
            TeleportButtonOption tpButton = Option<TeleportButtonOption>(els, main, "Teleport button", out t);
            tpButton.textValues = new[] { "Touchpad", "Grip" };
            tpButton.valueText = t;
            Arrows(els, tpButton.Left, tpButton.Right);
            teleportAreaMarker marker = Option<teleportAreaMarker>(els, main, "Play area", out t);
            marker.textValues = new[] { "Hidden", "Shown" };
            marker.valueText = t;
            Arrows(els, marker.Left, marker.Right);
        }
        else
        {
            FoVSlider fov = Option<FoVSlider>(els, main, "Field of view", out t);
            fov.valueText = t;
            Arrows(els, fov.Left, fov.Right);
            Resolution res = Option<Resolution>(els, main, "Resolution", out t);
            res.valueText = t;
            Arrows(els, res.Left, res.Right);
            FPSSlider fps = Option<FPSSlider>(els, main, "Frame rate", out t);
            // The frame rate labels pair by index with the option's values.
            fps.textValues = new[] { "30", "60", "90", "120", "144" };
            fps.valueText = t;
            fps.res = res;
            Arrows(els, fps.Left, fps.Right);
            SensitivitySlider sens = Option<SensitivitySlider>(els, main, "Mouse sensitivity", out t);
            sens.data = t;
            Arrows(els, sens.Left, sens.Right);
            QualitySlider quality = Option<QualitySlider>(els, main, "Quality", out t);
            quality.textValues = new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
            quality.valueText = t;
            Arrows(els, quality.Left, quality.Right);
            MotionBlurSlider blur = Option<MotionBlurSlider>(els, main, "Motion blur", out t);
            blur.textValues = new[] { "Off", "On" };
            blur.valueText = t;
            Arrows(els, blur.Left, blur.Right);
            UnityVolumeSlider voiceVolume = Option<UnityVolumeSlider>(els, main, "Voice volume", out t);
            voiceVolume.myMixer = new UnityEngine.Audio.AudioMixer { name = "Mixer" };
            // The mixer's "VoiceVolume" parameter is set to 0 when the menu is built.
            voiceVolume.myMixer.SetFloat("VoiceVolume", 0);
            voiceVolume.data = t;
            Arrows(els, voiceVolume.Left, voiceVolume.Right);
        }
        // Volume, Voice chat and the three actions below are in both menus.
        VolumeSlider volume = Option<VolumeSlider>(els, main, "Volume", out t);
        volume.data = t;
        Arrows(els, volume.Left, volume.Right);
        VoiceOption voice = Option<VoiceOption>(els, main, "Voice chat", out t);
        Arrows(els, voice.Left, voice.Right);
        Element(els, main, "Reset items").OnUse.AddPersistentListener(omc.ResetItems);
        UIGroupElement leave = Element(els, main, "Leave lobby");
        // Leave stores reason 1 and Quit reason 2; both then switch to group 1, the warning group.
        leave.OnUse.AddPersistentListener<int>(omc.setWarningReason, 1);
        leave.OnUse.AddPersistentListener<int>(omc.SetGroup, 1);
        UIGroupElement quit = Element(els, main, "Quit");
        quit.OnUse.AddPersistentListener<int>(omc.setWarningReason, 2);
        quit.OnUse.AddPersistentListener<int>(omc.SetGroup, 1);

        GameObject warning = Obj("Warning", omc.actualObject.transform);
        List<UIGroupElement> warns = new List<UIGroupElement>();
        Element(warns, warning, "OK").OnUse.AddPersistentListener(omc.WarningOK);
        Element(warns, warning, "Cancel").OnUse.AddPersistentListener(omc.WarningCancel);
        // The warning group starts hidden, leaving only the main group shown.
        warning.SetActive(false);

        // A group's index is its position here: 0 is the main group and 1 the warning, matching
        // the 1 passed to SetGroup.
        omc.groups = new[]
        {
            new OptionsMenu.UIGroup { groupParent = main, orderedElements = els.ToArray() },
            new OptionsMenu.UIGroup { groupParent = warning, orderedElements = warns.ToArray() }
        };
        // The body starts inactive, so the menu is closed when built.
        omc.actualObject.SetActive(false);
        return omc;
    }

    // A menu entry: a label and a highlight marker shown while it is selected.
    static UIGroupElement Element(List<UIGroupElement> els, GameObject group, string label)
    {
        // Entries stack 0.1 lower for each entry already in the list, so the third sits at y -0.2;
        // the warning list starts again at 0.
        GameObject go = Obj(label, group.transform, 0, -0.1f * els.Count, 0);
        UIGroupElement e = go.AddComponent<UIGroupElement>();
        go.AddComponent<Text>().text = label;
        GameObject mark = Obj("Highlight", go.transform);
        mark.SetActive(false);
        // The marker is shown on highlight and hidden on dehighlight, using the stored bool
        // arguments.
        e.OnHightlight.AddPersistentListener<bool>(mark.SetActive, true);
        e.OnDehighlight.AddPersistentListener<bool>(mark.SetActive, false);
        els.Add(e);
        return e;
    }

    static T Option<T>(List<UIGroupElement> els, GameObject group, string label, out Text text) where T : MonoBehaviour
    {
        UIGroupElement e = Element(els, group, label);
        // The label Text doubles as the option's value text, and the option component goes on the
        // same object as the entry.
        text = e.GetComponent<Text>();
        return e.gameObject.AddComponent<T>();
    }

    static void Arrows(List<UIGroupElement> els, UnityAction left, UnityAction right)
    {
        // Wires the last entry in the list; on an empty list the index -1 throws
        // ArgumentOutOfRangeException.
        els[els.Count - 1].OnLeft.AddPersistentListener(left);
        els[els.Count - 1].OnRight.AddPersistentListener(right);
    }

    // The hint panel (hidden until asked for) and the subtitle tip box (hides itself once started).
    static void Panels(Transform parent)
    {
        GameObject hint = Obj("HintPanel", parent, 0, 0.2f, 0.8f);
        hint.AddComponent<Text>();
        hint.AddComponent<hintGetter>();
        hint.SetActive(false);
        GameObject tip = Obj("TipPanel", parent, 0, -0.2f, 0.8f);
        // The tip's Text starts disabled.
        tip.AddComponent<Text>().enabled = false;
        tip.AddComponent<tipGetter>();
    }

    static void NameTag(Transform parent)
    {
        GameObject tag = Obj("Name", parent, 0, 0.4f, 0);
        tag.AddComponent<playerName>();
        tag.AddComponent<TextMesh>();
        tag.AddComponent<MeshRenderer>();
        tag.AddComponent<NetPlaceTextColor>().colors = PlaceColors();
    }

    static Color[] PlaceColors()
    {
        // Six colours; PlaceMaterials makes one material per colour, index by index.
        return new[] { new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0), new Color(1, 1, 0), new Color(1, 0, 1), new Color(0, 1, 1) };
    }

    static Material[] PlaceMaterials()
    {
        Color[] colors = PlaceColors();
        Material[] materials = new Material[colors.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            materials[i] = new Material(Shader.Find("Standard")) { name = "Place" + i, color = colors[i] };
        }
        return materials;
    }

    static InteractableObject Item(string name, float x, float y, float z, int netID)
    {
        GameObject go = Obj(name, null, x, y, z);
        Solid(go, 0.2f, 0.2f, 0.2f);
        InteractableObject item = go.AddComponent<InteractableObject>();
        item.isGrabbable = true;   // InteractableObject.Reset (editor only) would set it
        // Uses the NetworkGrabbable that came with the InteractableObject and gives it the item's
        // net id.
        go.GetComponent<NetworkGrabbable>().netID = netID;
        return item;
    }

    static void Ground()
    {
        new GameObject("SpawnPoint").tag = "SpawnPoint";
        // The floor block is 1 thick at y -0.5, so its top is at y 0, level with the nav mesh
        // floor; it is 20 × 20 while the walkable box is 20 × 8.
        Solid(Obj("Floor", null, 0, -0.5f, 0), 20, 1, 20);
    }

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the local values, so the position below is relative to the
            // parent; with no parent it is a world position.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(x, y, z);
        box.isTrigger = trigger;
        return box;
    }

    static void Solid(GameObject go, float x, float y, float z)
    {
        // The renderer comes with a non-trigger box, so the object both shows and blocks movement.
        go.AddComponent<MeshRenderer>();
        Box(go, x, y, z);
    }
}
