/*
 * Raises a door and sends the player to another level. In Awake the door starts lowered at y
 * -4.875 with its collider off when a saved solve flag or the plate check holds, or when a level
 * is complete but its gem is not yet collected. While the player stands in the trigger and may
 * interact, an interact press asks the LoadNewLevel component to set up the exit, and the button
 * prompt follows the door in UI space. UnlockDoor raises the door along a curve with a looping
 * rumble. The player's CanInteractChange event shows or hides the prompt.
 */
using UnityEngine;
using System.Collections;

public class MuralRoomDoor : MonoBehaviour {

	LoadNewLevel loadNewLevel;

    bool inTrigger;
    tk2dSpriteAnimator button;
    Transform buttonTrans;
	tk2dSprite sprite;

	Transform myTransform;

	bool canPlayerInteract = true;

	public AnimationCurve verticalPosition;

	void Awake ()
	{
		myTransform = transform;

		// Both branches leave the door sunk with no collider, so the player cannot use it until
		// UnlockDoor runs and turns the collider back on.
		if (GameStats.stats.save.CheckSolve("MuralPlateEntry") || MuralRoomManager.LastPlate())
		{
			collider.enabled = false;
			myTransform.position = new Vector3(-8f, -4.875f, 0f);
		}
        else if (GameStats.stats.save.CheckLevelState("Gen4Core1") == GameStats.Levels.levelState.completed && !GameStats.stats.save.CheckSolve("Gen4Core2GemCollected"))
        {
            collider.enabled = false;
            myTransform.position = new Vector3(-8f, -4.875f, 0f);
        }
	}

	void Start ()
	{
		// Needs a child named Button that holds a tk2dSpriteAnimator; the trigger and Update code
		// use both without null checks.
		buttonTrans = myTransform.Find("Button");
		button = buttonTrans.GetComponentInChildren<tk2dSpriteAnimator>();

		GameObject.FindWithTag("Player").GetComponent<PlayerController>().CanInteractChange += InteractChange;

		loadNewLevel = GetComponent<LoadNewLevel>();
	}
	
	void Update ()
	{
        if (inTrigger && !GameStats.stats.Paused)
        {
			if (canPlayerInteract)
			{
				if (GameInputManager.InteractInput)
				{
					loadNewLevel.SetUpLevelExit();
				}

				buttonTrans.position = GameStats.stats.UI.WorldToUICameraLocal(myTransform, new Vector2(0f, 0.5f), Vector3.up * 2f)[0];
			}
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            inTrigger = true;

            button.Sprite.color = Color.white;

            buttonTrans.position = GameStats.stats.UI.WorldToUICameraLocal(myTransform, new Vector2(0f, 0.5f), Vector3.up * 2f)[0];

            button.Play(GameInputManager.GetButtonName("Interact", true, false));
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            inTrigger = false;

            button.Sprite.color = Color.clear;
            button.Stop();
        }
    }

	public void UnlockDoor()
	{
		StartCoroutine(DoorAppear2());
	}

	IEnumerator DoorAppear()
	{
		float alpha = 0f;

		while(alpha < 1f)
		{
			alpha += Time.deltaTime;

			sprite.color = new Color(1f,1f,1f, alpha);
			yield return 0;
		}

		collider.enabled = true;
	}

	IEnumerator DoorAppear2()
	{
		int loopingIndex = LevelAudioManager.PlayLoop("Temple Rumble");
		float t = 0f;	

		while(t < 1f)
		{
			// Dividing by 2 makes the rise take two seconds. The curve maps t from 0 to 1 onto a
			// blend of y from -4.875 to 3.5.
			t += Time.deltaTime/2f;

			myTransform.localPosition = new Vector3(-8f, Mathf.Lerp(-4.875f, 3.5f, verticalPosition.Evaluate(t)), 0f);
			yield return 0;
		}

		LevelAudioManager.Delete(loopingIndex);
		LevelAudioManager.Play("Pillar Stomp");

		collider.enabled = true;
	}

	void InteractChange(bool canInteract)
	{
		canPlayerInteract = canInteract;

		if (inTrigger)
		{
			button.Sprite.color = canInteract ? Color.white : Color.clear;
		}
	}
}
