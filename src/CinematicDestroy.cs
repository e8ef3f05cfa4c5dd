/*
 * Despite the type name, this only activates or deactivates objects and never destroys them. Each
 * Execute call handles every entry whose 1-based eventNumber matches the next step, then advances
 * and notifies the CinematicManager.
 */
using UnityEngine;


public class CinematicDestroy : MonoBehaviour
{	[System.Serializable]
	public class ObjectInfo
	{	public Task task;
		public GameObject item;
		public int eventNumber;
		/// <summary>
		/// Used only when item is unset; 1-based, so 1 asks the manager for index 0.
		/// </summary>
		public int instatiatedObjectNumber;
	}
	
	public enum Task{
		Activate,
		Deactivate,
	};
	
	private CinematicManager manager;
	public ObjectInfo[] instances;
	private int eventCounter;
	
	void Start () {
		manager = GetComponent<CinematicManager>();
	}
	
	public void Execute()
	{   for(int i = 0; i < instances.Length; i++)
		{	if(instances[i].eventNumber == eventCounter + 1)
			{	if(instances[i].task == Task.Deactivate)
				{	if(instances[i].item)
					{	instances[i].item.SetActive(false);
					}
					else
					{	manager.GetInstantiatedObject(instances[i].instatiatedObjectNumber-1).SetActive(false);
					}
				}
				else
				{	if(instances[i].item)
					{	instances[i].item.SetActive(true);
					}
					else
					{	manager.GetInstantiatedObject(instances[i].instatiatedObjectNumber-1).SetActive(true);
					}
				}
			}  
		}
		
		eventCounter += 1;
		manager.ExecuteComplete();
	}
	
	public void DoReset()
	{	eventCounter = 0;
	}
}
