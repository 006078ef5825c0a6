// Stand-in for the Unity engine: video playback (UnityEngine.Video); playing is only a state, nothing is decoded.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1 }

    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour, IPlaysOnEnable
    {
        public VideoSource source;
        public VideoClip clip;
        public string url = "";
        public bool playOnAwake = true;
        public VideoRenderMode renderMode;
        public Camera targetCamera;
        [System.NonSerialized] bool playing;

        public bool isPlaying { get { PlayOnEnable.Check(this); return playing; } }

        bool HasContent { get { return source == VideoSource.VideoClip ? clip != null : !string.IsNullOrEmpty(url); } }

        // Plays when enabled and there is content for the chosen source.
        public void Play()
        {
            PlayOnEnable.Check(this);
            if (!isActiveAndEnabled) { Debug.LogWarning("Cannot Play a disabled VideoPlayer"); return; }
            playing = HasContent;
        }

        void IPlaysOnEnable.EnabledChanged(bool on) { playing = on && playOnAwake && HasContent; }
    }
}
