/*
 * Moves, shakes and hands over control of the game camera for cinematic steps. Start caches the
 * CinematicManager and the Cam script on the main camera. Each Execute call applies every entry
 * whose 1-based eventNumber matches the next step, to the entry's override Cam if one is set, then
 * notifies the manager and advances the counter. An entry can combine a move, a shake and a
 * control change, applied in that order.
 */
using UnityEngine;

public class CinematicCamera : MonoBehaviour
{	[System.Serializable]
	public class ObjectInfo
	{	public int eventNumber;
		public Cam overrideMainCamScript;
		public bool ignoreBounds = true;
		public bool cinematicCommand;
		public bool controlFromCinematic;
		public bool cameraMove;
		public bool localMovement;
		public bool followPlayerX;
		public bool followPlayerY;
		public bool readPlayerXAndYForStaticPan;
		public bool instantPan;
		public float zoom;
		public Vector2 offset;
		public float minSpeed;
		public float maxSpeed;
		public float zoomSpeed;
		public Vector3 cameraTarget = new Vector3();
		public CameraBounds bounds;
		public bool cameraShake;
		public bool startShake;
		public bool incShake;
		public bool decShake;
		public float shakeDur;
		public float shakeIntervalDelay;
		public Vector3 shakeIntensity;
	}
	
	public CinematicCamera.ObjectInfo[] instances;
	private CinematicManager manager;
	private int eventCounter;
	private Cam cam;
	
	void Start () {
		manager = GetComponent<CinematicManager>();
		cam = Camera.main.GetComponent<Cam>();
	}
    
    public void Execute()
    {   for(int i = 0; i < instances.Length; i++)
		{	if(instances[i].eventNumber == eventCounter + 1)
			{	Cam newCam = instances[i].overrideMainCamScript != null ? instances[i].overrideMainCamScript : cam;
				
				if(instances[i].cameraMove)
				{	
					// localMovement offsets the target from the camera's current x and y at z 0.
					// With no player following, cameraTarget is used as-is, or as an offset from
					// the object tagged Player when readPlayerXAndYForStaticPan is set. Otherwise
					// the follow flags and zoomSpeed go to the longer overload. Example: a camera
					// at (4,2,-10) with cameraTarget (1,0,0) and localMovement gives a target of
					// (5,2,0).
					if(instances[i].localMovement)
					{	newCam.SetCameraTarget(new Vector3(newCam.transform.position.x,newCam.transform.position.y,0)+instances[i].cameraTarget,instances[i].minSpeed,instances[i].maxSpeed,instances[i].zoom,instances[i].zoomSpeed,instances[i].followPlayerX,instances[i].followPlayerY,instances[i].bounds,gameObject);
					}
					else if(!instances[i].followPlayerX && !instances[i].followPlayerY)
					{	if(instances[i].readPlayerXAndYForStaticPan)
						{	Vector3 playerPosition = GameObject.FindGameObjectWithTag("Player").transform.position;
							newCam.SetCameraTarget(playerPosition+instances[i].cameraTarget,instances[i].minSpeed,instances[i].maxSpeed,instances[i].zoom,instances[i].bounds,gameObject);
						}
						else
						{	newCam.SetCameraTarget(instances[i].cameraTarget,instances[i].minSpeed,instances[i].maxSpeed,instances[i].zoom,instances[i].bounds,gameObject);
						}
						
						// instantPan is read only on the two non-local branches.
						if(instances[i].instantPan)
						{	newCam.InstantPan();
						}
					}
					else
					{	newCam.SetCameraTarget(instances[i].cameraTarget,instances[i].minSpeed,instances[i].maxSpeed,instances[i].zoom,instances[i].zoomSpeed,instances[i].followPlayerX,instances[i].followPlayerY,instances[i].bounds,gameObject);
						
						if(instances[i].instantPan)
						{	newCam.InstantPan();
						}
					}
				}
				
				if(instances[i].cameraShake)
				{	
					if(instances[i].startShake)
					{	if(instances[i].shakeDur <= 0)
						{	newCam.ShakeCameraPermanent(instances[i].shakeIntensity,instances[i].shakeIntervalDelay);
						}
						else
						{	newCam.ShakeCamera(instances[i].shakeIntensity,instances[i].shakeDur,instances[i].shakeIntervalDelay,instances[i].incShake,instances[i].decShake);
						}
					}
					else
					{	newCam.StopShake();						
					}
				}
				
				if(instances[i].cinematicCommand)
				{	newCam.SetControlToCinematic(instances[i].controlFromCinematic);
				}
				
			}  
		}
		
		manager.ExecuteComplete();
		eventCounter += 1;
	}
	
	public void DoReset()
	{	eventCounter = 0;
	}
}
