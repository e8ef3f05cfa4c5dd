/*
 * Controls one mural dispenser that accepts a plate once the player has completed its plate level.
 * Awake picks one of three states from the save: already filled, ready for a plate, or idle. When
 * the dispenser is ready and the player interacts, it saves the fill and chains the slot
 * cinematic, the energy line and the line cinematic. After that last cinematic it reports the
 * deposit to MuralRoomManager.
 */
using UnityEngine;

public class MuralSymbolDispenser : MonoBehaviour
{
	public string plateLevel;
	
	public Vector3 buttonOffset;
	
	private PlayerController player;
	
	private Transform myTransform, button;
	private tk2dSpriteAnimator buttonSprite;
	public tk2dSpriteAnimator gemSprite;
	private CinematicManager slotCinematic, lineCinematic;

	public PixelPathManager energyLine;
	
	private bool hasPlate, readyForPlate, playerIn;
	
	private float cantInteractTime = 0f;

	private Animation animations;
	
	int energyLineLoopIndex;
	
	private void Awake()
	{
		myTransform = transform;
		
		slotCinematic = myTransform.FindChild("CinematicNoPan").GetComponentInChildren<CinematicManager>();
		lineCinematic = myTransform.FindChild("FollowLineCinematic").GetComponentInChildren<CinematicManager>();
		
		animations = transform.FindChild("Animation").animation;
		
		if(GameStats.stats.save.CheckSolve(this.name))
		{
			hasPlate = true;
			
			// A random start time keeps several filled dispensers from hovering in step.
			animations["PlateHover"].time = Random.Range(0f,2f);
			animations.Play("PlateHover");
		}
		else
		{
		
			bool plateFound = false;
			
			for(int i = 0; i < GameStats.stats.save.completedPlateLevels.Count; i++)
			{
				if(GameStats.stats.save.completedPlateLevels[i].stringName == plateLevel)
				{
					plateFound = true;
				}
			}
			
			if(plateFound)
			{
				readyForPlate = true;
				
				GetGemAnim(this.gameObject.name);
				
				button = transform.FindChild("button");
				
				buttonSprite = button.GetComponent<tk2dSpriteAnimator>();
				
				// Blocks the interact input for six seconds after load.
				cantInteractTime = 6f;
			}
		}
	}

	private void Start()
	{
		if(readyForPlate)
		{
			// Start runs after every Awake in the scene, so MuralRoomManager's static instance is
			// set by now.
			MuralRoomManager.SetDepositingPlate(myTransform);
		}
		else if(hasPlate)
		{
			energyLine.AutoComplete();
			// Filled dispensers count toward the totem without animation.
			MuralRoomManager.PlateDepositedStatic(false);
		}
	}
	
	private void Update()
	{
		if(cantInteractTime > 0f)
		{
			cantInteractTime -= Time.deltaTime;
		}
		
		if(!hasPlate && playerIn && !Pause.gamePaused && player && player.CanInteract())
		{
			button.position = GameStats.stats.UI.WorldToUICameraLocal(myTransform, new Vector2(0f, 0.5f), 
			                                                          new Vector3[]{Vector3.up * 2f})[0];
			buttonSprite.Sprite.color = Color.white;
			
			if(GameInputManager.InteractInput && cantInteractTime <= 0f)
			{
				// Clearing readyForPlate makes WaitingForPlate false, which lets MuralDoor enable
				// its collider once no dispenser is waiting.
				readyForPlate = false;
				hasPlate = true;
				GameStats.stats.save.SetSolve(this.name);
				slotCinematic.StartCinematic();
				// The handler is attached after the cinematic starts and removes itself when
				// called, so it runs once.
				slotCinematic.OnCinematicComplete += BeginEnergyLine;
				
				buttonSprite.Sprite.color = Color.clear;
			}
		}
		else if(buttonSprite)
		{
			buttonSprite.Sprite.color = Color.clear;
		}
	}
	
	private void BeginEnergyLine()
	{
	
		energyLineLoopIndex = LevelAudioManager.PlayLoop("Torch Crackle Loop");
		slotCinematic.OnCinematicComplete -= BeginEnergyLine;
		lineCinematic.OnCinematicComplete += LineCinematicCompleted;
		
		lineCinematic.StartCinematic();
		
		// EndAudioLoop, passed here, stops the crackle loop started above.
		energyLine.Begin(EndAudioLoop);
	}
	
	private void EndAudioLoop()
	{
		LevelAudioManager.Delete(energyLineLoopIndex);
	}
	
	private void LineCinematicCompleted()
	{
		MuralRoomManager.PlateDepositedStatic(true);
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// Only a ready dispenser looked up its button in Awake, so this guard also keeps button
		// non-null here.
		if(readyForPlate && !hasPlate && other.tag == "Player")
		{
			player = other.GetComponent<PlayerController>();
			button.position = transform.TransformPoint(buttonOffset);
			buttonSprite.Sprite.color = Color.white;
			buttonSprite.Play(GameInputManager.GetButtonName("Interact", true));
			
			playerIn = true;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if(other.tag == "Player")
		{
			player = null;
			// Idle and filled dispensers never look up the button, so buttonSprite can be null.
			if(buttonSprite)
			{
				buttonSprite.Sprite.color = Color.clear;
				buttonSprite.Stop();
			}
			
			playerIn = false;
		}
	}
	
	public bool WaitingForPlate()
	{
		return readyForPlate;
	}
	
	public void AnimateDispenser()
	{
		animations.Play("WaitingStart");
		animations.PlayQueued("Waiting");
	}
	
	private void GetGemAnim(string name)
	{
		// Each dispenser name picks a gem colour; any other name leaves the gem animation
		// unchanged.
		if(name == "Dispenser1")
		{
			gemSprite.Play("YellowIdle");
		}
		else if(name == "Dispenser2")
		{
			gemSprite.Play("GreenIdle");
		}
		else if(name == "Dispenser3")
		{
			gemSprite.Play("RedIdle");
		}
		else if(name == "Dispenser4")
		{
			gemSprite.Play("BlueIdle");
		}
		else if(name == "Dispenser5")
		{
			gemSprite.Play("OrangeIdle");
		}
		else if(name == "Dispenser6")
		{
			gemSprite.Play("PurpleIdle");
		}
		else if(name == "Dispenser7")
		{
			gemSprite.Play("CyanIdle");
		}
		else if(name == "Dispenser8")
		{
			gemSprite.Play("MagentaIdle");
		}
	}
}
