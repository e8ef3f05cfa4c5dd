/*
 * Changes saved object states at numbered cinematic events. A matching instance either sets its
 * SaveStateScript state at once or, with endLevelStateChange, is marked ready. Marked instances
 * are applied and committed only when the CinematicEndLevel's level load raises OnLevelLoad.
 * CommitSaves commits the immediate instances only, so deferred ones are saved only through the
 * level-load handler.
 */
using UnityEngine;

public class CinematicStateSave : MonoBehaviour {

	CinematicManager manager;
    
    [System.Serializable]
    public class ObjectInfo
    {
        public int eventNumber;
        public int stateNumber;
        [System.NonSerialized]
        public bool readyForEndLevel;
        public SaveStateScript script;

        public bool endLevelStateChange;
    }

    public ObjectInfo[] instances;
    int eventCounter;

    /// <summary>
    /// Ensures EndLevelStateChanges is subscribed to OnLevelLoad only once, however many deferred
    /// instances fire.
    /// </summary>
    bool addedEndLevelCalls;

    // Use this for initialization
    void Start()
    {
        manager = GetComponent<CinematicManager>();
    }

    public void Execute()
    {
        // activate each object that matches the current event count
        for (int i = 0; i < instances.Length; i++)
        {
            if (instances[i].eventNumber == (eventCounter + 1))
            {
                if (!instances[i].endLevelStateChange)
                {
                    instances[i].script.SetState(instances[i].stateNumber);
                }
                else
                {
                    // Deferral needs a CinematicEndLevel on the same object. Without one, the
                    // change is dropped and an error is logged.
                    CinematicEndLevel cel = GetComponent<CinematicEndLevel>();
                    if (cel)
                    {
                        instances[i].readyForEndLevel = true;

                        if (!addedEndLevelCalls)
                        {
                            cel.levelLoad.OnLevelLoad += EndLevelStateChanges;
                            addedEndLevelCalls = true;
                        }
                    }
                    else
                    {
                        Debug.LogError("Lamplight Error: Was unable to assign end level state change");
                    }
                }
            }
        }
        manager.ExecuteComplete();
        eventCounter++;
    }

    /// <summary>
    /// Persists the immediate state changes. Instances with no script are skipped.
    /// </summary>
    public void CommitSaves()
    {
        for (int i = 0; i < instances.Length; i++)
        {
            if (!instances[i].endLevelStateChange && instances[i].script != null)
            {
                instances[i].script.CommitSaves();
            }
        }
    }
    
    /// <summary>
    /// Applies and commits only the deferred instances whose events ran before the level load.
    /// </summary>
    void EndLevelStateChanges()
    {
        for (int i = 0; i < instances.Length; i++)
        {
            if (instances[i].endLevelStateChange && instances[i].readyForEndLevel)
            {
                instances[i].script.SetState(instances[i].stateNumber);
                instances[i].script.CommitSaves();
            }
        }
    }

    public void DoReset()
    {
        eventCounter = 0;
    }
}
