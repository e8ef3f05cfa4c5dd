/*
 * Toggles scene objects or their colliders as one step of a cinematic. Each Execute call applies
 * every entry whose 1-based eventNumber matches the next step, advances an internal step counter,
 * then reports back to the CinematicManager on the same object.
 */
using UnityEngine;

public class CinematicActivate : MonoBehaviour
{	[System.Serializable]
	public class ObjectInfo
	{
		public Task task;
		public GameObject item;
		public int eventNumber;
		/// <summary>
		/// Used only when item is unset, and 1-based: a value of 1 asks the manager for
		/// instantiated object 0.
		/// </summary>
		public int instatiatedObjectNumber;
	}
	
	public enum Task{
		Activate,
		Deactivate,
		ActivateCollider,
		DeactivateCollider,
	};
	
	private CinematicManager manager;
	public ObjectInfo[] instances;
	private int eventCounter;
	
	void Start () {
		manager = GetComponent<CinematicManager>();
	}
	
	/// <summary>
	/// With eventCounter at 0, the first call runs the entries numbered 1, the second call runs
	/// those numbered 2, and so on.
	/// </summary>
	public void Execute()
	{   for(int i = 0; i < instances.Length; i++)
		{	if(instances[i].eventNumber == eventCounter + 1)
			{	switch(instances[i].task)
				{	case Task.Activate:
						if(instances[i].item)
						{	instances[i].item.SetActive(true);
						}
						else
						{	manager.GetInstantiatedObject(instances[i].instatiatedObjectNumber-1).SetActive(true);
						}
					break;
					
					case Task.Deactivate:
						if(instances[i].item)
						{	instances[i].item.SetActive(false);
						}
						else
						{	manager.GetInstantiatedObject(instances[i].instatiatedObjectNumber-1).SetActive(false);
						}
					break;
					
					case Task.ActivateCollider:
						// Collider tasks act only on an assigned item; unlike the activate tasks
						// they never fall back to the manager's instantiated objects.
						if(instances[i].item && instances[i].item.collider)
						{	instances[i].item.collider.enabled = true;
						}
					break;
					
					case Task.DeactivateCollider:
						if(instances[i].item && instances[i].item.collider)
						{	instances[i].item.collider.enabled = false;
						}
					break;
				}
			}  
		}
		
		// The counter advances even when no entry matched, so every call uses up one step number.
		eventCounter += 1;
		manager.ExecuteComplete();
	}
	
	public void DoReset()
	{	eventCounter = 0;
	}
}
