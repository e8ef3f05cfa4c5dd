/*
 * Plays audio for one AudioSource, either its own or the shared object named "OST", in a mode
 * chosen by audioTrigger. Awake picks the source, subscribes to the global volume-changed delegate
 * and sets a starting volume. When the player enters the trigger, TriggerAudio sets the clip and
 * volume for the mode and calls PlayAudio, and for Rolloff, Update recalculates volume from
 * distance every frame. The static currentlyControllingOST marks the one music manager whose
 * volume follows rolloff and volume changes. Managers with managedByLAM are set up through
 * SetupFromScript and return to a pooled parent through Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {

    /// <summary>
    /// Static and shared by all instances; whichever non-SFX manager last took control is the one
    /// whose music volume responds to rolloff and volume-changed updates.
    /// </summary>
    public static AudioManager currentlyControllingOST;
    /// <summary>
    /// Only used by Awake for a music manager in OST mode, which then claims control at load.
    /// </summary>
    public bool controlOstFromStart;

    /// <summary>
    /// While true, player trigger entry is ignored, and a managedByLAM manager runs its clip
    /// countdown and rolloff updates.
    /// </summary>
    bool isUsed = false;
    /// <summary>
    /// Seconds left before a non-looping script-set clip counts as finished; SetupFromScript sets
    /// it to the given duration or to the clip length.
    /// </summary>
    float clipCompleteTimer;
    AudioSource myAudio;
    /// <summary>
    /// Blocks repeated trigger entry until TriggerAudio clears it; onceOnly keeps it set so the
    /// trigger fires a single time.
    /// </summary>
    bool isTriggered = false;
    public bool onceOnly;
    /// <summary>
    /// Set for NPC speech clips: it stops the completion countdown and makes Reset disable the
    /// NPCTalkGenerator.
    /// </summary>
    bool npcTalkClip = false;
    /// <summary>
    /// Chooses SFX or music volume throughout; Awake clears it when falling back to the shared OST
    /// source.
    /// </summary>
    public bool isSFX = true;
    float localOSTVolume = 1;
    /// <summary>
    /// Kept between 0 and 1 by NPCTalkVolume, and put back to 1 by Reset.
    /// </summary>
    float npcTalkVolumeModifier = 1;

    Transform player;

    Transform myTransform;

    SphereCollider mySphere;

    public enum AudioTrigger
    {
        OST,
		PlayOnEnter,
		ChangeTrack,
        Rolloff,
        StandardPlay
    }
    public AudioTrigger audioTrigger;

	public AudioPlay audioPlay = new AudioPlay();
	public AudioChangeTrack audioChangeTrack = new AudioChangeTrack();
    public Rolloff audioRolloff = new Rolloff();

    /// <summary>
    /// Raised from OnTriggerExit for any collider tagged Player, in every mode.
    /// </summary>
    public event Action PlayerExited;

    /// <summary>
    /// When true, Update only runs rolloff while in use, the clip timer can Reset this manager, and
    /// CalculateRolloffVolume leaves enabling the source to others.
    /// </summary>
    public bool managedByLAM=false;

    /// <summary>
    /// Records whether Awake subscribed, so OnDestroy only removes a subscription that was added.
    /// </summary>
    private bool addedDelegate;

    void Awake()
    {
        myTransform=transform;

        

        // No subscription is made if the game is paused when this object wakes.
        if (!GameStats.stats.Paused)
        {
            GameStats.stats.VolumeChangedDelegate+=OnVolumeChanged;

            addedDelegate=true;
        }


        if(this.audio)
        {
            myAudio=this.audio;
        }
        else
        {
            // Without its own AudioSource, the manager uses the shared "OST" source as music,
            // except a Rolloff manager with a listed rolloffSource, which skips this lookup.
            if(audioTrigger!=AudioTrigger.Rolloff || audioRolloff.rolloffSource==Rolloff.RolloffSource.NotListed)
            {
                myAudio = GameObject.Find("OST").GetComponent <AudioSource>();

                isSFX=false;
            }
        }

        if (audioTrigger == AudioTrigger.Rolloff)
        {
            mySphere=GetComponent<SphereCollider>();
            // The collider's current radius becomes the rolloff range.
            SetupRollOffRange(mySphere.radius);
        }
        else if (isSFX)
        {
            SetMyAudioVolume(GameStats.stats.SFXVolume);
        }
        else
        {
            SetMyAudioVolume(GameStats.stats.MusicVolume);

            //osts will override any previous osts if triggered in order
            if (audioTrigger == AudioTrigger.OST && controlOstFromStart)
                currentlyControllingOST = this;
        }
    }

    /// <summary>
    /// Resizes the trigger sphere and derives the distances: maxDistance is the radius and
    /// minDistance is radius times normalizedMinDistance, so radius 10 with the default 0.2 gives
    /// minDistanceVolume within 2 units, fading to maxDistanceVolume at 10. It then starts at the
    /// outer-edge volume, or triggers at once if the player is already inside.
    /// </summary>
    public void SetupRollOffRange(float newRadius)
    {
         mySphere.radius = newRadius;

        audioRolloff.maxDistance = newRadius;

        audioRolloff.minDistance = audioRolloff.maxDistance * audioRolloff.normalizedMinDistance;

        if (audioTrigger == AudioTrigger.Rolloff && audioRolloff.checkForPlayerAtStart)
        {
            // Looks only for colliders on layer 9 inside the sphere.
            Collider[] col = Physics.OverlapSphere(myTransform.position, mySphere.radius, 1 << 9);

            if (col.Length == 0)
            {
                if (isSFX)
                {
                    SetMyAudioVolume(audioRolloff.maxDistanceVolume * GameStats.stats.SFXVolume);
                }
                else
                {
                    SetMyAudioVolume(audioRolloff.maxDistanceVolume * GameStats.stats.MusicVolume);
                }
            }
            else
            {
                // Marked as triggered so OnTriggerEnter does not fire again for a player already
                // inside.
                isTriggered = true;

                if (!player)
                    player = col[0].transform;

                TriggerAudio();
            }
        }
        else
        {
            if (isSFX)
            {
                SetMyAudioVolume(audioRolloff.maxDistanceVolume * GameStats.stats.SFXVolume);
            }
            else
            {
                SetMyAudioVolume(audioRolloff.maxDistanceVolume * GameStats.stats.MusicVolume);
            }
        }
    }

    void Update()
    {

        //if played once and not looping turn off manager again
        if (managedByLAM && IsUsed && !audio.loop && !npcTalkClip && clipCompleteTimer > 0f)
        {
            // The countdown runs only for managed, non-looping, non-NPC clips; when it reaches
            // zero Reset returns this manager to the pool.
            clipCompleteTimer -= Time.deltaTime;

            if (clipCompleteTimer <= 0f)
            {
                Reset();
            }
        }

        // Unmanaged Rolloff managers update every frame, managed ones only while in use.
        if (isUsed || !managedByLAM)
        {
            if (audioTrigger == AudioTrigger.Rolloff)
            {
                CalculateRolloffVolume();
            }
        }
    }

    /// <summary>
    /// Maps the player's distance to 0..1 between minDistance and maxDistance, then blends
    /// minDistanceVolume to maxDistanceVolume and scales by the category volume. With min 2, max 10
    /// and distance 6, InverseLerp gives 0.5; with volumes 1 and 0 the result is 0.5 times
    /// SFXVolume.
    /// </summary>
    void CalculateRolloffVolume()
    {
        if (!player)
            player = GameObject.FindWithTag("Player").transform;
        
        float dist;

        // The single-axis options use a signed difference; InverseLerp clamps to 0..1, so a player
        // on the negative side gets the min-distance volume.
        if (audioRolloff.onlyTrackX)
            dist = player.position.x - myAudio.transform.position.x;
        else if (audioRolloff.onlyTrackY)
            dist = player.position.y - myAudio.transform.position.y;
        else
            dist = Vector3.Distance(player.position, myAudio.transform.position);

        float difference = Mathf.InverseLerp(audioRolloff.minDistance, audioRolloff.maxDistance, dist);

       

        if (isSFX)
        {
            SetMyAudioVolume(GameStats.stats.SFXVolume * Mathf.Lerp(audioRolloff.minDistanceVolume, audioRolloff.maxDistanceVolume, difference));
        }
        else if (currentlyControllingOST == this)
        {
            SetMyAudioVolume(GameStats.stats.MusicVolume * Mathf.Lerp(audioRolloff.minDistanceVolume, audioRolloff.maxDistanceVolume, difference));
        }

        
        // Keeps the distances in step if the collider radius is changed at runtime.
        if (audioRolloff.maxDistance != mySphere.radius)
        {
            audioRolloff.maxDistance = mySphere.radius;

            audioRolloff.minDistance = audioRolloff.maxDistance * audioRolloff.normalizedMinDistance;
        }


        // Unmanaged managers turn the source off beyond range while they control the OST;
        // otherwise a disabled source is enabled again and PlayAudio is called.
        if (!managedByLAM)
        {
            if (dist > audioRolloff.maxDistance && currentlyControllingOST == this)
            {
                if (myAudio.enabled)
                    myAudio.enabled = false;
            }
            else
            {
                if (!myAudio.enabled)
                {
                    myAudio.enabled = true;

                    PlayAudio();
                }
            }
        }
    }

    public void TriggerAudio()
    {
        if (audioTrigger == AudioTrigger.PlayOnEnter)
        {

            // Starts only when nothing is playing, unless forcePlay is set.
            if (!myAudio.isPlaying || audioPlay.forcePlay)
            {

                if (isSFX)
                {
                    SetMyAudioVolume(audioPlay.volume * GameStats.stats.SFXVolume);
                    myAudio.clip = audioPlay.audioClip;
                }
                else
                {
                    SetMyAudioVolume(audioPlay.volume * GameStats.stats.MusicVolume);
                    
                    if (audioPlay.seamlessBlend && myAudio.clip != null)
                    {
                        // seamlessBlend keeps the same relative position: sample 30000 of a
                        // 60000-sample clip gives 0.5, so a 120000-sample new clip starts at
                        // sample 60000.
                        float timePos = myAudio.timeSamples;
                        timePos = timePos / myAudio.clip.samples;

                        myAudio.clip = audioPlay.audioClip;

                        myAudio.timeSamples = Mathf.CeilToInt(timePos * audioPlay.audioClip.samples);
                    }
                    else
                        myAudio.clip = audioPlay.audioClip;
                    
                
                    // Sets Active on the first entry and clears it on the rest.
                    if(audioPlay.multiGenPlayers.Count>0)
                    {
                        audioPlay.multiGenPlayers[0].Active=true;

                        for(int i=1; i<audioPlay.multiGenPlayers.Count; i++)
                        {
                            audioPlay.multiGenPlayers[i].Active=false;
                        }
                    }

                    if (currentlyControllingOST != this)
                    {
                        currentlyControllingOST = this;
                    }
                }
                PlayAudio();
            }
        }
        else if (audioTrigger == AudioTrigger.ChangeTrack)
        {
            // Plays trackList entries in turn; trackNo wraps to 0 after the last one.
            myAudio.clip = audioChangeTrack.trackList[audioChangeTrack.trackNo];

            if (isSFX)
            {
                SetMyAudioVolume(audioChangeTrack.volume * GameStats.stats.SFXVolume);
            }
            else
            {
                SetMyAudioVolume(audioChangeTrack.volume * GameStats.stats.MusicVolume);

                if (currentlyControllingOST != this)
                {
                    currentlyControllingOST = this;
                    Debug.Log(name + " is currently controlling the OST", gameObject);
                }
            }

            PlayAudio();

            audioChangeTrack.trackNo++;
            if (audioChangeTrack.trackNo == audioChangeTrack.trackList.Count)
                audioChangeTrack.trackNo = 0;
        }
        else if (audioTrigger == AudioTrigger.Rolloff)
        {
            if (!isSFX && currentlyControllingOST != this)
            {
                currentlyControllingOST = this;
                Debug.Log(name + " is currently controlling the OST");
            }

            // A Rolloff manager starts playing only if it is idle; its volume then comes from
            // Update.
            if (!myAudio.isPlaying)
            {
                PlayAudio();
            }
        }
        else if (audioTrigger == AudioTrigger.OST)
        {
            //osts will override any previous osts if triggered
            if (!isSFX && currentlyControllingOST != this)
            {
                currentlyControllingOST = this;
                Debug.Log(name + " is currently controlling the OST");
            }
        }
        else if (audioTrigger == AudioTrigger.StandardPlay)
        {
            // StandardPlay is only started through SetupFromScript.
            Debug.LogError("Lamplight: TriggerAudio cannot be used when the audioTrigger is Standard Play");
        }

        // Clearing the flag lets the next entry trigger again.
        if (!onceOnly)
        {
            isTriggered = false;
        }
    }

    /// <summary>
    /// Sets up a pooled manager from code. A positive duration becomes the countdown, and with
    /// completeForDuration the pitch is stretched to fit it: a 4 second clip with duration 2 plays
    /// at pitch 2. Otherwise the countdown is the clip length at pitch 1.
    /// </summary>
    public void SetupFromScript(AudioTrigger triggerType, AudioClip clip, bool loop, bool sfx,
        bool ignoreListener, bool npcTalk, bool completeForDuration = false, float duration = -1f, float volume=1f)
    {
        myAudio.clip = clip;
        
        //adjust time to play based off time and duration
        if (duration > 0f)
        {
            clipCompleteTimer = duration;

            if (completeForDuration)
                myAudio.pitch = clip.length / duration;
            else
                myAudio.pitch = 1f;
        }
        else
        {
            clipCompleteTimer = clip.length;
            
            myAudio.pitch = 1f;
        }
        
        // Marked as in use so player entry is ignored and Update runs the countdown.
        IsUsed = true;
        audioTrigger = triggerType;
        isSFX = sfx;
        myAudio.ignoreListenerPause = ignoreListener;
        myAudio.loop = loop;
        npcTalkClip = npcTalk;

        switch (audioTrigger)
        {
            case AudioTrigger.StandardPlay:
                // StandardPlay always uses SFX volume, whatever sfx says; speech clips are also
                // scaled by the NPC modifier.
                SetMyAudioVolume(GameStats.stats.SFXVolume * volume * (npcTalkClip ? npcTalkVolumeModifier : 1f)); 
                break;
            case AudioTrigger.Rolloff:
                if (!player)
                    player = GameObject.FindWithTag("Player").transform;
                
                CalculateRolloffVolume();

                if (!isSFX && currentlyControllingOST != this)
                {
                    currentlyControllingOST = this;
                    Debug.Log(name + " is currently controlling the OST");
                }
                break;
            case AudioTrigger.OST:
                if (!isSFX && currentlyControllingOST != this)
                {
                    currentlyControllingOST = this;
                    // Music volume is applied only when control changes hands.
                    SetMyAudioVolume(GameStats.stats.MusicVolume);
                }
                break;
        }

        PlayAudio();
    }

    public void PlayAudio()
    {
        // A source disabled by rolloff is enabled again only for the controlling manager.
        if (currentlyControllingOST == this && !myAudio.enabled)
            myAudio.enabled = true;

        myAudio.Play();
    }

    /// <summary>
    /// Stops and clears the clip, restores the NPC modifier, clears the flags, sets the mode back
    /// to Rolloff, and moves this object under the parent from LevelAudioManager at its local
    /// origin.
    /// </summary>
    public void Reset ()
    {
        myAudio.Stop();
        myAudio.clip = null;

        if (npcTalkClip)
        {
            npcTalkVolumeModifier = 1f;
            GetComponent<NPCTalkGenerator>().enabled = false;
        }

        IsUsed = false;
        isTriggered = false;
        audioTrigger = AudioTrigger.Rolloff;
        
        Transform par;
        LevelAudioManager.ReturnParent(out par);
        myTransform.parent = par;
        myTransform.localPosition = Vector3.zero;
    }

    public float NPCTalkVolume(float alterModifier)
    {
            // Adds the change and clamps it: 0.8 plus 0.5 gives 1. The result is applied with SFX
            // volume and returned.
            npcTalkVolumeModifier += alterModifier;
            npcTalkVolumeModifier = Mathf.Clamp(npcTalkVolumeModifier, 0f, 1f);
            SetMyAudioVolume(GameStats.stats.SFXVolume * npcTalkVolumeModifier);

            return npcTalkVolumeModifier;
    }

    void OnTriggerEnter(Collider other)
    {

        if (other.tag == "Player" && !isUsed && !isTriggered)
        {
            // OST and StandardPlay managers never respond to player entry.
            if ( audioTrigger != AudioTrigger.OST && audioTrigger != AudioTrigger.StandardPlay)
            {
                isTriggered = true;

                if (!player)
                    player = other.transform;
                
                TriggerAudio();

            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            // On exit, Rolloff drops to the outer-edge volume.
            if (audioTrigger == AudioTrigger.Rolloff)
            {
                if (isSFX)
                {
                    SetMyAudioVolume(GameStats.stats.SFXVolume * audioRolloff.maxDistanceVolume);
                }
                else
                {
                    SetMyAudioVolume(GameStats.stats.MusicVolume * audioRolloff.maxDistanceVolume);
                }

            }

            if(PlayerExited!=null)
            {
                PlayerExited();
            }
        }
    }

    /// <summary>
    /// Applies the mode's volume again after a global volume change; music managers change only
    /// while they control the OST.
    /// </summary>
    void OnVolumeChanged()
    {
        if (myAudio)
        {
            
            if (audioTrigger == AudioTrigger.PlayOnEnter)
            {
                if (isSFX)
                {
                    SetMyAudioVolume(audioPlay.volume * GameStats.stats.SFXVolume);
                }
                else if(currentlyControllingOST==this)
                {
                    SetMyAudioVolume(audioPlay.volume * GameStats.stats.MusicVolume);
                }

            }
            else if (audioTrigger == AudioTrigger.ChangeTrack)
            {
                if (isSFX)
                {
                    SetMyAudioVolume(audioChangeTrack.volume * GameStats.stats.SFXVolume);
                }
                else if(currentlyControllingOST==this)
                {
                    SetMyAudioVolume(audioChangeTrack.volume * GameStats.stats.MusicVolume);
                }
            }
            else if (audioTrigger == AudioTrigger.Rolloff)
            {
                if (currentlyControllingOST == this)
                    CalculateRolloffVolume();
            }
            else if (audioTrigger == AudioTrigger.OST)
            {

                if (isSFX)
                {
                    SetMyAudioVolume(GameStats.stats.SFXVolume);
                }
                else if (currentlyControllingOST == this)
                {
                    SetMyAudioVolume(localOSTVolume * GameStats.stats.MusicVolume);
                }
            }
        }
    }

    void OnDestroy()
    {
        // Removes only a subscription that Awake added.
        if(addedDelegate)
            GameStats.stats.VolumeChangedDelegate -= OnVolumeChanged;
    }

    public float LocalOSTVolume
    {
        get { return localOSTVolume; }
        // The new value is applied at once with music volume, whether or not this manager controls
        // the OST.
        set
        {
            localOSTVolume = value;
            SetMyAudioVolume(localOSTVolume *GameStats.stats.MusicVolume);
        }
    }

    public void PlayIntroAndLoopedClip(AudioClip introClip, AudioClip loopedClip, bool sfx)
    {
        // Plays the intro once, waits its length, then plays the second clip on loop in the same
        // mode.
        StartCoroutine(PlayIntroAndLoop(introClip, loopedClip, sfx));
    }

    IEnumerator PlayIntroAndLoop(AudioClip introClip, AudioClip loopedClip, bool sfx)
    {
        SetupFromScript(sfx?AudioTrigger.StandardPlay:AudioTrigger.OST, introClip, false, sfx, false, false, false);

        yield return new WaitForSeconds(introClip.length);

        SetupFromScript(sfx ? AudioTrigger.StandardPlay : AudioTrigger.OST, loopedClip, true, sfx, false, false, false);
    }

    //audio volume is preset so this means that zero can have its own associated volume
    void SetMyAudioVolume(float volume)
    {
        // For Rolloff with a listed source, a volume of zero stops playback and any other value
        // resumes it if stopped.
        myAudio.volume = volume;

        if (audioTrigger == AudioTrigger.Rolloff && audioRolloff.rolloffSource != Rolloff.RolloffSource.NotListed)
        {
            //if volume is zero stop the clip else resume clip if necessary
            if (volume == 0f)
                myAudio.Stop();
            else if(!myAudio.isPlaying)
                myAudio.Play();
        }
    }

    #region Gettersetters
    public bool IsUsed
    {
        get { return isUsed; }
        set
        {
            isUsed = value;
        }
    }
    #endregion

    //Create multiple audio playoptions
    [System.Serializable]
    public class AudioPlay
    {
        public AudioClip audioClip;
        public float volume=1;
        public bool forcePlay;
        public bool seamlessBlend;

        /// <summary>
        /// Toggled by TriggerAudio only for music managers.
        /// </summary>
        public List<PlayerAudio> multiGenPlayers=new List<PlayerAudio>();
    }

    [System.Serializable]
    public class AudioChangeTrack
    {
        [NonSerialized]
        public int trackNo = 0;
        public float volume = 1;
        public List<AudioClip> trackList = new List<AudioClip>();
    }

    [System.Serializable]
    public class Rolloff
    {
        /// <summary>
        /// Fraction of the sphere radius where the fade starts.
        /// </summary>
        public float normalizedMinDistance = 0.2f;
        /// <summary>
        /// Takes precedence over onlyTrackY when both are set.
        /// </summary>
        public bool onlyTrackX;
        public bool onlyTrackY;
        public float minDistanceVolume = 1f;
        [NonSerialized]
        public float minDistance;
        [NonSerialized]
        public float maxDistance;
        public float maxDistanceVolume;
        public bool checkForPlayerAtStart;

        public RolloffSource rolloffSource;

        public enum RolloffSource
        {
            /// <summary>
            /// NotListed allows the shared OST fallback and turns off stopping playback at zero
            /// volume.
            /// </summary>
            NotListed,
            Reflector,
            CloneChamber
        }
    }

}
