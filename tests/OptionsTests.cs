/*
 * Tests for the options menu and localization, run against a simulated engine: scenes are booted,
 * keys and buttons are pressed, and the tests check engine settings, saved PlayerPrefs and
 * on-screen labels. The helpers find option components under the local FirstPersonController, read
 * the FMOD master bus and the mixer's VoiceVolume parameter, and look up localized strings. Every
 * test boots a scene first, because the helpers need a controller and a LocalizationManager
 * instance to exist. BootWith lets a test change saved state while the boot is running.
 */
using System;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static World;

public class OptionsTests
{
    /// <summary>
    /// Runs the action n times. Tests pass a count well past a slider's range so the slider hits
    /// its limit.
    /// </summary>
    static void Times(int n, Action a) { for (int i = 0; i < n; i++) a(); }
    static FirstPersonController Fpc { get { return World.Find<FirstPersonController>(); } }
    /// <summary>
    /// Passing true also searches inactive children, so options can be found even when the menu
    /// object is hidden.
    /// </summary>
    static T Opt<T>() where T : Component { return Fpc.GetComponentInChildren<T>(true); }
    static string Label(Component c) { return c.GetComponent<Text>().text; }
    static float Bus { get { return FMODUnity.RuntimeManager.BusVolume("bus:/MASTER"); } }
    /// <summary>
    /// Reads the exposed VoiceVolume parameter, in decibels, from the mixer the voice slider writes
    /// to. The tests expect 0 at level 10, -6 at level 9, -30 at level 5 and -80 at level 0.
    /// </summary>
    static float Mixer() { float v; Opt<UnityVolumeSlider>().myMixer.GetFloat("VoiceVolume", out v); return v; }
    static string L(string key) { return LocalizationManager.instance.GetLocalizedValue(key); }

    /// <summary>
    /// The handler is added before Boot and removed in finally, so it runs only on Reset events
    /// raised during this boot, even if Boot throws.
    /// </summary>
    static void BootWith(Action afterReset)
    {
        EngineHooks.Reset += afterReset;
        try { World.Boot(); } finally { EngineHooks.Reset -= afterReset; }
    }

    [Fact]
    public void MenuArrowsStepApplyAndSaveEachOption()
    {
        World.Lobby();
        Press("Pause");
        // DownArrow moves to the next option and Left or Right steps it. Options come in this
        // order: FoV, resolution, FPS, sensitivity, quality, motion blur, voice volume, master
        // volume, voice chat. One Right takes FoV from 60 to 61.
        Key(KeyCode.DownArrow); Key(KeyCode.RightArrow);
        Assert.Equal(61f, Camera.main.fieldOfView);
        Assert.Equal(61f, PlayerPrefs.GetFloat("fov"));
        Assert.Equal("61", Label(Opt<FoVSlider>()));
        Key(KeyCode.DownArrow); Key(KeyCode.LeftArrow);
        // One Left from the 1920 x 1080 default goes to 1600 x 900.
        Assert.Equal((1600, 900), (Screen.width, Screen.height));
        Assert.Equal("1600 x 900", Label(Opt<Resolution>()));
        Key(KeyCode.DownArrow); Key(KeyCode.RightArrow);
        Assert.Equal(90, Application.targetFrameRate);
        Assert.Equal(90, PlayerPrefs.GetInt("fps"));
        Assert.Equal("90", Label(Opt<FPSSlider>()));
        Key(KeyCode.DownArrow); Key(KeyCode.RightArrow);
        // Sensitivity moves in steps of 0.2 and is saved as a step count: 2.0 plus one step is
        // 2.2, saved as 11.
        Assert.Equal(2.2f, Fpc.getSensitivity(), 3);
        Assert.Equal(11, PlayerPrefs.GetInt("Sensitivity"));
        Key(KeyCode.DownArrow); Key(KeyCode.LeftArrow);
        // One Left from the highest level, 5, gives 4 ("Very High") with 8x antialiasing. It also
        // sets the qualitychanged flag, which marks the quality as chosen by the player.
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(8, QualitySettings.antiAliasing);
        Assert.Equal("Very High", Label(Opt<QualitySlider>()));
        Assert.Equal(1, PlayerPrefs.GetInt("qualitychanged"));
        Key(KeyCode.DownArrow); Key(KeyCode.RightArrow);
        Assert.Equal("On", Label(Opt<MotionBlurSlider>()));
        Key(KeyCode.DownArrow); Key(KeyCode.LeftArrow);
        // One Left from voice level 10 saves 9, which the mixer receives as -6 dB.
        Assert.Equal(-6f, Mixer(), 3);
        Assert.Equal(9, PlayerPrefs.GetInt("VoiceVolume"));
        Key(KeyCode.DownArrow); Key(KeyCode.LeftArrow);
        // The master bus takes the level divided by ten: 9 gives 0.9.
        Assert.Equal(0.9f, Bus, 3);
        Assert.Equal(9, PlayerPrefs.GetInt("MASTER"));
        Assert.Equal("9", Label(Opt<VolumeSlider>()));
        Key(KeyCode.DownArrow); Key(KeyCode.RightArrow);
        // The last option turns voice chat on with Right and off with Left. It sets both the
        // network flag and recording together.
        Assert.True(World.Net.voice && SteamStandIn.VoiceRecording);
        Key(KeyCode.LeftArrow);
        Assert.False(World.Net.voice || SteamStandIn.VoiceRecording);

        // every scene's menu shares the mixer: the room's starts from its initial level too
        World.StartRoom();
        Press("Pause");
        Assert.Equal(-6f, Mixer(), 3);
    }

    [Fact]
    public void OptionsClampAtTheirBoundsOrWrapAround()
    {
        World.Boot();
        Press("Pause");
        // Forty steps are far more than any range needs. The limits are FoV 60 to 90, sensitivity
        // 0.2 to 6, quality 0 to 5, bus 0 to 1 and mixer -80 to 0 dB.
        Times(40, Opt<FoVSlider>().Left);
        Assert.Equal(60f, Camera.main.fieldOfView);
        Times(40, Opt<FoVSlider>().Right);
        Assert.Equal(90f, Camera.main.fieldOfView);
        Times(40, Opt<SensitivitySlider>().Left);
        Assert.Equal(0.2f, Fpc.getSensitivity(), 3);
        Times(40, Opt<SensitivitySlider>().Right);
        Assert.Equal(6f, Fpc.getSensitivity(), 3);
        Times(9, Opt<QualitySlider>().Left);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Times(9, Opt<QualitySlider>().Right);
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Times(12, Opt<VolumeSlider>().Left);
        Assert.Equal(0f, Bus);
        Times(12, Opt<VolumeSlider>().Right);
        Assert.Equal(1f, Bus);
        // The voice slider starts at its top, so Right is tried first and stays at 0 dB.
        Times(12, Opt<UnityVolumeSlider>().Right);
        Assert.Equal(0f, Mixer());
        Times(12, Opt<UnityVolumeSlider>().Left);
        Assert.Equal(-80f, Mixer());

        // FPS and resolution wrap around instead of stopping at an end. One Right from 144 returns
        // to 30, and one Left from 1280 returns to 1920.
        Times(2, Opt<FPSSlider>().Left);
        Assert.Equal(144, Application.targetFrameRate);
        Opt<FPSSlider>().Right();
        Assert.Equal(30, Application.targetFrameRate);
        Opt<Resolution>().Right();
        Assert.Equal(1280, Screen.width);
        Opt<Resolution>().Left();
        Assert.Equal(1920, Screen.width);
    }

    [Fact]
    public void UnsavedOptionsStartFromTheCurrentSettings()
    {
        World.Boot();
        // A level other than the highest is set before the menu opens, so the test shows that the
        // menu overrides it.
        QualitySettings.SetQualityLevel(2);
        Press("Pause");
        // With nothing saved yet, opening the menu writes the current values into PlayerPrefs: fov
        // 60, fps 60, VoiceVolume 10.
        Assert.Equal(60f, Camera.main.fieldOfView);
        Assert.Equal(60f, PlayerPrefs.GetFloat("fov"));
        Assert.Equal(60, PlayerPrefs.GetInt("fps"));
        Assert.Equal("1920 x 1080", Label(Opt<Resolution>()));
        Assert.Equal(2f, Fpc.getSensitivity(), 3);
        // Until the player picks a quality, the highest level is used.
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Assert.Equal(0f, Mixer());
        Assert.Equal(10, PlayerPrefs.GetInt("VoiceVolume"));
        Assert.Equal("10", Label(Opt<UnityVolumeSlider>()));
        Assert.Equal(1f, Bus);
        Assert.Equal("10", Label(Opt<VolumeSlider>()));
    }

    [Fact]
    public void ResolutionWithoutAControllerForces90FpsAndFoVIsLeftAlone()
    {
        World.Boot();
        // The menu is created on its own rather than under the player. Activating it and stepping
        // two frames forces 90 fps and saves that.
        GameObject menu = UnityEngine.Object.Instantiate(Scenes.OptionsMenuPrefab);
        menu.GetComponent<OptionsMenu>().actualObject.SetActive(true);
        Loop.Step(2);
        Assert.Equal(90, Application.targetFrameRate);
        Assert.Equal(90, PlayerPrefs.GetInt("fps"));
        menu.GetComponentInChildren<FoVSlider>().Right();
        Assert.Equal(60f, Camera.main.fieldOfView);
        // A default of -1 coming back means nothing was saved under fov.
        Assert.Equal(-1f, PlayerPrefs.GetFloat("fov", -1));
    }

    [Fact]
    public void OptionsSurviveASecondRun()
    {
        World.Lobby();
        Press("Pause");
        // Starting from the defaults, the steps give FoV 65, FPS 30, sensitivity 2 + 10 × 0.2 = 4,
        // quality 5 − 3 = 2, voice 10 − 5 = 5 and master 10 − 7 = 3. The resolution and motion
        // blur options are skipped.
        Key(KeyCode.DownArrow); Key(KeyCode.RightArrow, 5);
        Key(KeyCode.DownArrow, 2); Key(KeyCode.LeftArrow);
        Key(KeyCode.DownArrow); Key(KeyCode.RightArrow, 10);
        Key(KeyCode.DownArrow); Key(KeyCode.LeftArrow, 3);
        Key(KeyCode.DownArrow, 2); Key(KeyCode.LeftArrow, 5);
        Key(KeyCode.DownArrow); Key(KeyCode.LeftArrow, 7);
        Scenes.Languages.Next();
        // Quitting writes the prefs to playerprefs.json. The file is read here and written back
        // during the next boot's reset, so the second run loads these values.
        Application.Quit();
        string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
        string saved = File.ReadAllText(path);

        BootWith(() => File.WriteAllText(path, saved));
        Assert.Equal("Deutsch", Scenes.Languages.GetComponent<TextMesh>().text);
        Assert.Equal("6", L("General.ActiveLang"));
        // The saved FoV is applied at boot, before the menu is ever opened.
        Assert.Equal(65f, Camera.main.fieldOfView);
        Press("Pause");
        Assert.Equal(65f, Camera.main.fieldOfView);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal("30", Label(Opt<FPSSlider>()));
        Assert.Equal(4f, Fpc.getSensitivity(), 3);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal("Medium", Label(Opt<QualitySlider>()));
        Assert.Equal(-30f, Mixer(), 3);
        Assert.Equal(0.3f, Bus, 3);
    }

    [Fact]
    public void LanguageButtonCyclesLanguagesAndLocalizedObjectsFollow()
    {
        World.Boot();
        // The sign stays inactive until all its localized components and their keys are set up,
        // then it is activated and stepped one frame.
        GameObject sign = new GameObject("Sign");
        sign.SetActive(false);
        Text text = sign.AddComponent<Text>();
        text.color = new Color(1, 0, 0, 0);
        sign.AddComponent<LocalizedText>().key = "Room.Hints.Seconds";
        sign.AddComponent<TextMesh>();
        sign.AddComponent<LocalizedTextMesh>().key = "Room.Hints.NextHint";
        sign.AddComponent<MeshRenderer>();
        Material en = new Material(Shader.Find("x")), de = new Material(Shader.Find("x"));
        sign.AddComponent<LocalizedMaterial>().materials = new[]
        {
            new LocalizedMaterial.LocMat { lang_Code = LocalizationManager.LangCodes.EN, mat = en },
            new LocalizedMaterial.LocMat { lang_Code = LocalizationManager.LangCodes.DE, mat = de }
        };
        sign.SetActive(true);
        Loop.Step();
        Assert.Equal(" seconds", text.text);
        // The text's alpha is raised from 0 to 1 and its red is kept.
        Assert.Equal(new Color(1, 0, 0, 1), text.color);
        Assert.Equal("English", Scenes.Languages.GetComponent<TextMesh>().text);

        // Invoking OnUse on the language button steps to German and saves Lang 1. Localized text,
        // text meshes and materials that are already active update at once.
        Scenes.Languages.GetComponent<InteractableUsable>().OnUse.Invoke();
        Assert.Equal("Deutsch", Scenes.Languages.GetComponent<TextMesh>().text);
        Assert.Equal(1, PlayerPrefs.GetInt("Lang"));
        Assert.Equal(" Sekunden", text.text);
        Assert.Equal("Nächster Hinweis: ", sign.GetComponent<TextMesh>().text);
        Assert.Same(de, sign.GetComponent<MeshRenderer>().sharedMaterial);

        // Next from German goes back to English, index 0.
        Scenes.Languages.Next();
        Assert.Equal(0, PlayerPrefs.GetInt("Lang"));
        Assert.Equal(" seconds", text.text);
        Assert.Equal("Next Hint: ", sign.GetComponent<TextMesh>().text);
        Assert.Same(en, sign.GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void MissingKeysAndFilesFallBackToTheKey()
    {
        World.Boot();
        // A key with no entry returns the key itself.
        Assert.Equal("No.Such.Key", L("No.Such.Key"));
        Assert.Equal("TestTextASDFGHJKLZXCVBNMQWERTYUIOP", L("-1"));
        LocalizedTextMesh message = Scenes.LobbyUI.messageText;
        message.SetKey("Lobby.JoinFailed");
        Assert.Equal("The lobby could not be joined.", message.GetComponent<TextMesh>().text);
        // After XX.json is loaded, the active message re-renders as its raw key, and other lookups
        // also return their keys.
        LocalizationManager.instance.LoadLocalizedText("XX.json");
        Assert.Equal("Lobby.JoinFailed", message.GetComponent<TextMesh>().text);
        Assert.Equal("General.ActiveLang", L("General.ActiveLang"));
    }

    [Fact]
    public void SavedLanguagePastTheListWrapsToTheFirst()
    {
        // A saved index past the language list is reset to 0 at boot, and the saved value is
        // rewritten.
        BootWith(() => PlayerPrefs.SetInt("Lang", 5));
        Assert.Equal("English", Scenes.Languages.GetComponent<TextMesh>().text);
        Assert.Equal(0, PlayerPrefs.GetInt("Lang"));
        Assert.Equal("0", L("General.ActiveLang"));
    }

    [Fact]
    public void LanguageButtonsShowOnlyInScene0()
    {
        World.Room();
        // The same buttons object is checked after the scene change, so the manager and its
        // buttons outlive the load.
        GameObject buttons = LocalizationManager.instance.buttons;
        Assert.False(buttons.activeSelf);
        SceneManager.LoadScene(Scenes.Lobby);
        Loop.Step(2);
        Assert.True(buttons.activeSelf);
    }
}
