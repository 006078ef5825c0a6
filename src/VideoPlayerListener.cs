/*
 * Relays the GameManager's OnPlayVideo event to this component's own OnPlayVideo UnityEvent, so
 * listeners can be wired up in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;
public class VideoPlayerListener : MonoBehaviour {
	public UnityEvent OnPlayVideo;
	// Use this for initialization
	void Start () {
		Singleton<GameManager>.instance.eventsConfig.OnPlayVideo.AddListener (PlayVideo);
	}
	
	void PlayVideo()
	{
		OnPlayVideo.Invoke ();
	}
}
