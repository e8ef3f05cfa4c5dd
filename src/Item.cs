/*
 * Runs a collectible pickup in the world: the item bobs in place, shows an interact prompt while
 * the player stands in its trigger, and on PickUp saves itself as picked up and plays a staged
 * reveal. Start loads the saved state, the quest titles and the display name, and removes items
 * that are no longer available. PickUp starts the object's cinematic and the ItemMove coroutine.
 * ItemMove fades in a focus overlay, shows the item with particles, hands it to the player's
 * inventory, posts item and quest notifications, updates the map, and finally raises
 * FinishedPickUp so the cinematic can continue.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Item control script
/// </summary>

[System.Serializable]
public class Item : MonoBehaviour {
	
	/// <summary>
	/// Raised near the end of ItemMove, after the inventory, notifications and map are updated; the
	/// cinematic on this object is expected to wait for it, and an error is logged when nothing is
	/// subscribed.
	/// </summary>
	public System.Action FinishedPickUp;
	
	#region Private Variables
	
	// References
	private tk2dSpriteAnimator button;
	private tk2dSprite mySprite;
	private tk2dSprite focusFadeSprite;

	private PlayerMechanics player;
	private Transform buttonTrans;
	private Transform itemSpriteTrans;
	
	private string level;
	private string saveName;
	private string displayName;
	private string startQuestTitle;
	private string completeQuestTitle;
	private bool startQuestMain;
	private bool completeQuestMain;
	
	private int spriteID;

	// Triggers
	private bool inTrigger = false;
	/// <summary>
	/// When true, Start keeps the object even if the save no longer marks it Available.
	/// </summary>
	public bool dontSave = false;
	
	// States
	private ItemState myState;
	/// <summary>
	/// Mirrors the PlayerController CanInteractChange event; Update hides the prompt while it is
	/// false.
	/// </summary>
	private bool canPlayerInteract = true;
	
	#endregion

	#region Public Editor Variables
	
	// Details
	public GameObject pickupParticle;

	public bool noBob;
	
	// Quest settings
	public string[] startQuests;
	public string[] completeQuests;
	
	#endregion

	#region Constructors

	public Item (string newItemName, ItemState newState)
	{
		myState = newState;
		saveName = newItemName;
	}

	#endregion

	#region Properties
	
	public string SaveName
	{
		get { return saveName; }
		set { saveName = value; }
	}
	
	public string Level
	{
		get { return level; }
	}
	
	public int SpriteID
	{
		get { return spriteID; }
	}
	
	public bool InTrigger
	{
		get { return inTrigger; }
	}
	
	public ItemState MyState
	{
		get { return myState; }
	}

	#endregion

	#region MonoBehavior Functions

	private void Awake()
	{
		GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
		
		player = GameObject.FindWithTag("Player").GetComponent<PlayerMechanics>();
		player.GetComponent<PlayerController>().CanInteractChange += InteractChange;
	}
		
	// Use this for initialization
	private void Start()
	{
		// The save key is the object name, replacing any value set earlier through the constructor
		// or SaveName.
		saveName = name;
		level = Application.loadedLevelName;
		
		myState = GameStats.stats.save.CheckItem(saveName);
		
		GameObject mapObj = GameObject.FindGameObjectWithTag("MapManager");

		if (mapObj)
		{
			MapManager mapStat = mapObj.GetComponent<MapManager>();
			
			mapStat.GetItemDisplayName(saveName, out displayName);
			
			// Only the first quest of each array is prefixed and looked up; a quest id is prefixed
			// with the level name unless it starts with Gen, so quest Bridge in level Forest
			// becomes Forest_Bridge.
			if(startQuests.Length > 0)
			{
				if(!startQuests[0].StartsWith("Gen"))
				{
					startQuests[0] = Application.loadedLevelName + "_" + startQuests[0];
				}
				
				mapStat.GetQuestTitleAndMain(startQuests[0], out startQuestTitle, out startQuestMain);
			}
			
			if(completeQuests.Length > 0)
			{
				if(!completeQuests[0].StartsWith("Gen"))
				{
					completeQuests[0] = Application.loadedLevelName + "_" + completeQuests[0];
				}
				
				mapStat.GetQuestTitleAndMain(completeQuests[0], out completeQuestTitle, out completeQuestMain);
			}
		}
		
		// Destroy takes effect at the end of the frame, so the lookups below still run.
		if(myState != ItemState.Available && ! dontSave) 
		{
			Destroy(gameObject);
		}
		
		buttonTrans = transform.FindChild("Button");
		if (buttonTrans)
		{
			button = buttonTrans.GetComponent<tk2dSpriteAnimator>();
		}
		
		itemSpriteTrans = transform.FindChild("ItemSprite");
		if(itemSpriteTrans)
		{
			mySprite = itemSpriteTrans.GetComponent<tk2dSprite>();
			spriteID = mySprite.spriteId;
		}
		else
		{
			Debug.LogError("Lamplight Error: New item system requires childed sprite named ItemSprite for the item's sprite", gameObject);
		}
		
		CinematicManager cine = GetComponent<CinematicManager>();
		if(cine && cine.destroyOnCompletion)
		{
			Debug.LogError("Lamplight Error: Items should no longer destroy on complete, to allow for the first item banner tutorial", gameObject);
		}
		
		Transform focusFadeTrans = transform.FindChild("FocusFade");
		if(focusFadeTrans)
		{
			focusFadeSprite = focusFadeTrans.GetComponent<tk2dSprite>();
		}
		else
		{
			Debug.LogError("Lamplight Error: New item system requires childed sprite named FocusFade for the fade visual", gameObject);
		}
			
		// Sets the prompt animation for the current input device once the button has been found.
		DisplayedInputChanged();
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (inTrigger && button)
		{
			if(canPlayerInteract)
			{
				button.renderer.enabled = true;
				// The prompt follows the item in UI-camera space, offset three units above it.
				buttonTrans.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector2(0f, 0.5f), new Vector3[] {Vector3.up * 3f})[0];
			}
			else
			{
				button.renderer.enabled = false;
			}
		}
		
		if (! Pause.gamePaused && itemSpriteTrans && !noBob)
		{
			// Sin mapped to 0..1 and scaled by 0.5 moves the sprite between 0 and 0.5 units high,
			// one cycle about every 6.28 seconds.
			itemSpriteTrans.localPosition = new Vector3(0f,0.5f * (Mathf.Sin(Time.time) * 0.5f + 0.5f),0.2f);
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// Only available items claim the player's current-item slot, so picked-up items ignore the
		// trigger.
		if (other.tag == "Player" && myState == ItemState.Available)
		{
			player.CurrentItem = this;
			inTrigger = true;
			
			if (button)
			{
				button.renderer.enabled = true;
			}
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player" && myState == ItemState.Available)
		{
			ExitedTrigger();
		}
	}
	
	#endregion

	#region Public Functions

	public void PickUp()
	{
		GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
		
		LevelAudioManager.Play("Item Pickup");
		
		// The pickup is saved before the reveal plays, so leaving the level mid-animation still
		// counts it.
		myState = ItemState.PickedUp;
		GameStats.stats.save.SetItem(saveName, ItemState.PickedUp);
		
		// With the collider off and the state no longer Available, the trigger callbacks stop
		// affecting this item.
		collider.enabled = false;
		inTrigger = false;
		
		if(button)
		{
			button.renderer.enabled = false;
		}
		mySprite.renderer.enabled = false;
		
		CinematicManager cine = GetComponent<CinematicManager>();
		
		if(cine)
		{
			cine.StartCinematic();
		}
		else
		{
			Debug.LogWarning("No Cinematic Manager Attached");
		}
		
		StartCoroutine(ItemMove(playerObj));
	}
	
	#endregion

	#region Private Coroutines
	
	private IEnumerator ItemMove(GameObject player)
	{		
		// The item jumps above the player and slightly toward the camera for the reveal.
		transform.position = player.transform.position + new Vector3(0f, 2.5f, -1f);
		
		float alpha = 0f;
		focusFadeSprite.renderer.enabled = true;
		
		while(alpha < 1f)
		{
			// Alpha rises by 4 per second, so the fade takes about a quarter second and may end a
			// little above 1.
			alpha += Time.deltaTime * 4f;
			focusFadeSprite.color = new Color(1f,1f,1f,alpha);
			yield return false;
		}
		
		LevelAudioManager.Play("Victorious Pickup");
		
		yield return new WaitForSeconds(1f);
		
		mySprite.renderer.enabled = true;
		mySprite.transform.position = transform.position + new Vector3(0f, 1.5f, 0f);
		
		if (pickupParticle && itemSpriteTrans)
		{
			GameObject tempParticle = Instantiate(pickupParticle, Vector3.zero, Quaternion.identity) as GameObject;
			Transform partTrans = tempParticle.transform;
			partTrans.parent = itemSpriteTrans;
			// The particle sits at the top edge of the sprite's untrimmed bounds and is removed
			// after 3.5 seconds.
			partTrans.localPosition = new Vector3(0f, mySprite.GetUntrimmedBounds().extents.y, 0.3f);
			
			Destroy(tempParticle, 3.5f);
		}
		
		yield return new WaitForSeconds(1.85f);
		
		PlayerInventory inv = player.GetComponent<PlayerInventory>();
		string notificationName = saveName;
		// The inventory may replace the name shown in the notification through the ref argument.
		inv.PickupItem(this, ref notificationName);
		
		UINotificationManager.NewNotification(UINotificationManager.NotificationType.Item, displayName, notificationName);
		
		if(startQuests.Length > 0) 
		{
			if(startQuestMain)
			{
				// Only a main start quest becomes the current primary quest; completing a quest
				// leaves it unchanged.
				GameStats.stats.save.currentPrimaryQuest = startQuests[0];
			}
			
			UINotificationManager.NewNotification(startQuestMain ? 
                                                    UINotificationManager.NotificationType.PrimaryQuest :
                                                    UINotificationManager.NotificationType.Quest,
                                                    startQuestTitle, startQuests[0]);
		}
		
		if(completeQuests.Length > 0) 
		{
			UINotificationManager.NewNotification(completeQuestMain ? UINotificationManager.NotificationType.PrimaryQuestComplete : 
				UINotificationManager.NotificationType.QuestComplete, 
				completeQuestTitle, completeQuests[0]);
		}
		
		GameObject mapObj = GameObject.FindGameObjectWithTag("MapManager");
		
		if(mapObj)
		{
			MapManager mapStat = mapObj.GetComponent<MapManager>();
			
			mapStat.NewItem(name);
			
			if(startQuests.Length > 0) 
			{
				mapStat.SetNotificationsIcons(startQuests, true);
			}
			
			if(completeQuests.Length > 0) 
			{
				mapStat.SetNotificationsIcons(completeQuests, false);
			}
		}
		else
		{
			Debug.LogWarning("Lamplight Warning: No Map Manager Found");
		}
		
		if(FinishedPickUp != null)
		{
			FinishedPickUp();
		}
		else
		{
			Debug.LogError("Lamplight Error: This item's cinematic manager is meant to have a wait for pickup command");
		}
		
		collider.enabled = false;
		itemSpriteTrans.gameObject.SetActive(false);
		
		if(button)
		{
			button.renderer.enabled = false;
		}
		
		// Fades out from whatever alpha the fade-in reached, at the same rate.
		while(alpha > 0f)
		{
			alpha -= Time.deltaTime * 4f;
			focusFadeSprite.color = new Color(1f,1f,1f,alpha);
			yield return false;
		}
		
		focusFadeSprite.renderer.enabled = false;
	}
	
	#endregion
	
	#region Private Functions
	
	private void DisplayedInputChanged()
	{
		if (button)
		{		
			// Plays the animation whose name GameInputManager gives for the Interact button on the
			// current device.
			button.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", true));
		}
	}
	
	private void OnDestroy()
	{
		GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
	}
	
	private void InteractChange(bool canInteract)
	{
		canPlayerInteract = canInteract;
	}
	
	#endregion

	#region External Functions
	
	public void ExitedTrigger()
	{
		// Only clears the slot if this item still holds it, so leaving one item does not drop
		// another item the player has since entered.
		if(player.CurrentItem == this)
		{
			player.CurrentItem = null;
		}
		
		inTrigger = false;

		if (button)
		{
			button.renderer.enabled = false;
		}
	}
	
	#endregion
	
	#region Enumerators
	
	/// <summary>
	/// Start destroys any item whose saved state is not Available unless dontSave is set.
	/// </summary>
	public enum ItemState
	{
		Available,
		PickedUp,
		Used
	}
	
	#endregion
}
