/*
 * Applies scripted changes to the player's hat and switch abilities at numbered steps of a
 * cinematic. Each Execute call advances a step counter, applies every entry tagged with the new
 * step number to the PlayerMechanics found in Start, and then reports back to the CinematicManager
 * on the same object. DoReset returns the counter to the first step, and Start must run before the
 * first Execute.
 */
using UnityEngine;

public class CinematicMechanicsChange : MonoBehaviour
{
    private CinematicManager manager;
    /// <summary>
    /// Entries may share an event number; all of them run in array order on that step, so a later
    /// entry can undo an earlier one.
    /// </summary>
    public ObjectInfo[] instances;
    /// <summary>
    /// Counts Execute calls since the last reset; step n is handled when this equals n - 1.
    /// </summary>
    private int eventCounter = 0;
    public Transform player;
    private PlayerMechanics playerScript;
    void Start()
    {
        manager = GetComponent<CinematicManager>();
        if (!player)
        {
            // Falls back to the first object tagged Player when none is assigned in the Inspector.
            player = GameObject.FindGameObjectWithTag("Player").transform;
        }
        playerScript = player.GetComponent<PlayerMechanics>();
    }
    public void Execute()
    { 
        for (int a = 0; a < instances.Length; a++)
        {
            // Compares with eventCounter + 1 because the counter is only raised after the loop, so
            // the first Execute handles event number 1.
            if (instances[a].eventNumber == (eventCounter + 1))
            {
                switch(instances[a].change)
                {
                    case MechanicChange.DisableDropHat:
                        playerScript.cache.cacheEnabled = false;
                        break;
                    case MechanicChange.EnableDropHat:
                        playerScript.cache.cacheEnabled = true;
                        break;
                    case MechanicChange.DisableReturnHat:
                        playerScript.cache.cancelCacheEnabled = false;
                        break;
                    case MechanicChange.EnableReturnHat:
                        playerScript.cache.cancelCacheEnabled = true;
                        break;
                    case MechanicChange.EnableUseSwitch:
                        playerScript.canUseSwitches = true;
                        break;
                    case MechanicChange.DisableUseSwitch:
                        playerScript.canUseSwitches = false;
                        break;
                    // Turns on all three abilities but leaves hat ownership as it is.
                    case MechanicChange.EnableAll:
                        playerScript.canUseSwitches = true;
                        playerScript.cache.cacheEnabled = true;
                        playerScript.cache.cancelCacheEnabled = true;
                        break;
                    case MechanicChange.GiveHat:
                        playerScript.cache.isCached = true;
                        // Without a marker only isCached changes, and any previous marker and
                        // stats stay in place.
                        if (instances[a].cacheMarker)
                        {
                            playerScript.cache.cacheMarkerInstance = instances[a].cacheMarker;
                            playerScript.cache.cacheStats = instances[a].cacheMarker.GetComponent<HatScript>();
                        }
                        break;
                    // Also disables both hat actions, so a later GiveHat alone does not bring back
                    // dropping or returning the hat.
                    case MechanicChange.TakeHat:
                        playerScript.cache.isCached = false;
                        playerScript.cache.cacheEnabled = false;
                        playerScript.cache.cancelCacheEnabled = false;
                        playerScript.cache.cacheMarkerInstance = null;
                        playerScript.cache.cacheStats = null;
                        playerScript.cache.hasHat = false;
                        playerScript.GetComponent<Animations>().GotHat = false;
                        break;
                    case MechanicChange.ForceHatOn:
                        // Uses the entry's marker if set, otherwise the first object tagged
                        // CacheMarker.
                        if(instances[a].cacheMarker)
                        {
                            Destroy(instances[a].cacheMarker);
                        }
                        else
                        {
                            Destroy(GameObject.FindGameObjectWithTag("CacheMarker"));
                        }
                        playerScript.cache.isCached = false;
                        playerScript.cache.cacheMarkerInstance = null;
                        playerScript.cache.cacheStats = null;
                        playerScript.cache.hasHat = true;
                        playerScript.GetComponent<Animations>().GotHat = true;
                        break;
                    // Accepted but changes nothing.
                    case MechanicChange.IronMan:
                        break;
                }
            }
        }

        // Reports completion once per call even when no entry matched, so the manager is not left
        // waiting on this component.
        eventCounter++;
        manager.ExecuteComplete();
    }
    public enum MechanicChange
    {
        EnableDropHat, DisableDropHat,
        EnableReturnHat, DisableReturnHat,
        EnableUseSwitch, DisableUseSwitch,
        EnableAll,
        GiveHat, TakeHat,
        IronMan,
        ForceHatOn
    }

    [System.Serializable]
    public class ObjectInfo
    {
        public int eventNumber;
        public MechanicChange change;
        public GameObject cacheMarker;
    }

    public void DoReset()
    {
        // Only the step counter is reset; mechanics already changed keep their current values.
        eventCounter = 0;
    }
}
