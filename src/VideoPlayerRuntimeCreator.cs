/*
 * Plays a video clip on a camera's near plane when the GameManager's OnPlayVideo event fires or
 * Trigger is called directly.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
public class VideoPlayerRuntimeCreator : MonoBehaviour {
	public Camera toCamera;
	public VideoClip video;
	VideoPlayer v;
	// Use this for initialization
	void Start () {
		if(Singleton<GameManager>.instance)
		{
			Singleton<GameManager>.instance.eventsConfig.OnPlayVideo.AddListener (Trigger);
		}
	}
	
	public void Trigger()
	{
		// The VideoPlayer is created on the first trigger and reused by later ones instead of
		// adding another component.
		if(v == null)
		{
			v = gameObject.AddComponent<VideoPlayer>();
			v.source = VideoSource.VideoClip;
			v.clip = video;
			v.playOnAwake = false;
			v.renderMode = VideoRenderMode.CameraNearPlane;
			v.targetCamera = toCamera;
		}
		v.Play();
	}
}
