/*
 * Sets up the hub scene from save progress, and later moves players back under a hat hook. Awake
 * finds the four generation cameras, derives the stage (1 to 4) from which core levels are
 * completed, and places all four player transforms. Start reads that stage, hands the cameras to
 * HubGenerationSelect, and sets how many are visible, so Awake must run first. CachePlayers
 * positions everyone under the current generation's hook and then sets PlayerHats, which swaps the
 * hook sprites, toggles player hats and briefly locks input through ThrowHat.
 */
using UnityEngine;
using System.Collections;

public class HubControl : MonoBehaviour 
{
	
	// Sets how many generation cameras are visible depending upon the player's progress in the hub
	// Additionally, it changes each of the player's base positions in the hub. 
	
	private Camera Cam1;
	private Camera Cam2;
	private Camera Cam3;
	private Camera Cam4;
	
	public Transform player1;
	public Transform player2;
	public Transform player3;
	public Transform player4;
	
	public tk2dSprite hook1;
	public tk2dSprite hook2;
	public tk2dSprite hook3;
	public tk2dSprite hook4;
	
	public Animation levelNameAnim;
	
	private HubGenerationSelect genSelect;
	
	
	public int numberOfCameras;
	/// <summary>
	/// Always 1 to 4, as returned by LatestStage; it is also the divisor in Awake, so it never
	/// divides by zero.
	/// </summary>
	private int latestStage;
	
	
	void Awake ()
	{
		genSelect = GetComponent<HubGenerationSelect>();
		Cam1 = GameObject.Find("Gen1Camera").GetComponent<Camera>();
		Cam2 = GameObject.Find("Gen2Camera").GetComponent<Camera>();
		Cam3 = GameObject.Find("Gen3Camera").GetComponent<Camera>();
		Cam4 = GameObject.Find("Gen4Camera").GetComponent<Camera>();
		latestStage = LatestStage ();
		// Coming from the main menu or from Gen4Core2 puts every player at the same fixed spot
		// instead of a generation slot.
		if(GameStats.stats.lastScene == "MainMenu" || GameStats.stats.lastScene == "Gen4Core2")
		{
			player1.localPosition = new Vector3(3, 3, 0);
			player2.localPosition = new Vector3(3, 3, 0);
			player3.localPosition = new Vector3(3, 3, 0);
			player4.localPosition = new Vector3(3, 3, 0);
		}
		else
		{
			// Splits a width of 26 into latestStage equal slots and centres the players in the
			// slot of the last played generation. For example, stage 3 gives a of about 8.667, and
			// generation 2 gives x = 17.333 - 4.333 = 13.
			float a = 26f / latestStage;
			int lastLevelGeneration = GameStats.stats.LastLevelGeneration;
			// Without this clamp, a generation of 0 would give x = -a/2, off the left of the first
			// slot.
			if(lastLevelGeneration < 1) {lastLevelGeneration = 1;}
			player1.localPosition = new Vector3(lastLevelGeneration * a - (a / 2), 4.5f, 0);
			player2.localPosition = new Vector3(lastLevelGeneration * a - (a / 2), 4.5f, 0);
			player3.localPosition = new Vector3(lastLevelGeneration * a - (a / 2), 4.5f, 0);
			player4.localPosition = new Vector3(lastLevelGeneration * a - (a / 2), 4.5f, 0);
		}
	}
	
	
	void Start()
	{
		genSelect.AssignCameras(Cam1, Cam2, Cam3, Cam4);
		numberOfCameras = latestStage;
		// latestStage is 1 to 4, so exactly one case matches. Only stage 1 can remove player1's
		// hat, and only while FirstHubEntry is unsolved.
		switch(numberOfCameras)
		{
		case 1:
			genSelect.NumberOfVisibleCameras = 1;
			if(!GameStats.stats.save.CheckSolve("FirstHubEntry"))
			{
				player1.GetComponent<Animations>().GotHat = false;
				player1.GetComponent<PlayerMechanics>().cache.hasHat = false;
			}
			break;
		case 2: 
			genSelect.NumberOfVisibleCameras = 2;
			break;
		case 3: 
			genSelect.NumberOfVisibleCameras = 3;
			break;
		case 4: 
			genSelect.NumberOfVisibleCameras = 4;
			break;
		}
		
		// The level name intro plays at about a third of its speed, either after MultiGenEntry or
		// after FirstHubEntry while Gen1Core2 is still incomplete.
		if(GameStats.stats.save.CheckSolve("MultiGenEntry"))
		{
			levelNameAnim["LevelNameIntro"].normalizedSpeed = 0.34f;
			levelNameAnim.Play("LevelNameIntro");
		}
		else if(GameStats.stats.save.CheckSolve("FirstHubEntry") && GameStats.stats.save.CheckLevelState("Gen1Core2") != GameStats.Levels.levelState.completed)
		{
			levelNameAnim["LevelNameIntro"].normalizedSpeed = 0.34f;
			levelNameAnim.Play("LevelNameIntro");
		}
		
		if(GameStats.stats.lastScene == "MainMenu")
		{
			StartCoroutine(Sleep());
		}
	}
	
	
	IEnumerator Sleep ()
	{
		// Waits one frame before changing the players' animation and locks.
		yield return false;
		PlayerController player1Controller = player1.GetComponent<PlayerController>();
		player1Controller.ChangeAnimation("sleep");
		// The length of player1's sleep animation sets how long every other player's input is
		// locked, so all four wake together.
		float lockTime = player1Controller.LockInputForAnimDuration();
		player1.GetComponent<PlayerController>().AnimationLocked = true;
		player2.GetComponent<PlayerController>().LockInput(lockTime);
		player2.GetComponent<PlayerController>().AnimationLocked = true;
		player3.GetComponent<PlayerController>().LockInput(lockTime);
		player3.GetComponent<PlayerController>().AnimationLocked = true;
		player4.GetComponent<PlayerController>().LockInput(lockTime);
		player4.GetComponent<PlayerController>().AnimationLocked = true;
		yield return new WaitForSeconds(lockTime);
		player1.GetComponent<PlayerController>().AnimationLocked = false;
		player2.GetComponent<PlayerController>().AnimationLocked = false;
		player3.GetComponent<PlayerController>().AnimationLocked = false;
		player4.GetComponent<PlayerController>().AnimationLocked = false;
	}
	
	/// <summary>
	/// If currentGen matches no case, hookPosition stays at the zero vector. z is zeroed so the
	/// players keep their depth, and they are placed 1.8 units below the hook.
	/// </summary>
	public void CachePlayers() 
	{
		Vector3 hookPosition = new Vector3();
		switch(genSelect.currentGen)
		{
		case HubGenerationSelect.Generation.Gen1:
			hookPosition = genSelect.hatHook1.transform.localPosition;
			break;
		case HubGenerationSelect.Generation.Gen2:
			hookPosition = genSelect.hatHook2.transform.localPosition;
			break;
		case HubGenerationSelect.Generation.Gen3:
			hookPosition = genSelect.hatHook3.transform.localPosition;
			break;
		case HubGenerationSelect.Generation.Gen4:
			hookPosition = genSelect.hatHook4.transform.localPosition;
			break;
		}
		hookPosition.z = 0;
		player1.localPosition = hookPosition + (Vector3.down * 1.8f);
		player2.localPosition = hookPosition + (Vector3.down * 1.8f);
		player3.localPosition = hookPosition + (Vector3.down * 1.8f);
		player4.localPosition = hookPosition + (Vector3.down * 1.8f);
		player1.GetComponent<PlayerController>().CancelJumpFrames();
		player2.GetComponent<PlayerController>().CancelJumpFrames();
		player3.GetComponent<PlayerController>().CancelJumpFrames();
		player4.GetComponent<PlayerController>().CancelJumpFrames();
		// All four players are moved, but only the player matching the current generation gets
		// CachedBackInHUB.
		switch(genSelect.currentGen)
		{
		case HubGenerationSelect.Generation.Gen1:
			player1.GetComponent<PlayerMechanics>().CachedBackInHUB ();
			break;
		case HubGenerationSelect.Generation.Gen2:
			player2.GetComponent<PlayerMechanics>().CachedBackInHUB ();
			break;
		case HubGenerationSelect.Generation.Gen3:
			player3.GetComponent<PlayerMechanics>().CachedBackInHUB ();
			break;
		case HubGenerationSelect.Generation.Gen4:
			player4.GetComponent<PlayerMechanics>().CachedBackInHUB ();
			break;
		}
		PlayerHats = true;
	}
	
	/// <summary>
	/// Write-only. True shows the bare hook sprite and gives the players hats; false shows the hook
	/// holding the hat. Every set, in either direction, starts ThrowHat.
	/// </summary>
	public bool PlayerHats
	{
		set
		{
			string name = string.Empty;
			if(value)
			{
				name = "HUB_HOOK";
			}
			else
			{
				name = "HUB_HOOKHAT";
			}
			hook1.SetSprite(name);
			hook2.SetSprite(name);
			hook3.SetSprite(name);
			hook4.SetSprite(name);
			StartCoroutine("ThrowHat");
			player1.GetComponent<Animations>().Hat(value);
			player2.GetComponent<Animations>().Hat(value);
			player3.GetComponent<Animations>().Hat(value);
			player4.GetComponent<Animations>().Hat(value);
		}
	}
	
	/// <summary>
	/// Locks all four players for 0.1 seconds, then unlocks them.
	/// </summary>
	IEnumerator ThrowHat()
	{
		player1.GetComponent<PlayerController>().PlayerLocked = true;
		player2.GetComponent<PlayerController>().PlayerLocked = true;
		player3.GetComponent<PlayerController>().PlayerLocked = true;

		player4.GetComponent<PlayerController>().PlayerLocked = true;

		yield return new WaitForSeconds(0.1f);
		
		player1.GetComponent<PlayerController>().PlayerLocked = false;
		player2.GetComponent<PlayerController>().PlayerLocked = false;
		player3.GetComponent<PlayerController>().PlayerLocked = false;
		player4.GetComponent<PlayerController>().PlayerLocked = false;

	}
	
	/// <summary>
	/// Checks the highest core first, so completing Gen3Core2 yields 4 regardless of the earlier
	/// cores.
	/// </summary>
	int LatestStage()
	{
		if(GameStats.stats.save.CheckLevelState("Gen3Core2") == GameStats.Levels.levelState.completed)
		{
			// On stage 4
			return 4;
		}
		if(GameStats.stats.save.CheckLevelState("Gen2Core2") == GameStats.Levels.levelState.completed)
		{
			// On stage 3
			return 3;
		}
		if(GameStats.stats.save.CheckLevelState("Gen1Core2") == GameStats.Levels.levelState.completed)
		{
			// On stage 2
			return 2;
		}
		// On stage 1
		return 1;
	}
}
