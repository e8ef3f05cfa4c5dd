/*
 * Launches a player or clone along this object's up axis when either enters the trigger, and plays
 * an animation and sound. Each launched controller gets a cooldown entry in playerTickers that
 * FixedUpdate counts down and removes, so a re-entry during the cooldown is ignored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Spring : MonoBehaviour 
{
	public float PlayerSpringForce = 0.0f;
	public bool LockToApex = false;
	public bool LockToLand = false;
	
	
	// Nicer colours
	public Color startColour = new Color(1.0f, 0.5f, 0.0f, 1.0f);
	public Color endColour = new Color(0.0f, 1.0f, 0.0f, 1.0f);
	
	private List<PlayerTicker> playerTickers = new List<PlayerTicker>();
	
	private PlayerController playerScript = null;	
	public bool invertedSpring = false;
	private Transform myTransform = null;
	private tk2dSprite spriteCentre = null;
	private ParticleSystem particle = null;
	private PlayerMechanics.CharacterGenerations gen;
	private tk2dSpriteAnimator sprite = null;
	private SmoothMoves.BoneAnimation bone = null;
	private Action PlayAnim = null;
	
    void Start()
	{
		if(PlayAnim == null)
		{
			PlayAnim = Tk2DPlay;
		}		
		
		sprite = GetComponentInChildren<tk2dSpriteAnimator>();
		myTransform = transform;
    }
	
	void FixedUpdate()
	{
		if(playerTickers.Count > 0) // This is so the player can't be launched every frame 
		{
			for(int i= playerTickers.Count - 1; i >= 0; i--)
			{
				PlayerTicker pt = playerTickers[i];
				// With ticker starting at 3, the entry drops to 2, 1 and then 0, and is removed in
				// the third FixedUpdate after the launch.
				if(pt.ticker >= 1)
				{
					pt.TickDown();
				}
				// PlayerTicker is a struct, so TickDown only changed the local copy; writing it
				// back is what stores the new count.
				playerTickers[i] = pt;
				if(playerTickers[i].ticker <= 0)
				{
					playerTickers.RemoveAt(i);
				}	
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
    {  
		if(other.tag == "Player" 
			|| other.tag == "Clone")  	
		{
			PlayerController pController = other.GetComponent<PlayerController>();
			if(playerTickers.Count > 0)
			{
				for(int i = 0; i < playerTickers.Count; i++)
				{
					if(pController == playerTickers[i].player)
					{						
						// A positive ticker means this controller was launched within the last
						// three FixedUpdates.
						if(playerTickers[i].ticker > 0)
						{
							return;
						}
						
						playerTickers[i].ResetTicker();
						
						Launch(playerTickers[i].player);
						return;
							
					}
				}
				
			}			
			// Only returns out if the player's found - add them if they aren't there
			playerTickers.Add(new PlayerTicker(pController));	
			
			Launch(playerTickers[playerTickers.Count - 1].player);
		}
    }
	
	void Launch(PlayerController playerScript)
	{
		PlayAnim();
		playerScript.ExpectingExternalForce = true;
		// The position snap is skipped while HasJustCached is positive; an inverted spring places
		// the player two units below its own position.
		if(playerScript.HasJustCached <= 0)
		{
			if(!invertedSpring)
			{
				playerScript.transform.position = myTransform.position;
			}
			else
			{
				playerScript.transform.position = myTransform.position + new Vector3(0.0f, -2.0f, 0.0f);
			}
		}
		
		// The force is the spring's up vector scaled by PlayerSpringForce, so rotating the spring
		// aims the launch.
		playerScript.ApplyExternalForce( myTransform.up * PlayerSpringForce, LockToApex, LockToLand);
		
		LevelAudioManager.Play("Spring", myTransform.position);
	}

	void OnTriggerExit(Collider other)
	{
		if(other.tag == "Player"
			 || other.tag == "Clone")            
			{
            	// Leaving the trigger clears the flag that Launch set.
            	other.GetComponent<PlayerController>().ExpectingExternalForce = false;
			}
	}
	
	#region Delegates
	
	private void Tk2DPlay()
	{
		sprite.Play();
	}
	
	#endregion
	
	// This is so the player's only launched at intervals instead of every single frame, we were getting massive repetition in the debug test level
	private struct PlayerTicker
	{
		public PlayerController player;
		public int ticker;
		
		public PlayerTicker(PlayerController playerController)
		{
			player = playerController;
			ticker = 3; // How many FixedUpdates the player can't be relaunched for
		}
		
		public void TickDown()
		{
			ticker--;
		}
		
		public void ResetTicker()
		{
			ticker = 3;
		}
	}
}
