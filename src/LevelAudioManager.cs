using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene-wide sound service. The static methods forward to the instance that was enabled most
/// recently. When no instance exists, the bool methods return false, the loop methods return -1 and
/// the void methods log a warning, so callers must handle those results.
/// </summary>
public class LevelAudioManager : MonoBehaviour{

	//Default radius for 3d sound before they stop hearing it.
	private const float DEFAULT_RADIUS = 40;

	//This holds the sound effect prefab, so it can be duplicated as one shots
	public GameObject OneShot;

	//List of all the audio clips in the level, populated per level
	public List<AudioClip> audioClips = new List<AudioClip>();

	//Reference to itself
	static LevelAudioManager levelAudioManager;

	//List of all the instantiated audio sources
	Dictionary<int, GameObject> loopingObjects = new Dictionary<int, GameObject>();
	/// <summary>
	/// The pool holds a fixed 28 players. The constructor loop and both loops in GetOneShot use the
	/// same literal, so all three must change together.
	/// </summary>
	AudioSource[] instantiatedOneShots = new AudioSource[28];

	//reference to the player, for spatial calculations
	Transform player;

	/// <summary>
	/// Runs on every enable, so each enable registers this instance as the static target and builds
	/// a fresh set of 28 pooled players under this object.
	/// </summary>
	void OnEnable()
	{
		// Assigned first so that static calls reach this instance even if a later step in this
		// method fails.
		levelAudioManager = this;
		//Unpause incase last scene was ended abruptly
		AudioListener.pause = false;

		//Instantiate the oneshots
		for (int i = 0; i < 28; i++)
		{
			// Each pooled copy must carry an AudioSource, an AudioManager and an NPCTalkGenerator,
			// because GetOneShot and the play methods read all three without checking.
			GameObject temp = (GameObject)Instantiate(OneShot, transform.position, transform.rotation);
			temp.transform.parent = transform;
			instantiatedOneShots[i] = temp.audio; 
		}

		//find the player so you can tell if your too far away to hear the sound effect
		GameObject playerTemp = GameObject.FindGameObjectWithTag("Player");
		// If no object is tagged "Player", player stays unset. Every range-checked play reads
		// player.position, so those overloads need a tagged player in the scene.
		if (playerTemp)
		{
			player = playerTemp.transform; 
		}
	}

	/// <summary>
	/// Plays the spesified clip
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	public static bool Play(string clipName)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clipName);
		}
		return false;
	}

	/// <summary>
	/// Plays the spesified clip With a preset duration, optionally will always play at the set duration.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="fitToTime">If set to <c>true</c> fit to time.</param>
	public static bool Play(string clipName, float duration, bool fitToTime = false)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clipName, duration, fitToTime);
		}
		return false;
	}

	/// <summary>
	/// Play the specified clip at point.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	static public bool Play(string clipName, Vector3 location)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clipName, location);
		}
		return false;
	}

	/// <summary>
	/// Play the specified clip at point with set duration.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	/// <param name="duration">Duration.</param>
	[System.Obsolete("Method No Longer Used")]
	static public bool Play(string clipName, Vector3 location, float duration)
	{
		// Kept only for existing callers; it always returns false and plays nothing.
		return false;
	}

	/// <summary>
	/// Plays the specified clip tracking a new parent.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	/// <param name="newParent">New parent.</param>
	static public bool Play(string clipName, Vector3 offset, Transform newParent)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clipName, newParent, offset);
		}
		return false;
	}

	/// <summary>
	/// Play with a true value to ignore listener
	/// </summary>
	/// <returns><c>true</c>, if play was nonStaticed, <c>false</c> otherwise.</returns>
	/// <param name="clipName">Clip name.</param>
	/// <param name="ignoreListener">If set to <c>true</c> ignore listener.</param>
	static public bool Play(string clipName, bool ignoreListener)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clipName, ignoreListener );
		}
		return false;
	}
	static public bool Play(AudioClip clip, bool ignoreListener)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clip, ignoreListener );
		}
		return false;
	}	

	/// <summary>
	/// Plays the clip in a loop.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	static public int PlayLoop(string clipName)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlayLoop(clipName);
		}
		return -1;
	}

	/// <summary>
	/// Play the clip in a loop at the spesified location.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	/// <param name="location">Location.</param>
	static public int PlayLoop(string clipName, Vector3 location)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlayLoop(clipName, location);
		}
		return -1;
	}

	/// <summary>
	/// Plays the spesified loop clip on a new parent.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	/// <param name="newParent">New parent.</param>
	static public int PlayLoop(string clipName, Vector3 offset, Transform newParent)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlayLoop(clipName, offset, newParent);
		}
		return -1;
	}

	static public int NPCTalkLoop(bool randomPattern, Vector3 location, int accentNumber)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticNPCTalk(randomPattern, location, accentNumber);
		}
		return -1;
	}
	static public int NPCTalkLoop(bool randomPattern, int accentNumber)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticNPCTalk(randomPattern, accentNumber);
		}
		return -1;		
	}

	/// <summary>
	/// Plays a looping background track.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	static public void ChangeOST(string clipName)
	{
		if (levelAudioManager)
		{
			levelAudioManager.NonStaticChangeOST(clipName);
		}
		else
		{
			Debug.LogWarning("No Level Audio Manager");
		}
	}
	/// <summary>
	/// Adjusts a loops volume, from 0 to 1
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="targetVolume">Target volume.</param>
	/// <param name="speedToVolume">Speed to volume; negative (the default) sets it at once.</param>
	static public void AdjustLoopingVolume(int index, float targetVolume, float speedToVolume = -1f)
	{
		if (levelAudioManager)
		{
			levelAudioManager.NonStaticAdjustLoopingVolume( index, targetVolume, speedToVolume);
		}
		else
		{
			Debug.LogWarning("No Level Audio Manager");

		}
	}

	/// <summary>
	/// Adjusts the O.S.T. volume.
	/// </summary>
	/// <param name="targetVolume">Target volume.</param>
	/// <param name="speedToVolume">Speed to volume.</param>
	static public void AdjustOSTVolume(float targetVolume, float speedToVolume)
	{
		if (levelAudioManager)
		{
			levelAudioManager.NonStaticAdjustOSTVolume(targetVolume, speedToVolume);
		}
		else
		{
			Debug.LogWarning("No Level Audio Manager");
			
		}
	}

	/// <summary>
	/// Deletes looping sound effect with a given index.
	/// </summary>
	/// <param name="index">Index.</param>
	static public void Delete(int index)
	{
		if (levelAudioManager)
		{
			levelAudioManager.NonStaticDelete(index);
		}
		else
		{
			Debug.LogWarning("No Level Audio Manager");
			
		}
	}
	/// <summary>
	/// Pause the specified looping clip with the spesified index
	/// </summary>
	/// <param name="index">Index.</param>
	static public void Pause(int index)
	{
		if (levelAudioManager)
		{
			levelAudioManager.NonStaticPause(index);
		}
		else
		{
			Debug.LogWarning("No Level Audio Manager");
			
		}
	}

	/// <summary>
	/// Pause the specified looping clip with the spesified index for the given amount of time
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="time">Time to pause</param>
	static public void Pause(int index, float time)
	{
		if (levelAudioManager)
		{
			levelAudioManager.NonStaticPause(index, time);
		}
		else
		{
			Debug.LogWarning("No Level Audio Manager");
			
		}
	}
	
	/// <summary>
	/// Resume the specified looping clip with the spesified index
	/// </summary>
	/// <param name="index">Index.</param>
	static public void Resume(int index)
	{
		if (levelAudioManager)
		{
			levelAudioManager.NonStaticResume(index);
		}
		else
		{
			Debug.LogWarning("No Level Audio Manager");
			
		}
	}
	
	/// <summary>
	/// Fades out and pauses the audio listener (Used specifically for the final gem)
	/// </summary>
	static public void FadeListenerFinalGem()
	{
		if (levelAudioManager)
		{
			levelAudioManager.NonStaticFadeListenerFinalGem();
		}
		else
		{
			Debug.LogWarning("No Level Audio Manager");
			
		}
	}

	//spesifies a range, before the sound effect cannot be heard, ALWAYS returns object to parent
	public static bool Play (string clipName, float range, Vector3 location)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clipName,range ,location);
		}
		return false;
	}
	public static bool Play (string clipName, float range, Transform newParent, Vector3 offset)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clipName, range, newParent, offset);
		}
		return false;
	}
	public static int PlayLoop (string clipName, float range, Vector3 location)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlayLoop(clipName, range, location);
		}
		return -1;
	}
	public static int PlayLoop (string clipName, float range, Transform newParent, Vector3 offset)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlayLoop(clipName, range, newParent, offset);
		}
		return -1;
	}

	public static void ChangeOST(string clipName, string loopingClipName)
	{
		if (levelAudioManager)
		{
			levelAudioManager.NonStaticChangeOST(clipName, loopingClipName);
		}
		else
		{
			Debug.LogWarning("No Level Audio Manager");
		}
	}

	static public int PlayLoop(string clipName, bool ignoreListener)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlayLoop(clipName, ignoreListener);
		}
		return -1;
	}

	bool NonStaticPlay(string clipName)
	{
		//Find the clip
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();

			//release the new source from being used, and run AudioTrigger.StandardPlay
			SetDefaultParentAndPosition(newPlayer.transform);
			
			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			//THE CLIP, loop/dontloop REQUIRED
			audioManager.SetupFromScript (AudioManager.AudioTrigger.StandardPlay, clip, false, true, false, false, false);
			return true;	
		}
		return false;
	}

	bool NonStaticPlay(string clipName, float duration, bool fitToTime)
	{
		//Find the clip
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();

			//release the new source from being used, and run AudioTrigger.StandardPlay
			SetDefaultParentAndPosition(newPlayer.transform);

			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			//THE CLIP, loop/dontloop REQUIRED
			audioManager.SetupFromScript (AudioManager.AudioTrigger.StandardPlay, clip, false, true, false, false, fitToTime, duration);
			return true;	
		}
		return false;
	}

	bool NonStaticPlay(string clipName, Vector3 location)
	{
		//Find the clip
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			// The sound only plays when the player is closer than twice the rolloff radius: 40 * 2
			// = 80 units. Beyond that, no pooled player is taken and false is returned.
			if ( DEFAULT_RADIUS * 2 > Vector3.Distance(player.position, location))
			{
				//Get a one-shot that isnt being used
				AudioSource newPlayer = GetOneShot();
				//move the sound effect to the new location
				newPlayer.transform.parent = transform;
				newPlayer.transform.position = location;
				
				AudioManager audioManager = newPlayer.GetComponent<AudioManager>();

				//THE CLIP, loop/dontloop & spatial REQUIRED
				audioManager.SetupFromScript (AudioManager.AudioTrigger.Rolloff, clip , false , true, false, false, false);
				audioManager.SetupRollOffRange(DEFAULT_RADIUS);
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Always returns false.
	/// </summary>
	[System.Obsolete("Method No Longer Used.")]
	bool NonStaticPlay(string clipName, Vector3 location, float duration)
	{
		return false;
	}
	
	bool NonStaticPlay(string clipName, Transform newParent, Vector3 offset)
	{
		//Find the clip
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			// The distance is measured to the parent's position plus the offset in world axes. The
			// player, however, is then placed at that offset in the parent's local space.
			if( DEFAULT_RADIUS * 2 > Vector3.Distance(player.position, newParent.position + offset))
			{
				//Get a one-shot that isnt being used
				AudioSource newPlayer = GetOneShot();
				//move the sound effect to the new location
				newPlayer.transform.parent = newParent;
				newPlayer.transform.localPosition = offset;
				
				AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
				//THE CLIP, loop/dontloop & spatial REQUIRED
				audioManager.SetupFromScript (AudioManager.AudioTrigger.Rolloff, clip, false, true, false, false, false);
				audioManager.SetupRollOffRange(DEFAULT_RADIUS);
				return true;
			}
			return false;
		}
		return false;
	}
	
	bool NonStaticPlay(string clipName, bool ignoreListener)
	{
		//Find the clip
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();
			
			//release the new source from being used, and run AudioTrigger.StandardPlay
			SetDefaultParentAndPosition(newPlayer.transform);
			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			//THE CLIP, loop/dontloop REQUIRED, spatial MIGHT be, use passed in bool
			audioManager.SetupFromScript (AudioManager.AudioTrigger.StandardPlay, clip, false, true, ignoreListener, false, false);
			return true;	
		}
		return false;
	}
	
	bool NonStaticPlay(AudioClip clip, bool ignoreListener)
	{
		
		//Play the clip if it exists
		if(clip != null)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();
			
			//release the new source from being used, and run AudioTrigger.StandardPlay
			SetDefaultParentAndPosition(newPlayer.transform);
			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			//THE CLIP, loop/dontloop REQUIRED, spatial MIGHT be, use passed in bool
			audioManager.SetupFromScript (AudioManager.AudioTrigger.StandardPlay, clip, false, true, ignoreListener, false, false);
			return true;	
		}
		return false;
	}

	bool NonStaticPlay(string clipName, float range, Vector3 location)
	{
		//Find the clip
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			// Uses the same rule with the caller's range. A range of 10 means the player must be
			// within 20 units.
			if ( range * 2 > Vector3.Distance(player.position, location))
			{
				//Get a one-shot that isnt being used
				AudioSource newPlayer = GetOneShot();
				//move the sound effect to the new location
				newPlayer.transform.parent = transform;
				newPlayer.transform.position = location;
				
				AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
				
				//THE CLIP, loop/dontloop & spatial REQUIRED
				audioManager.SetupFromScript (AudioManager.AudioTrigger.Rolloff, clip , false , true, false, false, false);
				audioManager.SetupRollOffRange(range);
				return true;
			}
			return false;
		}
		return false;
	}
	bool NonStaticPlay(string clipName, float range, Transform newParent, Vector3 offset)
	{
		//Find the clip
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			if( range * 2 > Vector3.Distance(player.position, newParent.position + offset))
			{
				//Get a one-shot that isnt being used
				AudioSource newPlayer = GetOneShot();
				//move the sound effect to the new location
				newPlayer.transform.parent = newParent;
				newPlayer.transform.localPosition = offset;

				AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
				//THE CLIP, loop/dontloop & spatial REQUIRED
				audioManager.SetupFromScript (AudioManager.AudioTrigger.Rolloff, clip, false, true, false, false, false);
				audioManager.SetupRollOffRange(range);
				return true;
			}
			return false;
		}
		return false;
	}
	int NonStaticPlayLoop(string clipName)
	{
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();
			
			//release the new source from being used, and run AudioTrigger.StandardPlay
			SetDefaultParentAndPosition(newPlayer.transform);

			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			
			//THE CLIP, loop/dontloop REQUIRED
			audioManager.SetupFromScript (AudioManager.AudioTrigger.StandardPlay, clip, true, true , false, false, false);

			//look for available spot in the dictionary
			for (int i = 0; i < loopingObjects.Count+1; i++)
			{
				if ( !loopingObjects.ContainsKey(i))
				{
					//found an index to be used, add it to the dictionary
					loopingObjects.Add(i, newPlayer.gameObject);
					return i;
				}
				else if ( i>loopingObjects.Count)
				{
					//Can occur with large amounts of objects
					//this is just here so the game doesnt lockup
					return -2;
				}
				
			}

		//A default return, since the looper NEEDS an index to return
		return -1;
		}
		
		//A default return, since the looper NEEDS an index to return
		return -1;
	}
	int NonStaticPlayLoop(string clipName, Vector3 location)
	{
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();
			//Move the player to the new location
			newPlayer.transform.parent = transform;
			newPlayer.transform.position = location;

			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			
			//THE CLIP, loop/dontloop & spatial REQUIRED
			audioManager.SetupFromScript( AudioManager.AudioTrigger.Rolloff, clip, true, true, false, false, false);
			audioManager.SetupRollOffRange(DEFAULT_RADIUS);

			//look for available spot in the dictionary
			for (int i = 0; i < loopingObjects.Count+1; i++)
			{
				if ( !loopingObjects.ContainsKey(i))
				{
					//found an index to be used, add it to the dictionary
					loopingObjects.Add(i, newPlayer.gameObject);
					return i;
				}
				else if ( i>loopingObjects.Count)
				{
					//Can occur with large amounts of objects
					//this is just here so the game doesnt lockup
					return -2;
				}
			}
			//A default return, since the looper NEEDS an index to return
			return -1;
		}
		//A default return, since the looper NEEDS an index to return
		return -1;
	}
	
	int NonStaticPlayLoop(string clipName, Vector3 offset, Transform newParent)
	{
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();
			//move the sound effect to the new location
			newPlayer.transform.parent = newParent;
			newPlayer.transform.localPosition = offset;
			
			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			//THE CLIP, loop/dontloop & spatial REQUIRED
			audioManager.SetupFromScript (AudioManager.AudioTrigger.Rolloff, clip, true, true, false, false, false);
			audioManager.SetupRollOffRange(DEFAULT_RADIUS);

			//look for available spot in the dictionary
			for (int i = 0; i < loopingObjects.Count+1; i++)
			{
				if ( !loopingObjects.ContainsKey(i))
				{
					//found an index to be used, add it to the dictionary
					loopingObjects.Add(i, newPlayer.gameObject);
					return i;
				}
				else if ( i>loopingObjects.Count)
				{
					//Can occur with large amounts of objects
					//this is just here so the game doesnt lockup
					return -2;
				}
				
			}
			
			//A default return, since the looper NEEDS an index to return
			return -1;
		}		
		//A default return, since the looper NEEDS an index to return
		return -1;
	}
	
	int NonStaticPlayLoop(string clipName, float range, Vector3 location)
	{
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();
			//Move the player to the new location
			newPlayer.transform.parent = transform;
			newPlayer.transform.position = location;
			
			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			//THE CLIP, loop/dontloop & spatial REQUIRED
			audioManager.SetupFromScript (AudioManager.AudioTrigger.Rolloff, clip, true, true, false, false, false);
			audioManager.SetupRollOffRange(range);

			//look for available spot in the dictionary
			for (int i = 0; i < loopingObjects.Count+1; i++)
			{
				if ( !loopingObjects.ContainsKey(i))
				{
					//found an index to be used, add it to the dictionary
					loopingObjects.Add(i, newPlayer.gameObject);
					return i;
				}
				else if ( i>loopingObjects.Count)
				{
					//Can occur with large amounts of objects
					//this is just here so the game doesnt lockup
					return -2;
				}
				
			}
			//A default return, since the looper NEEDS an index to return
			return -1;
		}
		//A default return, since the looper NEEDS an index to return
		return -1;
	}
	
	int NonStaticPlayLoop(string clipName, float range, Transform newParent, Vector3 offset)
	{
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();
			//move the sound effect to the new location
			newPlayer.transform.parent = newParent;
			newPlayer.transform.localPosition = offset;
			
			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			//THE CLIP, loop/dontloop & spatial REQUIRED
			audioManager.SetupFromScript (AudioManager.AudioTrigger.Rolloff, clip, true, true, false, false, false);
			audioManager.SetupRollOffRange(range);

			//look for available spot in the dictionary
			for (int i = 0; i < loopingObjects.Count+1; i++)
			{
				if ( !loopingObjects.ContainsKey(i))
				{
					//found an index to be used, add it to the dictionary
					loopingObjects.Add(i, newPlayer.gameObject);
					return i;
				}
				else if ( i>loopingObjects.Count)
				{
					//Can occur with large amounts of objects
					//this is just here so the game doesnt lockup
					return -2;
				}
				
			}
			
			//A default return, since the looper NEEDS an index to return
			return -1;
		}		
		//A default return, since the looper NEEDS an index to return
		return -1;
	}

	int NonStaticPlayLoop(string clipName, bool ignoreListener)
	{
		//Find the clip
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();

			//release the new source from being used, and run AudioTrigger.StandardPlay
			SetDefaultParentAndPosition(newPlayer.transform);
			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			//THE CLIP, loop/dontloop REQUIRED
			audioManager.SetupFromScript (AudioManager.AudioTrigger.StandardPlay, clip, true, true, ignoreListener, false, false);

			for (int i = 0; i < loopingObjects.Count+1; i++)
			{
				if ( !loopingObjects.ContainsKey(i))
				{
					//found an index to be used, add it to the dictionary
					loopingObjects.Add(i, newPlayer.gameObject);
					return i;
				}
				else if ( i>loopingObjects.Count)
				{
					//Can occur with large amounts of objects
					//this is just here so the game doesnt lockup
					return -2;
				}				
			}
			
			//A default return, since the looper NEEDS an index to return
			return -1;	
		}
		
		//A default return, since the looper NEEDS an index to return
		return -1;
	}

	/// <summary>
	/// Collects up to five clips, numbered 1 through 5, using the name pattern chosen by
	/// accentNumber. Missing numbers are skipped, though each one still logs an error from
	/// FindAudioClip. If no clip is found, no player is taken and -1 is returned.
	/// </summary>
	int NonStaticNPCTalk(bool randomPattern, Vector3 location, int accentNumber)
	{
		//List to all the clips that are going to be played
		List<AudioClip> clips = new List<AudioClip>();

		//Loop through all the possible clips, add them to the list if they exist
		for (int i = 1; i < 6; i++)
		{
			AudioClip clip;
			//add exception to the search pattern if the accentNumber exists
			switch (accentNumber)
			{
			case (6):
				clip = FindAudioClip("Search" + i.ToString());
				break;	
			case (7):
				clip = FindAudioClip("Gen 1 - Search" + i.ToString());
				break;
			case (8):
				clip = FindAudioClip("Gen 2 - Search" + i.ToString());
				break;
			case (9):
				clip = FindAudioClip("Gen 3 - Search" + i.ToString());
				break;
			case (10):
				clip = FindAudioClip("Gen 4 - Search" + i.ToString());
				break;
			case (11):
				clip = FindAudioClip("Old OS Voice Pattern " + i.ToString());
				break;
			case (12):
				clip = FindAudioClip("The Operator" + i.ToString());
				break;
			case (13):
				clip = FindAudioClip("MessedUpTalk-" + i.ToString());
				break;
			default:
				// Any accentNumber outside 6–13 builds the name from the number itself. For
				// example, 3 and 2 give "NPC3-2".
				clip = FindAudioClip("NPC" + accentNumber.ToString() + "-" + i.ToString());
				break;
			}

			if (clip)
			{
				clips.Add(clip);
			}
		}

		//Make sure there are more than one clip to copy
		if (clips.Count > 0)
		{
			//Get a player that isnt used
			AudioSource newPlayer = GetOneShot();
			// The player stays at the manager's position, so the location argument is not applied
			// to where the chatter plays.
			SetDefaultParentAndPosition(newPlayer.transform);
			
			//get the generator and add the clips
			NPCTalkGenerator generator = newPlayer.GetComponent<NPCTalkGenerator>();
			// The generator is enabled before Setup. Enabling it is also what keeps GetOneShot
			// from handing this player out again until it is disabled.
			generator.enabled = true;
			generator.Setup(randomPattern, clips);

			//look for available spot in the dictionary
			for (int i = 0; i < loopingObjects.Count+1; i++)
			{
				if ( !loopingObjects.ContainsKey(i))
				{
					//found an index to be used, add it to the dictionary
					loopingObjects.Add(i, newPlayer.gameObject);
					return i;
				}
				else if ( i>loopingObjects.Count)
				{
					//Can occur with large amounts of objects
					//this is just here so the game doesnt lockup
					return -2;
				}
			}

			//A default return, since the looper NEEDS an index to return
			return -1;

		}

		//A default return, since the looper NEEDS an index to return
		return -1;
	}
	/// <summary>
	/// The same clip lookup as the overload with a location. Both switch tables must be kept
	/// identical.
	/// </summary>
	int NonStaticNPCTalk(bool randomPattern, int accentNumber)
	{
		//List to all the clips that are going to be played
		List<AudioClip> clips = new List<AudioClip>();
		
		//Loop through all the possible clips, add them to the list if they exist
		for (int i = 1; i < 6; i++)
		{
			AudioClip clip;
			//add exception to the search pattern if the accentNumber exists
			switch (accentNumber)
			{
			case (6):
				clip = FindAudioClip("Search" + i.ToString());
				break;	
			case (7):
				clip = FindAudioClip("Gen 1 - Search" + i.ToString());
				break;
			case (8):
				clip = FindAudioClip("Gen 2 - Search" + i.ToString());
				break;
			case (9):
				clip = FindAudioClip("Gen 3 - Search" + i.ToString());
				break;
			case (10):
				clip = FindAudioClip("Gen 4 - Search" + i.ToString());
				break;
			case (11):
				clip = FindAudioClip("Old OS Voice Pattern " + i.ToString());
				break;
			case (12):
				clip = FindAudioClip("The Operator" + i.ToString());
				break;
			case (13):
				clip = FindAudioClip("MessedUpTalk-" + i.ToString());
				break;
			default:
				clip = FindAudioClip("NPC" + accentNumber.ToString() + "-" + i.ToString());
				break;
			}
			
			if (clip)
			{
				clips.Add(clip);
			}
		}
		
		//Make sure there are more than one clip to copy
		if (clips.Count > 0)
		{
			//Get a player that isnt used
			AudioSource newPlayer = GetOneShot();
			SetDefaultParentAndPosition(newPlayer.transform);
			
			//get the generator and add the clips
			NPCTalkGenerator generator = newPlayer.GetComponent<NPCTalkGenerator>();
			generator.enabled = true;
			generator.Setup(randomPattern, clips);
			
			//look for available spot in the dictionary
			for (int i = 0; i < loopingObjects.Count+1; i++)
			{
				if ( !loopingObjects.ContainsKey(i))
				{
					//found an index to be used, add it to the dictionary
					loopingObjects.Add(i, newPlayer.gameObject);
					return i;
				}
				else if ( i>loopingObjects.Count)
				{
					//Can occur with large amounts of objects
					//this is just here so the game doesnt lockup
					return -2;
				}				
			}

			//A default return, since the looper NEEDS an index to return
			return -1;
		}

		//A default return, since the looper NEEDS an index to return				
		return -1;
	}

	/// <summary>
	/// Works on whichever object carries the "OST" tag. That object needs both an AudioManager and
	/// an AudioSource.
	/// </summary>
	void NonStaticChangeOST(string clipName)
	{
		GameObject OSTObject = GameObject.FindGameObjectWithTag("OST");
		if (OSTObject)
		{
			// An empty name, or a name with no matching clip, pauses the current track instead of
			// changing it.
			if (clipName != string.Empty)
			{
				//find the audio clip
				AudioClip sourcePlay = FindAudioClip(clipName);
				if (sourcePlay)
				{
					//set up the audio source
					AudioManager audioManager = OSTObject.GetComponent<AudioManager>();

					audioManager.SetupFromScript (AudioManager.AudioTrigger.OST, sourcePlay, true, false, false, false, false);
					return;
				}
			}
			OSTObject.audio.Pause();
		}
		else
		{
			Debug.LogWarning("Lamplight Warning: No OST object found");
		}
	}

	void NonStaticChangeOST(string clipName, string loopingClipName)
	{
		GameObject OSTObject = GameObject.FindGameObjectWithTag("OST");
		if (OSTObject)
		{
			if (clipName != string.Empty)
			{
				//find the audio clip
				AudioClip introClip = FindAudioClip(clipName);
				AudioClip loopClip = FindAudioClip(loopingClipName);

				// Both the intro clip and the loop clip must be found. If either is missing, the
				// track is paused rather than playing half of the pair.
				if (introClip && loopClip)
				{
					//set up the audio source
					AudioManager audioManager = OSTObject.GetComponent<AudioManager>();
					audioManager.PlayIntroAndLoopedClip(introClip, loopClip, false);
					return;
				}
			}
			OSTObject.audio.Pause();
		}
		else
		{
			Debug.LogWarning("Lamplight Warning: No OST object found");
		}
	}

	/// <summary>
	/// Indexes below 0 are ignored silently. That range covers both the -1 returned when there is
	/// no instance or no clip, and the -2 returned by the loop methods.
	/// </summary>
	void NonStaticAdjustLoopingVolume(int index, float targetVolume, float speedToVolume)
	{
		//if the index isnt negative one, search for the corisoponding object
		if ( index > -1)
		{
			GameObject tempObj = null;
			if ( loopingObjects.TryGetValue( index, out tempObj))
			{
				// A negative speed sets the volume instantly. A zero speed starts a fade that
				// never moves.
				if (speedToVolume >= 0)
				{
					//move the audio towards the target volume
					StartCoroutine( SourceToVolume( tempObj.audio, GameStats.stats.SFXVolume*targetVolume, speedToVolume));
				}
				else
				{
					//instant set to the volume
					tempObj.audio.volume = GameStats.stats.SFXVolume*targetVolume;
				}
			}
			else
			{
				Debug.LogWarning("Lamplight Warning: No Object with specified index");
				
			}
		}
	}

	void NonStaticAdjustOSTVolume(float targetVolume, float speedToVolume)
	{
		//find the OST obj
		GameObject tempObj = GameObject.FindGameObjectWithTag("OST");
		//if the object exists, start the corotine to decrease the volume
		if (tempObj)
		{
			// A fade here is not cancelled by a later call. Two overlapping fades on the track
			// will pull the volume toward different targets each frame.
			StartCoroutine( SourceToVolume( tempObj.audio, GameStats.stats.MusicVolume*targetVolume, speedToVolume));
		}
		else
		{
			Debug.LogWarning("Lamplight Warning: No OST object found");
		}
	}


	/// <summary>
	/// MoveTowards lands exactly on the target, so the != test does end. At speed 0.5, going from 1
	/// to 0 takes 2 seconds. The fade also stops early once the source's clip is cleared, for
	/// example after a reset.
	/// </summary>
	IEnumerator SourceToVolume(AudioSource source, float targetVol, float speed)
	{	
		//if the volume isnt the same and the audio clip still exists
		while (source.volume  != targetVol)
		{
			if ( source.clip == null)
			{
				break;
			}
			//move it torwards the target volume
			source.volume = Mathf.MoveTowards(source.volume, targetVol, speed * Time.deltaTime);
			yield return false;
		}
		
	}
	/// <summary>
	/// NPC chatter is stopped through its generator, and any other loop through its AudioManager
	/// reset. Only then is the key released for reuse. A key whose object has been destroyed is
	/// left in the dictionary.
	/// </summary>
	void NonStaticDelete(int index)
	{
		//if the index isnt negative one, search for the corisoponding object
		if ( index > -1)
		{
			GameObject tempObj = null;
			if ( loopingObjects.TryGetValue( index, out tempObj))
			{
				if ( tempObj)
				{
					//If an NPC find the component and turn it off
					NPCTalkGenerator NPCGenerator = tempObj.GetComponent<NPCTalkGenerator>();
					// Checks both existence and enabled. A pooled player always has a generator,
					// so a disabled one means a plain looping clip.
					if (NPCGenerator && NPCGenerator.enabled)
					{
						NPCGenerator.StopTalking();
					}
					else
					{
						//find the audiomanager and reset the clip
						AudioManager audioManager = tempObj.GetComponent<AudioManager>();
						ResetClip(audioManager);
					}
					loopingObjects.Remove(index);
				}
			}
			else
			{
				Debug.LogWarning("No Object with specified index");

			}
		}
	}
	/// <summary>
	/// Only yields once and does nothing.
	/// </summary>
	[System.Obsolete("Method No Longer Used")]
	IEnumerator DeleteNextFrame(GameObject tempObj, int index)
	{

		yield return false;
	}
	void NonStaticPause(int index)
	{
		//if the index isnt negative one, search for the corisoponding object
		if ( index > -1)
		{
			GameObject tempObj = null;
			if ( loopingObjects.TryGetValue( index, out tempObj))
			{
				NPCTalkGenerator npcGenerator = tempObj.GetComponent<NPCTalkGenerator>();
				// Unlike Delete, this only checks that a generator exists, not that it is enabled.
				// Every pooled player has one, so plain loops also go through the generator's
				// Pause here.
				if (npcGenerator)
				{
					npcGenerator.Pause();
				}
				else
				{
					//Pause the audiosource
					tempObj.audio.Pause();
				}
			}
			else
			{
				Debug.LogWarning("No Object with specified index");
				
			}
		}
	}
	void NonStaticPause(int index, float time)
	{
		//if the index isnt negative one, search for the corisoponding object
		if ( index > -1)
		{
			GameObject tempObj = null;
			if ( loopingObjects.TryGetValue( index, out tempObj))
			{
				NPCTalkGenerator npcGenerator = tempObj.GetComponent<NPCTalkGenerator>();
				if (npcGenerator)
				{
					npcGenerator.Pause(time);
				}
				else
				{
					//Pause the audiosource
					tempObj.audio.Pause();
				}
			}
			else
			{
				Debug.LogWarning("No Object with specified index");
				
			}
		}
	}
	void NonStaticResume(int index)
	{
		//if the index isnt negative one, search for the corisoponding object
		if ( index > -1)
		{
			GameObject tempObj = null;
			if ( loopingObjects.TryGetValue( index, out tempObj))
			{
				//play the audiosource
				
				NPCTalkGenerator npcGenerator = tempObj.GetComponent<NPCTalkGenerator>();
				// Uses the same existence-only check as Pause, so the two stay symmetric.
				if (npcGenerator)
				{
					npcGenerator.Unpause();
				}
				else
				{
					tempObj.audio.Play();
				}
			}
			else
			{
				Debug.LogWarning("No Object with specified index");
				
			}
		}
	}

	void NonStaticFadeListenerFinalGem()
	{
		//Fade the listener out
		StartCoroutine( FadeListener());
	}

	/// <summary>
	/// Lowers the global listener volume by 1 per second, so the fade lasts about one second. It
	/// then pauses all audio and restores the volume to 1, so sound is at full level when OnEnable
	/// unpauses it.
	/// </summary>
	IEnumerator FadeListener()
	{	
		float vol = 1;
		//if we didnt reach the target volume
		while (vol  > 0)
		{
			vol -= Time.deltaTime;
			//move it torwards the target volume
			AudioListener.volume = vol;
			yield return false;
		}
		//pause the listener and restore its volume
		AudioListener.pause = true;
		AudioListener.volume = 1;
	}
	
	/// <summary>
	/// Matching uses substring Contains and returns the first hit in list order. A short name can
	/// therefore pick up a longer clip that appears earlier in the list, so list order decides
	/// which clip wins. A null entry is logged and skipped, and each miss logs an error and returns
	/// null.
	/// </summary>
	AudioClip FindAudioClip(string clipName)
	{	
		//Go through every audio clip in the list
		for (int i = 0; i < audioClips.Count; i++)
		{
			//Ensure it exists
			if (audioClips[i] != null)
			{
				//if the name matches up with the to-be-played clip, play it :D
				if( audioClips[i].name.Contains(clipName))
				{
					return audioClips[i];
				}
			}
			else
			{
				Debug.LogError("A Sound effect has been deleted and not removed from the Level Audio Manager");
			}
		}
		
		Debug.LogError("Lamplight Error: No clip found under name " + "'" + clipName + "'" );
		return null;
	}
	/// <summary>
	/// Returns the first pooled player whose AudioManager is not in use and whose talk generator is
	/// disabled. A player running NPC chatter therefore never counts as free while its generator is
	/// on.
	/// </summary>
	AudioSource GetOneShot()
	{
		//Look for a sound effect that isnt being used, and has an AudioManager Script
		for (int i = 0; i < 28; i++)
		{
			if ( instantiatedOneShots[i].GetComponent<AudioManager>().IsUsed == false && instantiatedOneShots[i].GetComponent<NPCTalkGenerator>().enabled == false )
			{
				return instantiatedOneShots[i];
			}
		}

		//if made it here, it means there are no available one-shots, so stops the most recent sound effect and uses it
		float mostMostRecentSource = 0;
		int mostRecentIndex = 0;

		//find the longest clip that isnt being looped
		for (int i = 0; i < 28; i++)
		{
			if (mostMostRecentSource < instantiatedOneShots[i].time && instantiatedOneShots[i].loop == false )
			{
				mostMostRecentSource = instantiatedOneShots[i].time;
				mostRecentIndex = i;
			}
		}
		//because there are no available one-shots, uses the oldest one-shot as the new clip
		ReleaseLoopKey(instantiatedOneShots[mostRecentIndex].gameObject);
		ResetClip(mostRecentIndex);
		return instantiatedOneShots[mostRecentIndex];
	}
	void ResetClip(int index)
	{
		AudioManager audioManager = instantiatedOneShots[index].GetComponent<AudioManager>();
		audioManager.Reset();
	}
	void ResetClip(AudioManager manager)
	{
		manager.Reset();
	}
	//Frees any loop index that still points to a reused player
	void ReleaseLoopKey(GameObject oneShot)
	{
		foreach (KeyValuePair<int, GameObject> pair in loopingObjects)
		{
			if (pair.Value == oneShot)
			{
				loopingObjects.Remove(pair.Key);
				break;
			}
		}
	}
	/// <summary>
	/// Puts a reused player back under the manager at its origin. This detaches it from any object
	/// it was following before.
	/// </summary>
	void SetDefaultParentAndPosition(Transform clipTransform)
	{
		clipTransform.parent = transform;
		clipTransform.localPosition = Vector3.zero;
	}

	//--------------------------------------------------------------------------NEW EXPANTIONS START HERE--------------------------------------------------------------//
	//This clip can be used for a script reference, for use of a sound object that doesnt already speak to the audiomanager
	public static bool Play(AudioClip clip, Vector3 offset, Transform newParent)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clip, offset, newParent);
		}
		return false;
	}
	bool NonStaticPlay(AudioClip clip, Vector3 offset, Transform newParent)
	{		
		//Play the clip if it exists
		if(clip != null)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();
			//move the sound effect to the new location
			newPlayer.transform.parent = newParent;
			newPlayer.transform.localPosition = offset;
			
			// The hearing check uses the pooled player's SphereCollider radius, while the rolloff
			// below still uses DEFAULT_RADIUS. The player is moved under newParent before the
			// check.
			SphereCollider collider = newPlayer.GetComponent<SphereCollider>();
			if ( collider.radius * 2 > Vector3.Distance(player.position, newPlayer.transform.position))
			{
				AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
				//THE CLIP, loop/dontloop & spatial REQUIRED
				audioManager.SetupFromScript (AudioManager.AudioTrigger.Rolloff, clip, false, true, false, false, false);
				audioManager.SetupRollOffRange(DEFAULT_RADIUS);
				return true;
			}
			else
			{
				SetDefaultParentAndPosition(newPlayer.transform);
				return false;
			}
		}
		return false;
	}

	//This clip can be used for a script reference, for use of a sound object that doesnt already speak to the audiomanager
	public static bool Play(AudioClip clip)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clip);
		}
		return false;
	}
	bool NonStaticPlay(AudioClip clip)
	{
		//Play the clip if it exists
		if(clip != null)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();

			//release the new source from being used, and run AudioTrigger.StandardPlay
			SetDefaultParentAndPosition(newPlayer.transform);
			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			//THE CLIP, loop/dontloop REQUIRED
			audioManager.SetupFromScript (AudioManager.AudioTrigger.StandardPlay, clip, false, true, false, false, false);
			return true;	
		}

		return false;
	}

	//Spesifies duration and volume, passing in false indicates that the clip can be stopped BEFORE ending
	public static bool Play(string clipName, float duration, float volume, bool fitToTime = false)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlay(clipName, duration, volume, fitToTime);
		}
		return false;
	}
	bool NonStaticPlay(string clipName, float duration, float volume, bool fitToTime)
	{
		//Find the clip
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip != null)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();

			//release the new source from being used, and run AudioTrigger.StandardPlay
			SetDefaultParentAndPosition(newPlayer.transform);
			
			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			//THE CLIP, loop/dontloop REQUIRED
			audioManager.SetupFromScript (AudioManager.AudioTrigger.StandardPlay, clip, false, true, false, false, fitToTime, duration, volume);
			return true;	
		}
		return false;
	}

	/// <summary>
	/// Gives callers the transform that default-placed pooled players are parented to. It reads the
	/// static instance directly, so an instance must exist.
	/// </summary>
	public static void ReturnParent(out Transform audioTransformParent)
	{
		audioTransformParent = levelAudioManager.transform;
	}

	//Plays clip in a looped fashion
	public static int PlayLoop(string clipName, float targetVolume)
	{
		if (levelAudioManager)
		{
			return levelAudioManager.NonStaticPlayLoop(clipName, targetVolume);
		}
		return -1;
	}
	int NonStaticPlayLoop(string clipName, float targetVolume)
	{
		AudioClip clip = FindAudioClip(clipName); 
		//Play the clip if it exists
		if(clip)
		{
			//Get a one-shot that isnt being used
			AudioSource newPlayer = GetOneShot();
			
			//release the new source from being used, and run AudioTrigger.StandardPlay
			SetDefaultParentAndPosition(newPlayer.transform);
			
			AudioManager audioManager = newPlayer.GetComponent<AudioManager>();
			
			//THE CLIP, loop/dontloop REQUIRED
			audioManager.SetupFromScript (AudioManager.AudioTrigger.StandardPlay, clip, true, true , false, false, false, -1, targetVolume);
			
			//look for available spot in the dictionary
			for (int i = 0; i < loopingObjects.Count+1; i++)
			{
				if ( !loopingObjects.ContainsKey(i))
				{
					//found an index to be used, add it to the dictionary
					loopingObjects.Add(i, newPlayer.gameObject);
					return i;
				}
				else if ( i>loopingObjects.Count)
				{
					//Can occur with large amounts of objects
					//this is just here so the game doesnt lockup
					return -2;
				}
				
			}
			
			//A default return, since the looper NEEDS an index to return
			return -1;
		}
		
		//A default return, since the looper NEEDS an index to return
		return -1;
	}
}
