/*
 * Runs a lane-based dance minigame: in the trigger, Interact fades to a dance camera and starts
 * it. While active, Update spawns one lane button a second and sends presses to each lane's
 * current button. Buttons report back through ButtonReadyToPress, ButtonReachedEnd and
 * ButtonSelfDestroyed to claim and free lane slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BustAMove : MonoBehaviour 
{		
	public bool bustingAMove;
	public GameObject buttonPrefab;
	private bool inTrigger = false;
	private bool canPlayerInteract = true;
	private float timer;
	
	public tk2dSpriteAnimator dancingDex;
	/// <summary>
	/// At most one pressable button per lane; null means the lane is free.
	/// </summary>
	private BustAMoveButton lane1Button;
	private BustAMoveButton lane2Button;
	private BustAMoveButton lane3Button;
	private BustAMoveButton lane4Button;
	private List<BustAMoveButton> buttons = new List<BustAMoveButton>();
	
	private GameObject uiElements;
	private tk2dSprite lane1LeftSlot;
	private tk2dSprite lane2LeftSlot;
	private tk2dSprite lane3LeftSlot;
	private tk2dSprite lane4LeftSlot;
	
	private Camera danceCam;
	private Camera mainCam;
	private PlayerController playerController;
	private Transform playerTransform;
	private tk2dSpriteAnimator button;
	
	private void Start()
	{
		mainCam = Camera.main;
		danceCam = GetComponentInChildren<Camera>();
		
		uiElements = transform.FindChild("UI Elements").gameObject;
		lane1LeftSlot = uiElements.transform.FindChild("Lane 1 Left Slot").GetComponent<tk2dSprite>();
		lane2LeftSlot = uiElements.transform.FindChild("Lane 2 Left Slot").GetComponent<tk2dSprite>();
		lane3LeftSlot = uiElements.transform.FindChild("Lane 3 Left Slot").GetComponent<tk2dSprite>();
		lane4LeftSlot = uiElements.transform.FindChild("Lane 4 Left Slot").GetComponent<tk2dSprite>();
		
		playerTransform = GameObject.FindWithTag("Player").transform;
		playerController = playerTransform.GetComponent<PlayerController>();
		playerController.CanInteractChange += InteractChange;
		button = transform.FindChild("Button").GetComponent<tk2dSpriteAnimator>();
		button.renderer.enabled = false;
		button.transform.localPosition = Vector3.up * 2;
		button.Play(GameInputManager.GetButtonName("Interact", true));
		GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
		DisplayedInputChanged();
	}
	
	private void Update()
	{
		if(GameStats.stats.Paused) {
			return;
		}
		
		if (inTrigger && canPlayerInteract && !bustingAMove) 
		{
			button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector2(0, 0.5f), Vector3.up * 2)[0];
			if (GameInputManager.InteractInput) 
			{
				StartCoroutine(StartBustAMove());
			}
		}
		if (!bustingAMove) {
			return;
		}
		
		// The meaning of each lane's input depends on control method: on a pad, lanes 1 to 4 use
		// Jump, Cancel, Interact and Cache; otherwise they use Cancel, Cache, Interact and Record.
		// Lane 3 answers Interact in both cases.
		bool _padControl = GameInputManager.displayedControlMethod == GameInputManager.ControlMethods.XboxPad;
		
		string busted = string.Empty;
		// Each lane is checked on its own, so presses in several lanes in one frame reach each of
		// their buttons.
		if (lane1Button) 
		{
			if (_padControl && GameInputManager.JumpInput) {
				busted = lane1Button.ButtonBusted();
			} else if (!_padControl && GameInputManager.CancelInput) {
				busted = lane1Button.ButtonBusted();
			}
		}
		if (lane2Button) 
		{
			if (_padControl && GameInputManager.CancelInput) {
				busted = lane2Button.ButtonBusted();
			} else if (!_padControl && GameInputManager.CacheInput) {
				busted = lane2Button.ButtonBusted();
			}
		}
		if (lane3Button) 
		{
			if (_padControl && GameInputManager.InteractInput) {
				busted = lane3Button.ButtonBusted();
			} else if (GameInputManager.InteractInput) {
				busted = lane3Button.ButtonBusted();
			}
		}
		if (lane4Button) 
		{
			if (_padControl && GameInputManager.CacheInput) {
				busted = lane4Button.ButtonBusted();
			} else if (!_padControl && GameInputManager.RecordInput) {
				busted = lane4Button.ButtonBusted();
			}
		}
			
		
		
		// First spawn comes on the first active frame, as timer starts at 0; then one per second.
		timer -= Time.deltaTime;
		if (timer <= 0) 
		{
			SpawnButton();
			timer = 1;
		}
	}
	
	private void PlayDexAnim(string newDanceAnim) 
	{
		dancingDex.Play(newDanceAnim);
	}
	
	void SpawnButton()
	{
		GameObject pBItem = (GameObject)Instantiate(buttonPrefab, Vector3.zero, Quaternion.identity);
		BustAMoveButton _bamButton = pBItem.GetComponent<BustAMoveButton>();
		
		// The int overload excludes 5, giving lanes 1 to 4.
		int lane = Random.Range(1, 5);
		tk2dSpriteAnimator item = _bamButton.GetComponent<tk2dSpriteAnimator>();
		// The new button starts fully transparent.
		item.GetComponent<tk2dSprite>().color = Color.clear;
		
		// Lane 1's slot is the fallback, shared with the default case.
		Transform slotParent = lane1LeftSlot.transform;

		switch (lane)
		{
		case 1:
		default:
			item.Play(GameInputManager.GetButtonName("BustAMove1", true));
			break;
		case 2:
			item.Play(GameInputManager.GetButtonName("BustAMove2", true));
			slotParent = lane2LeftSlot.transform;
			break;
		case 3:
			item.Play(GameInputManager.GetButtonName("BustAMove3", true));
			slotParent = lane3LeftSlot.transform;
			break;
		case 4:
			item.Play(GameInputManager.GetButtonName("BustAMove4", true));
			slotParent = lane4LeftSlot.transform;
			break;
		}
		
		_bamButton.Init(this, lane, 3, playerTransform, slotParent);
		
		buttons.Add(_bamButton);
	}
	
	/// <summary>
	/// Gives the lane to the button only if the lane is free; returns false if it is held or the
	/// lane is outside 1 to 4.
	/// </summary>
	public bool ButtonReadyToPress(int lane, BustAMoveButton button)
	{
		Debug.Log("ButtonReadyToPress  |  Lane: " + lane);
		switch (lane)
		{
		case 1:
			if (!lane1Button) {
				lane1Button = button;
				return true;
			}
			break;
		case 2:
			if (!lane2Button) {
				lane2Button = button;
				return true;
			}
			break;
		case 3:
			if (!lane3Button) {
				lane3Button = button;
				return true;
			}
			break;
		case 4:
			if (!lane4Button) {
				lane4Button = button;
				return true;
			}
			break;
		}
		
		return false;
	}
	
	/// <summary>
	/// Frees the lane so the next button to arrive can claim it.
	/// </summary>
	public void ButtonReachedEnd(int lane)
	{
		switch (lane)
		{
		case 1:
			lane1Button = null;
			break;
		case 2:
			lane2Button = null;
			break;
		case 3:
			lane3Button = null;
			break;
		case 4:
			lane4Button = null;
			break;
		}
	}
	
	/// <summary>
	/// Frees the lane just as ButtonReachedEnd does.
	/// </summary>
	public void ButtonSelfDestroyed(int lane)
	{
		switch (lane)
		{
		case 1:
			lane1Button = null;
			break;
		case 2:
			lane2Button = null;
			break;
		case 3:
			lane3Button = null;
			break;
		case 4:
			lane4Button = null;
			break;
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player") 
		{
			inTrigger = true;
			button.renderer.enabled = true;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player") 
		{
			inTrigger = false;
			button.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Locks the player and switches cameras one second into the fade, while the screen is covered.
	/// bustingAMove is set last, so spawning and input handling start only after the scene is
	/// ready.
	/// </summary>
	private IEnumerator StartBustAMove()
	{
		playerController.PlayerLocked = true;
		playerController.ChangeAnimation("idle");
		
		FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOutIn, 2);
		
		yield return new WaitForSeconds(1.0f);

		mainCam.enabled = false;
		danceCam.enabled = true;
		
		uiElements.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector3(0, 6, 0))[0];
		
		PlayDexAnim("disco1");
		
		bustingAMove = true;
	}
	
	private void InteractChange(bool canInteract)
	{
		canPlayerInteract = canInteract;
		if (inTrigger) 
		{
			button.renderer.enabled = canInteract ? true : false;
		}
	}
	
	private void DisplayedInputChanged() 
	{
		button.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", true));
	}
}
