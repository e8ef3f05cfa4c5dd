/*
 * Sets its AudioSource volume to the local volume field multiplied by the global SFX or music
 * volume from GameStats.stats, depending on myType. It recomputes when the field changes, checked
 * in LateUpdate, or when GameStats raises VolumeChangedDelegate. It subscribes in Start and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;

public class AudioAnimator : MonoBehaviour
{
    private AudioSource mySource;
    public float volume;
    private float vol;

    public enum AudioType
    {
        SFX,
        MUSIC
    }
    public AudioType myType = AudioType.MUSIC;
    // Use this for initialization
    void Start()
    {
        mySource = audio;
        vol = volume;
        mySource.volume = vol * (myType == AudioType.SFX ? GameStats.stats.SFXVolume : GameStats.stats.MusicVolume);
        GameStats.stats.VolumeChangedDelegate += OnVolumeChanged;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // vol holds the last applied field value, so the source is written only when volume
        // changes.
        if(vol != volume)
        {
            vol = volume;
            mySource.volume = vol * (myType == AudioType.SFX ? GameStats.stats.SFXVolume : GameStats.stats.MusicVolume);
        }
    }

    private void OnVolumeChanged()
    {
        mySource.volume = vol * (myType == AudioType.SFX ? GameStats.stats.SFXVolume : GameStats.stats.MusicVolume);
    }
    void OnDestroy()
    {
        GameStats.stats.VolumeChangedDelegate -= OnVolumeChanged;
    }
}
