/*
 * Execute only arms a wait, and Update does the polling each frame. While waiting, Update reads
 * the button and trigger rule from the entry at eventCounter. On a press it disarms, advances the
 * counter and reports completion to the manager. OnTriggerEnter and OnTriggerExit keep inTrigger
 * current for colliders tagged Player.
 */
using System;
using UnityEngine;

/// <summary>
/// Waits for the button chosen by the current instances entry, then tells the CinematicManager on
/// this object to continue. instances needs one entry per Execute call, taken in order.
/// </summary>
public class CinematicInput : MonoBehaviour
{
	private PlayerController	player;
	private CinematicManager	manager;
	public enum InputCommand {Cache, Cancel, Interact, Jump}
	[Serializable]
	public class ObjectInfo
	{
		public InputCommand	input;
		public int eventNumber;
		public bool requireInTrigger;
	}
	public ObjectInfo[] instances;
	private int eventCounter;
	private bool inTrigger = false;
	private bool waiting;
	
	
	private void Start()
	{
		GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
		if(playerObj)
		{
			player = playerObj.GetComponent<PlayerController>();
		}
		manager = GetComponent<CinematicManager>();
	}
	
	public void Execute()
	{
		waiting = true;
	}
	
	private void Update()
	{
		if(waiting)
		{
			// With requireInTrigger false the press counts anywhere. For example, an entry set to
			// Jump with requireInTrigger true keeps waiting until the player is inside this
			// trigger and presses jump.
			if(instances[eventCounter].requireInTrigger == false || (instances[eventCounter].requireInTrigger && inTrigger == true))
			{
				switch(instances[eventCounter].input)
				{
				case InputCommand.Cache:
				if(player.PressedCacheButton)
				{
					waiting = false;
					// The counter moves before ExecuteComplete so that the next Execute call uses
					// the next entry.
					eventCounter++;
					manager.ExecuteComplete();
				}
				break;
				case InputCommand.Cancel:
				if(player.PressedCancelButton)
				{
					waiting = false;
					eventCounter++;
					manager.ExecuteComplete();
				}
				break;
				case InputCommand.Interact:
				if(player.PressedSwitchButton)
				{
					waiting = false;
					eventCounter++;
					manager.ExecuteComplete();
				}
				break;
				case InputCommand.Jump:
				if(player.PressedJumpButton)
				{
					waiting = false;
					eventCounter++;
					manager.ExecuteComplete();
				}
				break;
				}
			}
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			inTrigger = true;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if(other.tag == "Player")
		{
			inTrigger = false;
		}
	}
	
	public void DoReset()
	{
		// The next Execute waits on instances[0] again.
		eventCounter = 0;
	}
}
