/*
 * Turns named animation requests for the player character into clip playback. ChangeAnimation maps
 * a string to an animationState, SetAnimation stores it, and DecideAnimationTexture picks a clip
 * name from that state plus the hat and slow flags and passes it to applyAnimation. Awake picks
 * the backend once by character generation: gen3 uses a SmoothMoves BoneAnimation and every other
 * generation a tk2dSpriteAnimator. End-of-clip callbacks send land, heavyLand and celebration back
 * to idle and move a gen3 jump into jumpLoop. savedFrame and savedTime carry the playback position
 * across one clip switch, so a hat swap can continue mid-clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class Animations : MonoBehaviour
{
    /// <summary>
    /// Read once in Awake; every backend branch below tests it, and only gen3 is treated
    /// differently.
    /// </summary>
    private PlayerMechanics.CharacterGenerations gen;
    public tk2dSpriteAnimation cinematicAnimations;
    /// <summary>
    /// Assigned only for non-gen3 characters, while anim is assigned only for gen3, so the other
    /// field stays null and each use must sit behind a generation check.
    /// </summary>
    private tk2dSpriteAnimator sprite;

    private SmoothMoves.BoneAnimation anim;
	
	private PlayerMechanics playerMechanics;
	private PlayerController playerController;

 	public enum animationState
	{
        idle,
        run,
        jump,
        fall,
        longFall,
        land,
		death,
		spawn,
		activate,
		celebration,
        enterDoor,
        exitDoor,
		throwHat,
		upgrade1,
		upgrade2,
		upgrade3,
		PrevGen,
        knockedOut,
        knockedOut2,
        knockedOut3,
        
        placeHat,
        placeHat2,
        heavyLand,
        jumpLoop,
        fallLoop,
        getItem,
        sit,
        cry,
        sleep,
        enterPortal,
        windGust,
        getItemFront,
        computer,
        shutdown,
        useKeyboard,
        wallPush,
        duck,
        none,
	}

    /// <summary>
    /// Starts as idle, the enum's first value, until the first SetAnimation.
    /// </summary>
    private animationState animState;
    [SerializeField]
    private bool gotHat;

    /// <summary>
    /// Only the run state reads this flag, choosing a "Slow" clip.
    /// </summary>
    private bool elysianFieldsSlow;

    /// <summary>
    /// -1 means no saved position; SetTexture and BoneAnimation use a saved value once and then
    /// reset it to -1.
    /// </summary>
    int savedFrame = -1;
    float savedTime = -1;


    /// <summary>
    /// Spawned only when entering the land state, and only if assigned.
    /// </summary>
    public GameObject landDust;
    public GameObject heavyLandDust;
    public GameObject stepDust;

    /// <summary>
    /// The setter reapplies the current state's clip right away without saving a position, unlike
    /// Hat, which keeps the current frame or time.
    /// </summary>
    public bool GotHat
    {
        get { return gotHat; }
        set 
        { 
            gotHat = value; 
            DecideAnimationTexture(); 
        }
    }
    /// <summary>
    /// Like GotHat, the setter reapplies the clip immediately, so toggling while running swaps
    /// between the slow and normal run clips.
    /// </summary>
    public bool ElysianFieldsSlow
    {
        get { return elysianFieldsSlow; }
        set 
        { 
            elysianFieldsSlow = value; 
            DecideAnimationTexture(); 
        }
    }

    /// <summary>
    /// Set in RetrieveCharacterType to SpriteAnimation or BoneAnimation; DecideAnimationTexture
    /// calls it without a null check, so Awake must have run first.
    /// </summary>
    delegate void ApplyAnimation(string animName);
    ApplyAnimation applyAnimation;

	/// <summary>
	/// PlayerMechanics must already be on this object, because RetrieveCharacterType reads the
	/// generation from it.
	/// </summary>
	void Awake()
	{
		playerMechanics = GetComponent<PlayerMechanics>();
		playerController = GetComponent<PlayerController>();
		RetrieveCharacterType();
	}
	
    /// <summary>
    /// Non-gen3 sprites route clip completion to EndOfAnim and forward animation events to a
    /// PlayerAudio on the same object. gen3 outside the "UpgradeRoom" scene hides the bone named
    /// "EXAMPLE", but only if that bone exists.
    /// </summary>
    void Start()
    {
        if(gen != PlayerMechanics.CharacterGenerations.gen3)
        {
            sprite.AnimationCompleted = FrameCompleteDelegate;
            sprite.AnimationEventTriggered = GetComponent<PlayerAudio>().UserTriggerDelegate;
        }
        else
        {
            if(Application.loadedLevelName != "UpgradeRoom" && anim.GetBoneTransform("EXAMPLE"))
            {
                anim.HideBone("EXAMPLE", true);
            }
        }
	}
	
	/// <summary>
	/// Picks the animation component and the matching applyAnimation target for the character's
	/// generation.
	/// </summary>
	void RetrieveCharacterType()
	{
		gen = playerMechanics.GetCharacterGeneration;
		
		if(gen == PlayerMechanics.CharacterGenerations.gen3)
		{
			// The bone animation is found on a child object, and its user triggers go to
			// UserTrigger, which is how gen3 gets its end-of-clip signal.
			anim = GetComponentInChildren<SmoothMoves.BoneAnimation>();
			anim.RegisterUserTriggerDelegate(UserTrigger);
            applyAnimation = BoneAnimation;
		}
		else
		{
			sprite = GetComponent<tk2dSpriteAnimator>();
            applyAnimation = SpriteAnimation;
		}
	}

    /// <summary>
    /// Each case calls SetAnimation only when the state actually changes, so calling this every
    /// frame with the same name does not restart the clip. Names that are not listed are logged and
    /// leave the state unchanged; jumpLoop, fallLoop and none have no case, so a string can never
    /// select them.
    /// </summary>
    public void ChangeAnimation(string anim)
    {
        switch (anim)
        {
            case "idle":
                // idle is also ignored while land or heavyLand is playing, so a landing clip
                // finishes first. For example, ChangeAnimation("idle") during land does nothing,
                // and EndOfAnim then switches to idle when the clip completes.
                if (animState != animationState.idle && animState != animationState.land && animState != animationState.heavyLand)
                {
                    SetAnimation(animationState.idle);
                }
                break;
            case "run":
                if (animState != animationState.run)
                {
                    SetAnimation(animationState.run);
                }
                break;
            case "jump":
                if (animState != animationState.jump)
                {
                    SetAnimation(animationState.jump);
                }
                break;
            case "fall":
                if (animState != animationState.fall)
                {
                    SetAnimation(animationState.fall);
                }
                break;
            case "longFall":
                if (animState != animationState.longFall)
                {
                    SetAnimation(animationState.longFall);
                }
                break;
            case "land":
                if (animState != Animations.animationState.land)
                {
                    SetAnimation(animationState.land);
                    if (landDust)
                    {
                        // The dust appears 1.1 units below the player and offset -0.2 on z, once
                        // for each entry into land.
                        Instantiate(landDust, transform.position + new Vector3(0, -1.1f, -0.2f), transform.rotation);
                    }
                }
                break;
            case "heavyLand":
                if (animState != Animations.animationState.heavyLand)
                {
                    SetAnimation(animationState.heavyLand);
                }
                break;
            case "death":
                if (animState != Animations.animationState.death)
                {
                    SetAnimation(animationState.death);
                }
            break;
            case "spawn":
                if(animState != Animations.animationState.spawn)
                {
                    SetAnimation(animationState.spawn);
                }
            break;
            case "wallPush":
                if (animState != Animations.animationState.wallPush)
                {
                    SetAnimation(animationState.wallPush);
                }
                break;
            case "activate":
                if(animState != Animations.animationState.activate)
                {
                    SetAnimation(animationState.activate);
                }
            break;
            case "celebration":
                if (animState != Animations.animationState.celebration)
                {
                    SetAnimation(animationState.celebration);
                }
            break;

            case "enterDoor":
                if (animState != Animations.animationState.enterDoor)
                {
                    SetAnimation(animationState.enterDoor);
                }
            break;

            case "exitDoor":
                if (animState != Animations.animationState.exitDoor)
                {
                    SetAnimation(animationState.exitDoor);
                }
            break;

            case "throwHat":
                if (animState != Animations.animationState.throwHat)
                {
                    SetAnimation(animationState.throwHat);
                }
            break;

            case "upgrade1":
                if (animState != Animations.animationState.upgrade1)
                {
                    SetAnimation(animationState.upgrade1);
                }
            break;

            case "upgrade2":
                if (animState != Animations.animationState.upgrade2)
                {
                    SetAnimation(animationState.upgrade2);
                }
            break;

            case "upgrade3":
                if (animState != Animations.animationState.upgrade3)
                {
                    SetAnimation(animationState.upgrade3);
                }
            break;

            case "PrevGen":
                if (animState != Animations.animationState.PrevGen)
                {
                    SetAnimation(animationState.PrevGen);
                }
            break;

            case "knockedOut":
                if (animState != Animations.animationState.knockedOut)
                {
                    SetAnimation(animationState.knockedOut);
                }
            break;

            case "knockedOut2":
                if (animState != Animations.animationState.knockedOut2)
                {
                    SetAnimation(animationState.knockedOut2);
                }
            break;

            case "knockedOut3":
                if (animState != Animations.animationState.knockedOut3)
                {
                    SetAnimation(animationState.knockedOut3);
                }
            break;

            case "getItem":
                if (animState != Animations.animationState.getItem)
                {
                    SetAnimation(animationState.getItem);
                }
            break;

            case "getItemFront":
                if (animState != Animations.animationState.getItemFront)
                {
                    SetAnimation(animationState.getItemFront);
                }
            break;

            case "computer":
                if (animState != Animations.animationState.computer)
                {
                    SetAnimation(animationState.computer);
                }
            break;

            case "shutdown":
                if (animState != Animations.animationState.shutdown)
                {
                    SetAnimation(animationState.shutdown);
                }
            break;

            case "useKeyboard":
                if (animState != Animations.animationState.useKeyboard)
                {
                    SetAnimation(animationState.useKeyboard);
                }
            break;

			case "sit":
				if(animState != Animations.animationState.sit)
				{
					SetAnimation(animationState.sit);
				}
			break;

            case "windGust":
                if (animState != Animations.animationState.windGust)
                {
                    SetAnimation(animationState.windGust);
                }
            break;

            case "placeHat":
                if (animState != Animations.animationState.placeHat)
                {
                    SetAnimation(animationState.placeHat);
                }
            break;

            case "placeHat2":
                if (animState != Animations.animationState.placeHat2)
                {
                    SetAnimation(animationState.placeHat2);
                }
            break;

            case "cry":
                if (animState != Animations.animationState.cry)
                {
                    SetAnimation(animationState.cry);
                }
                break;
            case "sleep":
                if (animState != Animations.animationState.sleep)
                {
                    SetAnimation(animationState.sleep);
                }
                break;
            case "enterPortal":
                if (animState != Animations.animationState.enterPortal)
                {
                    SetAnimation(animationState.enterPortal);
                }
                break;
            case "duck":
                if (animState != Animations.animationState.duck)
                {
                    SetAnimation(animationState.duck);
                }
                break;

            default:
                Debug.LogError("Lamplight: Passed animation doesn't exist: " + anim);
            break;
        }
    }

    /// <summary>
    /// Unlike ChangeAnimation, this does no equality check, so the clip is always reapplied, even
    /// for the same state.
    /// </summary>
    void SetAnimation(animationState state)
    {
        animState = state;      
        
        DecideAnimationTexture();
    }

    static Dictionary<string, int> animLookUp;

    /// <summary>
    /// Most states play "&lt;name&gt;" with the hat and "&lt;name&gt;Hatless" without it. throwHat,
    /// upgrade1-3, knockedOut 1-3, placeHat, placeHat2 and PrevGen ignore the hat, and useKeyboard
    /// plays the same clip in both branches. fallLoop and none have no case, so nothing is played
    /// for them.
    /// </summary>
    void DecideAnimationTexture()
    {
        switch(animState)
        {
            case animationState.idle:
                if (gotHat == true)
                {
                    applyAnimation("idle");
                }
                else
                {
                    applyAnimation("idleHatless");
                }
            break;
            case animationState.run:
                // Run has four clips; for example, gotHat false with elysianFieldsSlow true gives
                // "runHatlessSlow".
                if (gotHat == true)
                {
                    if(elysianFieldsSlow)
                    {
                        applyAnimation("runSlow");
                    }
                    else
                    {
                        applyAnimation("run");
                    }
                }
                else
                {
                    if(elysianFieldsSlow)
                    {
                        applyAnimation("runHatlessSlow");
                    }
                    else
                    {
                        applyAnimation("runHatless");
                    }
                }
            break;
            case animationState.jump:
                if (gotHat == true)
                {
                    applyAnimation("jump");
                }
                else
                {
                    applyAnimation("jumpHatless");            
                }
            break;
            case animationState.jumpLoop:
                if (gotHat == true)
                {
                    applyAnimation("jumpLoop");
                }
                else
                {
                    applyAnimation("jumpLoopHatless");            
                }
                break;
            case animationState.fall:
                if (gotHat == true)
                {
                    applyAnimation("fall");
                }
                else
                {
                    applyAnimation("fallHatless");
                }
            break;
            case animationState.longFall:
                if (gotHat == true)
                {
                    applyAnimation("longFall");
                }
                else
                {
                    applyAnimation("longFallHatless");
                }
            break;
            case animationState.land:
                if (gotHat == true)
                {
                    applyAnimation("land");
                }
                else
                {
                    applyAnimation("landHatless");
                }
            break;
            case animationState.heavyLand:
                if (gotHat == true)
                {
                    applyAnimation("heavyLand");
                }
                else
                {
                    applyAnimation("heavyLandHatless");
                }
                break;
            case animationState.spawn:
                if (gotHat == true)
                {
                    applyAnimation("spawn");
                }
                else
                {
                    applyAnimation("spawnHatless");
                }
            break;
            case animationState.wallPush:
                if (gotHat == true)
                {
                    applyAnimation("wallPush");
                }
                else
                {
                    applyAnimation("wallPushHatless");
                }
                break;
            case animationState.death:
                if(gotHat == true)
                {
                    applyAnimation("death");
                }
                else
                {
                    applyAnimation("deathHatless");
                }
            break;
            
            case animationState.activate:
                if(gotHat == true)
                {
                    applyAnimation("activate");
                }
                else
                {
                    applyAnimation("activateHatless");
                }
            break;

            case animationState.celebration:
                if(gotHat == true)
                {
                    applyAnimation("celebration");
                }
                else
                {
                    applyAnimation("celebrationHatless");
                }
            break;

            case animationState.enterDoor:
                if (gotHat == true)
                {
                    applyAnimation("enterDoor");
                }
                else
                {
                    applyAnimation("enterDoorHatless");
                }
            break;

            case animationState.exitDoor:
                if (gotHat == true)
                {
                    applyAnimation("exitDoor");
                }
                else
                {
                    applyAnimation("exitDoorHatless");
                }
            break;
            
            case animationState.throwHat:
                applyAnimation("throwHat");
            break;

            case animationState.getItem:
                if (gotHat == true)
                {
                    applyAnimation("getItem");
                }
                else
                {
                    applyAnimation("getItemHatless");
                }
                break;

            case animationState.getItemFront:
                if (gotHat == true)
                {
                    applyAnimation("getItemFront");
                }
                else
                {
                    applyAnimation("getItemFrontHatless");
                }
            break;

            case animationState.computer:
                if (gotHat == true)
                {
                    applyAnimation("computer");
                }
                else
                {
                    applyAnimation("computerHatless");
                }
            break;

            case animationState.shutdown:
                if (gotHat == true)
                {
                    applyAnimation("shutdown");
                }
                else
                {
                    applyAnimation("shutdownHatless");
                }
            break;

            case animationState.useKeyboard:
                if (gotHat == true)
                {
                    applyAnimation("useKeyboard");
                }
                else
                {
                    applyAnimation("useKeyboard");
                }
            break;

			case animationState.sit:
				if (gotHat == true)
                {
                    applyAnimation("sit");
                }
                else
                {
                    applyAnimation("sitHatless");
                }
			break;		

            case animationState.cry:
                if (gotHat == true)
                {
                    applyAnimation("cry");
                }
                else
                {
                    applyAnimation("cryHatless");
                }
            break;

            case animationState.sleep:
                if (gotHat == true)
                {
                    applyAnimation("sleep");
                }
                else
                {
                    applyAnimation("sleepHatless");
                }
            break;
            case animationState.upgrade1:
                applyAnimation("upgrade1");
            break;

            case animationState.upgrade2:
                applyAnimation("upgrade2");
            break;

            case animationState.upgrade3:
                applyAnimation("upgrade3");
            break;

            case animationState.knockedOut:
                applyAnimation("knockedOut");
            break;

            case animationState.knockedOut2:
                applyAnimation("knockedOut2");
            break;

            case animationState.knockedOut3:
                applyAnimation("knockedOut3");
            break;

            case animationState.windGust:
                if (gotHat == true)
                {
                    applyAnimation("windGust");
                }
                else
                {
                    applyAnimation("windGustHatless");
                }
                break;

            case animationState.placeHat:
                applyAnimation("placeHat");
            break;

            case animationState.placeHat2:
                applyAnimation("placeHat2");
            break;

            case animationState.PrevGen:
                applyAnimation("PrevGen");
            break;

            case animationState.enterPortal:
                if (gotHat == true)
                {
                    applyAnimation("enterPortal");
                }
                else
                {
                    applyAnimation("enterPortalHatless");
                }
                break;
            case animationState.duck:
                if (gotHat == true)
                {
                    applyAnimation("duck");
                }
                else
                {
                    applyAnimation("duckHatless");
                }
                break;
		}
    }

    /// <summary>
    /// The sprite backend only needs the clip name; SetTexture handles any saved start frame.
    /// </summary>
    void SpriteAnimation(string animName)
    {
        SetTexture(animName);
    }

    /// <summary>
    /// With a saved time, the clip is started and then jumped forward to savedTime plus this
    /// frame's deltaTime, wrapped by the clip length. For example, saved 1.9, delta 0.02 and length
    /// 1.5 give 1.92 % 1.5 = 0.42 seconds. The saved time is then cleared.
    /// </summary>
    void BoneAnimation(string animName)
    {
        if (savedTime == -1)
        {
            anim.Play(animName);
        }
        else
        {
            anim.Play(animName);
            anim[animName].time = (savedTime + Time.deltaTime) % anim.CurrentClip().length;
            savedTime = -1;
        }
    }

    /// <summary>
    /// Saves a start position and reapplies the current state's clip from it. For sprites, time in
    /// seconds becomes a frame index: duration = frames / fps, InverseLerp turns time into a 0..1
    /// fraction, and Lerp scales that to the frame count, truncated to an int. For example, 12
    /// frames at 24 fps gives 0.5 s, so time 0.25 gives 0.5 and frame 6. Nothing is saved for
    /// sprites unless a clip is playing, or for bones unless there is a current clip.
    /// </summary>
    public void SetAnimationTime(float time)
    {
        if (gen != PlayerMechanics.CharacterGenerations.gen3)
        {
            if (sprite.Playing)
            {
                float inverseLerp = Mathf.InverseLerp(0, sprite.CurrentClip.frames.Length / sprite.CurrentClip.fps, time);
                savedFrame = (int)Mathf.Lerp(0, sprite.CurrentClip.frames.Length, inverseLerp);
            }
        }
        else
        {
            if (anim.CurrentClip() != null)
            {
                savedTime = time;
            }
        }

        DecideAnimationTexture();
    }

    /// <summary>
    /// Mirrors the character horizontally with a negative x scale. The sprite path keeps its y and
    /// z scale, while the bone path sets the whole local scale to plus or minus 1.
    /// </summary>
    public void SetDirection()
    {
        if (gen != PlayerMechanics.CharacterGenerations.gen3)
        {
            if (!playerController.FacingRight)
            {
                sprite.Sprite.scale = new Vector3(-1, sprite.Sprite.scale.y, sprite.Sprite.scale.z);
            }
            else
            {
                sprite.Sprite.scale = new Vector3(1, sprite.Sprite.scale.y, sprite.Sprite.scale.z);
            }
        }
        else
        {
            if (!playerController.FacingRight)
            {
                anim.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                anim.transform.localScale = new Vector3(1, 1, 1);
            }
        }    
    }

    /// <summary>
    /// Uses a saved frame once through PlayFromFrame and then clears it, so the next clip change
    /// falls back to a plain Play.
    /// </summary>
    void SetTexture(string clip)
    {
        if (savedFrame == -1)
        {
            sprite.Play(clip);
        }
        else
        {
            sprite.PlayFromFrame(clip, savedFrame);
            savedFrame = -1;
        }
    }

    /// <summary>
    /// The animator and clip arguments are ignored; any sprite clip completion counts as end of
    /// animation.
    /// </summary>
    void FrameCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) 
    {
        EndOfAnim();
    }

    /// <summary>
    /// Only triggers tagged "EndOfAnim" are acted on; all other bone user triggers are ignored
    /// here.
    /// </summary>
    public void UserTrigger(SmoothMoves.UserTriggerEvent userTriggerEvent)
    {
        if (userTriggerEvent.tag == "EndOfAnim")
        {
            EndOfAnim();
        }
    }

    /// <summary>
    /// Only four transitions happen here; in every other state the clip simply ends and animState
    /// stays as it is.
    /// </summary>
    void EndOfAnim()
    {
        if (animState == Animations.animationState.land)
        {
            SetAnimation(Animations.animationState.idle);
        }
        else if (animState == Animations.animationState.celebration)
        {
            // This goes through ChangeAnimation, not SetAnimation, but the idle guard still passes
            // because the state is celebration, not land or heavyLand.
            ChangeAnimation("idle");
        }
        else if (animState == Animations.animationState.heavyLand)
        {
            SetAnimation(animationState.idle);
        }
        else if (animState == Animations.animationState.jump && gen == PlayerMechanics.CharacterGenerations.gen3)
        {
            SetAnimation(animationState.jumpLoop);
        }
    }

    /// <summary>
    /// Returns the current clip's length in seconds, computed from frame count and fps for sprites.
    /// </summary>
    public float ClipLength()
    {
        if (gen != PlayerMechanics.CharacterGenerations.gen3)
        {
            float clipLength = sprite.CurrentClip.frames.Length / sprite.CurrentClip.fps;
            return clipLength;
        }
        else
        {
            return anim.CurrentClip().length;
        }
    }

    /// <summary>
    /// Unlike the GotHat setter, this saves the current sprite frame or bone clip time before
    /// reapplying, so the hat and hatless variants continue from the same point. During heavyLand
    /// it drops to idle instead. For gen3, BoneAnimation later adds one deltaTime to the saved
    /// time.
    /// </summary>
    public void Hat(bool showHat)
    {
        gotHat = showHat;
        if (animState == Animations.animationState.heavyLand)
        {
            SetAnimation(animationState.idle);
        }
        else
        {
            if (gen != PlayerMechanics.CharacterGenerations.gen3)
            {
                if (sprite.Playing)
                {
                    savedFrame = sprite.CurrentFrame;
                }
            }
            else
            {
                if (anim.CurrentClip() != null)
                {
                    savedTime = anim.CurrentClip().time;
                }
            }
            DecideAnimationTexture();
        }
    }

    public animationState CurrentAnim
    {
        get { return animState; }
    }

	void StepDust()
	{
	}
    /// <summary>
    /// Counts both fall and longFall as falling; jump, jumpLoop and fallLoop do not count.
    /// </summary>
    public bool IsFalling()
    {
        if(CurrentAnim == animationState.fall || CurrentAnim == animationState.longFall)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Hides the character by disabling its renderer. Sprite characters use this object's renderer,
    /// while gen3 uses the first SkinnedMeshRenderer found among its children.
    /// </summary>
    public void DisappearDex()
    {
        if (gen != PlayerMechanics.CharacterGenerations.gen3)
        {
            renderer.enabled = false;
        }
        else
        {
            GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
        }
    }

}
