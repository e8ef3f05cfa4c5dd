using UnityEngine;

/// <summary>
/// Launches a platform up to targetHeight on a repeating timer, bobs it at the top, then lets it
/// fall back to basePoint until the next launch.
/// </summary>
public class PushupPlatform : MonoBehaviour 
{
	private const float particleUpwardsVelocity = 10.0f;
	
	public Transform platform = null;	
	public float maxLaunchPower = 10.0f;
	public float gravityPower = 45.0f;
	public float startDelay = 0.0f;
	public float timeBetweenLaunches = 0.0f;
	public float launchDuration = 0.0f;
	public float targetHeight = 0.0f;
	public AnimationCurve launchPower = null;
	public AnimationCurve topBob = null;
	
	private ParticleSystem myParticle = null;
	private float currentLaunchTime = 0.0f;
	private float currentBetweenLaunchTime = 0.0f;
	private float overlapTime = 0.0f;
	private float currentGravity = 0.0f;
	private float bobTime = 0.0f;
	private float particleDistance = 0.0f;
	private int audioIndex = 99;
	
	private Vector3 basePoint = Vector3.zero;
	private Vector3 targetPoint = Vector3.zero;
	private StandardPlatform platformScript = null;
	private Transform parentTransform = null;

	private bool targetPointReached = false; // Need to know so we don't send the platform backwards so one frame when it reaches the top
	
	//----------------
	
	void Start()
	{
		GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>().AddToList(this.gameObject, LevelManager.ResetType.PushupPlatform);
		
		myParticle = this.GetComponentInChildren<ParticleSystem>();
		
		basePoint = this.transform.position;
		targetPoint = basePoint + new Vector3(0, targetHeight, 0);
		// Distance the particles travel before reaching the platform's base, used to stop emission
		// early so the last particles arrive as the launch ends.
		particleDistance = -(this.transform.FindChild("Particle System").localPosition.y) + -this.transform.localPosition.y;
		
		platformScript = platform.GetComponent<StandardPlatform>();
		
		// The first launch waits startDelay; later launches wait timeBetweenLaunches.
		currentBetweenLaunchTime = startDelay;
		
		parentTransform = this.transform.parent.transform;
	}
	
	//----------------
	
	void FixedUpdate()
	{
		if (currentBetweenLaunchTime <= 0) // We only use FixedUpdate now for greatly improved performance
		{
			currentLaunchTime += Time.fixedDeltaTime;
			if (targetPointReached == false)
			{
				// How far we need to travel that frame
				float dist = launchPower.Evaluate(currentLaunchTime / launchDuration) * maxLaunchPower * Time.fixedDeltaTime;
				
				// A negative value means this step would overshoot the target, and the overshoot
				// is carried into the bob timer.
				float remainingDist = Vector3.Distance(platform.position, targetPoint) - dist; // If we go this far is there distance left over... we need to know this					
				if (remainingDist < 0)//so we have remainingDist negative...
				{
					// ...convert this into a normalised float we can subtract from what we give the bobTime when it gets to the top. But make it negative.
					bobTime = Mathf.Abs(remainingDist) / dist * Time.deltaTime;
				}
				
				// Depending on speed, we could overshoot (ok yeah I know about Vector3.Slerp, but this was jerky at higher speeds... even higher if I combined the conditions here with the bob curve - guh!)
				platform.position = Vector3.MoveTowards(platform.position, targetPoint, dist);
				
				if (platform.position == targetPoint)
				{
					// Must be set here, as the next frame we may not grab the right position using the bob curve
					targetPointReached = true;
					// Taking bobTime modulo 1 keeps the curve lookup within 0..1 however long the
					// platform sits at the top.
					platform.position = targetPoint + new Vector3(0, topBob.Evaluate(bobTime % 1.0f)); // Want to make sure we don't run out of bounds
				}
			}
			else// The target point is reached, otherwise we'll send the platform back, as the bob will take it far off
			{
				bobTime += Time.deltaTime;
				platform.position = targetPoint + new Vector3(0, topBob.Evaluate(bobTime % 1.0f)); // Want to make sure we don't run out of bounds
			}

						
			// Carries anyone standing on the platform along with this frame's movement.
			platformScript.MovePlayer();
			
			// 99 marks that no loop is playing, so the sound starts only once per launch.
			if (audioIndex == 99 && myParticle.enableEmission) // 99 is a bad number to start
			{
				audioIndex = LevelAudioManager.PlayLoop("Lava Bubble_Sinking", 12.0f, parentTransform, new Vector3(0, 0, 0));
			}
			// With particleDistance 5 and velocity 10, emission stops 0.5 seconds before
			// launchDuration.
			if (myParticle.enableEmission && currentLaunchTime >= launchDuration - (particleDistance / particleUpwardsVelocity))
			{
				myParticle.enableEmission = false;
				LevelAudioManager.Delete(audioIndex);
				audioIndex = 99;
			}
			
			if (currentLaunchTime >= launchDuration)
			{
				// This is zero or negative, so the time run past launchDuration shortens the next
				// wait rather than drifting the cycle.
				overlapTime += launchDuration - currentLaunchTime;
				currentBetweenLaunchTime = timeBetweenLaunches + overlapTime;
				targetPointReached = false;
				currentGravity = 0;
			}
		}
		else
		{
			currentGravity += gravityPower * Time.fixedDeltaTime;
			// The fall speed builds up each step but is capped at gravityPower units per second.
			currentGravity = Mathf.Min(currentGravity, gravityPower);
			platform.position = Vector3.MoveTowards(platform.position, basePoint, currentGravity * Time.fixedDeltaTime);
			
			platformScript.MovePlayer();
			
			currentBetweenLaunchTime -= Time.fixedDeltaTime;
			if (currentBetweenLaunchTime <= 0)
			{
				// The negative leftover from the wait is carried into the next cycle's overlap.
				overlapTime = currentBetweenLaunchTime; // The overlap is carried into the next jump
				currentLaunchTime = 0;
				myParticle.enableEmission = true;
				bobTime = 0;
				targetPointReached = false;
			}
		}
	}
	
	//-------------------
	
	public void Reset() // Hit by Level Manager on loading/reload
	{
		currentBetweenLaunchTime = startDelay;
		targetPointReached = false;
		bobTime = 0;
		if (currentBetweenLaunchTime <= 0)
		{
			myParticle.enableEmission = true;
		}
		currentLaunchTime = 0;
		platform.position = basePoint;
		platformScript.Reset();
		currentGravity = 0;
		overlapTime = 0;
		currentLaunchTime = 0;
	}
}
