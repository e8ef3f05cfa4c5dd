/*
 * Coordinates the mural room through a single static instance: dispensers register the one
 * awaiting a plate and report deposited plates, and the totem rises one segment per plate. Awake
 * applies saved progress, placing the player for a plate entry and enabling the celebration after
 * Gen4Core1. Start then sends the gold plate toward the registered dispenser. Animated deposits
 * play a pillar rise and unlock the room door, while the eighth counted plate starts the
 * transition cinematic instead.
 */
using UnityEngine;
using System.Collections;

public class MuralRoomManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake; every static method reads it, so they need this component's Awake to have run.
	/// </summary>
	private static MuralRoomManager manager;
	
	public CinematicManager transitionCinematic, doorAppearCinematic;
	
	public Cam gen1Cam;
	
	public GameObject partyingNPCs, fireworks;
	public SideNarrative bridgeKeeper;
	
	public Transform gen1Player, totem;
	
	private Transform depositingDispenser;
	public GoldPlate goldPlate;
	public tk2dAnimationAdapter hatIcon;
	
	private int depositedPlates;
	/// <summary>
	/// One plate raises the totem by this much, both instantly and in PillarRise.
	/// </summary>
	private float totemSegmentHeight = 2.25f;
	
	private void Awake()
	{
		manager = this;
		
		// Don't know why it registers at 0. This is just safety.
		int lastGen = GameStats.stats.LastLevelGeneration;
		
		if(lastGen < 1)
		{
			lastGen = 1;
		}
		
		if(GameStats.stats.save.CheckSolve("MuralPlateEntry"))
		{
			FadeboxScript.fadebox.SetToClear();
			
			gen1Player.position = new Vector3(10f,0.5f,0f);
		}
		
		if(GameStats.stats.save.CheckLevelState("Gen4Core1") == GameStats.Levels.levelState.completed)
		{
			partyingNPCs.SetActive(true);
			fireworks.SetActive(true);
			
			if(!GameStats.stats.save.CheckSolve("Gen4Core2GemCollected"))
			{
				bridgeKeeper.SetToStage(1);
				
				GameStats.stats.save.UnlockedMuralRoom();
			}
		}
	}
	
	private void Start()
	{
		if(GameStats.stats.save.CheckSolve("MuralPlateEntry"))
		{
			// Uses the dispenser passed to SetDepositingPlate; the plate starts 10 units up and 10
			// toward the camera at that dispenser's x.
			goldPlate.MoveToPlayer(new Vector3(depositingDispenser.position.x, 10f, -10f));
			hatIcon.gameObject.SetActive(true);
			StartCoroutine(HatSaveIconPulse());
		}
	}
	
	private IEnumerator HatSaveIconPulse()
	{
		float lerp = 0f;
		
		while(lerp < 1f)
		{
			// At rate 2 the icon fades in over half a second, holds two seconds, then fades out
			// just as fast.
			lerp += Time.deltaTime * 2f;
			
			hatIcon.color = new Color(1f,1f,1f,lerp);
			
			yield return false;
		}
		
		yield return new WaitForSeconds(2f);
		
		while(lerp > 0f)
		{
			lerp -= Time.deltaTime * 2f;
			
			hatIcon.color = new Color(1f,1f,1f,lerp);
			
			yield return false;
		}
		
		hatIcon.gameObject.SetActive(false);
	}
	
	public static void SetDepositingPlate(Transform dispenser)
	{
		manager.depositingDispenser = dispenser;
	}
	
	public static void PlateDepositedStatic(bool animate)
	{
		manager.PlateDeposited(animate);
	}
	
	public static void AnimateDispenser()
	{
		LevelAudioManager.Play("Budda Face Glow");
		
		manager.depositingDispenser.GetComponent<MuralSymbolDispenser>().AnimateDispenser();
	}
	
	private void PlateDeposited(bool animate)
	{
		depositedPlates++;
		
		if(animate)
		{
			// The count includes plates already placed on load, so with seven placed earlier, the
			// next animated deposit makes eight and takes the final branch.
			StartCoroutine(PillarRise(depositedPlates == 8));
		}
		else
		{
			totem.position += Vector3.up * totemSegmentHeight;
		}
	}
	
	private IEnumerator PillarRise(bool finalPlate)
	{
		if(!finalPlate)
		{
			float heightToAdd = totemSegmentHeight;
			
			gen1Cam.ShakeCamera(new Vector2(0f, 0.125f), 2f, 0.02f, false, false);
			
			int loopingIndex = LevelAudioManager.PlayLoop("Temple Rumble");
			
			while(heightToAdd > 0f)
			{
				// Moves at half a segment per second, so a rise takes two seconds; Min keeps the
				// total from passing 2.25.
				float movement = Mathf.Min(heightToAdd, (totemSegmentHeight * Time.deltaTime / 2f));
				heightToAdd -= movement;
			
				totem.position += Vector3.up * movement;
			
				yield return false;
			}
			
			LevelAudioManager.Delete(loopingIndex);
			LevelAudioManager.Play("Pillar Stomp");
			
			doorAppearCinematic.StartCinematic();
			
			yield return new WaitForSeconds(1f);
			
			gen1Cam.ShakeCamera(new Vector2(0f, 0.125f), 2f, 0.02f, false, false);
			
			// The door stays locked once every dispenser flag is saved.
			if(!LastPlate())
			{
				GameObject.FindGameObjectWithTag("MuralRoomDoor").GetComponent<MuralRoomDoor>().UnlockDoor();
			}
		}
		else
		{
			yield return new WaitForSeconds(1.5f);
			
			transitionCinematic.StartCinematic();
		}
	}
	
	public static bool LastPlate()
	{
		// True only when the saved solve flags Dispenser1 through Dispenser8 are all set; these
		// are the names dispensers save under when filled.
		if (!GameStats.stats.save.CheckSolve("Dispenser8"))
		{
			return false;
		}
		
		if (!GameStats.stats.save.CheckSolve("Dispenser7"))
		{
			return false;
		}
		
		if (!GameStats.stats.save.CheckSolve("Dispenser6"))
		{
			return false;
		}
		
		if (!GameStats.stats.save.CheckSolve("Dispenser5"))
		{
			return false;
		}
		
		if (!GameStats.stats.save.CheckSolve("Dispenser4"))
		{
			return false;
		}
		
		if (!GameStats.stats.save.CheckSolve("Dispenser3"))
		{
			return false;
		}
		
		if (!GameStats.stats.save.CheckSolve("Dispenser2"))
		{
			return false;
		}
		
		if (!GameStats.stats.save.CheckSolve("Dispenser1"))
		{
			return false;
		}

		return true;
	}
}
