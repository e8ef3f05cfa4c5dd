/*
 * Entering swaps in this trigger's cache marker and permissions, saving the player's previous
 * ones; leaving may disable the trigger and restore them.
 */
using UnityEngine;

public class CacheTrigger : MonoBehaviour
{
	public GameObject cacheMarker;
	public bool cacheActivated;
	public bool keepHat;
	public bool canCache;
	public bool canCancel;
	
	public bool returnToOldAfterLeaving;
	public bool requireCacheToExistToReturn;
	public bool deactivateOnLeave;
	
	private PlayerMechanics playerMechanics;
	private bool inTrigger;
	
	private bool keptHat;
	
	private bool couldCache;
	private bool couldCancel;
	
	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player") 
		{
			// Saves the player's earlier cache settings so OnTriggerExit can restore them.
			playerMechanics = other.GetComponent<PlayerMechanics>();
			
			couldCache = playerMechanics.cache.cacheEnabled;
			couldCancel = playerMechanics.cache.cancelCacheEnabled;
			keptHat = playerMechanics.cache.keepHat;
			
			playerMechanics.SetCache(cacheMarker, true, canCache, canCancel);
			playerMechanics.cache.keepHat = keepHat;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player") 
		{
			if (deactivateOnLeave) {
				collider.enabled = false;
			}
			if (returnToOldAfterLeaving) 
			{
				// With the requirement on, settings come back only while the marker still exists.
				if (!requireCacheToExistToReturn || (requireCacheToExistToReturn && cacheMarker)) 
				{
					// The marker also serves as the second argument, so it is true only while the
					// marker exists.
					playerMechanics.SetCache(cacheMarker, cacheMarker, couldCache, couldCancel);
					playerMechanics.cache.keepHat = keptHat;
				}
			}
		}
	}
}
