/*
 * Runs a challenge-room door, which is either an entry door in a level or the exit door inside a
 * room. Awake works out the door's starting state from the save data and the deathrun flag. Update
 * handles the interact button while the player stands in the trigger: buying a locked room,
 * opening doors, and starting level exits through LoadNewLevel. In deathrun mode the exit door
 * also counts lives on each respawn, flashes the life lost, and plays a celebration cinematic that
 * moves the player to the centre when a room is cleared. Coroutines run the timed fades and the
 * intro sequence.
 */
using UnityEngine;
using System.Collections;
using levelState = GameStats.Levels.levelState;

public class ChallengeRoomTrigger : MonoBehaviour
{
    /// <summary>
    /// These values are used by name: ToString() picks the unlock clip "ChallengeRoomDoorUnlock" +
    /// name. Portal doors skip the unlock frame and never count as animating.
    /// </summary>
    public enum DoorSpriteType
    {
        Sewer = 1,
        Temple = 2,
        Lighthouse = 3,
        Purple = 4,
        Red = 5,
        Gold = 6,
        Gen3Rock = 7,
        Gen3Lab = 8,
        Portal = 9
    }

    public string challengeRoomName;

    private LoadNewLevel loadNewLevel;
    
    private levelState levelState;

    private GameObject challengeRoomChallenge;

    public bool challengeRoomExitDoor;
    /// <summary>
    /// challengeRoomExitUnlocked records that the exit door's unlock animation has already run, so
    /// the next interaction leaves the room. canPlayerInteract mirrors the player's
    /// CanInteractChange event.
    /// </summary>
    bool inTrigger, challengeRoomExitUnlocked, canPlayerInteract = true;
    PlayerController player;
    public DoorSpriteType doorSpriteType;
    tk2dSpriteAnimator button;

    System.Action PlayAnim;

    /// <summary>
    /// Set by the first interaction on a locked door once the price banner is shown. The second
    /// interaction then makes the purchase. ExitedTrigger clears it.
    /// </summary>
    bool confirmPurchase;

    bool deathrun;
    /// <summary>
    /// Deathrun lives. Each respawn takes one away, and when the count reaches 0 the fail animation
    /// plays.
    /// </summary>
    int playerLives = 5;

    tk2dSprite chalRoomDoor;


    void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        player.CanInteractChange += InteractChange;
        // ExitedTrigger also runs when the player dies, so prompts and banners are cleared on
        // death as well as on leaving the trigger.
        player.GetComponent<PlayerMechanics>().DeathDelegate += ExitedTrigger;

        // Must be fetched before EntryDoorSetup, which reads nextLevelName from it.
        loadNewLevel = GetComponent<LoadNewLevel>();

        deathrun = GameStats.stats.deathrunActive;


        if (!challengeRoomExitDoor)
        {
            EntryDoorSetup();

            // A door that is already unlocked jumps to the last frame of its unlock clip so it
            // shows open without playing the animation.
            if (levelState != levelState.locked && doorSpriteType != DoorSpriteType.Portal)
            {
                tk2dSpriteAnimator doorAnimator = transform.FindChild("ChallengeRoomSprite").GetComponent<tk2dSpriteAnimator>();
                doorAnimator.SetFrame(doorAnimator.GetClipByName("ChallengeRoomDoorUnlock" + doorSpriteType.ToString()).frames.Length - 1);
            }
        }
        else
        {
            if (loadNewLevel.endOfLevel)
            {
                // not deathrun, done

                if (!deathrun)
                {
                    // The current scene is not completed yet, so the exit door is hidden and
                    // cannot be touched. ChallengeRoomCompleted later fades it in and turns the
                    // collider back on.
                    if (GameStats.stats.save.CheckLevelState(Application.loadedLevelName) != levelState.completed)
                    {
                        transform.FindChild("ChallengeRoomSprite").GetComponent<tk2dSprite>().color = Color.clear;

                        GetComponent<BoxCollider>().enabled = false;
                    }
                    else
                    {
                        tk2dSpriteAnimator doorAnimator = transform.FindChild("ChallengeRoomSprite").GetComponent<tk2dSpriteAnimator>();
                        doorAnimator.SetFrame(doorAnimator.GetClipByName("ChallengeRoomDoorUnlock" + doorSpriteType.ToString()).frames.Length - 1);

                        // Already unlocked, so a single interaction leaves the room.
                        challengeRoomExitUnlocked = true;
                    }
                }
                else
                {
                    // Deathrun exit door: every respawn takes a life, and the room's challenge
                    // object supplies the lives display, the fail animation and the celebration
                    // cinematic.
                    player.GetComponent<PlayerMechanics>().RespawnDelegate += OnPlayerRespawn;

                    loadNewLevel.DeathrunActive();

                    challengeRoomChallenge = GameObject.FindGameObjectWithTag("ChallengeRoomChallenge");
                }
            }
            else
            {
                if (deathrun)
                {
                    // A deathrun exit door that is not the end of a level is cached here and faded
                    // out by Update, and its collider is switched off so it cannot be used.
                    chalRoomDoor = transform.FindChild("ChallengeRoomSprite").GetComponent<tk2dSprite>();
                    collider.enabled = false;
                }
            }   
        }

 

        PlayAnim = PlaySprite;

        // The button prompt starts hidden. It is re-animated whenever the displayed input device
        // changes, and once now so it matches the current device.
        Transform buttonHolder = transform.FindChild("Button");
        if (buttonHolder)
        {
            button = buttonHolder.GetComponent<tk2dSpriteAnimator>();
            button.Sprite.color = Color.clear;

            GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
            DisplayedInputChanged();
        }
    }

    void Start()
    {
        if (challengeRoomExitDoor)
        {
            if (loadNewLevel.endOfLevel)
                StartCoroutine(Initiate());
        }
    }

    /// <summary>
    /// Intro sequence when the player arrives through an exit door. The player is locked and plays
    /// the exit-door animation. Then either a cinematic runs and calls LevelNameAppear when it
    /// completes, or LevelNameAppear runs after 1.5 s. In deathrun the intro cinematic plays only
    /// before any room has been completed. Otherwise the "FirstChalRoom" cinematic plays until its
    /// solve flag is saved.
    /// </summary>
    IEnumerator Initiate()
    {
        PlayerController playerCont = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();

        playerCont.LockInput(0.5f, true);
        playerCont.AnimationLocked = true;
        playerCont.GetComponent<Animations>().ChangeAnimation("exitDoor");

        if (deathrun)
        {
            if (GameStats.stats.roomsCompleted < 1)
            {
                CinematicManager introCinematic = challengeRoomChallenge.GetComponent<CinematicManager>();
                introCinematic.OnCinematicComplete += LevelNameAppear;
                introCinematic.StartCinematic();

                yield return new WaitForSeconds(1.5f);
            }
            else
            {
                yield return new WaitForSeconds(1.5f);

                LevelNameAppear();
            }

            playerCont.AnimationLocked = false;
        }
        else
        {
            yield return new WaitForSeconds(1.5f);
            playerCont.AnimationLocked = false;

            if (!GameStats.stats.save.CheckSolve("FirstChalRoom"))
            {
                CinematicManager firstChalRoom = GameObject.Find("FirstChalRoom").GetComponent<CinematicManager>();
                firstChalRoom.GetComponent<CinematicManager>().OnCinematicComplete += LevelNameAppear;
                firstChalRoom.StartCinematic();
            }
            else LevelNameAppear();
        }
    }

    void LevelNameAppear()
    {
        Animation levelNameHolder = GameStats.stats.UI.transform.FindChild("UICamera").animation;

        // A normalized speed of 0.34 plays the title animation at about a third of its normal
        // speed.
        levelNameHolder["LevelNameIntro"].normalizedSpeed = 0.34f;

        levelNameHolder.Play("LevelNameIntro");

        // Called with false here, after the true call at the start of Initiate.
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().LockInput(0.5f, false);
    }


    void Update()
    {
        // The alpha drops by deltaTime/4 per frame, so the door fades from fully opaque to gone in
        // about 4 seconds and is clamped at 0.
        if (deathrun && challengeRoomExitDoor && !loadNewLevel.endOfLevel)
        {
            if (chalRoomDoor.color.a > 0)
            {
                chalRoomDoor.color = new Color(1, 1, 1, Mathf.Max(0, chalRoomDoor.color.a - Time.deltaTime / 4.0f));
            }
        }

        if (inTrigger)
        {
            if (canPlayerInteract)
            {
                // While the player can interact, the prompt is placed above the door in UI space
                // every frame, so it follows camera movement.
                if (button)
                {
                    button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector2(0.0f, 0.5f), Vector3.up * 3.5f)[0];
                    button.Sprite.color = Color.white;
                }
                if (!challengeRoomExitDoor)
                {
                    GameStats.stats.ui.WholeUIIn();
                }
            }
            else if (button) button.Sprite.color = Color.clear;

            // An interaction counts only when the player is grounded and allowed to interact.
            if (GameInputManager.InteractInput && canPlayerInteract && player.Grounded)
            {
                // ENTER IS PRESSED
                if (!challengeRoomExitDoor)
                {
                    if (levelState == levelState.locked)
                    {
                        if (!confirmPurchase)
                        {
                            // The first press checks the price. With enough coins it asks for
                            // confirmation, and without enough it shows an error and
                            // confirmPurchase stays false.
                            if (GameStats.stats.save.coins >= GameStats.stats.ChallengeRoomPrice(challengeRoomName))
                            {
                                GameStats.stats.ui.BannerIn("Purchase For " + GameStats.stats.ChallengeRoomPrice(challengeRoomName) + " Coins", "Interact", string.Empty, string.Empty);
                                confirmPurchase = true;
                            }
                            else
                            {
                                GameStats.stats.ui.BannerIn("Not Enough Coins", string.Empty, string.Empty, string.Empty);
                                LevelAudioManager.Play("UI Error FX");
                            }
                        }
                        else
                        {
                            // The second press buys the room. If BuyChallengeRoom fails, nothing
                            // changes and confirmPurchase stays set.
                            if (GameStats.stats.BuyChallengeRoom(challengeRoomName))
                            {
                                // The state is read again from the save so that later presses take
                                // the unlocked branch.
                                levelState = GameStats.stats.save.CheckLevelState(challengeRoomName); //unlocked
                                GameStats.stats.ui.BannerOut();
                                // Started by string name so that StopCoroutine("ButtonDelay") in
                                // ExitedTrigger can cancel it.
                                StartCoroutine("ButtonDelay");
                                PlayAnim();
                                LevelAudioManager.Play("Challenge Door Open", transform.position);
                            }
                            
                        }
                    }
                    else if (!IsDoorAnimating())
                    {
                        // inTrigger is cleared first so that later frames do not start the exit a
                        // second time.
                        inTrigger = false;
                        if (button) button.Sprite.color = Color.clear;
                        player.LockInput(0.1f, true);
                        loadNewLevel.SetUpLevelExit();
                    }
                }
                else
                {
                    // The first press on a locked exit door at the end of a level plays the unlock
                    // animation. A later press, after it finishes, leaves the room.
                    if(loadNewLevel.endOfLevel && !challengeRoomExitUnlocked)
                    {
                        challengeRoomExitUnlocked = true;
                        PlayAnim();
                        LevelAudioManager.Play("Challenge Door Open", transform.position);
                    }
                    else
                    {
                        if (!IsDoorAnimating())
                        {
                            inTrigger = false;
                            if (button) button.Sprite.color = Color.clear;
                            player.LockInput(0.1f, true);

                            if (loadNewLevel.endOfLevel)
                            {
                                if (GameStats.stats.save.CheckSolve("Store_InvertedScreen"))
                                    if (SteamAchievements.steamAchievements)
                                        SteamAchievements.steamAchievements.TriggerAchievement(SteamAchievements.Achievements.ACHI_CHALROOM_TOPSYTURVY);
                            }

                            if (deathrun && loadNewLevel.endOfLevel)
                            {
                                // When DeathrunRoomComplete returns true, the celebration runs
                                // instead of the normal exit. The player is moved to the centre,
                                // and the level exit on the child ChallengeRoomChallengeComplete's
                                // LoadNewLevel is triggered when the cinematic completes. If there
                                // is no CelebrationCinematic child, no exit is set up.
                                if (GameStats.stats.DeathrunRoomComplete())
                                {
                                    Transform cinematicDoorHolder = challengeRoomChallenge.transform.FindChild("CelebrationCinematic");
                                    Transform celebrationParticle = challengeRoomChallenge.transform.FindChild("Player Bone/Celebration Particle");
                                    LoadNewLevel lNL = challengeRoomChallenge.transform.FindChild("ChallengeRoomChallengeComplete").GetComponent<LoadNewLevel>();

                                    StartCoroutine(PlayerToCentre());

                                    if (cinematicDoorHolder)
                                    {
                                        CinematicManager cinematicDoor = cinematicDoorHolder.GetComponent<CinematicManager>();

                                        cinematicDoor.OnCinematicComplete += lNL.SetUpLevelExit;
                                        cinematicDoor.StartCinematic();
                                    }
                                }
                                else
                                {
                                    loadNewLevel.SetUpLevelExit();
                                } 
                            }
                            else
                            {
                                loadNewLevel.SetUpLevelExit();
                            }

                            
                        }
                    }
                }


            }
        }
    }

    /// <summary>
    /// Moves the player from the main view into the challenge camera's view. The player's viewport
    /// position from the main camera is turned into the matching world point for the challenge
    /// camera. localPosition is used as a temporary store for the viewport coordinates before depth
    /// is fixed at 5.75. The player is then parented to the bone, and over about 3 seconds the bone
    /// moves to (0, -2.5, 5.75), scales from 1 to 2, and the fade sprite turns black.
    /// </summary>
    IEnumerator PlayerToCentre()
    {
        Transform challengeTrans = challengeRoomChallenge.transform;

        tk2dSprite fadeSprite = challengeTrans.FindChild("Fade").GetComponent<tk2dSprite>();
        Transform playerBone = challengeTrans.FindChild("PlayerBone");

        float lerp = 0;
        Transform playerTrans = player.transform;

        player.PlayerLocked = true;
        playerBone.localPosition = Camera.main.WorldToViewportPoint(playerTrans.position);
        playerBone.position = challengeRoomChallenge.GetComponent<Camera>().ViewportToWorldPoint(playerBone.localPosition);
        playerBone.localPosition = new Vector3(playerBone.localPosition.x, playerBone.localPosition.y, 5.75f);

        
        playerTrans.parent = playerBone;
        playerTrans.localPosition = Vector3.zero;
        Vector3 startingPos = playerBone.localPosition;
        while (lerp < 1.0f)
        {
            lerp += Time.deltaTime / 3;
            playerBone.localScale = new Vector3(1.0f + lerp, 1.0f + lerp, 1.0f + lerp);
            // Vector3.Lerp clamps its factor, so an overshoot on the last frame (lerp slightly
            // over 1) still ends exactly at the target.
            playerBone.localPosition = Vector3.Lerp(startingPos, new Vector3(0, -2.5f, 5.75f), lerp);
            fadeSprite.color = new Color(0, 0, 0, lerp);
            yield return false;
        }

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            inTrigger = true;

            if (!challengeRoomExitDoor)
            {
                // A locked entry door shows its price. An unlocked one shows the button unless its
                // door is still animating.
                if (levelState == levelState.locked)
                {
                    GameStats.stats.ui.BannerIn("To Unlock: " + GameStats.stats.ChallengeRoomPrice(challengeRoomName) + " Coins", "Interact", string.Empty, string.Empty);
                }
                else
                {
                    if (button && !IsDoorAnimating())
                    {
                        button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector2(0.0f, 0.5f), Vector3.up * 3.5f)[0];
                        button.Sprite.color = Color.white;
                    }
                }
            }
            else
            {
                if (button)
                {
                    button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector2(0.0f, 0.5f), Vector3.up * 3.5f)[0];
                    button.Sprite.color = Color.white;
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            ExitedTrigger();
        }
    }

    /// <summary>
    /// Called on trigger exit and on player death. confirmPurchase is reset even if the player was
    /// not in the trigger, so a purchase always needs two fresh presses.
    /// </summary>
    public void ExitedTrigger()
    {
        confirmPurchase = false;

        if (inTrigger)
        {
            inTrigger = false;

            if (button)
            {
                StopCoroutine("ButtonDelay");
                button.Sprite.color = Color.clear;
            }

            GameStats.stats.ui.BannerOut();
        }
    }

    /// <summary>
    /// With 5 starting lives, the fifth respawn brings the count to 0 and plays the fail animation.
    /// The flash still runs at 0 and stops only once the count goes negative.
    /// </summary>
    void OnPlayerRespawn()
    {
        playerLives--;

        if (playerLives == 0)
        {
            Animation challengeRoomChallengeAnimation = challengeRoomChallenge.GetComponentInChildren<Animation>();
            challengeRoomChallengeAnimation.Play("ChallengeRoomChallengeFail");
        }

        if (playerLives > -1)
            StartCoroutine(LifeFlash());
    }

    /// <summary>
    /// Shows lives Life1 to Life(playerLives+1), with the last one tinted red as the life just
    /// lost. For example, after the first respawn (4 lives) it shows Life1 to Life5 with Life5 red.
    /// </summary>
    IEnumerator LifeFlash()
    {
        float t = 0;
        Transform challengeTrans = challengeRoomChallenge.transform;
        GameObject life = null;
        
        for (int i = 0; i <= playerLives; i++)
        {
            Transform lifeHolder = challengeTrans.FindChild("Life" + (i + 1).ToString());
            lifeHolder.gameObject.SetActive(true);

            if (i == playerLives)
            {
                life = lifeHolder.gameObject;
                life.GetComponent<tk2dBaseSprite>().color = GameStats.stats.APixelStoryRed;
            }
        }

        // t rises to 0.999 in about 2 s. The red life is visible while t modulo 1/3 is below 1/6,
        // so it blinks three times. For example, at t=0.2 the remainder 0.2 is above 1/6, so it is
        // hidden. After a 0.5 s pause all life icons are hidden again.
        while (t < 0.999f)
        {
            t += Time.deltaTime / 2;

            t = Mathf.Clamp(t, 0.0f, 0.999f);

            life.SetActive(t % (1 / 3.0f) < (1 / 3.0f) / 2);

            yield return false;
        }

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i <= playerLives; i++)
        {
            Transform lifeHolder = challengeTrans.FindChild("Life" + (i + 1).ToString());
            lifeHolder.gameObject.SetActive(false);
        }
    }

    void PlaySprite()
    {
        tk2dSpriteAnimator doorAnimator = transform.FindChild("ChallengeRoomSprite").GetComponent<tk2dSpriteAnimator>();
        if (doorAnimator)
            doorAnimator.Play();
    }

    /// <summary>
    /// Portal doors never report animating, so they never block interaction.
    /// </summary>
    bool IsDoorAnimating()
    {
        tk2dSpriteAnimator doorAnimator = transform.FindChild("ChallengeRoomSprite").GetComponent<tk2dSpriteAnimator>();
        if (doorAnimator && doorSpriteType != DoorSpriteType.Portal)
            return doorAnimator.Playing;
        return false;
    }

    /// <summary>
    /// The room name comes from the level this door loads. "Gen0Core1" is always treated as
    /// unlocked, whatever the save says.
    /// </summary>
    void EntryDoorSetup()
    {
        challengeRoomName = loadNewLevel.nextLevelName;

        if (challengeRoomName == "Gen0Core1")
            levelState = levelState.unlocked;
        else
            levelState = GameStats.stats.save.CheckLevelState(challengeRoomName);
    }

    public void ChallengeRoomComplete()
    {
        StartCoroutine(ChallengeRoomCompleted());
    }

    /// <summary>
    /// Fades the exit door's sprite from transparent to opaque over about 2 s. It turns the
    /// BoxCollider back on only at the end, so the door cannot be used until it is fully visible.
    /// </summary>
    IEnumerator ChallengeRoomCompleted()
    {
        if(challengeRoomExitDoor)
        {
            float lerp = 0;
            tk2dSprite doorSprite = transform.FindChild("ChallengeRoomSprite").GetComponent<tk2dSprite>();
            while(lerp < 1.0f)
            { 
                lerp += Time.deltaTime / 2;
                doorSprite.color = new Color(1, 1, 1, lerp);
                yield return false;
            }

            GetComponent<BoxCollider>().enabled = true;
        }
    }

    void InteractChange(bool canInteract)
    {
        canPlayerInteract = canInteract;
    }

    /// <summary>
    /// After a purchase, the prompt reappears 2.5 s later, while the door is opening.
    /// </summary>
    IEnumerator ButtonDelay()
    {
        yield return new WaitForSeconds(2.5f);

        if (button)
        {
            button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector2(0.0f, 0.5f), Vector3.up * 3.5f)[0];
            button.Sprite.color = Color.white;
        }
    }

    /// <summary>
    /// Plays the button animation named after the input shown for "Interact" on the current device.
    /// </summary>
    void DisplayedInputChanged()
    {
        button.Play(GameInputManager.GetButtonName("Interact", true));
    }

    /// <summary>
    /// Only the display-change subscription is removed here.
    /// </summary>
    void OnDestroy()
    {
        GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
    }
}
