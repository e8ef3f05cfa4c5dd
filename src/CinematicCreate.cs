/*
 * Spawns prefabs for cinematic steps. Each Execute call instantiates every entry whose 1-based
 * eventNumber matches the next step at its position with no rotation, registers each copy with the
 * CinematicManager, then advances and reports completion.
 */
using UnityEngine;

public class CinematicCreate : MonoBehaviour
{	[System.Serializable]
	public class ObjectInfo
	{	public int eventNumber;
		public GameObject objects;
		public Vector3 positions;
	}
	
	private CinematicManager manager;
	public ObjectInfo[] instances;
	private int eventCounter;
	
	void Start () {
		manager = GetComponent<CinematicManager>();
	}
    
    public void Execute()
    {   for(int i = 0; i < instances.Length; i++)
		{	if(instances[i].eventNumber == eventCounter + 1)
			{	GameObject item = Instantiate(instances[i].objects, instances[i].positions, Quaternion.identity) as GameObject;
				manager.SetInstantiatedObject(item);
			}  
		}
		
		eventCounter += 1;
		manager.ExecuteComplete();
	}
	
	public void DoReset()
	{	eventCounter = 0;
	}
}
