/*
 * Runs a looping list of scripted actions for an NPC. An animate action plays a clip, and
 * optionally a clip on another animator, then finishes at once. A move action walks toward a point
 * while facing it and finishes on arrival by switching to the idle clip. After an action finishes,
 * its wait counts down before the next index runs, and the list wraps to the start. While
 * SpeakingTo(true) is in effect the whole sequence is frozen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NPCScript : MonoBehaviour {

	tk2dSpriteAnimator anim;
	
	Transform myTransform;
	
	public enum ActionType
	{
		animate,
		move
	};
	
	[Serializable]
	public class Action
	{
		public ActionType type;
		
		public string animationName;
		public string causedAnimation;

		public float wait;
		
		public tk2dSpriteAnimator otherSprite;

		public bool done;
		
		public Vector3 targetPosition;
	}
	public List<Action> actions = new List<Action>();
	
	public float movementSpeed;
	float currentWait;
	int currentIndex;
	Action currentAction;
	string currentAnimation;

	public string idleAnimation;

	bool beingSpokenTo = false;

	// Use this for initialization
	void Start ()
	{
		anim = GetComponent<tk2dSpriteAnimator>();
		myTransform = transform;
		
		// actions must hold at least one entry, or this indexing throws.
		currentAction = actions[0];
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (beingSpokenTo == false)
		{
	    	if (currentWait <= 0f)
	    	{
	    	    // done is cleared before moving on, so the action runs again the next time the
	    	    // list comes round.
	    	    if (currentAction.done)
	    	    {
	    	        currentAction.done = false;
	    	        currentIndex++;
	    	        if (currentIndex > actions.Count - 1)
	    	        {
	    	            currentIndex = 0;
	    	        }
	    	        currentAction = actions[currentIndex];
	    	    }
	    	    
	    	    switch (currentAction.type)
	    	    {
	    	        case ActionType.animate:
						// currentAnimation keeps a clip that is already playing from being
						// restarted every frame.
						if (currentAnimation != currentAction.animationName)
						{
							anim.Play(currentAction.animationName);
							currentAnimation = currentAction.animationName;
						}
		
						if (currentAction.otherSprite)
						{
							currentAction.otherSprite.Play(currentAction.causedAnimation);
						}
	    	            
						currentAction.done = true;

	    	            currentWait = currentAction.wait;
	    	        break;
	    	        case ActionType.move:
						// When x is equal the sprite is flipped and faces left.
						if(currentAction.targetPosition.x > myTransform.position.x)
						{
							anim.Sprite.FlipX = false;
						}
						else
						{
							anim.Sprite.FlipX = true;
						}
	    	            
	    	            myTransform.position = Vector3.MoveTowards(myTransform.position, currentAction.targetPosition, movementSpeed * Time.deltaTime);
						
						if (currentAnimation != currentAction.animationName)
						{
							anim.Play(currentAction.animationName);
							currentAnimation = currentAction.animationName;
						}

	    	            if (myTransform.position == currentAction.targetPosition)
	    	            {
							if (currentAnimation != idleAnimation)
							{
								anim.Play(idleAnimation);
								currentAnimation = idleAnimation;
							}
							currentAction.done = true;

							currentWait = currentAction.wait;
	    	            }
	    	        break;
	    	    }
	    	}
	    	else
	    	{
	    	    currentWait -= Time.deltaTime;
	    	}
		}
	}

	public void SpeakingTo(bool isTrue)
	{
		beingSpokenTo = isTrue;
	}
}
