/*
 * Opens or closes doors as cinematic steps, taking entries in list order rather than by event
 * number. Each Execute call runs instances[eventCounter] and marks the door's SavedObjectScript
 * complete if it has one, then advances and notifies the CinematicManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class CinematicDoorCommand : MonoBehaviour
{	[System.Serializable]
	public class ObjectInfo
	{	public DoorScript door;
		public DoorCommand command;
	}
	
	public enum DoorCommand{
		Open,
		Close,
	}
	
	CinematicManager manager;
	public List<ObjectInfo> instances = new List<ObjectInfo>();
	int eventCounter;
	
	void Awake()
	{	manager = GetComponent<CinematicManager>();
	}
	
	public void Execute()
	{   if(eventCounter < instances.Count)
		{	ObjectInfo currentObject = instances[eventCounter];
		
			switch(currentObject.command)
			{	case DoorCommand.Open:
					currentObject.door.Open(true, false);
					SavedObjectScript script = currentObject.door.GetComponent<SavedObjectScript>();
					
					if(script)
					{	script.Complete();
					}
				break;
				case DoorCommand.Close:
					currentObject.door.Close(true);
					SavedObjectScript script2 = currentObject.door.GetComponent<SavedObjectScript>();
					
					if(script2)
					{	script2.Complete();
					}
				break;
			}
			
			eventCounter += 1;
			manager.ExecuteComplete();
		}
	}
	
	public void DoReset()
	{	eventCounter = 0;
	}
}
