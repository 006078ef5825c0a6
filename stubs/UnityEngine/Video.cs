// Stand-in for the Unity engine: video playback (UnityEngine.Video); playing is only a state, nothing is decoded.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0 }

    public enum VideoRenderMode { CameraNearPlane = 1 }

    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour, IPlaysOnEnable
    {
        public VideoSource source;
        public VideoClip clip;
        public bool playOnAwake = true;
        public VideoRenderMode renderMode;
        public Camera targetCamera;
        [System.NonSerialized] bool playing;

        public bool isPlaying { get { PlayOnEnable.Check(this); return playing; } }

        // Plays when enabled and there is a clip.
        public void Play()
        {
            PlayOnEnable.Check(this);
            if (!isActiveAndEnabled) { Debug.LogWarning("Cannot Play a disabled VideoPlayer"); return; }
            playing = clip != null;
        }

        void IPlaysOnEnable.EnabledChanged(bool on) { playing = on && playOnAwake && clip != null; }
    }
}
