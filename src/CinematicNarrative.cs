/*
 * Shows a cinematic's dialogue one line at a time in the interface chat box, typing the letters
 * out on a timer with a looping talk sound, and reports each finished step to the CinematicManager
 * through ExecuteComplete. Lines come from LoadNarrative, either by specificOverwriteTextNode or
 * by level name and NarrativeNumber, and each line has the form "Name:dialogue". Execute opens the
 * chat box, and GenerateNewLetters then starts the talk animation and sound and splits the line.
 * While isActive, Update calls Read every frame: Read types letters, lets any input finish the
 * line at once, and after EndNarrativeEvent sets canMoveOn, a cancel input calls MoveOn to advance
 * lineNumber. NPCIn and NPCOut move the talking NPC in and out, and lineNumber indexes words,
 * chatBoxInfo and accents alike.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

[RequireComponent(typeof(LoadNarrative))]
public class CinematicNarrative : MonoBehaviour {

	[System.Serializable]
	public class ChatBoxInfo
	{
		public Vector2 position;
		public bool useTalker;
		public bool boxRight;
		public ChatBoxInfo(Vector2 newPos, bool talker, bool isRight)
		{
			position = newPos;
			useTalker = talker;
			boxRight = isRight;
		}
	}

	/// <summary>
	/// When not empty, this node name is the source of the lines and takes priority over
	/// NarrativeNumber.
	/// </summary>
	public string specificOverwriteTextNode;
	CinematicManager manager;
	CinematicAnimation animations;
	public Interface ui;
	public Transform talkingNPC;
	string talkingNPCAnimation;
	/// <summary>
	/// Offset in this object's local space where NPCIn places the talking NPC.
	/// </summary>
	public Vector3 NPCDragPoint = new Vector3(0.5f, 2.0f, 0.0f);
	/// <summary>
	/// Local offset where Out parks the NPC after it exits, by default far off to the side.
	/// </summary>
	public Vector3 NPCOutPoint = new Vector3(-1000.0f, 0.0f, 0.0f);
	/// <summary>
	/// Chat box offset used only when chatBoxInfo has no entries.
	/// </summary>
	public Vector2 textBoxOffset = new Vector2(2.0f, 1.0f);
	/// <summary>
	/// One entry per line. Lines past the end of the array reuse the last entry.
	/// </summary>
	public ChatBoxInfo[] chatBoxInfo;
	
	/// <summary>
	/// Portion of the current line typed so far. Read copies it to ui.writtenText every frame.
	/// </summary>
	public string text;
	List<string> words = new List<string>();
	
	/// <summary>
	/// Dialogue characters of the current line, filled by GenerateNewLetters.
	/// </summary>
	char[] letters;
	/// <summary>
	/// Seconds left until the next letter. It can go negative on a long frame, and Read then types
	/// several letters to catch up.
	/// </summary>
	float delay;
	/// <summary>
	/// Countdown after a fully typed line before the end button appears.
	/// </summary>
	float canSkipDelay;
	int currentLetter;
	public int NarrativeNumber;
	int lineNumber;
	public float skipDelay = 1.0f;
	public float letterDelay = 0.02f;
	/// <summary>
	/// Handle of the looping talk sound. -1 means no loop is playing, and GenerateNewLetters starts
	/// one only in that case.
	/// </summary>
	int talkingSoundIndex = -1;
	/// <summary>
	/// Default voice used when accents has no positive entry for the current line. 0 or below means
	/// silent.
	/// </summary>
	public int accent = 1;
	/// <summary>
	/// Per-line voice, indexed by lineNumber. A positive entry overrides accent and plays at the
	/// NPC's position.
	/// </summary>
	public List<int> accents = new List<int>();
	/// <summary>
	/// Number of Read frames that must pass before input can complete a line.
	/// </summary>
	int allowAutoCompleteFrameDelay = 1;
	[System.NonSerialized]
	public bool displayedLine;
	[System.NonSerialized]
	public bool isActive;
	public bool allowSkippableNarrative;
	[System.NonSerialized]
	public bool canMoveOn;

	public Transform TalkingNPC
	{
		get
		{
			return talkingNPC;
		}
		set
		{
			talkingNPC = value;
		}
	}

	public string TalkingNPCAnimation
	{
		get
		{
			return talkingNPCAnimation;
		}
		set
		{
			talkingNPCAnimation = value;
		}
	}
	
	void Start()
	{
	    //FIND LC UI COMPONENT IN HIERARCHY
        GameObject UI = GameObject.FindGameObjectWithTag("Interface");
        if (UI)
        {
            ui = UI.GetComponent<Interface>();
        }
		// Logs a warning only. Any delay still works.
		if (letterDelay != 0.02f)
		{
			Debug.LogWarning("Lamplight Warning: The usual setting for letter delay is 0.02, this object has a value of " + letterDelay + ".", this.gameObject);
		}
		manager = GetComponent<CinematicManager>();
		animations = GetComponent<CinematicAnimation>();
		allowSkippableNarrative = true;
		// Lines already set through Words are kept. Loading happens only when the list is empty.
		if (words == null || words.Count == 0)
		{			
			if (specificOverwriteTextNode != string.Empty)
			{
				words = GetComponent<LoadNarrative>().Lines(specificOverwriteTextNode);
			}
			else if (NarrativeNumber != 0)
			{
				words = GetComponent<LoadNarrative>().Lines(Application.loadedLevelName, "Cine", NarrativeNumber);
			}
		}
	}

	public List<string> Words
	{
		get
		{
			return words;
		}
		set
		{
			words = value;
		}
	}

	/// <summary>
	/// Also counts as a cinematic step, so calling it advances the manager.
	/// </summary>
	public void SetSkippableNarrative(bool skip)
	{
		allowSkippableNarrative = skip;
		manager.ExecuteComplete();
	}

	void Update()
	{
		// While the game is paused, neither typing nor the delay countdown advances.
		if (isActive && !Pause.gamePaused)
		{
			Read();
		}
	}
	
	/// <summary>
	/// Starts the current line: resets the typed text, flags and letter delay, then opens the chat
	/// box for lineNumber.
	/// </summary>
	public void Execute()
	{
		ShowChatBox(true);
		text = string.Empty;
		ui.writtenText = string.Empty;
		displayedLine = false;
		canMoveOn = false;
		ResetDelay();

        // If the box is already up, letters are generated now. Otherwise both handlers wait for
        // OnChatBoxAppear, and ChatBoxDisplayed is added first so the letters exist before Read
        // runs.
        if(GameStats.stats.UI.ChatBoxDisplayed)
        {
            //Skip the text box appearing phase 
            allowAutoCompleteFrameDelay = 2;
            ChatBoxDisplayed();
            isActive = true;
        }
        else
        {
            //Wait till the text box has appeared
            GameStats.stats.UI.OnChatBoxAppear += ChatBoxDisplayed;
            GameStats.stats.UI.OnChatBoxAppear += SetActive;
        }
	}

    /// <summary>
    /// Runs once the box is visible. It prepares the line and reports the step, while typing itself
    /// starts through isActive.
    /// </summary>
    void ChatBoxDisplayed()
    {
        GenerateNewLetters();
        manager.ExecuteComplete();
    }
    void SetActive()
    {
        isActive = true;
    }
	
	/// <summary>
	/// Per-frame step. While the line is unfinished it types letters or completes them on input.
	/// Once the line is finished and canMoveOn is set, it shows the end button after canSkipDelay
	/// and waits for cancel to call MoveOn.
	/// </summary>
	void Read()
	{
		if (!displayedLine)
		{
			if (ui.showingEndButton)
			{
				ui.EndButtonOut();
			}
			if (allowAutoCompleteFrameDelay > 0)
			{
				allowAutoCompleteFrameDelay--;
			}

            // Any input completes the line immediately, but only once the box is shown and the
            // frame delay has run out.
            if (GameInputManager.AnyInputDownThisFrame && ui.ChatBoxDisplayed && allowAutoCompleteFrameDelay <= 0)
            {
                LevelAudioManager.Delete(talkingSoundIndex);
                talkingSoundIndex = -1;
                // Shows the whole line at once. currentLetter is left where it was, because
                // displayedLine now stops further typing.
                text = new string(letters);
                displayedLine = true;
                CinematicAnimation talkingAnimations = GetComponent<CinematicAnimation>();
                if (talkingAnimations)
                {
                    talkingAnimations.StopTalkAnimation();
                }
                if (!ui.showingEndButton)
                {
                    ui.EndButtonIn(false);
                }
                // Makes delay positive so the typing branch below takes its countdown path this
                // frame and does not append letters after the full line.
                ResetDelay();
            }

            if (delay <= 0)
			{
				// Catch-up loop. For example, with letterDelay 0.02, delay 0.02 and a 0.05 s
				// frame, delay first drops to -0.03. On the next frame DelayWrap gives -0.01 (one
				// letter) and then 0.01 (a second letter), and the loop stops.
				do
				{
					DelayWrap();
					if (!AddNextLetter())
					{
					    break;
					}
				} while (delay < 0);
				
				// The last letter was just typed: stop the sound and the talk animation and mark
				// the line done.
				if (currentLetter == letters.Length)
				{
					LevelAudioManager.Delete(talkingSoundIndex);
					talkingSoundIndex = -1;
					displayedLine = true;
					CinematicAnimation talkingAnimations = GetComponent<CinematicAnimation>();
					if (talkingAnimations)
					{
						talkingAnimations.StopTalkAnimation();
					}
					if (skipDelay <= 0)
					{
						if (!ui.showingEndButton)
						{
							ui.EndButtonIn(false);
						}
					}
					else
					{
						// For example, skipDelay 1.0 waits 0.1 s after canMoveOn before the end
						// button appears. With skipDelay 0 or below the button appears at once.
						canSkipDelay = skipDelay / 10;
					}					
				}
			}
			else
			{
				delay -= Time.deltaTime;
			}
			
			ui.writtenText = text;
		}
		else if (canMoveOn)
		{
			if (canSkipDelay > 0)
			{
				canSkipDelay -= Time.deltaTime;
				if (canSkipDelay <= 0 && !ui.showingEndButton)
				{
					ui.EndButtonIn(false);
				}
			}
			else if (GameInputManager.CancelInput && allowSkippableNarrative == true)
			{
				MoveOn();
			}
		}
	}

	/// <summary>
	/// Ends the current line from outside without waiting for input, optionally closing the chat
	/// box first.
	/// </summary>
	public void ForceMoveOn(bool closeChatBox)
	{
		if (closeChatBox && ui.ChatBoxDisplayed) 
		{
			ui.ChatBoxOut();
		}
		LevelAudioManager.Delete(talkingSoundIndex);
		talkingSoundIndex = -1;
		MoveOn();
	}
	
	/// <summary>
	/// Clears the line and advances lineNumber, so the next Execute and ShowChatBox use the next
	/// line's text, chat box entry and accent.
	/// </summary>
	void MoveOn()
	{
		text = string.Empty;
		isActive = false;
		ui.writtenText = string.Empty;
		ShowEndNarrativeButton(false);
		lineNumber++;
		manager.ExecuteComplete();
	}
	
	/// <summary>
	/// Prepares the line at lineNumber. It chooses the talk clip by generation and level, starts
	/// the talk sound, sets the speaker name and fills letters.
	/// </summary>
	void GenerateNewLetters()
	{
		//LOOK FOR TALKER AND PLAY ANIMATION SWITCHING TO BEGIN
		if (talkingNPC)
		{
		    CinematicAnimation talkingAnimations = GetComponent<CinematicAnimation>();
			// Generation 3 uses SmoothMoves BoneAnimation, the Hub accepts either BoneAnimation or
			// tk2d, and all other levels use tk2d. The clip is talkingNPCAnimation when set,
			// otherwise the NPC name followed by "Talk".
			if (GameStats.stats.GenInt == 3)
			{

                BoneAnimation anim = talkingNPC.GetComponent<BoneAnimation>();
				if (anim)
				{
				    if (talkingNPCAnimation != null && talkingNPCAnimation != string.Empty)
				    {
				        anim.Play(talkingNPCAnimation);
                        talkingAnimations.SetTalker(null, anim, talkingNPCAnimation);
				    }
				    else
				    {
				        anim.Play(talkingNPC.name + "Talk");
                        talkingAnimations.SetTalker(null, anim, talkingNPC.name + "Talk");
				    }					
				}
			}
			     
			else if (Application.loadedLevelName == "Hub")
			{
                BoneAnimation boneAnim = talkingNPC.GetComponent<BoneAnimation>();
                tk2dSpriteAnimator spriteAnim = talkingNPC.GetComponent<tk2dSpriteAnimator>();
        
                if (boneAnim)
                {
                    if (talkingNPCAnimation != null && talkingNPCAnimation != string.Empty)
                    {
                        boneAnim.Play(talkingNPCAnimation);
                        talkingAnimations.SetTalker(null, boneAnim, talkingNPCAnimation);
                    }
                    else
                    {
                        boneAnim.Play(talkingNPC.name + "Talk");
                        talkingAnimations.SetTalker(null, boneAnim, talkingNPC.name + "Talk");
                    }
                }
                else if(spriteAnim)
                {
                    if (talkingNPCAnimation != null && talkingNPCAnimation != string.Empty)
                    {
                        spriteAnim.Play(talkingNPCAnimation);
                        talkingAnimations.SetTalker(spriteAnim, null, talkingNPCAnimation);
                    }
                    else
                    {
                        spriteAnim.Play(talkingNPC.name + "Talk");
                        talkingAnimations.SetTalker(spriteAnim, null, talkingNPC.name + "Talk");
                    }
                }
			}
			else
			{
                tk2dSpriteAnimator anim = talkingNPC.GetComponent<tk2dSpriteAnimator>();
                if (anim)
				{
					if (talkingNPCAnimation != null && talkingNPCAnimation != string.Empty)
					{
						anim.Play(talkingNPCAnimation);
						talkingAnimations.SetTalker(anim, null, talkingNPCAnimation);
					}
					else
					{
						anim.Play(talkingNPC.name + "Talk");
						talkingAnimations.SetTalker(anim, null, talkingNPC.name + "Talk");
					}
                }
            }
		}
		
		//MAKE SURE SPEECH HAPPENS
		if (accents.Count > lineNumber && accents[lineNumber] > 0)
		{
			if (talkingSoundIndex < 0)
			{
				talkingSoundIndex = LevelAudioManager.NPCTalkLoop(true, talkingNPC.position, accents[lineNumber]);
			}
		}
		else if (accent > 0)
		{
			if (talkingSoundIndex < 0)
			{
				talkingSoundIndex = LevelAudioManager.NPCTalkLoop(true, accent);
			}
		}

		//LAMPLIGHT UI	
		if (ui.showingEndButton)
		{
			ui.EndButtonOut();
		}

        //DISPLAY NAME
        string[] nameSplit = words[lineNumber].Split(new char[] { ':' });

        if (nameSplit[0] != null)
        {
            // After Gen4Core1 is completed, and outside Gen4Core2, any name containing "Search" is
            // shown as "Search Hologram".
            if (Application.loadedLevelName != "Gen4Core2" && GameStats.stats.save.CheckLevelState("Gen4Core1") == GameStats.Levels.levelState.completed)
            {
                if (nameSplit[0].Contains("Search"))
                {
                    nameSplit[0] = "Search Hologram";
                }
            }
        }
        ui.NameText = nameSplit[0];
        
        //EXTRACT DIALOGUE WORDS
        if (nameSplit.Length > 1)
        {
            letters = nameSplit[1].ToCharArray();
        }
        else
        {
            letters = new char[1];
            letters[0] = ' ';
        }
        
        currentLetter = 0;

	}
	
	void ResetDelay()
	{
		delay = letterDelay;
	}
	
	/// <summary>
	/// Adds to delay instead of resetting it, so time overshoot from a long frame carries over into
	/// the next letter.
	/// </summary>
	void DelayWrap()
	{
		delay += letterDelay;
	}
	
	/// <summary>
	/// Appends one letter and returns true. Returns false when none are left, and stops the talk
	/// sound in that case.
	/// </summary>
	bool AddNextLetter ()
	{
		if (currentLetter < letters.Length)
		{
			text += letters[currentLetter];
			switch (letters[currentLetter])
			{
				// Sentence-ending punctuation adds a 0.2 s pause and pauses the talk sound for as
				// long. A comma adds 0.1 s.
				case '.' :
				case '!' :
				case '?' :
					delay += 0.2f;
					LevelAudioManager.Pause(talkingSoundIndex, 0.2f);
				break;
				
				case ',' :
					delay += 0.1f;
					LevelAudioManager.Pause(talkingSoundIndex, 0.1f);
				break;
				
				default :
				break;
			}
			currentLetter++;
			return true;
		}
		LevelAudioManager.Delete(talkingSoundIndex);
		talkingSoundIndex = -1;
		return false;
	}
	
	public void EndNarrativeEvent()
	{
		canMoveOn = true;
	}
	
	/// <summary>
	/// Returns to the first line for a replay of the cinematic.
	/// </summary>
	public void DoReset()
	{
		lineNumber = 0;
	}
	

	/// <summary>
	/// Plays the NPC's enter animation, moves it to NPCDragPoint, and reports the step at once
	/// without waiting for the animation to end.
	/// </summary>
	public void NPCIn()
	{
		if (talkingNPC)
		{
			//MAKE PLAYER SPEAK AND GET RID OF ANIMATIONS THAT CAN PLAY
			if (GameStats.stats.GenInt == 3)
			{
				BoneAnimation anim = talkingNPC.GetComponent<BoneAnimation>();
				if (anim)
				{
					anim.Play("SearchEnter");
					StartCoroutine("IdleAfterIn", anim["SearchEnter"].length);
				}
			}
			else
			{
                tk2dSpriteAnimator NPCSprite = talkingNPC.GetComponent<tk2dSpriteAnimator>();
				if (NPCSprite)
				{
					NPCSprite.Play("SearchEnter");
                    tk2dSpriteAnimationClip clip = NPCSprite.Library.GetClipByName("SearchEnter");
					// The tk2d clip length is frames divided by fps, for example 30 frames at 15
					// fps is 2 s.
					StartCoroutine("IdleAfterIn", clip.frames.Length / clip.fps);
				}
			}			
			talkingNPC.position = transform.TransformPoint(NPCDragPoint);
			LevelAudioManager.Play("Rezzing In", 15.0f, talkingNPC.position);
			manager.ExecuteComplete();			
		}
	}

    /// <summary>
    /// After the enter animation's length, switches to idle only if an "Enter" clip is still
    /// playing, so a talk animation started in the meantime is not replaced.
    /// </summary>
    IEnumerator IdleAfterIn(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

		if (GameStats.stats.GenInt == 3)
		{
			BoneAnimation anim = talkingNPC.GetComponent<BoneAnimation>();
            if (anim && anim.CurrentClip().name.Contains("Enter"))
			{
				anim.Play("SearchIdle");
			}
		}
		else
		{
            tk2dSpriteAnimator NPCSprite = talkingNPC.GetComponent<tk2dSpriteAnimator>();
            if (NPCSprite && NPCSprite.CurrentClip.name.Contains("Enter"))
			{
                NPCSprite.Play("SearchIdle");
			}
		}
    }


	/// <summary>
	/// Plays the exit animation, and Out moves the NPC away 1.67 s later. For BoneAnimation, an
	/// "Enter" user trigger also switches it to idle.
	/// </summary>
	public void NPCOut()
	{
		if (talkingNPC)
		{
			if (GameStats.stats.GenInt == 3)
			{
				BoneAnimation anim = talkingNPC.GetComponent<BoneAnimation>();
				if (anim)
				{
					anim.Play("SearchExit");
					if (anim)
					{
						anim.RegisterUserTriggerDelegate(AnimationTriggerDelegate);
					}
				}
			}
			else
			{
                tk2dSpriteAnimator NPCSprite = talkingNPC.GetComponent<tk2dSpriteAnimator>();
				if (NPCSprite)
				{
					NPCSprite.Play("SearchExit");
				}
			}
			StartCoroutine("Out", 1.67f);
		}
	}
    /// <summary>
    /// Handles the first "Enter" trigger by playing idle, then unregisters itself so it fires once
    /// per NPCOut.
    /// </summary>
    void AnimationTriggerDelegate(UserTriggerEvent newEvent)
    {
        if (newEvent.tag == "Enter")
        {
            BoneAnimation anim = talkingNPC.GetComponent<BoneAnimation>();
            anim.Play("SearchIdle");
            anim.UnregisterUserTriggerDelegate(AnimationTriggerDelegate);
        }
    }	

	/// <summary>
	/// The sound plays before the wait. The NPC moves only after the wait, and the step is reported
	/// then.
	/// </summary>
	IEnumerator Out (float wait)
	{
		LevelAudioManager.Play("Rezzing In", 15.0f, talkingNPC.position);
		yield return new WaitForSeconds(wait);
		talkingNPC.position = transform.TransformPoint(NPCOutPoint);
		manager.ExecuteComplete();
	}
	
	/// <summary>
	/// Loads the lines here as well when they are still empty, and logs an error if neither source
	/// is set. Then it opens the box using the chatBoxInfo entry for lineNumber.
	/// </summary>
	public void ShowChatBox(bool doShow)
	{
		if (doShow)
		{
			if (words == null || words.Count == 0)
            {
                if (specificOverwriteTextNode != string.Empty)
                {
                    words = GetComponent<LoadNarrative>().Lines(specificOverwriteTextNode);
                }
                else if (NarrativeNumber == 0)
                {
                    Debug.LogError("Lamplight Error: Narrative number for this cinematic narrative has not been set");
                }
                else
                {
                    words = GetComponent<LoadNarrative>().Lines(Application.loadedLevelName, "Cine", NarrativeNumber);
                }
	        }

            // For example, with 2 entries, line index 4 uses entry 1.
            if (chatBoxInfo.Length > lineNumber)
            {
                ui.ChatBoxIn(chatBoxInfo[lineNumber].useTalker ? talkingNPC : null, chatBoxInfo[lineNumber].position, chatBoxInfo[lineNumber].boxRight);
            }
            else if (chatBoxInfo.Length > 0)
            {
                ui.ChatBoxIn(chatBoxInfo[chatBoxInfo.Length - 1].useTalker ? talkingNPC : null, chatBoxInfo[chatBoxInfo.Length - 1].position, chatBoxInfo[chatBoxInfo.Length - 1].boxRight);
            }
            else
            {
                ui.ChatBoxIn(talkingNPC, new Vector2(textBoxOffset.x, textBoxOffset.y));
            }					
		}
		else
		{
			ui.ChatBoxOut ();				
		} 
	}

	public void ShowEndNarrativeButton(bool doShow)
	{
		if (doShow)
		{
			ui.EndButtonIn(false);
		}
		else
		{
			ui.EndButtonOut();
		}
	}
}
