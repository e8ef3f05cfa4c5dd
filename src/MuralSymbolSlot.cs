/*
 * Shows an interact prompt while the player stands in this trigger. On the first interact press it
 * marks itself slotted, hides the prompt and turns the plate sprite white; once slotted, it
 * ignores trigger events.
 */
using UnityEngine;

public class MuralSymbolSlot : MonoBehaviour
{
	public int index;
	
	private Transform button;
	private tk2dSprite sprite;
	private tk2dSpriteAnimator buttonSprite;

	private bool slotted, playerIn;
	
	private void Start()
	{
		sprite = transform.FindChild("Plate").GetComponent<tk2dSprite>();
		buttonSprite = GetComponentInChildren<tk2dSpriteAnimator>();
		
		// The prompt starts hidden until the player enters.
		buttonSprite.Sprite.color = Color.clear;
	}
	
	private void Update()
	{
		if(!slotted && playerIn && GameInputManager.InteractInput)
		{
			slotted = true;
			
			buttonSprite.Sprite.color = Color.clear;
			sprite.color = Color.white;
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(! slotted && other.tag == "Player")
		{
			playerIn = true;
			buttonSprite.Sprite.color = Color.white;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if(! slotted && other.tag == "Player")
		{
			playerIn = false;
			buttonSprite.Sprite.color = Color.clear;
		}
	}
}
