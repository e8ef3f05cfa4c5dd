/*
 * Plays the audio steps of a cinematic by calling public static methods of LevelAudioManager
 * through reflection. Awake turns each entry's methodIndex into a method from the array GetMethods
 * returns. Execute fills that method's arguments by matching parameter names to the entry's
 * fields, then invokes it for every entry whose 1-based eventNumber equals the next step. Handles
 * returned by looping calls are stored so later entries can pass them back as an index.
 */
using UnityEngine;
using System.Reflection;

public class CinematicAudio : MonoBehaviour
{	[System.Serializable]
	public class ObjectInfo
	{	public MethodInfo currentMethod;
		/// <summary>
		/// -1 means no method has been chosen. The index depends on the order in which GetMethods
		/// returns LevelAudioManager's public static methods.
		/// </summary>
		public int methodIndex = -1;
		public string clipName;
		public string clipName2;
		public Vector3 clipLocation;
		public float targetVolume;
		public float speedToVolume;
		public float duration;
		public int eventNumber;
		public int loopIndex;
		/// <summary>
		/// Index of another entry in instances; that entry's stored loopIndex is passed for a
		/// parameter named index.
		/// </summary>
		public int stoppingInstancesIndex;
		public int NPCAccent;
		public bool stopAudio;
		public bool loopAudio;
		public bool randomiseClips;
		public bool changeOST;
		public bool display;
		public bool fitToTime;
	}

	CinematicManager manager;
	public ObjectInfo[] instances;
	int eventCounter;
	
	void Awake()
	{	MethodInfo[] allMethods;
		BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
		
		allMethods = typeof(LevelAudioManager).GetMethods(flags);
		manager = GetComponent<CinematicManager>();
		
		for(int i = 0; i < instances.Length; i++)
		{	if(instances[i].methodIndex < 0)
			{	Debug.LogWarning("Wrenfield Warning: This cinematic audio instance needs a method choosing",gameObject);
			}
			else
			{	instances[i].currentMethod = allMethods[instances[i].methodIndex];
			}
		}
	}
	
	public void Execute()
	{	for(int videoCounter = 0; videoCounter < instances.Length; videoCounter++)
		{	ObjectInfo info = instances[videoCounter];
			
			if(info.eventNumber == eventCounter + 1)
			{	ParameterInfo[] paramInfo = info.currentMethod.GetParameters();
				object[] parameters = new object[paramInfo.Length] ;
				
		
				// Parameters with unlisted names, or listed names with no assignment, stay null in
				// the argument array.
				for(int i = 0; i < parameters.Length; i ++)
				{	switch(paramInfo[i].Name)
					{	case "clipName":
							parameters[i] = info.clipName;
						break;
						case "loopingClipName":
							parameters[i] = info.clipName2;
						break;
						case "duration":
							parameters[i] = info.duration;
						break;
						case "location":
							parameters[i] = info.clipLocation;
						break;
						case "offset":
							parameters[i] = info.clipLocation;
						break;
						case "newParent":
							
						break;
						case "targetVolume":
							parameters[i] = info.targetVolume;
						break;
						case "speedToVolume":
							parameters[i] = info.speedToVolume;
						break;
						
						case "randomPattern":
							parameters[i] = info.randomiseClips;
						break;
						
						case "accentNumber":
							parameters[i] = info.NPCAccent;
						break;
						
						case "index":
							parameters[i] = instances[info.stoppingInstancesIndex].loopIndex;
						break;
						case "fitToTime":
							parameters[i] = info.fitToTime;
						break;
						case "time":
							
						break;
						case "ignoreListener":
							
						break;
					}
				}
				// Methods whose name contains Loop but not Adjust must return an int handle, which
				// is cast and stored for later entries.
				if(info.currentMethod.Name.Contains("Loop") && !info.currentMethod.Name.Contains("Adjust"))
				{	info.loopIndex = (int)info.currentMethod.Invoke(null,parameters);
				}
				else
				{	info.currentMethod.Invoke(null,parameters);
				}
			}
		}
		
		eventCounter += 1;
		
		manager.ExecuteComplete();
	}
}
