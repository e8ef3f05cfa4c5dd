/*
 * Lets a player standing in this hook's trigger zoom the hub into its generation, or leave it,
 * through HubGenerationSelect, with a button prompt shown while inside.
 */
using UnityEngine;
using System.Collections;

public class HubHookScript : MonoBehaviour
{
	private bool playerIn;
	private Animations playerAnimations;

	public PlayerController playerController;
	
	public delegate void CinematicFeedback();
	public HubGenerationSelect.Generation generation;
	
	public HubGenerationSelect genSelect;
	public HubControl control;
	public tk2dSprite xButton;
	
	public CinematicFeedback myDelegate;
	
	void Update()
	{
		// Opening needs the player inside and no generation shown; closing only needs this hook's
		// generation shown.
		if(playerController.PressedCacheButton && genSelect.transitionFinished && playerController.Grounded)
		{
			if(genSelect.currentGen == HubGenerationSelect.Generation.all && playerIn)			// OPENING GEN SELECT
			{
				genSelect.EnterGeneration(generation);
				control.PlayerHats = false;

				// REPLACE HOOK WITH HAT
				StartCoroutine("HatHook");
				
				if(myDelegate != null)
					myDelegate();
			}
			else if(genSelect.currentGen == generation)											// CLOSING GEN SELECT
			{
				if(myDelegate != null)
					myDelegate();
				genSelect.CloseGeneration();
			}
		}
	}

	IEnumerator HatHook()
	{
		// playerAnimations is set on trigger entry, which opening requires.
		yield return new WaitForSeconds(playerAnimations.ClipLength());

		transform.parent.GetComponent<tk2dSprite>().SetSprite("HUB_HOOKHAT");
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			playerIn = true;
			playerAnimations = other.GetComponent<Animations>();
			playerController = other.GetComponent<PlayerController>();
			
			// BUTTON PROMPT
			xButton.renderer.enabled = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.tag == "Player")
		{
			playerIn = false;
			// The prompt stays while this hook's generation is open.
			if(genSelect.currentGen != generation)
				xButton.renderer.enabled = false;
		}
	}
}
