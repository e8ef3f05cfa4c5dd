/*
 * Runs one scripted command per Execute, in array order. The commands change the level-select
 * computer's HubLevelSelect flags or drive the MapManager, and each call then advances the counter
 * and reports to the CinematicManager.
 */
using UnityEngine;

public class CinematicStatsWrite : MonoBehaviour {

	/// <summary>
	/// The three Computer commands set exit and navigation as follows: UnClosable turns both off,
	/// Uninteractable allows exit only, and Interactable allows both.
	/// </summary>
	public enum CommandType
	{
		ComputerUninteractableAndUnClosable,
		ComputerUninteractable,
		ComputerInteractable,
		DisableMap,
		EnableMap,
		OpenMap,
		CloseMap,
		OpenInventory,
		CloseInventory,
		OpenMemory,
		CloseMemory,
		UnlockMap
	}

	CinematicManager manager;
	int eventCounter;
	
	public GameObject mapManager;
	public GameObject levelSelectComputer;
	public CommandType[] commands;
	
	// Use this for initialization
	void Awake () 
	{
		manager = GetComponent<CinematicManager>();		
		// Falls back to the object tagged "MapManager" when none is assigned in the inspector.
		if (!mapManager)
		{
			mapManager = GameObject.FindGameObjectWithTag("MapManager");
		}
	}
	
	public void Execute()
	{
		// Each Execute runs the next command in order, with no event numbers. This means there
		// must be at least as many commands as Execute calls, until DoReset is called.
		switch (commands[eventCounter])
		{
			case CommandType.ComputerUninteractableAndUnClosable :
					levelSelectComputer.GetComponent<HubLevelSelect>().AllowComputerExit = false;
					levelSelectComputer.GetComponent<HubLevelSelect>().AllowComputerNavigate = false;				
			break;
			
			case CommandType.ComputerUninteractable :
					levelSelectComputer.GetComponent<HubLevelSelect>().AllowComputerExit = true;
					levelSelectComputer.GetComponent<HubLevelSelect>().AllowComputerNavigate = false;			
			break;
			
			case CommandType.ComputerInteractable :
					levelSelectComputer.GetComponent<HubLevelSelect>().AllowComputerExit = true;
					levelSelectComputer.GetComponent<HubLevelSelect>().AllowComputerNavigate = true;			
			break;

			case CommandType.DisableMap :
					mapManager.GetComponent<MapManager>().GotMap = false;
			break;
			
			case CommandType.EnableMap :
					mapManager.GetComponent<MapManager>().GotMap = true;	
			break;
			
			case CommandType.OpenMap :
					mapManager.GetComponent<MapManager>().ForceMapOpen();	
			break;
			
			case CommandType.CloseMap :
					mapManager.GetComponent<MapManager>().ForceMapClose();	
			break;
			
			case CommandType.OpenInventory :
					mapManager.GetComponent<MapManager>().ForceInventoryOpen();	
			break;
			
			case CommandType.CloseInventory :
					mapManager.GetComponent<MapManager>().ForceInventoryClose();
			break;
			case CommandType.OpenMemory :
					mapManager.GetComponent<MapManager>().ForceMemoryOpen();	
			break;
			
			case CommandType.CloseMemory :
					mapManager.GetComponent<MapManager>().ForceMemoryClose();
			break;

			case CommandType.UnlockMap :
					mapManager.GetComponent<MapManager>().UnlockMap();
			break;
		}
		// Advances even for commands that only change flags, so the array index always equals the
		// number of Execute calls since DoReset.
		eventCounter++;
		manager.ExecuteComplete();
	}
	
	public void DoReset()
	{
		eventCounter = 0;
	}

}
