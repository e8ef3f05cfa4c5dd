/*
 * Runs one mushroom of the whack-a-mushroom minigame as a timed state machine that cycles through
 * ducked, popping and popped. Duck waits a random 3 to 10 seconds, and Pop then plays a one-second
 * pop animation. In the popped state the interact prompt shows until either the player presses
 * interact, which reports 10 points to the manager, or the pop time runs out. The mushroom starts
 * NotActive and does nothing until something calls Duck.
 */
using UnityEngine;

public class WhackAMushroom : MonoBehaviour {
	
	private int id = -1;
	private WhackAMushroomManager manager;
	
	private float minDuckTime = 3.0f;
	private float maxDuckTime = 10.0f;
	private float minPopTime = 3.0f;
	private float maxPopTime = 6.0f;
	
	public enum MushroomStates {
		NotActive,
		Ducked,
		Popped,
		Popping,
		Exploding
	}
	private MushroomStates state;
	
	private float duckedTimer;
	private float poppedTimer;
	private float poppingTimer;
	
	private SmoothMoves.BoneAnimation anim;
	private int mushroomType;
	
	public tk2dSpriteAnimator button;
	
	public void SetManager(WhackAMushroomManager _manager, int _id) {
		manager = _manager;
		id = _id;
	}
	
	void Start() {
		anim = GetComponentInChildren<SmoothMoves.BoneAnimation>();
		button = transform.FindChild("Button").GetComponent<tk2dSpriteAnimator>();
		button.Play(GameInputManager.GetButtonName("Interact", true));
		button.renderer.enabled = false;
		ChangeMushroomType();
		PlayAnim("Idle");
	}
	
	private void PlayAnim(string clip) {
		// A clip name joins the prefix, the clip and the random type; for example, Pop with type 2
		// gives MushkidPop2.
		anim.Play("Mushkid" + clip + mushroomType);
	}
	
	void Update() {
		switch(state) {
		case MushroomStates.NotActive:
			break;
		case MushroomStates.Ducked:
			duckedTimer -= Time.deltaTime;
			
			if(duckedTimer <= 0) {
				Pop();
			}
			
			break;
		case MushroomStates.Popped:
			
			// Keeps the prompt placed in UI space above the mushroom on every frame while it is
			// popped.
			button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector2(0, 0.5f), new Vector3[] { Vector3.up * 2 })[0];
			if(GameInputManager.InteractInput) {
				manager.MushroomGotWhacked(10);
				Duck();
			}
			
			poppedTimer -= Time.deltaTime;
			if(poppedTimer <= 0) {
				Duck();
			}
			
			break;
		case MushroomStates.Popping:
			poppingTimer -= Time.deltaTime;
			if(poppingTimer <= 0)
			{
				state = MushroomStates.Popped;
				Popped();
			}
			break;
		case MushroomStates.Exploding:
			break;
		}
	}
	
	public void Duck() {
		Duck(Random.Range(minDuckTime, maxDuckTime));
	}
	
	public void Duck(float duckedTime) {
		if(state == MushroomStates.Ducked) {
			// mushroom is already ducked
			return;
		}
		poppedTimer = 0;
		button.renderer.enabled = false;
		duckedTimer = duckedTime;
		state = MushroomStates.Ducked;
		PlayAnim("Duck");
		ChangeMushroomType();
	}
	
	private void ChangeMushroomType() {
		// The integer Random.Range excludes its max, so the type is 1, 2 or 3.
		mushroomType = Random.Range(1,4);
	}
	
	public void Pop() {
		Pop(Random.Range(minPopTime, maxPopTime));
	}
	
	public void Pop(float poppedTime) {
		duckedTimer = 0;
		poppingTimer = 1f;
		// poppedTimer only counts down in the Popped state, so the popped window is poppedTime
		// plus one second, 4 to 7 seconds for the default range.
		poppedTimer = poppedTime + 1f;
		state = MushroomStates.Popping;
		PlayAnim("Pop");
	}
	
	private void Popped() {
		state = MushroomStates.Popped;
		button.renderer.enabled = true;
		PlayAnim("Idle");
	}
}
