/*
 * Drives a level exit: when a player enters the trigger, or another script calls SetUpLevelExit,
 * it locks player input and starts the screen fade. For most exit methods it also sets ending, so
 * Update walks each player toward the trigger's x position. Once every player is within leeway,
 * and for a pipe once the first child has slid up to local y 3, LoadNextLevel starts a single
 * time. It waits out the fade, stores position or checkpoint data in GameStats if asked, and hands
 * the destination scene name to GameStats.stats.EndLevel. The Mural method skips the walk and
 * records section, position and checkpoint at once, and that branch starts no load. players and
 * playerScripts are filled index for index and shared by the trigger, Update and the coroutine.
 */
using UnityEngine;
using System.Linq;
using System.Collections;

public class LoadNewLevel : MonoBehaviour {

    #region Variables

    /// <summary>
    /// First child of this object, read in Start only for the Pipe method; Update raises it toward
    /// local (0, 3, 0) before the load begins.
    /// </summary>
    private Transform pipe;
    
    private Transform[] players;

    /// <summary>
    /// Set by SetUpLevelExit for every method except Mural; while it is true, Update steers players
    /// and checks whether they have reached the exit.
    /// </summary>
    private bool ending = false;
    /// <summary>
    /// Guards the single start of LoadNextLevel, because Update keeps running every frame after all
    /// players have arrived.
    /// </summary>
    private bool finished = false;
    private PlayerController[] playerScripts;

    /// <summary>
    /// Horizontal distance from the exit's x within which a player counts as arrived; e.g. with
    /// leeway 0.5 and the exit at x 10, a player at 10.4 is left alone and one at 9.3 is steered
    /// right.
    /// </summary>
    public float leeway;
    /// <summary>
    /// Extra seconds passed to the fade and added to the 2-second wait in LoadNextLevel.
    /// </summary>
    public float fadeboxDelay = 0.0f;
    /// <summary>
    /// Invoked once in LoadNextLevel, after the wait and before any GameStats writes.
    /// </summary>
    public System.Action OnLevelLoad;

    public enum ExitMethod { Pipe, Door, Fade, Mural, Invert, ScreenBlip, Portal }
    public ExitMethod exitMethod;
    public enum NextLevel { Level, HUB, UpgradeRoom, Credits, LastLevel }
    public NextLevel nextLevel;
    public string nextLevelName;
    public bool endOfLevel = false;

    public bool storePlayerPosition = false;
    public bool saveGame = true;
    /// <summary>
    /// When true, entering the trigger only collects the players, and another script must call
    /// SetUpLevelExit.
    /// </summary>
    public bool callSetupExternally = false;
    public bool seamlessLoad = false;

    public enum SpawnTypePriority { LastPosition, LastCheckpoint }
    public SpawnTypePriority spawnTypePriority;

    #endregion

    private void Start () {
        if (exitMethod == ExitMethod.Pipe) {
            pipe = transform.GetChild (0);
        }
    }
    #region Update
    private void Update () {
        if (ending) {
            // Any player still outside leeway clears this, so the exit only proceeds when all
            // players are in range; for Fade, Invert and ScreenBlip nothing clears it, so the load
            // starts on the first frame.
            bool reachedMid = true;
            for (int i = 0; i < players.Length; i++) {
                if (exitMethod == ExitMethod.Pipe || exitMethod == ExitMethod.Door || exitMethod == ExitMethod.Portal) {
                    if (Mathf.Abs(players[i].position.x - transform.position.x) > leeway) {
                        if (players[i].position.x < transform.position.x) {
                            // A player left of the exit is driven with the third flag set; the
                            // branch below sets the second flag for a player right of it.
                            playerScripts[i].SetInput(false, false, true, false, false, false);
                        } else if (players[i].position.x > transform.position.x) {
                            playerScripts[i].SetInput(false, true, false, false, false, false);
                        }
                        reachedMid = false;
                    }
                }
            }
            if (reachedMid) {
                // The pipe moves toward local y 3 at 8 units per second and the load waits until
                // it arrives; from y 0 that takes about 0.375 s.
                if (exitMethod == ExitMethod.Pipe && pipe.localPosition != new Vector3(0, 3.0f, 0)) {
                    pipe.localPosition = Vector3.MoveTowards (pipe.localPosition, new Vector3 (0, 3.0f, 0), 8.0f * Time.deltaTime);
                } else if (!finished) {
                    finished = true;
                    StartCoroutine (LoadNextLevel ());
                    
                    for (int i = 0; i < playerScripts.Length; i++) {
                        if (exitMethod == ExitMethod.Door) {
                            LevelAudioManager.Play("Challenge Door Enter");
                            playerScripts[i].GetComponent<Animations> ().ChangeAnimation ("enterDoor");
                        } else if (exitMethod == ExitMethod.Portal) {
                            LevelAudioManager.Play("Portal Enter");
                            playerScripts[i].GetComponent<Animations> ().ChangeAnimation ("enterPortal");
                        }
                        if (playerScripts[i])
                        playerScripts[i].LockMovementTime(10, false);
                    }
                }
                // Runs on every frame while reachedMid holds, both during the pipe slide and after
                // the load has started, lifting players at 16 units per second.
                if (exitMethod == ExitMethod.Pipe) {
                    for (int i = 0; i < players.Length; i++) {
                        players[i].position += new Vector3 (0, 16.0f * Time.deltaTime, 0);
                    }
                }
            }
        }
    }
    #endregion

    #region Trigger

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            // Collects every Player-tagged object, not just the one that entered, so all players
            // are walked to the exit together.
            players = GameObject.FindGameObjectsWithTag("Player").Select(go => go.transform).ToArray();

            if (!callSetupExternally) {
                SetUpLevelExit();
            }
        }
    }

    /// <summary>
    /// Fills playerScripts in the same order as players, and Update and LoadNextLevel rely on that
    /// pairing.
    /// </summary>
    public void SetUpLevelExit() {
        GameStats.stats.UI.BannerOut();

        // Covers external calls made before any trigger contact, when players has not been filled
        // yet.
        if (players == null || players.Length == 0) {
            players = GameObject.FindGameObjectsWithTag("Player").Select(go => go.transform).ToArray();
        }

        playerScripts = new PlayerController[players.Length];

        if (exitMethod != ExitMethod.Mural) {
            ending = true;
            for (int i = 0; i < players.Length; i++) {
                playerScripts[i] = players[i].GetComponent<PlayerController> ();
                playerScripts[i].LockInput(0.1f, true);
            }
            // ScreenBlip fades with a duration of 0; the other methods fade over 2 s, delayed by
            // fadeboxDelay when it is positive.
            if (exitMethod == ExitMethod.ScreenBlip) {
                FadeboxScript.fadebox.SetFadebox (FadeboxScript.FadeboxState.fadingGameOut, 0);
            } else if (fadeboxDelay > 0) {
                FadeboxScript.fadebox.SetFadebox (FadeboxScript.FadeboxState.fadingGameOut, 2.0f, fadeboxDelay);
            } else {
                FadeboxScript.fadebox.SetFadebox (FadeboxScript.FadeboxState.fadingGameOut, 2.0f);
            }
            // The invert effect runs alongside the normal walk and load.
            if (exitMethod == ExitMethod.Invert) {
                StartCoroutine (InvertAndTear ());
            }
        }
        else {
            // Mural records progress right away instead of walking players; with several players,
            // the last one's position and checkpoint are the ones kept, and UnlockedMuralRoom and
            // EndLevelFinalGem are called once per player.
            for (int i = 0; i < players.Length; i++) {
                playerScripts[i] = players[i].GetComponent<PlayerController>();
                playerScripts[i].LockInput(0.1f, true);
                // The section index is not recorded in scenes whose name contains "Chal".
                if (!Application.loadedLevelName.Contains("Chal")) {
                    GameStats.stats.lastSectionIndex = GameObject.FindGameObjectWithTag("MapManager").GetComponent<MapManager>().SectionIndex;
                }
                GameStats.stats.lastPlayerPos = playerScripts[i].transform.position;

                //Store checkpoint if applicable
                PlayerMechanics playerMech = playerScripts[i].GetComponent<PlayerMechanics>();
                if (playerMech.ActiveCheckpoint) {
                    Debug.Log("Active CP: " + playerMech.ActiveCheckpoint.Name);
                    GameStats.stats.lastCheckpoint = playerMech.ActiveCheckpoint.Name;
                }
                GameStats.stats.save.UnlockedMuralRoom();
                GameStats.stats.EndLevelFinalGem(Application.loadedLevelName);
            }
        }
    }

    private IEnumerator InvertAndTear () {
        InvertPostProcessScript invert = Camera.main.GetComponent<InvertPostProcessScript>();
        // If the main camera has no InvertPostProcessScript, the coroutine does nothing.
        if (invert) {
            invert.enabled = true;
            yield return new WaitForSeconds(2.0f);
            // After 2 s, the first Player found is moved to local y -200 and the camera target is
            // set to its current position, with this exit's object passed in.
            GameObject.FindGameObjectWithTag("Player").transform.localPosition = new Vector3(0, -200, 0);
            Cam cam = Camera.main.GetComponent<Cam>();
            cam.SetCameraTarget(cam.transform.position, 12, 18, cam.ZoomTarget, cam.cameraZoomSpeed, false, false, cam.bounds, this.gameObject);
            invert.enabled = false;
        }
    }

    private IEnumerator LoadNextLevel () {
        // Matches the fade started in SetUpLevelExit: 2 s plus fadeboxDelay.
        yield return new WaitForSeconds (2.0f + fadeboxDelay);
        if (OnLevelLoad != null) {
            OnLevelLoad();
        }

        if (storePlayerPosition) {
            // Only the first player's position and checkpoint are saved.
            GameStats.stats.lastPlayerPos = players[0].position;

            //Store checkpoint if applicable
            PlayerMechanics playerMech = players[0].GetComponent<PlayerMechanics>();
            if (playerMech.ActiveCheckpoint) {
                GameStats.stats.lastCheckpoint = playerMech.ActiveCheckpoint.Name;
            }

            GameStats.stats.lastSectionIndex = GameObject.FindGameObjectWithTag("MapManager").GetComponent<MapManager>().SectionIndex;
        }

        Camera mainCam = Camera.main;
        if (mainCam) {
            Cam camScript = mainCam.GetComponent<Cam>();
            if(camScript != null) {
                camScript.StopShake();
            }
        }

        // Maps nextLevel to a scene name: Level uses nextLevelName, LastLevel uses
        // GameStats.stats.LastLevel, and the others use fixed names.
        if (nextLevel == NextLevel.UpgradeRoom) {
            GameStats.stats.EndLevel(Application.loadedLevelName, "UpgradeRoom", endOfLevel, saveGame);
        } else if (nextLevel == NextLevel.Credits) {
            GameStats.stats.EndLevel(Application.loadedLevelName, "Credits", endOfLevel, saveGame);
        } else if (nextLevel == NextLevel.LastLevel) {
            // Sets returningToLevel, and also returnToCheckpoint when spawnTypePriority is
            // LastCheckpoint.
            GameStats.stats.returningToLevel = true;

            if(spawnTypePriority == SpawnTypePriority.LastCheckpoint) {
                GameStats.stats.returnToCheckpoint = true;
            }

            GameStats.stats.EndLevel(Application.loadedLevelName, GameStats.stats.LastLevel, endOfLevel, saveGame);
        } else if (nextLevel == NextLevel.HUB) {
            GameStats.stats.EndLevel(Application.loadedLevelName, "Hub", endOfLevel, saveGame);
        } else if (nextLevel == NextLevel.Level) {
            if (seamlessLoad) {
                // Seamless loads pass two extra arguments, true and 0, to EndLevel.
                GameStats.stats.EndLevel(Application.loadedLevelName, nextLevelName, (endOfLevel), saveGame, true, 0);
            } else {
                GameStats.stats.EndLevel(Application.loadedLevelName, nextLevelName, (endOfLevel), saveGame);
            }
        }
    }
    #endregion

    /// <summary>
    /// Redirects this exit to the next deathrun challenge room from GameStats and turns off saving;
    /// it only takes effect if called before LoadNextLevel reads these fields.
    /// </summary>
    public void DeathrunActive () {
        nextLevel = NextLevel.Level;
        nextLevelName = GameStats.stats.GetNextDeathrunChallengeRoom ();
        saveGame = false;
    }

	
}
