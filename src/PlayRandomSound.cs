/*
 * Plays one clip picked at random from sounds on the sibling AudioSource; int Random.Range
 * excludes its upper bound, so every index is in range.
 */
using UnityEngine;

public class PlayRandomSound : MonoBehaviour
{

    public AudioClip[] sounds;
    AudioSource mySource;
    // Use this for initialization
    void Start()
    {
        mySource = GetComponent<AudioSource>();
    }

    public void Play()
    {
        if (mySource != null)
        {
            mySource.clip = sounds[UnityEngine.Random.Range(0, sounds.Length)];
            mySource.Play();
        }
    }
}
