/*
 * Plays an NPC's talk clips one after another through the AudioManager on the same object, with a
 * random pause between clips. Update waits out the clip length, then the pause, then picks the
 * next clip. The talk volume can be faded out to pause talking or to stop it.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic;

public class NPCTalkGenerator : MonoBehaviour
{
    public float pauseMinTime;
    public float pauseMaxTime;

    private float clipFinishTime;
    private float pauseTime;
    private bool randomPattern;
    private bool isPaused;
    private int currentClipIndex;

    private AudioManager manager;
    private List<AudioClip> clips = new List<AudioClip>();
    AudioManager Manager
    {
        get
        {
            if (manager == null)
            {
                manager = GetComponent<AudioManager>();
            }
            return manager;
        }
    }

    void OnEnable()
    {
        manager = GetComponent<AudioManager>();
        manager.NPCTalkVolume(1);
    }

    void Update()
    {
        // A new clip starts only when both the clip time and the pause have run out and talking is
        // not paused; the clip time is always counted down before the pause.
        if (clipFinishTime <= 0 && pauseTime <= 0 && !isPaused)
        {
            PlayNew();
        }
        else if (clipFinishTime > 0)
        {
            clipFinishTime -= Time.deltaTime;
        }
        else
        {
            pauseTime -= Time.deltaTime;
        }
    }

    public void Setup(bool useRandomPattern, List<AudioClip> newClips)
    {
        clips = newClips;
        randomPattern = useRandomPattern;

        PlayNew();
    }

    private void PlayNew()
    {
        if (randomPattern)
        {
            currentClipIndex = Random.Range(0, clips.Count);
        }
        else
        {
            // Sequential order starts at index 1 after Setup, because the index begins at 0 and is
            // incremented first; with three clips it plays 1, 2, 0, 1.
            currentClipIndex++;
            if (currentClipIndex >= clips.Count)
            {
                currentClipIndex = 0;
            }
        }
        clipFinishTime = clips[currentClipIndex].length;
        Manager.SetupFromScript(AudioManager.AudioTrigger.StandardPlay, clips[currentClipIndex], false,true, false, true, false);
        pauseTime = Random.Range(pauseMinTime, pauseMaxTime);
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Pause(float time)
    {
        isPaused = true;
        StartCoroutine("UnpauseAfterTime", time);
    }

    IEnumerator UnpauseAfterTime(float time)
    {
        // Fades the volume at a rate that reaches zero in about half of time, waits the other
        // half, then restores full volume.
        while (Manager.NPCTalkVolume(-Time.deltaTime/(time*0.5f)) != 0)
        {
            yield return false;
        }

        yield return new WaitForSeconds(time * 0.5f);
        Unpause();
    }

    public void Unpause()
    {
        Manager.NPCTalkVolume(1);
        isPaused = false;
    }

    public void StopTalking()
    {
        StartCoroutine("DeleteAndReset");
    }

    IEnumerator DeleteAndReset()
    {
        // Fades out over about 0.1 seconds before resetting the manager.
        while (Manager.NPCTalkVolume(-Time.deltaTime/0.1f) != 0)
        {
            yield return false;
        }
        manager.Reset();
    }
}
