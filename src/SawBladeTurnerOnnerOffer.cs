/*
 * Plays the sprite animations under the listed parents while the player is inside this trigger,
 * and stops them when the player leaves or two seconds after the player's collider is disabled.
 * Awake gathers the animators, the trigger callbacks switch them, and Update watches the collider
 * only while they play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SawBladeTurnerOnnerOffer : MonoBehaviour {
	
	public List<GameObject> parents = new List<GameObject>();
	
	public List<tk2dSpriteAnimator> animateList = new List<tk2dSpriteAnimator>();
	
	private tk2dSpriteAnimator[] sprites;
	
	private bool playing;
	
	private GameObject player;
	
	void Awake ()
	{
		// Animators found here are appended to any already assigned in the inspector.
		foreach(GameObject g in parents)
		{
			sprites = g.GetComponentsInChildren< tk2dSpriteAnimator >();
            for (int i = 0; i < sprites.Length; ++i)
            {
                animateList.Add(sprites[i]);
            }
		}
		
		player = GameObject.FindWithTag("Player");
		
	}
	
	// Update is called once per frame
	public void Update () 
	{
		if(playing)
		{
			DeathCheck();
		}
	}
	
	
	void OnTriggerEnter( Collider other )
    {  
		if(other.tag == "Player" && !playing)
		{
			TurnEmOn();
		}
    }
	
	void OnTriggerExit( Collider other )
    {  
		if(other.tag == "Player")
		{
			TurnEmOff();
		}
    }
	
	public void TurnEmOn()
	{
		
		foreach(tk2dSpriteAnimator a in animateList)
		{
			a.Play();
			// The flag is set inside the loop, so with an empty list it stays false.
			playing = true;
		}
		
	}
	
		
	public void TurnEmOff()
	{
		
		foreach(tk2dSpriteAnimator a in animateList)
		{
			a.Stop();
			playing = false;
		}
		
	}
	
	
	public void DeathCheck()
	{
		if(player.collider.enabled == false)
		{
			StartCoroutine("Delay");
		}
	}
	
	IEnumerator Delay()
	{
		 yield return new WaitForSeconds( 2.0f );
		
		 TurnEmOff();
		
	}
	
	

	
}
