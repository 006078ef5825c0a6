/*
 * Tests gameplay components by adding each one to an inactive GameObject, setting its fields, and
 * then activating the object. Each test advances a simulated loop with Loop.Step, RunSeconds or
 * RunUntil and then checks volumes, clips, positions, events and the active scene. Every test that
 * uses the world starts with World.Boot, so tests don't share state. Tests that depend on random
 * picks seed Random first so those picks repeat on every run. Small helpers build audio clips,
 * sources, shaderless materials and a linear curve so that the timing numbers can be worked out by
 * hand.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;
using Names = PhysSound.PhysSoundTypeList;
using Random = UnityEngine.Random;

public class ComponentTests
{
    // Adds T to an inactive object, sets its inspector values, then activates it as a scene load does.
    static T Make<T>(Action<T> init = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        // The init callback runs while the object is inactive, so the component is fully
        // configured before activation starts its enable-time work.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        init?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// The clip is mono at 1000 Hz with s × 1000 samples, so it lasts exactly s seconds. For
    /// example, Clip("a", 0.5f) has 500 samples.
    /// </summary>
    static AudioClip Clip(string name, float s) => AudioClip.Create(name, (int)(s * 1000), 1, 1000, false);
    static T Add<T>(Component c) where T : Component => c.gameObject.AddComponent<T>();
    static AudioSource Src(Component c, float volume = 1) { var s = Add<AudioSource>(c); s.volume = volume; return s; }
    /// <summary>
    /// These materials have no shader, and the tests use them only as distinct objects or as
    /// holders for properties.
    /// </summary>
    static Material Mat() => new Material((Shader)null);
    /// <summary>
    /// Both keys have tangent 1, so the value equals the time from 0 to 1. For example, time 0.2
    /// gives 0.2.
    /// </summary>
    static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
    /// <summary>
    /// The check passes when actual is within ±within of expected, and the default margin is 0.05.
    /// </summary>
    static void Near(float expected, float actual, float within = 0.05f) => Assert.InRange(actual, expected - within, expected + within);
    static int Scene => SceneManager.GetActiveScene().buildIndex;

    /// <summary>
    /// Clips a, b and c last 0.5 s, 1 s and 1 s. All the timings below are counted from the single
    /// Trigger call.
    /// </summary>
    [Fact]
    public void SoundComponentsFadeAndPlayTheirClips()
    {
        World.Boot();
        Random.InitState(1);
        AudioSource amb1 = null, amb2 = null, fade = null, ss = null;
        // amb1 sits on the switcher's own object at volume 1, and amb2 sits on a separate object
        // at volume 0.5.
        var amb = Make<AmbienceSwitcher>(c => { c.amb1 = amb1 = Src(c); c.amb2 = amb2 = Src(new GameObject().transform, 0.5f); c.interval = c.duration = Vector2.one; c.transitionDuration = 1; });
        var fader = Make<FadeInSound>(c => { fade = Src(c, 0); c.duration = 1; c.targetVolume = 1; c.delay = 0.5f; });
        AudioClip[] clips = { Clip("a", 0.5f), Clip("b", 1), Clip("c", 1) };
        int started = 0, ended = 0;
        var seq = Make<SoundSequence>(c => { c.audioClips = clips[..2]; c.OnStart.AddListener(() => started++); c.OnEnd.AddListener(() => ended++); });
        var startStop = Make<StartStopSound>(c => { ss = Src(c); c.startSounds = clips[1..2]; c.loopSounds = clips[2..]; c.stopSounds = clips[..1]; c.startReduceDelay = 0.25f; });
        var rnd = Make<PlayRandomSound>(c => { Src(c); c.sounds = clips; });
        // SoundSequence gets no source from the test, so the test reads whatever AudioSource is on
        // its object.
        AudioSource seqSrc = seq.GetComponent<AudioSource>(), rndSrc = rnd.GetComponent<AudioSource>();
        Loop.Step();

        amb.Trigger(); fader.Trigger(); seq.Trigger(); startStop.StartPlay();
        Assert.True(seqSrc.clip == clips[0] && seqSrc.isPlaying && started == 1 && ss.clip == clips[1] && ss.loop);
        // With seed 1, twenty random plays are expected to pick all three clips at least once.
        Assert.Equal(3, Enumerable.Range(0, 20).Select(i => { rnd.Play(); return rndSrc.clip; }).Distinct().Count());
        Assert.True(rndSrc.isPlaying);
        // At 0.8 s the sequence has passed clip a's 0.5 s, and the start clip b (1 s) less its
        // 0.25 s reduce delay has given way to the loop clip c.
        Loop.RunSeconds(0.8f);
        Assert.True(seqSrc.clip == clips[1] && ss.clip == clips[2] && ss.isPlaying);
        startStop.Stop();
        Assert.True(ss.clip == clips[0] && !ss.loop && ss.isPlaying);
        Loop.RunSeconds(0.6f);
        // The fade has been running for 0.6 + 0.8 − 0.5 = 0.9 s of its 1 s duration, so the volume
        // is 0.9. The 0.5 s stop clip a has ended after 0.6 s.
        Near(0.9f, fade.volume); Near(0.6f, amb1.volume);
        Assert.False(ss.isPlaying);
        Loop.RunSeconds(0.7f);
        // At 2.1 s the fade is finished and the component has disabled itself. The sequence a + b
        // took 1.5 s, so OnEnd has fired exactly once.
        Assert.True(fade.volume > 0.95f && !fader.enabled && ended == 1);
        // Both ambience sources are now at a tenth or less of their start volumes (0.01 of 1 and
        // 0.05 of 0.5). After 2.2 s more they are back at 1 and 0.5.
        Near(0.01f, amb1.volume, 0.001f); Near(0.05f, amb2.volume, 0.001f);
        Loop.RunSeconds(2.2f);
        Near(1, amb1.volume, 0.001f); Near(0.5f, amb2.volume, 0.001f);

        // Only hits from an InteractableObject sound.
        int hits = 0;
        Make<SoundOnCollision>(c => { Add<BoxCollider>(c); c.onCollision.AddListener(() => hits++); }).transform.position = new Vector3(0, 5, 0);
        // This plain box sits 0.1 above the sound object and must not count as a hit.
        new GameObject("Box").AddComponent<BoxCollider>().transform.position = new Vector3(0, 5.1f, 0);
        Loop.Step(2);
        Assert.Equal(0, hits);
        UnityEngine.Object.Instantiate(Scenes.SpawnItemPrefab, new Vector3(0, 4.9f, 0), Quaternion.identity);
        Loop.Step(2);
        Assert.Equal(1, hits);
    }

    [Fact]
    public void MotionAndLookComponentsChangeTheirObjects()
    {
        World.Boot();
        Random.InitState(2);
        // minTime and maxTime are both 0.5, so the first push comes at a fixed time and the
        // velocity check after 1 s is repeatable.
        var body = Make<AddRandomForce>(c => { Add<Rigidbody>(c); c.minTime = c.maxTime = 0.5f; }).GetComponent<Rigidbody>();
        int done = 0;
        // The assertions treat DesiredPosition as an offset from the start: (1,0,0) + (0,0,4) ends
        // at (1,0,4), and z is 2 at the halfway point of 1 s.
        var mover = Make<LinearMover>(c => { c.transform.position = Vector3.right; c.DesiredPosition = new Vector3(0, 0, 4); c.duration = 2; c.OnDone.AddListener(() => done++); });
        var rot = Make<ObjectRotator>(c => { c.axis = Vector3.up; c.speed = 90; });
        var spin = Make<PerpetualObjectRotator>(c => { c.axis = Vector3.up; c.speed = 50; c.triggerOnEnable = true; }).transform;
        var quake = Make<earthquake>(c => c.transform.position = Vector3.up).transform;
        Light light = null;
        Make<lightFlicker>(c => { light = Add<Light>(c); light.intensity = 2; c.flickerCurve = Linear(); });
        Material[] mats = { Mat(), Mat(), Mat() };
        var prog = Make<MaterialProgressor>(c => { Add<MeshRenderer>(c).material = mats[0]; c.materials = mats; });
        Material reveal = Mat();
        var text = Make<TextColorChanger>(c => c.startingColor = Color.red);
        var torch = Make<Light>(c => c.transform.position = new Vector3(1, 2, 3));
        Make<RevealingFlashlight>(c => { c.reveal = reveal; c.myLight = torch; });
        var hidden = Make<disableRenderers>(c => { Add<MeshRenderer>(c); new GameObject().AddComponent<MeshRenderer>().transform.SetParent(c.transform); }).gameObject;
        var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
        var exposure = profile.AddSettings<AutoExposure>();
        var ssr = profile.AddSettings<ScreenSpaceReflections>();
        var post = Make<EditPostProcessProfile>(c => Add<PostProcessVolume>(c).profile = profile);
        Loop.Step();

        mover.Trigger(); rot.Trigger(); prog.next(); prog.next(); text.change(Color.blue);
        // No frame has run since Trigger, so the 90-degree turn must be applied at once.
        Assert.Equal(90, rot.transform.eulerAngles.y, 3);
        // Two next() calls step from mats[0] to mats[2].
        Assert.Same(mats[2], prog.GetComponent<MeshRenderer>().material);
        Assert.True(text.GetComponent<MeshRenderer>().material.color == Color.blue);
        Assert.True(reveal.GetVector("_LightPosition") == new Vector4(1, 2, 3, 0) && reveal.GetVector("_LightDirection") == new Vector4(0, 0, -1, 0)
            && reveal.GetFloat("_LightAngle") == torch.spotAngle);
        Loop.RunSeconds(0.5f);
        // This matches the starting intensity 2 times the linear curve at 0.5 s, which is 1.
        Near(1, light.intensity);
        var q = quake.position - Vector3.up;
        // The shake is expected to move the object only a little in x and z and to leave its
        // height exactly unchanged.
        Assert.True(q != Vector3.zero && q.x >= 0 && q.x <= 0.01f && q.y == 0 && q.z >= 0 && q.z <= 0.005f);
        Loop.RunSeconds(0.5f);
        Near(2, mover.transform.position.z);
        // 50 degrees per second over 1 s of running gives about 50 degrees of yaw.
        Near(50, spin.eulerAngles.y, 2);
        Assert.True(body.velocity.x > 0 && body.velocity.y > 0 && body.velocity.z > 0);
        // The renderers on the object and on its child are switched off, but the object itself
        // stays active.
        Assert.True(hidden.GetComponentsInChildren<Renderer>().All(r => !r.enabled) && hidden.activeSelf);
        Loop.RunSeconds(1.2f);
        Assert.True(mover.transform.position == new Vector3(1, 0, 4) && done == 1);
        Near(2, light.intensity);

        post.SetAutoExposure(0.5f); post.SetScreenSpaceReflections(false);
        Assert.True(exposure.enabled.overrideState && exposure.keyValue.value == 0.5f && ssr.enabled.overrideState && !ssr.enabled.value);
        // In VR, screen-space reflections stay off even when the component is asked to turn them
        // on.
        World.Net.isVR = true; post.SetScreenSpaceReflections(true);
        Assert.False(ssr.enabled.value);
    }

    [Fact]
    public void EventComponentsFireTheirEventsAndLoadScenes()
    {
        World.Boot();
        Random.InitState(3);
        // Build index 1 contains a SceneLoader that moves on to the lobby after 0.5 s.
        Loop.RegisterScene(1, () => Make<SceneLoader>(c => { c.sceneID = Scenes.Lobby; c.delay = 0.5f; }));
        int pushed = 0, on = 0, off = 0, fired = 0;
        Make<ButtonEvent>(c => c.OnPush.AddListener(() => pushed++)).Trigger();
        Make<EventOnFunctions>(c => { c.Enabled.AddListener(() => on++); c.Disabled.AddListener(() => off++); }).gameObject.SetActive(false);
        Make<TriggerEventRandomly>(c => { c.times = new Vector2(1, 2); c.loop = true; c.ToTrigger.AddListener(() => fired++); });
        Assert.True(pushed == 1 && on == 1 && off == 1);
        // times (1,2) puts the first fire between 1 and 2 s, so it must come within 2.1 s and no
        // earlier than 1 s. Because loop is set, a second fire follows.
        Assert.True(Loop.RunUntil(() => fired == 1, 2.1f) && Time.time >= 1);
        Assert.True(Loop.RunUntil(() => fired == 2, 2.1f));

        Make<Screenshot>();
        var before = Directory.GetFiles(".");
        InputDevice.SetKey(KeyCode.P, true);
        Loop.Step();
        var shot = Directory.GetFiles(".").Except(before).Single();
        File.Delete(shot);
        // The screenshot is written to the working directory with a name made of digits followed
        // by -0. The file is deleted before the check so that a failing match leaves no file
        // behind.
        Assert.Matches(@"^\d+-0$", Path.GetFileName(shot));

        // Key 2 loads build index 1, whose SceneLoader loads the lobby.
        Make<scenechanger>();
        InputDevice.SetKey(KeyCode.Alpha2, true);
        Loop.Step(2);
        Assert.Equal(1, Scene);
        Loop.RunSeconds(0.3f);
        // At 0.3 s the loader's 0.5 s delay is still running. Within another 0.3 s the lobby must
        // be loaded.
        Assert.True(Scene == 1 && Loop.RunUntil(() => Scene == Scenes.Lobby, 0.3f));
    }

    [Fact]
    public void PhysSoundNamesAreFoundByIndexInsideTheList()
    {
        int n = Names.PhysSoundTypes.Length;
        Assert.True(Names.HasKey(0) && Names.HasKey(n - 1) && !Names.HasKey(-1) && !Names.HasKey(n));
        // Indices outside the list give an empty string instead of throwing.
        Assert.True(Names.GetKey(0) == "Hard" && Names.GetKey(n - 1) == "_bussinessCards" && Names.GetKey(-1) == "" && Names.GetKey(n) == "");
    }

    [Fact]
    public void RandomForcePushesOnlyAnAlmostStillBody()
    {
        World.Boot();
        Random.InitState(4);
        // Speed 0.3 is under the limit (sqrMagnitude 0.1), 0.4 over it.
        Rigidbody[] bodies = new[] { 0.3f, 0.4f }.Select(v => Make<AddRandomForce>(c =>
        {
            // With a wait of 0.2 s, the push is due well inside the 0.5 s run, so the 0.3 body
            // must have been pushed by then.
            Add<Rigidbody>(c).velocity = new Vector3(0, 0, -v); c.minTime = c.maxTime = 0.2f; c.strength = 50;
        }).GetComponent<Rigidbody>()).ToArray();
        Loop.RunSeconds(0.5f);
        Assert.NotEqual(new Vector3(0, 0, -0.3f), bodies[0].velocity);
        Assert.Equal(new Vector3(0, 0, -0.4f), bodies[1].velocity);
    }

    [Fact]
    public void LinearMoverGoesOnceToTheTargetsStartPosition()
    {
        World.Boot();
        var target = new GameObject("Target").transform;
        target.position = new Vector3(3, 0, 0);
        int done = 0;
        var mover = Make<LinearMover>(c => { c.useTransform = true; c.target = target; c.DesiredPosition = Vector3.one; c.OnDone.AddListener(() => done++); });
        Loop.Step();
        // The target moves before Trigger, yet the end point is (3,0,0). The assertions therefore
        // expect the target's position as it was read before the move, not the later one.
        target.position = Vector3.one;
        mover.Trigger();
        Loop.RunSeconds(0.5f);
        // The second Trigger comes mid-move and must not start another move; done stays at 1.
        mover.Trigger();
        Loop.RunSeconds(1);
        Assert.True(mover.transform.position == new Vector3(3, 0, 0) && done == 1);
    }

    [Fact]
    public void SoundSequenceRunsOnceAndWaitsItsCustomDelays()
    {
        World.Boot();
        AudioClip[] clips = { Clip("a", 5), Clip("b", 5) };
        int ended = 0;
        // The custom delays move to clip b after 0.2 s and end after 0.3 s more, so OnEnd has
        // fired by 0.55 s even though each clip lasts 5 s.
        var once = Make<SoundSequence>(c => { c.audioClips = clips; c.useCustomDelays = true; c.delays = new[] { 0.2f, 0.3f }; c.OnEnd.AddListener(() => ended++); });
        // The first clip c lasts only 0.2 s, so this sequence also reaches b by 0.25 s.
        var again = Make<SoundSequence>(c => { c.audioClips = new[] { Clip("c", 0.2f), clips[1] }; c.singleUse = false; });
        AudioSource onceSrc = once.GetComponent<AudioSource>(), againSrc = again.GetComponent<AudioSource>();
        once.Trigger(); again.Trigger();
        Loop.RunSeconds(0.25f);
        Assert.True(onceSrc.clip == clips[1] && againSrc.clip == clips[1]);
        Loop.RunSeconds(0.3f);
        Assert.Equal(1, ended);
        once.Trigger(); again.Trigger();
        // The single-use sequence ignores the new Trigger, while the other one starts again from
        // clip c.
        Assert.True(onceSrc.clip == clips[1] && againSrc.clip.name == "c");
    }

    [Fact]
    public void StartStopSoundLoopsAndStopsSilentWithoutStopClips()
    {
        World.Boot();
        AudioSource src = null;
        var ss = Make<StartStopSound>(c => { src = Src(c); c.startSounds = new[] { Clip("start", 0.5f) }; c.loopSounds = new[] { Clip("loop", 0.5f) }; });
        ss.StartPlay();
        // The 0.5 s start clip has long ended after 2 s, so the looping clip must be playing.
        Loop.RunSeconds(2);
        Assert.True(src.clip.name == "loop" && src.isPlaying);
        ss.Stop();
        Assert.False(src.isPlaying || src.loop);
        // Stopped before the start clip ends, the pending loop clip must not play.
        ss.StartPlay(); ss.Stop();
        Loop.RunSeconds(0.7f);
        Assert.False(src.isPlaying);
    }

    [Fact]
    public void LightFlickerLoopKeepsTheOvershoot()
    {
        World.Boot();
        Loop.frameTime = 0.3f;
        var light = Make<lightFlicker>(c => { Add<Light>(c); c.loop = true; c.flickerCurve = Linear(); }).GetComponent<Light>();
        // The fifth frame samples 1.2 s, which wraps to 0.2 s.
        Loop.Step(5);
        Near(0.2f, light.intensity, 0.001f);
    }

    [Fact]
    public void MaterialProgressorStopsAtBothEndsAndWhileDisabled()
    {
        World.Boot();
        // With two materials, prev() at the first one and next() at the last one both leave the
        // material unchanged.
        Material[] mats = { Mat(), Mat() };
        MeshRenderer r = null;
        var prog = Make<MaterialProgressor>(c => { (r = Add<MeshRenderer>(c)).material = mats[0]; c.materials = mats; });
        Loop.Step();
        prog.prev();
        Assert.Same(mats[0], r.material);
        // The prev() call while the component is disabled must change nothing.
        prog.next(); prog.next(); prog.enabled = false; prog.prev();
        Assert.Same(mats[1], r.material);
    }

    [Fact]
    public void TriggerEventRandomlyRestartsItsWaitAndStopsWhenDisabled()
    {
        World.Boot();
        int fired = 0;
        // With times (1,1) the wait is exactly 1 s. The Trigger at 0.8 s restarts it, so nothing
        // fires by 1.3 s and it fires by 1.9 s.
        var t = Make<TriggerEventRandomly>(c => { c.times = new Vector2(1, 1); c.ToTrigger.AddListener(() => fired++); });
        Loop.RunSeconds(0.8f);
        t.Trigger();
        Loop.RunSeconds(0.5f);
        Assert.Equal(0, fired);
        Loop.RunSeconds(0.6f);
        Assert.Equal(1, fired);
        // The component is disabled 0.5 s into a fresh 1 s wait, so no second fire may come.
        t.Trigger(); Loop.RunSeconds(0.5f); t.enabled = false;
        Loop.RunSeconds(1);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void AutoDisablerTurnsItsObjectOffWheneverItIsActivated()
    {
        World.Boot();
        GameObject off = null;
        Loop.RegisterScene(1, () => (off = new GameObject("Off")).AddComponent<AutoDisabler>());
        SceneManager.LoadScene(1);
        Loop.Step();
        Assert.False(off.activeSelf);
        // The object is turned off again as soon as it is reactivated, without running a frame.
        off.SetActive(true);
        Assert.False(off.activeSelf);
    }
}
