/*
 * Moves scripted objects toward target positions at set speeds during a cinematic, with optional
 * movement and arrival sounds. Start records each entry's configured target and its object's
 * starting position; Execute then queues the entries for the next step, turning targets into
 * offsets where asked, and Update moves every queued object each frame until it arrives.
 * Completion goes to the CinematicManager at queue time or on arrival, and DoReset puts objects
 * back, stops looping sounds and restarts the step count.
 */
using System.Collections.Generic;
using UnityEngine;

public class CinematicMove : MonoBehaviour
{
    private CinematicManager manager;
    private int eventCounter = 0;
    public ObjectInfo[] instances;
    /// <summary>
    /// Entries currently moving; Update removes each when it reaches its target.
    /// </summary>
    private List<ObjectInfo> currentObjects = new List<ObjectInfo>();
    private SavedInfo savedInfo;
    /// <summary>
    /// Targets as configured before any run, indexed like instances, so relative targets are built
    /// from the original offset on every Execute.
    /// </summary>
    private List<Vector3> savedTargets = new List<Vector3>();
    void Start()
    {
        manager = GetComponent<CinematicManager>();
        SaveStartInfo();
    }
    void Update()
    {
        if (currentObjects.Count > 0)
        {
            for (int a = 0; a < currentObjects.Count; a++)
            {
                // Moves at most objectSpeed units per second, e.g. speed 2 with a 0.5 s frame
                // covers 1 unit that frame.
                currentObjects[a].objects.transform.position = Vector3.MoveTowards(currentObjects[a].objects.transform.position, currentObjects[a].targetPosition, currentObjects[a].objectSpeed * Time.deltaTime);
                // MoveTowards returns the target itself on the final step, so exact equality
                // detects arrival.
                if (currentObjects[a].objects.transform.position == currentObjects[a].targetPosition)
                {
                    if (!currentObjects[a].finishExecuteAtStart)
                    {
                        manager.ExecuteComplete();
                    }

                    // Stops the looping movement sound started by Execute; -1 marks that none is
                    // playing.
                    if (currentObjects[a].loopingAudioIndex != -1)
                    {
                        LevelAudioManager.Delete(currentObjects[a].loopingAudioIndex);
                        currentObjects[a].loopingAudioIndex = -1;
                    }

                    if(currentObjects[a].finishedAudio!=string.Empty)
                    {
                        LevelAudioManager.Play(currentObjects[a].finishedAudio, Vector3.zero, currentObjects[a].objects.transform);
                    }
                    currentObjects.RemoveAt(a);
                }
            }
        }
    }
    public void Execute()
    {
        for (int a = 0; a < instances.Length; a++)
        {
            if (instances[a].eventNumber == (eventCounter + 1))
            {
                if(!instances[a].objects)
                {
                    // Entries left without an object take one from the manager's instantiated
                    // objects; instatiatedObjectNumber counts from 1.
                    instances[a].objects = manager.GetInstantiatedObject(instances[a].instatiatedObjectNumber - 1);
                }
                // Target becomes an offset from the object's current position, or from the first
                // Player-tagged object, e.g. target (0,2,0) from (5,1,0) gives (5,3,0). The offset
                // is added to the target saved at Start, so running the same entry again does not
                // add it a second time.
                if(instances[a].localMovement)
                {
                    instances[a].targetPosition = savedTargets[a] + instances[a].objects.transform.position;
                }
                 else if(instances[a].inRelationToPlayer)
                {
                    GameObject location= GameObject.FindGameObjectWithTag("Player");
                    instances[a].targetPosition = savedTargets[a] + location.transform.position;
                }

                currentObjects.Add(instances[a]);
                if (instances[a].finishExecuteAtStart)
                {
                    manager.ExecuteComplete();
                }
                // A looping sound follows the object's transform and its handle is stored so
                // arrival or DoReset can stop it; a one-shot sound is played without a position.
                if(instances[a].movingAudio!=string.Empty)
                {
                    if(instances[a].loopMovingAudio)
                    {
                        instances[a].loopingAudioIndex = LevelAudioManager.PlayLoop(instances[a].movingAudio, Vector3.zero, instances[a].objects.transform);
                    }
                    else
                    {
                        LevelAudioManager.Play(instances[a].movingAudio);
                    }
                }
            }
        }

        // Raised after matching, so the first call handles event number 1; no completion is
        // reported for a step with no matching entry.
        eventCounter++;
    }

    [System.Serializable]
    public class ObjectInfo
    {
        public int eventNumber;
        public GameObject objects;
        public int instatiatedObjectNumber;
        public Vector3 targetPosition;
        public float objectSpeed;
        public bool inRelationToPlayer;
        public bool localMovement;
        public bool finishExecuteAtStart;
        public bool loopMovingAudio;
        public string movingAudio;
        public string finishedAudio;
        [System.NonSerialized]
        public int loopingAudioIndex = -1;
    }

    /// <summary>
    /// Holds the starting positions recorded in SaveStartInfo, indexed like instances.
    /// </summary>
    struct SavedInfo
    {
        public List<Vector3> savedPositions;
        public SavedInfo(List<Vector3> originalPositions)
        {
            savedPositions = originalPositions;
        }
    }

    private void SaveStartInfo()
    {
        List<Vector3> originalPositions = new List<Vector3>();
        for(int a=0;a<instances.Length;a++)
        {
            savedTargets.Add(instances[a].targetPosition);
            if(instances[a].objects)
            {
                originalPositions.Add(instances[a].objects.transform.position);
            }
            else
            {
                // Zero stands for an entry without an assigned object, and DoReset skips restoring
                // those.
                originalPositions.Add(Vector3.zero);
            }
        }
        savedInfo = new SavedInfo(originalPositions);
    }
    public void DoReset()
    {
        // Objects fetched from the manager during a run are not moved back, since their start was
        // recorded as zero.
        for (int a = 0; a < instances.Length; a++)
        {
            if(savedInfo.savedPositions[a]!=Vector3.zero)
            {
                instances[a].objects.transform.position = savedInfo.savedPositions[a];
            }
            if(instances[a].loopingAudioIndex!=-1)
            {
                LevelAudioManager.Delete(instances[a].loopingAudioIndex);
                instances[a].loopingAudioIndex = -1;
            }
        }
        eventCounter = 0;
    }
}
