/*
 * Ends the level as a cinematic step by preparing the assigned level exit, then reporting
 * completion.
 */
using UnityEngine;

public class CinematicEndLevel : MonoBehaviour
{	public LoadNewLevel levelLoad;
	private CinematicManager manager;
	
	void Start ()
	{	manager = GetComponent<CinematicManager>();
	}
	
	public void Execute()
	{   levelLoad.SetUpLevelExit();
		manager.ExecuteComplete();
	}
}
