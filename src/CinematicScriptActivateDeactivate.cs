/*
 * Each Execute enables or disables a named component on target objects for the instances whose
 * eventNumber matches the 1-based event count. It then advances the counter and reports the step
 * to the CinematicManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class CinematicScriptActivateDeactivate : MonoBehaviour
{
	[System.Serializable]
	public class Instance
	{
		public GameObject targetObject;
		public int eventNumber;
		public string scriptName;
		public bool enableDisable;
	}

	CinematicManager manager;
	int eventCounter;
	
	public List<Instance> instances = new List<Instance>();

	void Awake()
	{
		manager = GetComponent<CinematicManager>();
	}

	public void Execute()
	{		
		for (int i = 0; i < instances.Count; ++i)
		{
			Instance element = instances[i];
			if (element.eventNumber == (eventCounter + 1))
			{
				// Looks up the component by its type name string and treats it as a Behaviour so
				// its enabled flag can be set.
				Behaviour targetBehaviour = (Behaviour)element.targetObject.GetComponent(element.scriptName);
                targetBehaviour.enabled = element.enableDisable;
			}
		}
		
		eventCounter++;
		manager.ExecuteComplete();
	}
	
	public void DoReset()
	{
		eventCounter = 0;
	}
}
