using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Draws the beam as a sine wave across the box collider's width, flattens it when hit or stood on,
/// and sends ripples out from the hit point.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class ReflectorSineWave : MonoBehaviour 
{
	public int jointsPerMetre = 20; // How many joints per x coord (this will increase as the wave moves along)
	public float metresPerShift = 1; // How many metres for the wave shift by (sine wave goes 0-360) higher numbers spread it out
	public float waveHeight = 0.2f; // How high the wave should bob up and down
	public float frequency = 80.0f; // How quickly the wave moves in the x axis
	public float edgeWidth = 0.5f; // How far the edge of the beam is udapted so it doesn't look distorted
	public float straightTime = 0.0f;// How long with hold out when the player touches it

	public List<Ripple> rippleList = new List<Ripple>();
	
	public float rippleWidth = 1.0f; // How wide the ripple is (it splits in half and goes left and right)
	public float rippleHeight = 15.0f; // How high the ripple adds to the wave
	public float rippleSpeed = 20.0f; // How quickly the ripple moves along
	public float rippleOffset = 1.0f; // How far along the beam the ripple appears as soon as player touches it
	public float rippleBuildTime = 0.2f; // How long the ripple takes to reach it's max height

	public float straightenSpeed = 10.0f; // How quickly the wave settles down after getting hit	

	private bool onScreen = false;
	private LineRenderer line = null;
	private float totalWidth = 0.0f;
	private bool isHit = false; 
	private Transform myTransform = null;
	private float waveReduction = 1.0f;


	void Awake()
	{
		line = GetComponent<LineRenderer>();
		totalWidth = GetComponent<BoxCollider>().size.x;
		myTransform = transform;
    }

	void Update()
	{
		// StoodOnReflector refreshes this counter every frame the player is on the beam, so the
		// wave returns only after five frames without contact.
		if (straightenTicker > 0) // This is so if the player is moving across it, it stays straight
		{
			straightenTicker--;
			if (straightenTicker == 0)
			{
				waveHeight = 0.1f;
			}
		}
		
		BuildWave();
	}

	// Necessary for the beam to stop affecting the particles, never builds when not on screen, and stops updating when not in camera frustum
	void OnBecameVisible()
	{
		enabled = true;
	}
	
	void OnBecameInvisible()
	{
		enabled = false;
	}

	public void BuildWave()
	{
		// Outside play mode Awake has not run, so the references are fetched here instead.
		if (Application.isPlaying == false) // This is for building the wave in graph mode - saves further set up and we need this up and running for the game mode
		{
			line = GetComponent<LineRenderer>();
			totalWidth = GetComponent<BoxCollider>().size.x;
			myTransform = transform;
		}
		
		// With a width of 4 and 20 joints per metre this gives 80 vertices, starting at -2 and
		// spaced 0.05 apart.
		int jointMax = (int)(totalWidth * jointsPerMetre);
		line.SetVertexCount(jointMax);
		Vector3 startPos = new Vector3(-totalWidth / 2, 0, 0); // Changes throughout the cycle, starts on the far left to ensure no gradient
		
		for(int i = 0; i < jointMax; i++)
		{
			float rippleMultiplier = 1.0f; // No changes due to ripple
			bool otherRipple = false; // Check if there are other ripples in same place
			for(int j=0; j < rippleList.Count; j++) // Checks all the ripples set to determine which is the most powerful for this x axis
			{
				float currentChangeTest = rippleList[j].WithinArea(startPos.x); // Checks distance, width and height								
				// The first ripple value is always taken; after a ripple has been found, only
				// values above 1 replace it.
				if(otherRipple == false || currentChangeTest > 1.0f) // If we override (e.g. we test currentChange of 0.0f first, not overlapped, so otherRipple is false, then on next loop, higher value is called and overrides 0)
				{
					if (currentChangeTest != rippleMultiplier) // Checks that there IS a ripple - if there is, it'll be different to the default rippleMultiplier
					{
						otherRipple = true;//If we find that it's not the same as the default value, we need to check for overlaps
					}
					
					rippleMultiplier = currentChangeTest; // Set it to whatever between, this will override other ripples in this region, depending on height, width and distance
				}
			}
			
			// If we wanted to use off-frequencies for sub waves, instead of / frequency could be / frequency + (time * 34) etc
			float currentHeight = Mathf.Sin(((360.0f / metresPerShift) * startPos.x + Time.time * frequency) * Mathf.Deg2Rad);
			currentHeight = currentHeight * waveHeight * rippleMultiplier; // Affected by manual, enemy and debug parameters in ripple			

			// Gives 0 at the beam's end and 1 at edgeWidth inward, so values below 1 mark the edge
			// band.
			float bonusHeight = Mathf.InverseLerp(totalWidth / 2.0f, (totalWidth / 2.0f) - edgeWidth, Mathf.Abs(startPos.x));			
			if(bonusHeight < 1) // On the edge
			{
				if (bonusHeight < 0.2)// In the outer band
				{
					currentHeight = 0; // No wave at all - this is so it doesn't look all distorted
				}
				else
				{
					// Rescales 0.2..1 to 0..1, so the wave rises smoothly from the flat outer
					// band.
					currentHeight *= (bonusHeight - 0.2f) * (1 / 0.8f); // This smooths the wave out back to 0 - pretty yet?
				}
			}
			else if (isHit == true) // Flattens the wave after a hit when not on the edge
			{
				currentHeight *= waveReduction;
			}
			
			line.SetPosition(i, myTransform.TransformPoint(new Vector3(startPos.x, currentHeight, 0)));
			startPos.x += 1.0f / (float)jointsPerMetre;
		}
		for(int i = 0; i < rippleList.Count; i++)
		{
			rippleList[i].Move();
			// A ripple is culled or turned back once it is more than 5 units past either end of
			// the beam.
			if(rippleList[i].pos > (totalWidth / 2) + 5 || rippleList[i].pos < (-totalWidth / 2) - 5) // If It's too far away, we delete the ripple - the +5 gives it a little wiggle room
			{
				// We have to figure in the bounces we want to add or subtract (e.g. a ripple going 10../sec, 20./sec and 30./sec would have to go 90 seconds before it was off screen
				if(rippleList[i].Bounce() == false)// No bounces left
                {
					// Removing at i shifts the next ripple into this index, so that ripple is not
					// moved on this frame.
					rippleList.RemoveAt(i); // Get rid of that sucker
				}
			}
		}		
	}

	/// <summary>
	/// Sets up the end poles and ambient audio child from the collider size, deleting extra poles
	/// and old sprites.
	/// </summary>
	public void SetupChildren()
	{
		Collider col = GetComponent<BoxCollider>();
		bool setLeft = true;
		bool setRight = true;
		bool foundAudio = false;
		// Iterates backwards because DestroyImmediate removes children during the loop.
		for(int i= transform.childCount - 1; i > -1; i--)
		{
			Transform child = transform.GetChild(i);

			// This prepares the poles at either end (and makes sure there's only two)
			if(child.name == "ReflectorEnd")
			{
				if(setLeft == true)
				{
					child.localPosition = new Vector3(-(col.bounds.extents.x + 0.25f), 0, -0.5f);
					child.GetComponent<tk2dSprite>().scale = Vector3.one;
					setLeft = false;
				}
				else if(setRight == true)
				{
					child.localPosition = new Vector3(col.bounds.extents.x + 0.25f, 0, -0.5f);
					child.GetComponent<tk2dSprite>().scale = new Vector3(-1, 1, 1);
					setRight = false;
				}
				else
                {
					DestroyImmediate(child.gameObject);
				}
			}
			// Should already exist, check that the audio source's variables are what we want
			else if(child.name == "Audio")
			{
				// The audio trigger radius is the larger of the collider's half-extents, so the
				// sound covers the whole beam.
				child.GetComponent<SphereCollider>().radius = (col.bounds.extents.x > col.bounds.extents.y) ? col.bounds.extents.x : col.bounds.extents.y;

				AudioManager am = child.GetComponent<AudioManager>();
				am.audioRolloff.checkForPlayerAtStart = true;
				
				child.audio.volume = 0;
				foundAudio = true;
			}
			else if(child.name == "Sprite0")// used to be a second sprite, now obselete
			{
				DestroyImmediate(child.gameObject);
			}
		}
		
		// Create an audio source if we don't already have one (heaven forfend)
		if(foundAudio == false)
		{
			GameObject audio = new GameObject("Audio");
			Transform audioTrans = audio.transform;
			audioTrans.parent = transform;
			audioTrans.localPosition = Vector3.zero;
			AudioSource source = (AudioSource)audio.AddComponent(typeof(AudioSource));
			source.playOnAwake = true;
			source.loop = true;
			source.volume = 0;//Whatever happens, we'll turn this down - don't want it to be turned up at any point
			
			Debug.LogWarning("This audio source needs Gen 3 - reflector ambience FX adding", audioTrans.gameObject);				
			
			Rigidbody rb = (Rigidbody)audio.AddComponent(typeof(Rigidbody));
			rb.useGravity = false;
			rb.isKinematic = true;
			
			AudioManager am = (AudioManager)audio.AddComponent(typeof(AudioManager));

			am.isSFX = true;
			am.audioTrigger = AudioManager.AudioTrigger.Rolloff;
			am.onceOnly = false;
			am.audioRolloff.normalizedMinDistance = 0.8f;
			am.audioRolloff.minDistanceVolume = 1f;
			am.audioRolloff.maxDistanceVolume = 0f;
			am.audioRolloff.checkForPlayerAtStart = true;
			
			SphereCollider sc = (SphereCollider)audio.AddComponent(typeof(SphereCollider));
			sc.radius = (col.bounds.extents.x > col.bounds.extents.y) ? col.bounds.extents.x : col.bounds.extents.y;
			sc.isTrigger = true;
		}
	}
	
	public void Hit(float x)
	{
		// Converts to local x, where the beam centre is 0, matching the ripple positions.
		x -= transform.position.x;// The x between centre of the beam (x == 0) and left/right
		StartCoroutine(CreateRipple(x));		
	}

	/// <summary>
	/// Flattens the wave over 1/straightenSpeed seconds, holds it for straightTime, then sends out
	/// two ripples heading in opposite directions.
	/// </summary>
	IEnumerator CreateRipple(float x)
	{
		isHit = true; // This is so we don't override it and overlay more ripples and we don't let it get below the height we want		
		waveReduction = 1.0f;		
		while (waveReduction > 0.0f) // Sets the wave to straighten
        {
			waveReduction -= Time.deltaTime * straightenSpeed;
			yield return false;
        }

		if(straightTime > 0)
        {
			yield return new WaitForSeconds(straightTime); // Hang around
		}

		isHit = false;

		// Set off one ripple left and one ripple right - they'll both neutralise each other in the middle
		rippleList.Add(new Ripple(rippleWidth, rippleHeight, rippleBuildTime, rippleSpeed, x + rippleOffset, true));
		rippleList.Add(new Ripple(rippleWidth, rippleHeight, rippleBuildTime, rippleSpeed, x - rippleOffset, false));
	}

	private int straightenTicker = 0;
	public void StoodOnReflector()
    {
		if(straightenTicker == 0)
        {
			waveHeight = 0.0f;
        }

		// Stays in sync with Update, which counts this down once per frame.
		straightenTicker = 5; // This is so if the player moves across wave, it remains straight with the sudden changes
	}	

	[System.Serializable]
	public class Ripple
	{
		private float buildTime = 0; // How long it takes to build to max
		private float desiredWidth = 0; // How wide it is from the centre
		private float desiredHeight = 0; // How high it's ultimately meant to go
		
		// The way this works is that it starts to build up until it hits desiredHeight/Width, then it moves
		private float width = 0; // Current width of the ripple
		private float height = 0; // Current height of the ripple
		
		private float speed = 0; // How fast the ripple travels
		public float pos = 0; // Where the centre of the ripple is when compared to the platform's position			
		private int bounces = 0;
	
		private bool right = false;

		public Ripple(float newWidth, float newHeight, float newBuildTime, float newSpeed, float newPos, bool newRight)
		{			
			buildTime = newBuildTime;
			desiredWidth = newWidth;
			desiredHeight = newHeight;
			speed = newSpeed;
			pos = newPos;
			
			right = newRight;
			// Each ripple can turn back once at the beam's end, at half height, before it is
			// removed.
			bounces = 1;
		}		
	
		public void Move()
		{

			
			if(width != desiredWidth)
			{
				// Build up the ripple until it hits max height and width
				width = Mathf.MoveTowards(width, desiredWidth, Time.deltaTime * desiredWidth / buildTime);
				height = Mathf.MoveTowards(height, desiredHeight, Time.deltaTime * desiredHeight / buildTime);
			}
			
			pos += speed * (right ? 1 : -1) * Time.deltaTime;
		}
		
		public bool Bounce()
		{
			bounces--;
			if(bounces == 0)
			{
				return false;// a.k.a I have nothing more to say
			}
			
			height /= 2;
			right = ! right;
			return true;// a.k.a What was that? Did you hear something?
			
		}
		
		// This returns ripple power from 0.0f - 1.0f (then modifies it with rippleHeight
		public float WithinArea(float testPos)
		{
			// 1 at the ripple centre, falling to 0 at width away from it.
			float distancePower = Mathf.InverseLerp(width, 0.0f, Mathf.Abs(testPos - pos)); // Power changes as testVal approaches pos (because it should be higher as we get closer)
			
			if((right == true && testPos > pos) || (right == false && testPos < pos)) // It's on the outside edge
			{
				// We don't want it to travel the entire platform, this will limit the width of the wave
				return Mathf.Lerp(0.0f, height, distancePower);
			}
			else// It's inside the width of the wave
			{
				// Again, just trying to bring it to 1.0 normalized rather than interpolate it between 1 and height
				float edgeCheckPower = 0.0f;// Power changes as we become closer to the centre
				
				// Behind the ripple the value rises from 0 at 2x width to 1 at 3x width, leaving
				// the beam's normal multiplier of 1 further behind.
				edgeCheckPower = Mathf.InverseLerp(width * 2.0f, width * 3.0f, Mathf.Abs(testPos - pos));
				
				return Mathf.Lerp(edgeCheckPower, height, distancePower);
			}
			
		}
	}
}
