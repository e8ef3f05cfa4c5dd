/*
 * Plays one sound each time the object is enabled, with random pitch.
 */
using UnityEngine;

public class AudioOnEnable : MonoBehaviour
{
    public string audioToPlay;

    public float minPitch, maxPitch;

    void OnEnable()
    {
        // The pitch is picked fresh on each enable, between minPitch and maxPitch.
        LevelAudioManager.Play(audioToPlay, Random.Range(minPitch, maxPitch), 0.25f, true);
    }
}
