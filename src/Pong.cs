/*
 * Runs the start menu. It flashes a prompt until a non-pause input arrives, then either sets up
 * the level exit through LoadNewLevel in demo mode or runs the PixelUpgrade coroutine of
 * animations. Public methods such as PongBeginEnded, BeginUpgrade and FinishCoreAnim play the next
 * animation, move the player object between parents, or start the fade and the level change to
 * Gen1Core1.
 */
using UnityEngine;
using System.Collections;

public class Pong : MonoBehaviour {

	//Menu Stuff
	MenuState menuState = MenuState.WaitingForInput;
	public bool demo = false;
	bool coinInserted;
	public UpgradeRoom upgradeRoom;
	public TextMesh button;
	public float loadNextSceneTime = 0;
	string nextScene;
	
	Animation pongAnimation;
	Cam cam;
	public float speed = 1;

	float inputDelay =0;
	
	//PIXEL UPGRADE
	public tk2dSpriteAnimator player;
	public Vector3 playerStartPos;
	public float enableGravityTimer;
	public Transform playerObj;
	public Transform cameraObj;
	public Transform upgradePlayerBone;


	void Start()
	{
		pongAnimation = GetComponent<Animation>();
		cam = Camera.main.GetComponent<Cam>();

	}
	// Update is called once per frame
	void Update () {
		if(menuState == MenuState.WaitingForInput)
		{
			//Flash Text
			float textAlpha = button.renderer.material.color.a;
			
			//Flash text
			if(Mathf.Cos(Time.time * 4) > 0)
			{
				if(textAlpha != 1f)
					button.renderer.material.color = new Color(1, 1, 1, 1);
			}
			else
			{
				//Flip to the other state
				if(textAlpha != 0f)
					button.renderer.material.color = new Color(1, 1, 1, 0);
			}
			
			if(!GameStats.stats.Paused && GameInputManager.AnyInputDownThisFrame && !GameInputManager.PauseInput)
			{
				coinInserted = true;
			}
			
			// Starting only while the text is visible can hold the response until the next visible
			// phase. Moving to Null stops Update from starting the sequence again.
			if(coinInserted && textAlpha == 1)
			{
				menuState = MenuState.Null;
				button.text = "INITIALISING .  .  .";
				if(!demo)
					StartCoroutine("PixelUpgrade");
				else
					GetComponent<LoadNewLevel>().SetUpLevelExit();
			}
		}
		else if(menuState == MenuState.FadingButton)
		{		
			float textAlpha = button.renderer.material.color.a;
			
			if(textAlpha == 0)
			{
				button.gameObject.SetActive(false);	
				menuState = MenuState.Title;
			}
			else
				button.renderer.material.color = new Color(1, 1, 1, Mathf.Clamp(textAlpha - Time.deltaTime/2f, 0, 1f));
		}
	}

	enum MenuState{WaitingForInput, FadingButton, Title, FadeOut, Null};

	public void PongBeginEnded()
	{
		pongAnimation.Play("PongNewGame");
	}

	IEnumerator PixelUpgrade()
	{
		player.renderer.enabled = true;
		pongAnimation.Play("BallDrop");
		yield return new WaitForSeconds(3.5f);
		
		menuState = MenuState.FadingButton;
		PlayerAnimation("pixelUpgrade");
		yield return new WaitForSeconds(3f);

		// CAMERA BALL
		pongAnimation.Play("PongBegin");	
	}

	// SETUP THE PLAYER FOR REENTERING THE SCENE
	IEnumerator SetupPlayer()
	{
		yield return 0;
		
		cam.FindPlayer();
		cam.InstantPan();
		
		yield return new WaitForSeconds(enableGravityTimer);
	}
	
	
	
	public void LoadLevelOne()
	{
		FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 3);
		GameStats.stats.EndLevel("StartMenu", "Gen1Core1", false, true,false, 4f);
	}
	
	public void BeginUpgrade()
	{
		FadeboxScript.fadebox.Alpha = 1f;
		FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameIn);
		
		upgradeRoom.FinishedUpgrade += FinishUpgrade;
		// Reparents the child named new__PlayerGen1 to the upgrade bone at zero offset so it moves
		// with that bone. FinishUpgrade later puts the player back under this object.
		Transform obj = transform.FindChild("new__PlayerGen1");
		obj.parent = upgradePlayerBone;
		obj.localPosition = Vector3.zero;
		upgradeRoom.enabled = true;
	}
	
	void FinishUpgrade(Transform player)
	{
		player.parent = transform;
		player.localPosition = Vector3.zero;
		animation.Play("PongDumpInSea");
	}
	
	public void AttachPlayerToCamera()
	{
		playerObj.parent = cameraObj;
		playerObj.localPosition = new Vector3(0, 0, 10);
	}
	
	public void PlayerAnimation(string anim)
	{
		player.Play(anim);
	}
	
	public void Blip()
	{
		// Integer Random.Range excludes its upper bound, so this picks "Pong Sound 1" or "Pong
		// Sound 2".
		string clipName = "Pong Sound " + Random.Range(1,3);
		LevelAudioManager.Play(clipName, true);
	}
	
	public void FinishCoreAnim()
	{
		pongAnimation.Play("PongUpgrade");
	}
}
