// Stand-in for the Unity engine: audio (sources, clips, listener, mixer); playing is timed, nothing is heard.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        internal int channels { get; private set; }
        internal int frequency { get; private set; }
        public float length { get { return (float)samples / frequency; } }

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        // offsetSamples counts samples per channel; data is interleaved and wraps around the clip's end.
        public bool SetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++) this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
            return true;
        }
    }

    // Media components that play on enable (AudioSource, VideoPlayer): the core sends OnEnable only to
    // MonoBehaviours, so enabling is noticed when the component is used and once per frame.
    internal interface IPlaysOnEnable { void EnabledChanged(bool on); }

    internal static class PlayOnEnable
    {
        static readonly HashSet<Behaviour> live = new HashSet<Behaviour>();

        internal static void Check(Behaviour b)
        {
            bool on = b && b.isActiveAndEnabled;
            if (on ? live.Add(b) : live.Remove(b)) ((IPlaysOnEnable)b).EnabledChanged(on);
        }

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineHooks.BeforeOnGUI += () =>
            {
                foreach (Behaviour b in new List<Behaviour>(live)) Check(b);
                foreach (Behaviour b in Object.FindObjectsOfType<Behaviour>()) if (b is IPlaysOnEnable) Check(b);
            };
            EngineHooks.Reset += live.Clear;
        }
    }

    public class AudioSource : Behaviour, IPlaysOnEnable
    {
        public AudioClip clip;
        public float volume = 1f;
        internal bool playOnAwake = true;
        bool m_Loop;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        public bool loop
        {
            get { return m_Loop; }
            set
            {
                // Turning looping off lets the current pass finish.
                if (m_Loop && !value && playing && clip != null) startTime = Time.time - Elapsed % clip.length;
                m_Loop = value;
            }
        }

        float Elapsed { get { return Time.time - startTime; } }

        public bool isPlaying
        {
            get { PlayOnEnable.Check(this); return playing && clip != null && (m_Loop || Elapsed < clip.length); }
        }

        public void Play()
        {
            PlayOnEnable.Check(this);
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = true;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }

        void IPlaysOnEnable.EnabledChanged(bool on)
        {
            playing = on && playOnAwake && clip != null;
            startTime = Time.time;
        }
    }

    public class AudioListener : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // Exposed parameters by name (a stand-in mixer asset exposes what is set on it; the first
        // value set on a parameter counts as the asset's own, which ClearFloat goes back to).
        Dictionary<string, float> parameters = new Dictionary<string, float>();
        Dictionary<string, float> initial = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { initial.TryAdd(name, value); parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }

        public bool ClearFloat(string name)
        {
            float value;
            if (!initial.TryGetValue(name, out value)) return false;
            parameters[name] = value;
            return true;
        }
    }
}
