/*
 * Plays or stops the AudioSource on this object, which Start fetches, so both methods need Start
 * to have run.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    AudioSource audioSrc;

    public void PlayMusic()
    {
        audioSrc.Play();
    }

    public void StopMusic()
    {
        audioSrc.Stop();
    }

    // Use this for initialization
    void Start()
    {
        audioSrc = GetComponent<AudioSource>();
    }
}
