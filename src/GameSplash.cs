/*
 * Runs a timed splash screen through four stages driven by Update: wait for an initial delay, fade
 * in through the shared FadeboxScript, stay on screen, then fade out and load the next scene.
 * Awake turns the configured durations into absolute deadlines plus a hard-cap time after which
 * the scene loads regardless of stage, unless input is awaited. Input during the on-screen stage
 * can skip ahead, choose an alternative demo scene, or, when searchTalking is set, step through
 * lines of text animated in by the WordsIn coroutine. The public audio and object methods take
 * string arguments and act on LevelAudioManager or child objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameSplash : MonoBehaviour
{
    // Intro Splash
    public TextMesh text;
    Transform textTransform;
    public bool insomniaDemoStartScreen;
    public bool insomniaDemoCredits;
    public GameObject insomniaChallengeRoomTitle;
    public GameObject insomniaNormalTitle;

    public bool searchTalking;
    bool challengeRoomOptional;

    // For all Splashes, including intro and game splashes
    public bool skippable;
    public bool onlySkippableWithGamesave;
    public bool waitForInput;
    public bool toLoadScene;
    public float initialDelay;
    public float fadeInTime;
    public float onScreenTime;
    public float fadeOutTime;
    float hardCapLoadNewLevelTime;

    public bool fadeListenerIn = true;
    public bool fadeListenerOut = true;
    
    //lerper
    float lerp;

    public List<string> lines = new List<string>(); // Lines you want to show to the player
    public string nextScene; // Next scene to load after showing the splash screen

    /// <summary>
    /// 0 waiting, 1 fading in, 2 on screen, 3 fading out; skip input only acts in stage 2.
    /// </summary>
    int stage;
    /// <summary>
    /// Index into lines of the line currently shown when searchTalking is set.
    /// </summary>
    int lineNumber;

    //For looping audio during cutscene
    public Dictionary<string, int> LoopingIndexes = new Dictionary<string, int>();

    void Awake()
    {
        if (insomniaDemoStartScreen) {
            int DemoState = PlayerPrefs.GetInt("DemoState", 0);
            // A stored DemoState of 0 or 1, including no saved value, leads to the core splash;
            // any other value goes to the challenge room.
            if (DemoState == 0 || DemoState == 1) {
                nextScene = "Gen1Core1SplashDemo";
            } else {
                nextScene = "Gen1Chal1Demo";
            }
        }
        if (insomniaDemoCredits) {
            int DemoState = PlayerPrefs.GetInt("DemoState", 0);
            // Only DemoState 0 shows the challenge-room title and lets the Interact input choose
            // the challenge scene instead.
            if (DemoState == 0) {
                insomniaChallengeRoomTitle.SetActive(true);
                insomniaNormalTitle.SetActive(false);
                challengeRoomOptional = true;
            } else {
                insomniaChallengeRoomTitle.SetActive(false);
                insomniaNormalTitle.SetActive(true);
                challengeRoomOptional = false;
            }
        }

        if (searchTalking) {
            if (!text) {
                Transform temp = transform.FindChild("Disclaimer Text");
                if (temp) {
                    text = temp.GetComponent<TextMesh>();
                    textTransform = text.transform;
                }
            } 
            else {
                textTransform = text.transform;
            }
            StartCoroutine(WordsIn());
        }
        // The cap uses the relative durations before initialDelay is made absolute on the next
        // line; swapping the two lines would add Time.time twice. Example: at time 0 with
        // durations 1, 1, 3 and 1 the cap is 7 seconds.
        hardCapLoadNewLevelTime = Time.time + initialDelay + fadeInTime + onScreenTime + fadeOutTime + 1.0f;
        initialDelay += Time.time;
    }

    void Start()
    {
        // Overrides the inspector value with whether a save file exists.
        if (onlySkippableWithGamesave)
            skippable = SaveLoad.HasSaveFile();
    }

    void Update()
    {
        // Hard cap load new level
        if (!waitForInput && Time.time > hardCapLoadNewLevelTime) {
            FadeboxScript.fadebox.Alpha = 1.0f;
            LoadNextScene();
        }
        
        // Check if player wants to skip SplashScreen
        if (skippable || waitForInput) {
            if (GameInputManager.AnyInputDownThisFrame && stage == 2) {
                if (challengeRoomOptional && GameInputManager.InteractInput) {
                    nextScene = "Gen1Chal1Demo";
                    stage = 3;
                    FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, fadeOutTime, fadeListenerOut);
                }
                else if (searchTalking) {
                    if(stage > 1) {
                        if(lerp < 1.0f) {
                            // Pressing during the text animation pushes lerp near its end so the
                            // running WordsIn finishes on its next step instead of advancing the
                            // line. A new line starts only once lerp has reached 1, so two WordsIn
                            // never run together.
                            lerp = 0.99f;
                        }
                        else {
                            lineNumber++;
                            // After the last line the screen fades out.
                            if (lineNumber >= lines.Count) {
                                stage = 3;
                                FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, fadeOutTime, fadeListenerOut);
                            } 
                            else {
                                StartCoroutine(WordsIn());
                            }
                        }
                    }
                }
                else {
                    stage = 3;
                    FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, fadeOutTime, fadeListenerOut);
                }
            } 
        }

        switch (stage) {
            case 0: {
                if (Time.time > initialDelay) {
                    stage = 1;
                    FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameIn, fadeInTime, fadeListenerIn);
                }
            } break;
            case 1: { // Fading In
                // The fade counts as done within 0.02 of the target and is snapped there;
                // onScreenTime then becomes an absolute deadline.
                if (FadeboxScript.fadebox.Alpha < 0.02f) {
                    FadeboxScript.fadebox.Alpha = 0.0f;
                    stage = 2; 
                    onScreenTime += Time.time;
                }
            } break;
            case 2: { // On Screen
                if (!waitForInput && Time.time > onScreenTime) {
                    stage = 3;
                    FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, fadeOutTime, fadeListenerOut);
                }
            } break;
            case 3: { // Fading Out
                if (FadeboxScript.fadebox.Alpha > 0.98f) {
                    FadeboxScript.fadebox.Alpha = 1.0f;
                    LoadNextScene();
                }
            } break;
        }
    }

    void LoadNextScene()
    {
        // Clears skippable so later input no longer triggers a skip.
        skippable = false;
        // ExitGame quits instead of loading. With toLoadScene and a GameStats instance, the target
        // is stored in GameStats and the intermediate LoadScene is loaded instead.
        if (nextScene != "ExitGame") {
            if (toLoadScene && GameStats.stats != null) {
                GameStats.stats.nextScene = nextScene;
                Application.LoadLevel("LoadScene");
            } else {
                Application.LoadLevel(nextScene);
            }
        } else {
            Application.Quit();
        }
    }

    public void PlayAudio(string clip)
    {
        LevelAudioManager.Play(clip);
    }

    /// <summary>
    /// Shows the current line and over about half a second, since lerp grows by twice the frame
    /// time, fades its alpha from 0 to 1 while moving it in world space from y -1 to y 0 at z 2.
    /// </summary>
    IEnumerator WordsIn()
    {
        lerp = 0;
        text.text = lines[lineNumber];
        while (lerp < 1.0f) {
            lerp += Time.deltaTime * 2;
            text.color = Color.Lerp(new Color(1, 1, 1, 0.0f), Color.white, lerp);
			textTransform.position = Vector3.Lerp(new Vector3(0, -1, 2), new Vector3(0, 0, 2), lerp);
            yield return false;
        }
    }

    public void PlayLoopedAudio(string clip)
    {
    	// Expects a key and a clip name joined by a hyphen; the loop index from PlayLoop is stored
    	// under the key for DeleteAudio. Text after a second hyphen is dropped, and Dictionary.Add
    	// throws if the key is already stored.
    	string[] split=clip.Split('-');
    	if(split.Length>1)
    		LoopingIndexes.Add(split[0],LevelAudioManager.PlayLoop(split[1]));
    }
    
    
    public void DeleteAudio(string key) {
    	// The dictionary indexer throws if the key was never added or was already removed.
    	LevelAudioManager.Delete(LoopingIndexes[key]);
    	LoopingIndexes.Remove(key);
    }

    public void ActivateObject(string objectName) {
        // FindChild returns null for an unknown name, so a wrong name throws here; the same holds
        // for DeactivateObject.
        transform.FindChild(objectName).gameObject.SetActive(true);
    }

    public void DeactivateObject(string objectName) {
        transform.FindChild(objectName).gameObject.SetActive(false);
    }



}
