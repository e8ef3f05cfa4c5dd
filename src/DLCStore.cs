/*
 * Runs a hub terminal that opens a 2D store screen when a player stands in its trigger while the
 * hub is on Gen4 and presses interact. Start reads the save to decide whether the unlock popup
 * shows, gathers the sprites and text meshes under the store camera at zero alpha, and binds each
 * StoreItem to its Icon, Tick, Lock and Select children by internalTag. Update runs the screen
 * transition first, taking no input until it ends, then handles opening, closing, unlocking,
 * toggling the selected item and left/right movement. Opening goes OpeningOutlines,
 * FadingObjectsIn, None; closing goes FadingObjectsOut, ClosingOutlines, None, then disables the
 * camera.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class DLCStore : MonoBehaviour 
{
	/// <summary>
	/// Outline frames under "Static Outline Sprites", scaled together by changingScreenOutlineLerp
	/// from 0 to 1 on open and back to 0 on close.
	/// </summary>
	private tk2dSlicedSprite[]	changingOutlineSprites		= new tk2dSlicedSprite[0];
	
	/// <summary>
	/// Sprites faded during transitions: the children and grandchildren of "Static Objects", plus
	/// the four sprites of each store item added in Start.
	/// </summary>
	private List<tk2dSprite>	changingScreenSprites		= new List<tk2dSprite>();
	private List<tk2dTextMesh>	changingScreenTKTextMeshes	= new List<tk2dTextMesh>();
	/// <summary>
	/// None means idle; any other value makes Update call only ChangingScreen and return.
	/// </summary>
	private ChangingScreenStates changingScreenState		= ChangingScreenStates.None;
	/// <summary>
	/// Shared 0 to 1 scale for every outline sprite; each frame moves it by deltaTime * 5 and
	/// clamps it.
	/// </summary>
	private float				changingScreenOutlineLerp;
	
	public HubGenerationSelect	level;	
	public tk2dSprite 			yButton, 
								dupeButton;
				
	public tk2dCamera 			storeCamera;
		
	/// <summary>
	/// Set and cleared by the trigger callbacks when an object tagged Player enters or leaves.
	/// </summary>
	private bool 				playerIn;	
	
	public Renderer 			popupOutline,
								popupText,
								popupText2,
								popupButton,
								fade;	
							
	//New Items
	private float 				lerpInVal;
	
	private tk2dSpriteAnimator	moveButton1,
								moveButton2,
								selectButton,
								cancelButton;
	
	private tk2dTextMesh		itemDescription;
	private tk2dSprite			displayingIcon,
								displayingTick,
								displayingLock;
		
	[System.Serializable]
	public class StoreItem
	{
		public string		internalTag,
							publicDescription;
		/// <summary>
		/// available false shows the lock and blocks toggling; itemEnabled is loaded from the saved
		/// solve named by internalTag.
		/// </summary>
		public bool			available		= true,
							itemEnabled;
		
		public tk2dSprite	icon,
							tick,
							lockIcon,
							select;
	}
	
	public List<StoreItem>	storeItems = new List<StoreItem>();
	
	/// <summary>
	/// Seconds left before left/right input is read again; UpdateDisplayedDetails sets it to 0.2.
	/// </summary>
	public float			inputDelay;
	/// <summary>
	/// Always kept in 0..storeItems.Count-1; left and right wrap around the ends.
	/// </summary>
	public int				currentSelectedItemIndex;
	
	public GameObject		glynFish;
	
	/// <summary>
	/// Mirrors the PlayerController's CanInteractChange event and decides whether the interact
	/// prompt is visible.
	/// </summary>
	private bool		canPlayerInteract = true;
	/// <summary>
	/// Until true, the popup covers the store, Cancel does not close it, and Select only unlocks
	/// it.
	/// </summary>
	private bool		unlockedStore;
	
	private enum			ChangingScreenStates {FadingObjectsOut, ClosingOutlines, OpeningOutlines, FadingObjectsIn, None}
	
	// Use this for initialization
	void Start () 
	{
		unlockedStore = GameStats.stats.save.CheckSolve("UnlockedStore");
		
		// The popup renderers start visible and are hidden only when the store was already
		// unlocked in the save.
		if (unlockedStore)
		{
			popupButton.enabled		= false;
			popupText.enabled		= false;
			popupText2.enabled		= false;
			popupOutline.enabled 	= false;
			fade.enabled			= false;
		}
		else if (GameStats.stats.save.CheckLevelState("Gen4Core1") == GameStats.Levels.levelState.completed)
		{
			UINotificationManager.NewNotification(UINotificationManager.NotificationType.DLCStore,"DLC Store NOW OPEN - Gen 4 Terminal", string.Empty);
		}
	
	    level.gen1Player.GetComponent<PlayerController>().CanInteractChange += InteractChange;		
		
		// Outlines start at zero scale so the first opening grows them from nothing.
		changingOutlineSprites = storeCamera.transform.FindChild("Static Outline Sprites").GetComponentsInChildren<tk2dSlicedSprite>();
		
		for (int i = 0; i < changingOutlineSprites.Length; ++i)
		{
			changingOutlineSprites[i].scale = Vector2.zero;	
		}
		
		List<GameObject> objectsToFade = GetChildrenAndGrandchildrenGameObjects(storeCamera.transform.FindChild("Static Objects"));
		
		foreach (GameObject o in objectsToFade)
		{
			// An object with both components is added only as a sprite, so its text mesh is never
			// faded.
			if (o.GetComponent<tk2dSprite>())
			{
				changingScreenSprites.Add(o.GetComponent<tk2dSprite>());
			}
			else if (o.GetComponent<tk2dTextMesh>())
			{
				changingScreenTKTextMeshes.Add(o.GetComponent<tk2dTextMesh>());
			}
		}
		
		// Everything starts at alpha 0, so the store is invisible until FadingObjectsIn raises the
		// alpha.
		foreach (tk2dSprite s in changingScreenSprites)
		{
			s.color = new Color(1,1,1,0);	
		}
		
		foreach (tk2dTextMesh t in changingScreenTKTextMeshes)
		{
			t.color = new Color(1,1,1,0);	
		}
		
		Transform	optionParentTransform = storeCamera.transform.FindChild("Static Objects/Options");
		
		// Each item's children are found by internalTag; a missing child makes FindChild return
		// null and the GetComponent call throw.
		for(int i = 0; i < storeItems.Count; ++i)
		{
			storeItems[i].icon = optionParentTransform.FindChild(storeItems[i].internalTag).GetComponent<tk2dSprite>();
			changingScreenSprites.Add(storeItems[i].icon);
			
			storeItems[i].tick = optionParentTransform.FindChild(storeItems[i].internalTag + "/Tick").GetComponent<tk2dSprite>();
			changingScreenSprites.Add(storeItems[i].tick);
			
			// Tick visibility and itemEnabled are both set from the saved solve flag named by the
			// item's internalTag.
			storeItems[i].tick.renderer.enabled = storeItems[i].itemEnabled = GameStats.stats.save.CheckSolve(storeItems[i].internalTag);
			
			storeItems[i].lockIcon = optionParentTransform.FindChild(storeItems[i].internalTag + "/Lock").GetComponent<tk2dSprite>();
			changingScreenSprites.Add(storeItems[i].lockIcon);
			
			storeItems[i].lockIcon.renderer.enabled = !storeItems[i].available;
			
			storeItems[i].select = optionParentTransform.FindChild(storeItems[i].internalTag + "/Select").GetComponent<tk2dSprite>();
			changingScreenSprites.Add(storeItems[i].select);
		}
		
		itemDescription		= storeCamera.transform.FindChild("Static Objects/Key/Item Description").GetComponent<tk2dTextMesh>();
		displayingIcon		= storeCamera.transform.FindChild("Static Objects/Key/Displaying Icon").GetComponent<tk2dSprite>();
		displayingTick		= storeCamera.transform.FindChild("Static Objects/Key/TickIcon").GetComponent<tk2dSprite>();
		displayingLock		= storeCamera.transform.FindChild("Static Objects/Key/LockIcon").GetComponent<tk2dSprite>();
		
		moveButton1			= storeCamera.transform.FindChild("Static Objects/Controls/Arrow Button 1").GetComponent<tk2dSpriteAnimator>();
		moveButton2			= storeCamera.transform.FindChild("Static Objects/Controls/Arrow Button 2").GetComponent<tk2dSpriteAnimator>();
		selectButton		= storeCamera.transform.FindChild("Static Objects/Controls/Select Button").GetComponent<tk2dSpriteAnimator>();
		cancelButton		= storeCamera.transform.FindChild("Static Objects/Controls/Cancel Button").GetComponent<tk2dSpriteAnimator>();
		
		// The fish is shown at load only if Store_Fish is saved as solved; toggling the item later
		// changes it live.
		if (GameStats.stats.save.CheckSolve("Store_Fish"))
		{
			glynFish.SetActive(true);
		}
		
		GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
		// Called once by hand so the button prompts match the current input display before any
		// change event arrives.
		DisplayedInputChanged();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(GameStats.stats.Paused)
		{
			return;	
		}
		
		// While a transition runs, no input is read, so the player cannot reopen or toggle
		// mid-fade.
		if (changingScreenState != ChangingScreenStates.None)
		{
			ChangingScreen();
			return;
		}
		
		if (playerIn && level.currentGen == HubGenerationSelect.Generation.Gen4)
		{
			// The prompt is shown or hidden each frame to follow canPlayerInteract while the
			// player stays in the trigger.
			if (!yButton.renderer.enabled && canPlayerInteract)
			{
				yButton.renderer.enabled = true;
				yButton.transform.position = GameStats.stats.UI.WorldToUICameraLocal(this.transform.parent, new Vector3(-0.75f,2.5f,0))[0];
			}
			else if (yButton.renderer.enabled && !canPlayerInteract)
			{
				yButton.renderer.enabled = false;
			}
			
			// A disabled store camera means the screen is closed; ChangeScreen enables it at once
			// and ClosingOutlines disables it last.
			if (!storeCamera.camera.enabled)
			{
				if (GameInputManager.InteractInput)
				{
					level.inLevelSelect = true;
					// Clears the old highlight before resetting to item 0; UpdateDisplayedDetails
					// then highlights item 0 and restarts the input delay.
					storeItems[currentSelectedItemIndex].select.renderer.enabled = false;
					currentSelectedItemIndex = 0;
					
					UpdateDisplayedDetails();
					
					GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
					foreach (GameObject g in players)
	        		{
	            		// Player input is locked with true on open and locked with false on close.
	            		g.GetComponent<PlayerController>().LockInput(0.04f, true);
	        		}
					
					// ChangeScreen enables the camera and starts OpeningOutlines, so from the next
					// frame Update takes the open-store branch.
					ChangeScreen(true);
					lerpInVal = 0;
					
					PlayOpenSound();
				}
			}
			else if (storeCamera.camera.enabled)
			{			
				// Cancel closes only an unlocked store; while locked, Select is the only action
				// that does anything.
				if (GameInputManager.CancelInput && unlockedStore)
				{
					PlayCancelSound();
					
					level.inLevelSelect = false;
					// Only starts the fade out; the camera stays enabled until ClosingOutlines
					// reaches zero.
					ChangeScreen(false);
					
					GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
					foreach (GameObject g in players)
	        		{
	            		g.GetComponent<PlayerController>().LockInput(0.02f, false);
	        		}
					
					PlayCloseSound();
				}
				else if (GameInputManager.SelectInput)
				{
					// The first Select on a locked store hides the popup, saves UnlockedStore and
					// triggers the achievement if the achievement object exists.
					if(!unlockedStore)
					{
						popupOutline.enabled	= false;
						popupButton.enabled		= false;
						popupText.enabled		= false;
						popupText2.enabled		= false;
						fade.enabled			= false;
						unlockedStore 			= true;
						
						GameStats.stats.save.SetSolve("UnlockedStore", true);
						
						PlaySelectSound();
						
						if(SteamAchievements.steamAchievements) SteamAchievements.steamAchievements.TriggerAchievement(SteamAchievements.Achievements.ACHI_GETDLC);
					}
					else if (storeItems[currentSelectedItemIndex].available)
					{
						// y is the new state after the toggle; it is saved under internalTag and
						// shown on both the item's tick and the detail panel's tick.
						bool y = !storeItems[currentSelectedItemIndex].itemEnabled;
						storeItems[currentSelectedItemIndex].itemEnabled = y;
						storeItems[currentSelectedItemIndex].tick.renderer.enabled = y;
						displayingTick.renderer.enabled = y;
						
						GameStats.stats.save.SetSolve(storeItems[currentSelectedItemIndex].internalTag, y);
						
						//Update player based on new settings
						if (storeItems[currentSelectedItemIndex].internalTag == "Store_Faceplant")
						{
							GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
							foreach (GameObject g in players)
	        				{
	            				g.GetComponent<PlayerController>().SetFaceplantSettings();
	        				}
						}
						else if (storeItems[currentSelectedItemIndex].internalTag == "Store_Fish")
						{
							glynFish.SetActive(y);
						}
					}
				}
				else if (inputDelay <= 0 && unlockedStore)
				{
					if (GameInputManager.RightInput)
					{
						storeItems[currentSelectedItemIndex].select.renderer.enabled = false;
						currentSelectedItemIndex++;
						
						// Wraps forward: with 3 items, Right from index 2 gives 3, which becomes
						// 0.
						if (currentSelectedItemIndex == storeItems.Count)
						{
							currentSelectedItemIndex = 0;	
						}
						
						UpdateDisplayedDetails();
					}
					else if (GameInputManager.LeftInput)
					{
						storeItems[currentSelectedItemIndex].select.renderer.enabled = false;
						currentSelectedItemIndex--;
						
						// Wraps backward: with 3 items, Left from index 0 gives -1, which becomes
						// 2.
						if (currentSelectedItemIndex == -1)
						{
							currentSelectedItemIndex = storeItems.Count - 1;	
						}
						
						UpdateDisplayedDetails();
					}
				}
				else
				{
					inputDelay -= Time.deltaTime;				
				}
				
				if (lerpInVal < 1)
				{
					//Multiplied lerp up the higher the lerp is
				lerpInVal += Time.deltaTime	* 3	* (0.5f + lerpInVal);
					lerpInVal = Mathf.Min(1,lerpInVal);						
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the 0.2 second pause before the next left/right move is read.
	/// </summary>
	private void ResetInputDelay()
	{
		inputDelay = 0.2f;
	}
	
	/// <summary>
	/// Opening first resets every sprite, text mesh and outline to invisible, then enables the
	/// camera. Closing only changes the state, so the fade out starts from the current alphas.
	/// </summary>
	private void ChangeScreen(bool enteringComputer)
	{
		if (enteringComputer)
		{
			for(int i = 0; i < changingOutlineSprites.Length; ++i)
			{
				changingOutlineSprites[i].scale = Vector2.zero;	
			}
			
			foreach (tk2dSprite s in changingScreenSprites)
			{
				s.color = new Color(1,1,1,0);	
			}
			
			foreach (tk2dTextMesh t in changingScreenTKTextMeshes)
			{
				t.color = new Color(1,1,1,0);	
			}
			
			changingScreenOutlineLerp = 0;
			storeCamera.camera.enabled = true;
			changingScreenState = ChangingScreenStates.OpeningOutlines;
		}	
		else
		{
			changingScreenState = ChangingScreenStates.FadingObjectsOut;
		}
	}
	
	/// <summary>
	/// Advances one transition stage per frame at 5 units per second, so a full 0 to 1 stage takes
	/// about 0.2 seconds. At 60 frames per second each step is about 0.083, or about 12 frames.
	/// </summary>
	private void ChangingScreen()
	{
		if (changingScreenState == ChangingScreenStates.FadingObjectsOut)
		{
			// Stays true only if every sprite and text mesh has reached alpha 0. Clamp pins the
			// value to exactly 0, so the exact comparison does succeed.
			bool			sectionOver = true;
			Color			colourLerp = Color.white;
			
			for (int i = 0; i < changingScreenSprites.Count; ++i)
			{
				colourLerp			= changingScreenSprites[i].color;
				colourLerp.a		= Mathf.Clamp(colourLerp.a - (Time.deltaTime * 5), 0, 1);
				changingScreenSprites[i].color = colourLerp;
				
				if (sectionOver)
				{
					if (changingScreenSprites[i].color.a != 0)
					{
						sectionOver	= false;
					}
				}
			}
			
			for (int i = 0; i < changingScreenTKTextMeshes.Count; ++i)
			{
				colourLerp			= changingScreenTKTextMeshes[i].color;
				colourLerp.a		= Mathf.Clamp(colourLerp.a - (Time.deltaTime * 5), 0, 1);
				changingScreenTKTextMeshes[i].color = colourLerp;
				
				if (sectionOver)
				{
					if (changingScreenTKTextMeshes[i].color.a != 0)
					{
						sectionOver	= false;
					}
				}
			}
			
			if (sectionOver)
			{
				changingScreenState = ChangingScreenStates.ClosingOutlines;
			}
		}
		
		else if (changingScreenState == ChangingScreenStates.FadingObjectsIn)
		{
			// Same as the fade out, but the stage ends when every alpha is exactly 1.
			bool			sectionOver = true;
			Color			colourLerp = Color.white;
			
			for (int i = 0; i < changingScreenSprites.Count; ++i)
			{
				colourLerp			= changingScreenSprites[i].color;
				colourLerp.a		= Mathf.Clamp(colourLerp.a + (Time.deltaTime * 5), 0, 1);
				changingScreenSprites[i].color = colourLerp;

				if (sectionOver)
				{
					if (changingScreenSprites[i].color.a != 1)
					{
						sectionOver	= false;
					}
				}
			}
			
			for (int i = 0; i < changingScreenTKTextMeshes.Count; ++i)
			{
				colourLerp			= changingScreenTKTextMeshes[i].color;
				colourLerp.a		= Mathf.Clamp(colourLerp.a + (Time.deltaTime * 5), 0, 1);
				changingScreenTKTextMeshes[i].color = colourLerp;
				
				if (sectionOver)
				{
					if (changingScreenTKTextMeshes[i].color.a != 1)
					{
						sectionOver	= false;
					}
				}
			}
			
			if (sectionOver)
			{
				changingScreenState = ChangingScreenStates.None;
			}
		}
		
		else if (changingScreenState == ChangingScreenStates.ClosingOutlines)
		{
			changingScreenOutlineLerp = Mathf.Clamp(changingScreenOutlineLerp - (Time.deltaTime * 5), 0, 1);
			
			for (int i = 0; i < changingOutlineSprites.Length; i++)
			{
				changingOutlineSprites[i].scale = Vector2.one * changingScreenOutlineLerp;
			}
			
			// Clamp pins the value to exactly 0, so the camera is disabled and the state machine
			// goes idle.
			if (changingScreenOutlineLerp == 0)
			{
				storeCamera.camera.enabled	= false;
				changingScreenState = ChangingScreenStates.None;
			}
		}
		
		else if (changingScreenState == ChangingScreenStates.OpeningOutlines)
		{
			changingScreenOutlineLerp = Mathf.Clamp(changingScreenOutlineLerp + (Time.deltaTime * 5), 0, 1);
			
			for (int i = 0; i < changingOutlineSprites.Length; i++)
			{
				changingOutlineSprites[i].scale = Vector2.one * changingScreenOutlineLerp;
			}
			
			// Outlines reach full scale before the contents fade in.
			if (changingScreenOutlineLerp == 1)
			{
				changingScreenState = ChangingScreenStates.FadingObjectsIn;
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			playerIn = true;
			
			if (level.currentGen == HubGenerationSelect.Generation.Gen4)
			{
				// Shows the prompt at once without checking canPlayerInteract; Update corrects it
				// on the next frame.
				yButton.renderer.enabled = true;
				yButton.transform.position = GameStats.stats.UI.WorldToUICameraLocal(this.transform.parent, new Vector3(-0.75f,2.5f,0))[0];
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			playerIn = false;
			// Hidden on exit for any generation, so the prompt never stays on screen after the
			// player leaves.
			yButton.renderer.enabled = false;
		}
	}
	
	//New Items
	private void UpdateDisplayedDetails()
	{
		itemDescription.text = storeItems[currentSelectedItemIndex].publicDescription;
		displayingIcon.SetSprite(storeItems[currentSelectedItemIndex].icon.spriteId);
		displayingTick.renderer.enabled = storeItems[currentSelectedItemIndex].tick.renderer.enabled;
		displayingLock.renderer.enabled = !storeItems[currentSelectedItemIndex].available;
		
		storeItems[currentSelectedItemIndex].select.renderer.enabled = true;
		
		ResetInputDelay();
	}
	
	/// <summary>
	/// Collects exactly two levels below parent; great-grandchildren such as the Tick, Lock and
	/// Select sprites are not included.
	/// </summary>
	private List<GameObject> GetChildrenAndGrandchildrenGameObjects(Transform parent)
	{
		List<GameObject> result = new List<GameObject>();
		
		foreach (Transform child in parent.transform )
		{
			result.Add(child.gameObject);
			
			foreach(Transform grandchild in child)
			{
				result.Add(grandchild.gameObject);
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Plays on each prompt the animation clip named by GetButtonName for the current input
	/// display. dupeButton is optional and skipped when unset.
	/// </summary>
	private void DisplayedInputChanged()
	{
		yButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", true, false));
		
		if (dupeButton)
		{
			dupeButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", true, false));
		}
		
		moveButton1.Play(GameInputManager.GetButtonName("Left", false, false));
		moveButton2.Play(GameInputManager.GetButtonName("Right", false, false));
		
		selectButton.Play(GameInputManager.GetButtonName("Select", false, false));
		cancelButton.Play(GameInputManager.GetButtonName("Cancel", false, false));
		popupButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Select", false, false));
	}
	
	/// <summary>
	/// Removes the callback so the input manager no longer calls into a destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
	}
	
	private void PlaySelectSound()
	{
		LevelAudioManager.Play("Level_Map Select");
	}
	private void PlayOpenSound()
	{
		LevelAudioManager.Play("Level_Map Open");
	}
	private void PlayCloseSound()
	{
		LevelAudioManager.Play("Level_Map Close");
	}
	private void PlayMoveSound()
	{
		LevelAudioManager.Play("Level_Map Move");
	}
	private void PlayCancelSound()
	{
		LevelAudioManager.Play("Level_Map Cancel");
	}
	
	/// <summary>
	/// Handler for PlayerController.CanInteractChange, subscribed in Start.
	/// </summary>
	private void InteractChange(bool canInteract)
	{
		canPlayerInteract = canInteract;
	}
}
