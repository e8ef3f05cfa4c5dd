/*
 * Drives the animation steps of a cinematic: sprite and SmoothMoves clips, the level's Unity
 * Animation, parenting actors to bones, facing, colour fades, save-state completion and tracking
 * who is talking. Awake caches the CinematicManager and the manager's animTriggers transform. Each
 * Execute call gathers the players' Animations components again, runs every entry whose 1-based
 * eventNumber matches the next step, then advances the counter and calls manager.ExecuteComplete.
 * The talker recorded here is later used by StopTalkAnimation and StartTalkAnimation to swap
 * between talk and idle clips, and idleAnim replaces the default idle clip name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmoothMoves;

public class CinematicAnimation : MonoBehaviour
{
	[System.Serializable]
	public class ObjectInfo
	{	public string note;
		public GameObject objects;
		public Transform bone;
		public Transform actor;
		/// <summary>
		/// AttachActorToAnchor sets the actor's local position to the offset between these two
		/// transforms. When the object is unset, mimicOffsetObjectString is used as a tag to find
		/// it.
		/// </summary>
		public Transform mimicOffsetObject;
		public Transform mimicOffsetParent;
		
		public AnimType animType; 
		public Color targetColour;
		public string mimicOffsetObjectString;
		public string animationName;
		public Vector3 animationMovePoint;
		public Vector3 boneOffset;
		public float timeToColour;
		/// <summary>
		/// A value of 0 leaves the SmoothMoves clip speed unchanged. A negative value also puts the
		/// clip's time at its end.
		/// </summary>
		public float playbackSpeed = 1;
		/// <summary>
		/// The first time a UnityAnimation entry runs, 0 is replaced by 1 and written back to the
		/// entry.
		/// </summary>
		public float animationMultiplier;
		public int eventNumber;
		public bool usePlayer;
		public bool loop;
		public bool blend;
		
		public bool displayThis;
	}
	
	public enum AnimType{
		Sprite,
		SmoothMoves,
		UnityAnimation,
		AttachActorToAnchor,
		DettachActorFromAnchor,
		FaceLeft,
		FaceRight,
		FlipX,
		SaveState,
		ColourChange,
		SetIdleAnimation,
		SetTalkerManually
	};		
	
	private int eventCounter;
	private CinematicManager manager;
	private Animations[] playerAnims;
	/// <summary>
	/// Stays null when the manager has no animTriggers, and both UnityAnimation entries and
	/// Initialise read it.
	/// </summary>
	private Transform levelAnimation;
	private tk2dSpriteAnimator talkerSprite;
	private BoneAnimation talkerBone;
	public List<ObjectInfo> instances = new List<ObjectInfo>();
	/// <summary>
	/// Clip that StopTalkAnimation returns to; when equal to string.Empty it plays the animator's
	/// own name plus Idle instead.
	/// </summary>
	public string idleAnim;
	
	
	void Awake()
	{   
		manager = GetComponent<CinematicManager>();
		if(manager.animTriggers)
		levelAnimation = manager.animTriggers.transform;
	}
    
    public void Execute()
	{   playerAnims = GameObject.FindGameObjectsWithTag("Player").Select(go => go.GetComponent<Animations>()).ToArray();
		for(int i = 0; i < instances.Count; i++)
		{	if(instances[i].eventNumber == eventCounter + 1)
			{	
				switch(instances[i].animType)
				{	case AnimType.Sprite:
						if(instances[i].usePlayer)
						{for(int pi = 0; pi < playerAnims.Length; pi++)
							{	playerAnims[pi].ChangeAnimation(instances[i].animationName);
							}
						}
						else
						{	instances[i].objects.GetComponent<tk2dSpriteAnimator>().Play(instances[i].animationName);
							// Clip names containing talk, Talk or Shout register this animator as
							// the talker, and the manager is told which transform is speaking.
							if(instances[i].animationName.Contains("talk") || instances[i].animationName.Contains("Talk") || instances[i].animationName.Contains("Shout") )
							{	SetTalker(instances[i].objects.GetComponent<tk2dSpriteAnimator>(), null, instances[i].animationName);
							}
						}
					break;
				
					case AnimType.SmoothMoves:
						if(instances[i].usePlayer)
						{for(int pi = 0; pi < playerAnims.Length; pi++)
							{	playerAnims[pi].ChangeAnimation(instances[i].animationName);
							}
						}
						else
						{	BoneAnimation bone = instances[i].objects.GetComponent<BoneAnimation>();
							// The clip is stopped first, then the matching state's speed and time
							// are set before Play or CrossFade. For example, playbackSpeed -1
							// gives speed -1 and a time equal to the clip length.
							bone.Stop();
							foreach(AnimationStateSM SMani in bone)
							{	if(SMani.name == instances[i].animationName)
								{	if(instances[i].playbackSpeed != 0)
									{	SMani.speed = 1 * instances[i].playbackSpeed;
									}
									
									if(instances[i].playbackSpeed < 0 )
									SMani.time = SMani.length;
								}
							}
							
							// With blend set, the clip crossfades over 0.34 seconds instead of
							// switching at once; both paths stop every other clip.
							if(instances[i].blend)
							{	bone.CrossFade(instances[i].animationName,0.34f,PlayMode.StopAll);
							}
							else
							{	bone.Play(instances[i].animationName,PlayMode.StopAll);
								
							}
							
							if(instances[i].animationName.Contains("talk") || instances[i].animationName.Contains("Talk") || instances[i].animationName.Contains("Shout") )
							{	SetTalker(null, bone, instances[i].animationName);
							}
						}
					break;
				
					case AnimType.UnityAnimation:
						if(instances[i].animationMultiplier == 0)
							instances[i].animationMultiplier = 1;
						
						// Looping entries fall through to the normal end of Execute. A one-shot
						// clip instead advances the counter and returns at once, without calling
						// manager.ExecuteComplete and without running any later entries for this
						// step.
						if(instances[i].loop)
						{	foreach(AnimationState ani in levelAnimation.animation)
							{	if(ani.name == instances[i].animationName)
								{	ani.speed = 1 * instances[i].animationMultiplier;
								}
							}
							levelAnimation.animation.wrapMode = WrapMode.Loop;
							levelAnimation.animation.Play(instances[i].animationName);
						}
						else
						{	foreach(AnimationState ani in levelAnimation.animation)
							{	if(ani.name == instances[i].animationName)
								{	ani.speed = 1 * instances[i].animationMultiplier;
								}
							}
							levelAnimation.animation.wrapMode = WrapMode.Once;
							levelAnimation.animation.Play(instances[i].animationName);
							eventCounter += 1;
							return;
						}
					break;
					
					case AnimType.AttachActorToAnchor:
						// The actor is reparented before its local position is set, so the
						// positions below are relative to the bone.
						instances[i].actor.parent = instances[i].bone;
						
						// The offset comes from an assigned mimicOffsetObject, else from an object
						// found by the tag in mimicOffsetObjectString, else from the fixed
						// boneOffset.
						if(instances[i].mimicOffsetObject || instances[i].mimicOffsetObjectString != string.Empty)
						{	if(instances[i].mimicOffsetObject)
							{	instances[i].actor.localPosition = instances[i].mimicOffsetObject.position - instances[i].mimicOffsetParent.position;
							}
							else
							{	instances[i].mimicOffsetObject = GameObject.FindGameObjectWithTag(instances[i].mimicOffsetObjectString).transform;
								instances[i].actor.localPosition = instances[i].mimicOffsetObject.position - instances[i].mimicOffsetParent.position;
							}
						}
						else
						{	instances[i].actor.localPosition = instances[i].boneOffset;
						}
						
						
					break;
					
					case AnimType.SaveState:
						if(instances[i].objects)
						{	SavedObjectScript s = instances[i].objects.GetComponent<SavedObjectScript>();
						
							if(s)
							{	s.Complete();
							}
							else
							{	Debug.LogError("No Saving Script Present");
							}
						}
					break;
					
					case AnimType.DettachActorFromAnchor:
						// With a bone assigned, this parents the actor to it just as attaching
						// does; only an unset bone moves the actor to the scene root.
						if(instances[i].bone)
						{	instances[i].actor.parent = instances[i].bone;
						}
						else
						{	instances[i].actor.parent = null;
						}
					break;
					
					case AnimType.FaceLeft:
						// Players turn through PlayerController. Other actors flip their
						// tk2dSprite, or without one get an x scale of -1, which also sets y and z
						// scale to 1.
						if(instances[i].actor.tag == "Player")
						{	instances[i].actor.GetComponent<PlayerController>().FacingRight = false;
						}
						else
						{	tk2dSprite sp = instances[i].actor.GetComponent<tk2dSprite>();
							if(sp)
							{	instances[i].actor.GetComponent<tk2dSprite>().FlipX = true;
							}
							else
							{	instances[i].actor.transform.localScale = new Vector3(-1,1,1);
							}
						}
						
					break;
					
					case AnimType.FaceRight:
						if(instances[i].actor.tag == "Player")
						{	instances[i].actor.GetComponent<PlayerController>().FacingRight = true;
						}
						else
						{	tk2dSprite sp = instances[i].actor.GetComponent<tk2dSprite>();
							if(sp)
							{	instances[i].actor.GetComponent<tk2dSprite>().FlipX = false;
							}
							else
							{	instances[i].actor.transform.localScale = new Vector3(1,1,1);
							}
						}
					break;
					
					case AnimType.ColourChange:
						// Each entry gets its own coroutine, so several colour fades can run at
						// the same time.
						StartCoroutine(ColourChange(i));
					break;
					
					case AnimType.SetIdleAnimation:
						// Only stores the name; it takes effect the next time StopTalkAnimation
						// swaps a talk clip out.
						idleAnim = instances[i].animationName;
					break;
					
					case AnimType.SetTalkerManually:
						// No animation name is passed, so the manager receives the default empty
						// string.
						SetTalker(instances[i].actor.GetComponent<tk2dSpriteAnimator>(), instances[i].actor.GetComponent<BoneAnimation>());
					break;
				}
					
					
			}  
		}
		eventCounter += 1;
		manager.ExecuteComplete();
	}
	
	/// <summary>
	/// Fades the entry's object from its current colour to targetColour over timeToColour seconds,
	/// through a tk2dAnimationAdapter if present, else through the tk2dSprite. lerp grows by
	/// deltaTime/timeToColour each frame: with timeToColour 2 at 60 fps it adds about 0.0083 and
	/// reaches 1 after about 120 frames, and Color.Lerp clamps the final overshoot. With
	/// timeToColour 0 the step is infinite, so the target colour is set in one frame.
	/// </summary>
	IEnumerator ColourChange(int index)
	{	tk2dAnimationAdapter adapter = instances[index].objects.GetComponent<tk2dAnimationAdapter>();
		tk2dSprite sprite = null;
		
		if(!adapter)
		{	sprite = instances[index].objects.GetComponent<tk2dSprite>();
		}
		ObjectInfo currentObject = instances[index];
		float lerp = 0;
		Color startingColor = adapter ? adapter.color : sprite.color;
		
		while(lerp < 1)
		{	lerp += Time.deltaTime / currentObject.timeToColour;
			
			if(adapter)
			{	adapter.color = Color.Lerp(startingColor, currentObject.targetColour, lerp);
			}
			else
			{	sprite.color = Color.Lerp(startingColor, currentObject.targetColour, lerp);
			}
			
			yield return false;
		}
	}
	
	/// <summary>
	/// Reparents the object tagged Search under the level animation's child named Search and places
	/// it 1.2 units above that child. Nothing happens if no object has that tag.
	/// </summary>
	public void Initialise()
	{	GameObject search = GameObject.FindGameObjectWithTag("Search");
	
		if(search)
		{	Transform bone = levelAnimation.FindChild("Search");
			search.transform.parent = bone;
			search.transform.localPosition = new Vector3(0,1.2f,0);
		}
	}
	
	/// <summary>
	/// Records the talker and tells the manager which transform is speaking. The sprite animator
	/// wins if both are given; with neither, only the stored fields are cleared.
	/// </summary>
	public void SetTalker(tk2dSpriteAnimator actor, BoneAnimation bone, string animation = "")
	{	talkerSprite = actor;
		talkerBone = bone;
		if(actor)
		{	manager.SetTalkingNPC(actor.transform, animation);
		}
		else if(bone)
		{	manager.SetTalkingNPC(bone.transform, animation);
		}
	}
	
	/// <summary>
	/// Returns the current talker to idle only when its playing clip name contains talk, Talk or
	/// Shout. For bone animations every enabled state is checked, and the object crossfades over
	/// 0.34 seconds to idleAnim or to its own name plus Idle.
	/// </summary>
	public void StopTalkAnimation()
	{	if(talkerSprite)
		{	if(talkerSprite.CurrentClip.name.Contains("Talk") || talkerSprite.CurrentClip.name.Contains("talk") || talkerSprite.CurrentClip.name.Contains("Shout"))
			{	if(idleAnim == string.Empty)
						talkerSprite.Play(talkerSprite.name+"Idle");
					else
						talkerSprite.Play(idleAnim);
			}
			
		}
		else if(talkerBone)
		{	foreach(AnimationStateSM sm in talkerBone)
			{	if(sm.enabled)
				{	if(sm.name.Contains("talk") || sm.name.Contains("Talk") || sm.name.Contains("Shout"))
					{	if(idleAnim == string.Empty)
								talkerBone.CrossFade(talkerBone.name+"Idle",0.34f,PlayMode.StopAll);
							else
								talkerBone.CrossFade(idleAnim,0.34f,PlayMode.StopAll);
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// Plays a clip named after the object plus Talk. If the sprite animator is absent or already
	/// in a clip containing Talk, the BoneAnimation is tried instead. A missing clip, shown by a
	/// null clip or a negative index, is skipped.
	/// </summary>
	public void StartTalkAnimation(Transform trans)
	{	tk2dSpriteAnimator spriteAni = trans.GetComponent<tk2dSpriteAnimator>();
		BoneAnimation boneAni = trans.GetComponent<BoneAnimation>();
		
		if(spriteAni && !spriteAni.CurrentClip.name.Contains("Talk"))
		{	talkerSprite = spriteAni;
			tk2dSpriteAnimationClip clip = spriteAni.Library.GetClipByName(spriteAni.name+"Talk");
			
			if(clip != null)
			{	spriteAni.Play(clip);
			}
		}
		else if(boneAni)
		{	talkerBone = boneAni;
			int boneIndex = boneAni.GetAnimationClipIndex(boneAni.name + "Talk");
			
			if(boneIndex >= 0)
			{	boneAni.Play(boneIndex);
			}
			
		}
	}
	
	/// <summary>
	/// Rewinds to before step 1 without undoing anything the earlier steps changed.
	/// </summary>
	public void DoReset()
	{	eventCounter = 0;
	}
}
