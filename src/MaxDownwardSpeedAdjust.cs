/*
 * While the player is inside this trigger, replaces the player's maximum downward speed with
 * newMaxDownwardsSpeed. It restores the value saved on entry when the player leaves, or when the
 * player's CharacterController is disabled inside the trigger.
 */
using UnityEngine;

public class MaxDownwardSpeedAdjust : MonoBehaviour 
{
	private PlayerController sctPlayerController;
	private GameObject player;
	private float originalValue;
	public float newMaxDownwardsSpeed;
	public bool entered;

	private void OnTriggerEnter(Collider other) 
	{
		if (other.tag == "Player")
		{
			player = other.gameObject;
			sctPlayerController = player.GetComponent<PlayerController>();
			originalValue = sctPlayerController.characterMovement.maxDownwardsSpeed;
			sctPlayerController.characterMovement.maxDownwardsSpeed = newMaxDownwardsSpeed;
			// Faceplant settings are reapplied after each speed change so they follow the current
			// limit.
			sctPlayerController.SetFaceplantSettings();
			entered = true;
		}
	}
	
	private void OnTriggerExit(Collider other) 
	{
		if (other.tag == "Player") 
		{
			ResetValue();
		}
	}

	private void Update()
	{
		// Safety code for when player gets hurt or something in the trigger
		if(entered && !player.GetComponent<CharacterController>().enabled)
		{
			ResetValue();
		}
	}
	
	private void ResetValue()
	{
		sctPlayerController.characterMovement.maxDownwardsSpeed = originalValue;
		sctPlayerController.SetFaceplantSettings();
		entered = false;
	}
}
