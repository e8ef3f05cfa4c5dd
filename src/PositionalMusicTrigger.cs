using UnityEngine;

/// <summary>
/// NOTE: don't actually use this to control volume. It's just a portal script for positional audio.
/// </summary>

public class PositionalMusicTrigger : MonoBehaviour
{
	public enum TriggerTypes { Sphere, Box, None };
	public TriggerTypes triggerType = TriggerTypes.None;

	[Range(0, 1)]
	public float normalizedMinDist = 0.5f;

	private float simulationTime = 1f;
	private float simulationTarget = 1f;

    private bool inTrigger = false;

	private bool addedDelegate = false;
	
	private Transform player;
	
	private SphereCollider sphereCollider;

    private BoxCollider boxCollider;
	
	private Transform myTransform;
	
	private AudioSource myAudio;
	
	private float minDist;
	
	private float lastFrameDistance;

	private bool simulate = false;
	private float simulationValue;

	void Awake()
	{ // make sure this stuff wants volume change when game is not paused (for instance: a speech bubble)
		// Only registers when not paused, and the flag makes sure only a registered handler is
		// removed.
		if (!GameStats.stats.Paused)
		{
			GameStats.stats.VolumeChangedDelegate += OnVolumeChanged;
			addedDelegate = true;
		}
	}

	/// <summary>
	/// Sets up any required references and calculates the minimum distance required to start adjusting volume
	/// </summary>
	void Start ()
	{
		myAudio = GetComponent<AudioSource>();

		myTransform = transform;
		
		if (triggerType == TriggerTypes.Box)
		{ // Box
			boxCollider = GetComponent<BoxCollider>();
			// Box zones use only the x size, matching the x-only distance in Update.
			minDist = boxCollider.size.x / 2f * normalizedMinDist;
		}
		else if (triggerType == TriggerTypes.Sphere)
		{ // Sphere
			sphereCollider = GetComponent<SphereCollider>();
			minDist = sphereCollider.radius * normalizedMinDist;
		}
	}
	
	///
	/// Changes the volume of the AudioSource based on the distance of the player from the center point
    /// (as opposed to the "size" of the "zone"), calculated with a inverse lerp
	/// 
	void Update () {
		if (inTrigger == true)
		{
			if (triggerType == TriggerTypes.Box)
			{ // Box
				// Get our distance from the player on the x axis ONLY (check planar distance)
				float dist = Mathf.Abs(myTransform.position.x - player.transform.position.x);
			
				// No need to do this if our distance from the player hasn't changed
				if (dist != lastFrameDistance)
				{
					lastFrameDistance = dist;
				
					// Get our distance from our minimum distance
					float distFromMin = 0f;
					// Within minDist the volume stays at full; the falloff starts beyond it.
					if (dist > minDist)
						distFromMin = dist - minDist;
				
					// Lerp it
					float lerpDist = Mathf.InverseLerp(boxCollider.size.x / 2f, 0f, distFromMin);
				
					AffectVolume(lerpDist);
				}
			}
			else if (triggerType == TriggerTypes.Sphere)
			{ // Sphere
				// Get our distance from the player
				float dist = Vector3.Distance(player.position, myTransform.position);

				// if our distance changed this frame
				if (dist != lastFrameDistance)
				{ // put our distance into the equation and calculate our lerped volume amount
					lastFrameDistance = dist;
					
					// Get our distance from our minimum distance
					float distFromMin = 0f;
					if (dist > minDist)
						distFromMin = dist - minDist;
					
					// Lerp it
					float lerpDist = Mathf.InverseLerp(sphereCollider.radius, 0f, distFromMin);
					
					AffectVolume(lerpDist);
				}
			}
		}

		// console debug method
		if (simulate)
		{
			// Steps the value by deltaTime/simulationTime per frame, so a full 0 to 1 change takes
			// simulationTime seconds.
			simulationValue = FloatMoveTowards(simulationValue, simulationTarget, Time.deltaTime / simulationTime);
			AffectVolume(simulationValue);
			
			if (simulationValue == simulationTarget)
				simulate = false;
		}
	}

	/// <summary>
	/// Affects the volume of the ost and music
	/// </summary>
	/// <param name="mod">normalized volume modifier</param>
	private void AffectVolume(float mod)
	{
		// Crossfades: the local source gets mod of the music volume and the soundtrack gets the
		// rest.
		AudioManager.currentlyControllingOST.LocalOSTVolume = 1f - mod;
		myAudio.volume = mod * GameStats.stats.MusicVolume;
	}

	/// <summary>
	/// Float mover for simulation
	/// </summary>
	private float FloatMoveTowards(float from, float to, float amount)
	{
		var dist = to - from;
		var sign = Mathf.Sign(dist);
		
		// A difference of zero also has sign 1 here, and Min then returns from unchanged.
		if (sign == 1)
			return from + Mathf.Min(amount, dist);

		return from + Mathf.Max(-amount, dist);
	}

	/// <summary>
	/// Simulates a distance to the AudioSource for testing without having to move character around.
	/// Subject to change without any notice.
	/// </summary>
	/// <param name="timeTarget">"1.0#0.5" simulate for 1 sec a target between 0 and 1, or any custom range</param>
	public void Simulate(string timeTarget)
	{
		string[] values = timeTarget.Split('#');

		float time = 1f;
		float target = 1f;
		
		// Needs both parts to parse; otherwise nothing changes and no simulation starts.
		if (values.Length > 1 && float.TryParse(values[0], out time) && float.TryParse(values[1], out target))
		{
			simulate = true;

			simulationTime = time;
			simulationTarget = target;
		}
	}

    /// <summary>
    /// On collider enter, grab reference and set 'inTrigger'
    /// </summary>
	/// <param name="other">collider of trigger whose 'inTrigger' is being set</param>
	private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
			player = other.transform;
			inTrigger = true;
		}
	}

	/// <summary>
	/// Set the volume of the OST to full volume, and the music to 0 volume on exit
	/// </summary>
	/// <param name="other">collider of trigger whose 'inTrigger' is being set</param>
	private void OnTriggerExit(Collider other) {
		if (other.tag == "Player") {
			inTrigger = false;

			// Leaving the zone restores the soundtrack to full and mutes the local source.
			AudioManager.currentlyControllingOST.LocalOSTVolume = 1f;
			myAudio.volume = 0f;
		}
	}
	
	/// <summary>
	/// controlled by OST since no volume control is given. Pretty much the same as Update, but going off the result of the last frame calculation
	/// until the player moves, which should cause a new calculation
	/// </summary>
	private void OnVolumeChanged()
	{
		// Recomputes even when the distance has not changed, since only the volume setting moved.
		if (inTrigger == true)
		{
			if (triggerType == TriggerTypes.Box)
			{
				// Get our distance from the player on the x axis ONLY (check planar distance)
				float dist = Mathf.Abs(myTransform.position.x - player.transform.position.x);

				lastFrameDistance = dist;
				
				// Get our distance from our minimum distance
				float distFromMin = 0f;
				if (dist > minDist)
					distFromMin = dist - minDist;
				
				// Lerp it
				float lerpDist = Mathf.InverseLerp(boxCollider.size.x / 2f, 0f, distFromMin);
				
				AffectVolume(lerpDist);
			}
			else if (triggerType == TriggerTypes.Sphere)
			{
				// Get our distance from the player
				float dist = Vector3.Distance(player.position, myTransform.position);

				lastFrameDistance = dist;
				
				// Get our distance from our minimum distance
				float distFromMin = 0f;
				if (dist > minDist)
					distFromMin = dist - minDist;
				
				// Lerp it
				float lerpDist = Mathf.InverseLerp(sphereCollider.radius, 0f, distFromMin);
				
				AffectVolume(lerpDist);
			}
		}
	}

	/// <summary>
	/// Unclude this script from control
	/// </summary>
	void OnDestroy()
	{
		if (addedDelegate)
			GameStats.stats.VolumeChangedDelegate -= OnVolumeChanged;
	}

	/// <summary>
	/// Unclude this script from control
	/// </summary>
	void OnDisable()
	{
		// Both OnDisable and OnDestroy remove the handler; removing a delegate that is no longer
		// attached leaves it unchanged.
		if (addedDelegate)
			GameStats.stats.VolumeChangedDelegate -= OnVolumeChanged;
	}

	/// <summary>
	/// Draw a box or sphere representing the normalized min dist
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		
		if (triggerType == TriggerTypes.Box)
		{
			BoxCollider col = GetComponent<BoxCollider>();
			
			if (col)
				Gizmos.DrawWireCube(transform.position, new Vector3(col.size.x * normalizedMinDist, col.size.y, 1f));
		}
		else if (triggerType == TriggerTypes.Sphere)
		{
			SphereCollider col = GetComponent<SphereCollider>();
			
			if (col)
				Gizmos.DrawWireSphere(transform.position, col.radius * normalizedMinDist);
		}
	}
}
