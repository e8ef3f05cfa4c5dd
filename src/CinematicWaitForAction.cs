/*
 * Gates a cinematic on player actions. Each call to Execute advances an event count and activates
 * every entry in instances whose eventNumber equals the new count. An activated entry either hooks
 * its private DoExecute to an event on its listed objects' components, or runs the ButtonWait
 * coroutine on this component. The first callback to reach an active entry calls the
 * CinematicManager's ExecuteComplete and clears the flag. DoReset restarts the count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CinematicWaitForAction : MonoBehaviour 
{
	/// <summary>
	/// Chooses which component type and which of its events an entry listens to; DropCacheArea,
	/// EnterArea, TakeCacheArea and CacheIntoArea all hook the same TrackHatPlacement delegate.
	/// </summary>
	public enum ListenType
	{
		DropCacheArea,
		EnterArea,
		HatHook,
		Switch,
		TakeCacheArea,
		ChipFinish,
		ButtonPress,
		CacheIntoArea,
		EnteredMap,
		ItemPickup,
		EnteredInventory,
		EnteredMemory,
		FakeBossEnding
	}

	[System.Serializable]
	public class ObjectInfo
	{
		private CinematicManager manager;
		/// <summary>
		/// Compared with the count of Execute calls since the last reset, so 1 fires on the first
		/// call and 3 on the third.
		/// </summary>
		public int eventNumber; 
		public ListenType type;
		/// <summary>
		/// Set by Acivate and cleared by the first DoExecute that gets through, which keeps one
		/// activation from completing the manager more than once.
		/// </summary>
		public bool active;
		
		public List<GameObject> listenObjects = new List<GameObject>();
		/// <summary>
		/// Read only for ButtonPress; ButtonWait rewrites some entries of this same array to input
		/// names, and the rewrite persists.
		/// </summary>
		public string[] buttonNames;
		
		/// <summary>
		/// Stores the manager for DoExecute, raises active, then subscribes according to type;
		/// listed objects that lack the expected component are skipped.
		/// </summary>
		public void Acivate(CinematicManager myManager, CinematicWaitForAction action)
		{
			manager = myManager;
			active = true;
			
			switch (type)
			{
			case ListenType.DropCacheArea:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					TrackHatPlacement script = listenObjects[i].GetComponent<TrackHatPlacement>();
					
					if (script)
					{
						script.myDelegate += DoExecute;
					}
				}
				break;
			case ListenType.EnterArea:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					TrackHatPlacement script = listenObjects[i].GetComponent<TrackHatPlacement>();
					
					if (script)
					{
						script.myDelegate += DoExecute;
					}
				}
				break;
			case ListenType.HatHook:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					HubGenerationSelect script = listenObjects[i].GetComponent<HubGenerationSelect>();
					
					if (script)
					{
						script.Hooked += DoExecute;
					}
				}
				break;
			case ListenType.Switch:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					Switch script = listenObjects[i].GetComponent<Switch>();
					
					if (script)
					{
						script.myDelegate += DoExecute;
					}
				}
				break;
			case ListenType.TakeCacheArea:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					TrackHatPlacement script = listenObjects[i].GetComponent<TrackHatPlacement>();
					
					if (script)
					{
						script.myDelegate += DoExecute;
					}
				}
				break;
			case ListenType.CacheIntoArea:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					TrackHatPlacement script = listenObjects[i].GetComponent<TrackHatPlacement>();
					
					if (script)
					{
						script.myDelegate += DoExecute;
					}
				}
				break;
			case ListenType.ChipFinish:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					Chip script = listenObjects[i].GetComponent<Chip>();
					
					if (script)
					{
						script.myDelegate += DoExecute;
					}
				}
				break;
			case ListenType.ButtonPress:
				// ObjectInfo is not a MonoBehaviour, so the wait runs as a coroutine on the owning
				// component; listenObjects are not used for this type.
				action.StartCoroutine(action.ButtonWait(buttonNames, DoExecute));
				break;
			case ListenType.EnteredMap:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					MapManager script = listenObjects[i].GetComponent<MapManager>();
					
					if (script)
					{
						script.EnteredMapArea += DoExecute;
					}
				}
				break;
			case ListenType.ItemPickup:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					Item script = listenObjects[i].GetComponent<Item>();
					
					if (script)
					{
						script.FinishedPickUp += DoExecute;
					}
				}
				break;
			case ListenType.EnteredInventory:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					MapManager script = listenObjects[i].GetComponent<MapManager>();
					
					if (script)
					{
						script.EnteredInventoryArea += DoExecute;
					}
				}
				break;
			case ListenType.EnteredMemory:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					MapManager script = listenObjects[i].GetComponent<MapManager>();
					
					if (script)
					{
						script.EnteredMemoryArea += DoExecute;
					}
				}
				break;
			case ListenType.FakeBossEnding:
				for (int i = 0; i < listenObjects.Count; i++)
				{
					FakeBossScript script = listenObjects[i].GetComponent<FakeBossScript>();
					
					if (script)
					{
						script.OnComplete += DoExecute;
					}
				}
				break;

			}
		}
		
		private void DoExecute()
		{
			// Once active is cleared, further callbacks from any listed object do nothing, so when
			// several listed objects fire, only the first completes the step.
			if (active)
			{
				// The manager is told first, then active is cleared and the handler is removed
				// from the components found for this type.
				manager.ExecuteComplete();
				active = false;
				switch (type)
				{
				case ListenType.DropCacheArea:
					for (int i = 0; i < listenObjects.Count; i++)
					{
						TrackHatPlacement script = listenObjects[i].GetComponent<TrackHatPlacement>();
						
						if (script)
						{
							script.myDelegate -= DoExecute;
						}
					}
					break;
				case ListenType.EnterArea:
					for (int i = 0; i < listenObjects.Count; i++)
					{
						TrackHatPlacement script = listenObjects[i].GetComponent<TrackHatPlacement>();
						
						if (script)
						{
							script.myDelegate -= DoExecute;
						}
					}
					break;
				case ListenType.HatHook:
					for (int i = 0; i < listenObjects.Count; i++)
					{
						HubGenerationSelect script = listenObjects[i].GetComponent<HubGenerationSelect>();
						
						if (script)
						{
							script.Hooked -= DoExecute;
						}
					}
					break;
				case ListenType.Switch:
					for (int i = 0; i < listenObjects.Count; i++)
					{
						Switch script = listenObjects[i].GetComponent<Switch>();
						
						if (script)
						{
							script.myDelegate -= DoExecute;
						}
					}
					break;
				case ListenType.TakeCacheArea:
					for (int i = 0; i < listenObjects.Count; i++)
					{
						TrackHatPlacement script = listenObjects[i].GetComponent<TrackHatPlacement>();
						
						if (script)
						{
							script.myDelegate -= DoExecute;
						}
					}
					break;
				case ListenType.ButtonPress:
					break;
				case ListenType.EnteredMap:
					for (int i = 0; i < listenObjects.Count; i++)
					{
						MapManager script = listenObjects[i].GetComponent<MapManager>();
						
						if (script)
						{
							script.EnteredMapArea -= DoExecute;
						}
					}
					break;
				case ListenType.ItemPickup:
					for (int i = 0; i < listenObjects.Count; i++)
					{
						Item script = listenObjects[i].GetComponent<Item>();
						
						if (script)
						{
							script.FinishedPickUp -= DoExecute;
						}
					}
					break;
				case ListenType.EnteredInventory:
					for (int i = 0; i < listenObjects.Count; i++)
					{
						MapManager script = listenObjects[i].GetComponent<MapManager>();
						
						if (script)
						{
							script.EnteredInventoryArea -= DoExecute;
						}
					}
					break;
				case ListenType.EnteredMemory:
					for (int i = 0; i < listenObjects.Count; i++)
					{
						MapManager script = listenObjects[i].GetComponent<MapManager>();
						
						if (script)
						{
							script.EnteredMemoryArea -= DoExecute;
						}
					}
					break;
				}
			}
		}
	}

	private CinematicManager manager;
	
	public ObjectInfo[] instances;
	
	private int eventCounter;
	
	private bool inTrigger;
	private bool waiting;
	
	void Start()
	{
		// Execute relies on this having run, since entries copy manager when they activate.
		manager = GetComponent<CinematicManager>();
	}
	
	/**
	 * Called from cutscene when event happens, searches for instance numbers that match with the triggered event
	 * and triggers them
	 */
	public void Execute()
	{
		// The counter is raised before comparing, so after a reset the first call matches
		// eventNumber 1 and an eventNumber of 0 is never matched; entries sharing a number all
		// activate together.
		eventCounter++;
		for (int i = 0; i < instances.Length; i++)
		{
			if (eventCounter == instances[i].eventNumber)
			{
				instances[i].Acivate(manager,this);
			}
		}
	}
	
	/// <summary>
	/// Polls input each frame until any one of the named buttons registers, then invokes myAction
	/// once and ends.
	/// </summary>
	public IEnumerator ButtonWait(string[] buttonNames, System.Action myAction)
	{
		bool finished = false;
		
		// Maps some configured names onto input names in place, for example "Switch" becomes
		// "Interact"; other names pass unchanged.
		for (int i = 0; i < buttonNames.Length; i++)
		{
			switch (buttonNames[i])
			{
			case "CancelCache":
				buttonNames[i] = "Cancel";
				break;
			case "Switch":
				buttonNames[i] = "Interact";
				break;
			case "PlayClones":
				buttonNames[i] = "Record";
				break;
			}
		}
		
		while (true)
		{
			// Wait for pause to read inputs
			if (!Pause.gamePaused)
			{
				for (int i = 0; i < buttonNames.Length; i++)
				{
					if (GameInputManager.StringInputCheck(buttonNames[i]))
					{
						finished = true;
					}
				}
			}
			
			if (finished)
			{
				myAction();

				break;
			}
			
			// Yields for one frame before polling again.
			yield return false;
		}
	}
	
	/// <summary>
	/// Makes the next Execute call count as event 1 again; active flags and subscriptions of
	/// entries are left as they are.
	/// </summary>
	public void DoReset()
	{
		eventCounter = 0;
	}
}
