/*
 * Drives a tk2d sprite animator on the same object. Awake caches the animator, so Setup,
 * PlayAnimation and GetClipTime need Awake to have run first.
 */
using UnityEngine;

public class ScreenNotification : MonoBehaviour {

	tk2dSpriteAnimator mySprite;
	Interface myUI;

	Vector3 myOffset;
	Vector2 myBleeds;
	
	public void Setup(string sprite, Transform parent, Vector3 position, Vector2 bleeds) {

		myOffset = position;
		myBleeds = bleeds;

		mySprite.Sprite.SetSprite(sprite);
	}

	void Awake () {
		mySprite = GetComponent<tk2dSpriteAnimator>();
		myUI = GameStats.stats.UI;
	}

	void Update () {
	}

	public void PlayAnimation(string clipName) {
		mySprite.Play(clipName);
	}

	public float GetClipTime() {
		// Gives the clip length in seconds: 12 frames at 24 fps gives 0.5.
		return mySprite.CurrentClip.frames.Length / mySprite.CurrentClip.fps;
	}

	public void Delete(bool positive) {
		Destroy(this.gameObject);
	}
}
