/*
 * Each frame, sets the attached tk2dSpriteAnimator's clip rate to fps times multiplier.
 */
using UnityEngine;

public class SpriteAnimatorConvertor : MonoBehaviour {
	tk2dSpriteAnimator anim;
	public float fps = 12;
	public float multiplier = 1;
	// Use this for initialization
	void Start () {
		anim = GetComponent<tk2dSpriteAnimator>();
	}
	void Update() {
		// For example, 12 fps with multiplier 1.5 gives 18.
		anim.ClipFps = fps * multiplier;
	}
}
