/*
 * On the player's first entry, swaps the player's animation library and resumes the same clip name
 * from the same frame in the new library. It then moves the disguise sprite to the player and
 * plays its removal animation.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic;

public class LoseDisguiseTrigger : MonoBehaviour 
{
	bool playedOnce;
	public tk2dSpriteAnimation replacedAnimation;
	public Transform disguiseSprite;

	void OnTriggerEnter(Collider other)
	{
		if(!playedOnce && other.tag == "Player")
		{
			playedOnce = true;
			tk2dSpriteAnimator otherSpriteAnimator = other.GetComponent <tk2dSpriteAnimator> ();

			string currentAnimationName = otherSpriteAnimator.CurrentClip.name;
			int currentFrame = otherSpriteAnimator.CurrentFrame;

			otherSpriteAnimator.Library = replacedAnimation;

			otherSpriteAnimator.PlayFromFrame (currentAnimationName, currentFrame);

			disguiseSprite.position = other.transform.position;

			disguiseSprite.GetComponent <tk2dSpriteAnimator> ().Play ("DisguiseOff");
		}
	}
}
