/*
 * Marks a spot where the player respawns. Entering the trigger passes SpawnPoint to
 * PlayerMechanics.HitCheckpoint and activates the checkpoint once. Activation switches the
 * checkpoint sprite to its On clip and leaves a faded copy of the player's current pose. saveName
 * joins the level name, object name and position; if lastCheckpoint already equals it at Start,
 * Start either moves the player here or activates it as current. While the player stands in a
 * visible checkpoint, Update shows an interact prompt placed through the UI camera and hides it
 * when the player cannot interact. TurnCheckpointOff undoes activation so the next entry activates
 * it again.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {

    public bool invisibleCheckPoint;

	public Transform SpawnPoint;
	public GameObject animatedSprite;

	private GameObject player;
	
	private PlayerMechanics playerMech;

    Renderer button;
    PlayerController playerCont;
    MapManager map;
    Transform buttonTrans;

    string lastCheckpoint;
    string saveName;

    public CameraBounds bounds;

    public Vector3 camView;
    public float minSpeed;
    public float maxSpeed;
    public float zoom;
    public float zoomSpeed;
    public bool follow;
    public bool follow_Y;

	private bool playerInTrigger = false;
	private bool checkpointActivated = false;
	private bool activatedOnLoad = false;
	private bool returnPlayerToCheckpoint = false;

    bool neverShowButton;
    bool playerCanInteract = true;

	void Awake () {
		// Needs an object tagged Player; that player's interact changes keep playerCanInteract
		// current.
		player = GameObject.FindGameObjectWithTag("Player");
		playerMech = player.GetComponent<PlayerMechanics>();
        playerMech.GetComponent<PlayerController>().CanInteractChange += InteractChange;

        if (Application.loadedLevelName=="Gen3Core1Narrative")
        { neverShowButton = true; }

        // Invisible checkpoints skip the map, button and input-display setup, so button and
        // buttonTrans stay null and the code that uses them checks invisibleCheckPoint first.
        if(!invisibleCheckPoint)
        {
		    GameObject mapManager = GameObject.FindGameObjectWithTag("MapManager");
		    if(mapManager)
		    {
			    map = mapManager.GetComponent<MapManager>();
		    }

            // Requires a child named Button that has a renderer.
            buttonTrans = this.transform.FindChild("Button");
            button = buttonTrans.renderer;

            GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
        }

		// Example: level L1, object CP at (1,2,0) gives L1,CP,1,2,0, so two checkpoints sharing a
		// name differ only by position.
		saveName = Application.loadedLevelName 
	                    + ","
	                    + this.gameObject.name
	                    + ","
	                    + this.gameObject.transform.position.x
                        + ","
                        + this.gameObject.transform.position.y
                        + ","
                        + this.gameObject.transform.position.z;

	}

	// Use this for initialization
	void Start () 
    {
        if (!invisibleCheckPoint)
        {
            DisplayedInputChanged();
        }

		// Matches only if LastCheckpoint was set to this checkpoint's saveName before Start runs.
		if(saveName == lastCheckpoint)
		{
			if(returnPlayerToCheckpoint)
			{
				// Puts the player here and plays the spawn animation instead of activating the
				// checkpoint.
				player.transform.position = this.transform.position;
				player.GetComponent<Animations>().ChangeAnimation("spawn");

				// map is only looked up for visible checkpoints, so it may be null here.
				if (map != null)
					map.SetSectionWithCheckpoint(this);
			}
			else
			{
				SetAsActiveCheckpoint();
			}
		}

	}

	// Update is called once per frame
	void Update () {
        if (playerInTrigger && !invisibleCheckPoint)
        {
            // The prompt appears only when there is no MapManager or the map has been obtained.
            if (map == null || map.GotMap == true)
            {
                if (!neverShowButton)
                {
                    GameStats.stats.ui.WholeUIIn();
                }

                if (playerCanInteract && !neverShowButton)
                {
                    // Repositions the prompt each frame from this checkpoint's world position
                    // through the UI camera, so it follows camera motion.
                    buttonTrans.position = GameStats.stats.ui.WorldToUICameraLocal(this.transform, new Vector2(0, 0.5f), new Vector3(0, 2.5f, 0))[0];
                    button.enabled = true;
                }
                else
                {
                    button.enabled = false;
                }
            }
        }
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			playerMech.InCheckpoint = true;
			playerInTrigger = true;

            if (!invisibleCheckPoint)
            {
                if (map == null || map.GotMap == true)
                {
                    button.enabled = true;
                }
            }

            // HitCheckpoint runs on every entry, but Activate runs only until TurnCheckpointOff
            // clears checkpointActivated.
            playerMech.HitCheckpoint(this.SpawnPoint, this);

			if(!checkpointActivated)
			{
				checkpointActivated = true;
				Activate();
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(other.tag == "Player")
		{
			// button is null for invisible checkpoints, hence the check below.
			playerMech.InCheckpoint = false;
			playerInTrigger = false;

			if(button)
			{
				button.enabled = false;
			}
		}
	}

	public string LastCheckpoint
	{
		set{lastCheckpoint = value;}
	}

	public bool ReturnPlayerToCheckpoint
	{
		set{returnPlayerToCheckpoint = value;}
	}

    /// <summary>
    /// Relies on map, which is set only for visible checkpoints when a MapManager exists.
    /// </summary>
    public void OpenFastTravel()
    {
        map.OpenFastTravel(this);
    }

	void StoreCameraView()
	{
		// Overwrites the public camera fields with the main camera's current settings through the
		// out parameters.
		Cam cam = Camera.main.GetComponent<Cam>();

		cam.StoreCameraView(out camView, out minSpeed, out maxSpeed, out zoom, out zoomSpeed, out follow, out follow_Y, out bounds);
	}

	void Activate()
	{
        if (!invisibleCheckPoint)
        {
            LevelAudioManager.Play("Checkpoint", base.transform.position);
            tk2dSpriteAnimator spriteAnim = this.transform.FindChild("CheckpointSprite").GetComponentInChildren<tk2dSpriteAnimator>();
            string checkpointOnAnim = spriteAnim.CurrentClip.name;
            // Keeps the first three characters of the current clip name as a prefix; for example,
            // AbcCheckpointIdle becomes AbcCheckpointOn. The name needs at least three characters.
            checkpointOnAnim = checkpointOnAnim.Remove(3, checkpointOnAnim.Length - 3);
            spriteAnim.Play(checkpointOnAnim + "CheckpointOn");

            if (animatedSprite)
            {
                // When GenInt is 3 the existing animatedSprite is moved and reused; otherwise a
                // copy is instantiated.
                if (GameStats.stats.GenInt == 3)
                {
                    // The sprite is detached, placed 1 unit below and 0.05 further in z, then
                    // reparented to this checkpoint.
                    animatedSprite.transform.parent = null;
                    animatedSprite.transform.position = new Vector3(this.transform.position.x, this.transform.position.y - 1, this.transform.position.z + 0.05f);
                    animatedSprite.transform.parent = this.transform;
                    SmoothMoves.BoneAnimation anim = animatedSprite.GetComponent<SmoothMoves.BoneAnimation>();


                    // The player's pose is copied only when the checkpoint was not activated on
                    // load.
                    if (!activatedOnLoad)
                    {
                        SmoothMoves.BoneAnimation playerBoneDude = player.GetComponentInChildren<SmoothMoves.BoneAnimation>();

                        animatedSprite.transform.rotation = playerBoneDude.transform.rotation;

                        float playerClipTime = 0;
                        SmoothMoves.AnimationStateSM playerClip = playerBoneDude.CurrentClip(out playerClipTime);

                        if (playerClip != null)
                        {
                            anim.Stop();
                            anim.HideBone("EXAMPLE", true);

                            // Samples the player's clip at the player's time, then disables it,
                            // leaving the bones frozen in that pose.
                            anim[playerClip.name].enabled = true;
                            anim[playerClip.name].time = playerClipTime;
                            anim[playerClip.name].weight = 1;
                            anim.Sample();

                            anim[playerClip.name].enabled = false;
                        }
                        else
                        {

                            anim["idle"].enabled = true;
                            anim["idle"].time = playerClipTime;
                            anim["idle"].weight = 1;
                            anim.Sample();

                            anim["idle"].enabled = false;
                        }
                        
                    }

                    anim.updateColors = true;
                    // Tints the frozen pose blue and translucent.
                    anim.SetMeshColor(new Color(.6f, .6f, 1f, 0.4f));

                }
                else
                {
                    GameObject anim = Instantiate(animatedSprite, new Vector3(this.transform.position.x, this.transform.position.y - 1, this.transform.position.z + 0.05f), Quaternion.identity) as GameObject;
                    anim.name = "PlayerSprite";
                    anim.transform.parent = this.transform;
                    tk2dSpriteAnimator animSprite = anim.GetComponent<tk2dSpriteAnimator>();

                    if (!activatedOnLoad)
                    {
                        tk2dSpriteAnimator playerSprite = player.GetComponent<tk2dSpriteAnimator>();
                        if (playerSprite.CurrentClip != null)
                        {
                            // Copies the player's clip and playback time onto the copy.
                            animSprite.Play(playerSprite.CurrentClip, playerSprite.ClipTimeSeconds, 0);
                        }
                        else
                        {
                            animSprite.Play(playerSprite.GetClipByName("idle"), 0, 0);
                        }
                    }

                    // A spawn clip keeps playing; any other clip is paused as a still snapshot.
                    if (!animSprite.CurrentClip.Empty && animSprite.CurrentClip.name.Contains("spawn"))
                    {
                        animSprite.Play();
                    }
                    else
                    {
                        animSprite.Pause();
                    }

                    if (!player.GetComponent<PlayerController>().FacingRight)
                    {
                        // Only reached when facing left, so this always sets FlipX to true.
                        animSprite.Sprite.FlipX = player.GetComponent<PlayerController>().FacingRight == true ? false : true;
                    }

                    animSprite.Sprite.color = new Color(1f, 1f, 1f, 0.4f);
                }
            }
        }
	}

	public void TurnCheckpointOff()
	{
        if (!invisibleCheckPoint)
        {
		    // Uses the same three-character prefix rule as Activate to return to the Idle clip.
		    tk2dSpriteAnimator spriteAnim = this.transform.FindChild("CheckpointSprite").GetComponentInChildren<tk2dSpriteAnimator>();
		    string checkpointOnAnim = spriteAnim.CurrentClip.name;
		    checkpointOnAnim = checkpointOnAnim.Remove(3, checkpointOnAnim.Length-3);
		    spriteAnim.Play(checkpointOnAnim + "CheckpointIdle");

		    // Only the non-GenInt-3 path created a PlayerSprite copy, so only that path destroys
		    // one.
		    if(GameStats.stats.GenInt != 3)
			    Destroy(this.transform.FindChild("PlayerSprite").gameObject);
        }
		checkpointActivated = false;
	}

	void SetAsActiveCheckpoint()
	{
        // Does what entering the trigger does, minus the prompt, for a checkpoint restored from a
        // save.
        playerMech.HitCheckpoint(this.SpawnPoint, this);
		checkpointActivated = true;
		
		Activate();
	}

    void InteractChange(bool canInteract)
    {
        playerCanInteract = canInteract;
    }

    public string Name
    {
        get{return saveName;}
    }

    void DisplayedInputChanged()
    {
        // Plays the prompt clip named for the current Interact button display.
        button.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", true, false));
    }


    void OnDestroy()
    {
        GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
    }
}
