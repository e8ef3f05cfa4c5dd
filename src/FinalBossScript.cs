using UnityEngine;
using System.Collections;

/// <summary>
/// Runs eventsBeforeEnd rounds of single-button prompts followed by laser salvos, then the ending,
/// the Neo phase and the final cinematics.
/// </summary>
public class FinalBossScript : MonoBehaviour {

	// Constants
	private const float safeLeeway = 4f;
	
	private const float minimumOSMoveDistance = 10f;
	
	private const float laserSalvoDelay = 0.05f;
	private const int lasersInSalvo = 20;
	
	// Events
	private const int eventsBeforeEnd = 10;
	private const float timeBetweenEvents = 1f;
	
	private const float failTime = 1f;
	
	// Player
	private const float playerMoveableRadius = 23f; // Half of screen height

	// Position
	private const float minimumMoveProximity = 1f;

	private const float moveTimeMin = 1f;
	private const float moveTimeMax = 4f;

	// Prefabs
	public ParticleSystem laserChargeParticle;
	public GameObject playerShot;

	// Player
	public Transform player;
	private tk2dSpriteAnimator playerSprite;

	// Cinematics
	public CinematicManager finalStageCinematic;
	public CinematicManager endGameCinematic;

	// Other
	public Animation helmetUI;
	public Transform os;
	public tk2dSprite screenFlashSprite;
	private Material eyeMaterial;

	public ParticleSystem dashParticle;

	private Animation endAnimation;

	// Audio
	public GameObject coreAudio1;
	public GameObject coreAudio2;

	// Script
	private Cam camScript;

	// Bounds
	private Bounds osMoveBounds = new Bounds(new Vector3(100, 20, 50), new Vector3(40, 20));

	// Private Variables
	private ButtonEvent currentEvent;

	private float safeLocation;
	private int currentEventStage;

	private float changeBetweenEvents;
	private float nextEventTime;

	private float failChangeTime;

	private float newFailTime;
	private float newRevealTime;

	private bool canMove = true;

	private MultiBoltManager boltManager;

	// Neo Bolts
	private Vector3 neoBoltSpawn1 = new Vector3(90, 25, 0);
	private Vector3 neoBoltSpawn2 = new Vector3(110, 25, 0);
	private Vector3 neoBoltSpawn3 = new Vector3(80, 15, 0);
	private Vector3 neoBoltSpawn4 = new Vector3(120, 15, 0);

	private bool inNeoEvent;

	void Start() {
		LevelAudioManager.ChangeOST("Heroic");
		// Volume 1 held over a very long duration.
		LevelAudioManager.AdjustOSTVolume(1, 9999);

		// Times
		failChangeTime = 1 / 10f;
		changeBetweenEvents = 1 / 10f;
		nextEventTime = timeBetweenEvents;

		laserChargeParticle.gameObject.SetActive(true);

		helmetUI.Play("HelmetUITopIn");
		endAnimation = animation;

		boltManager = GetComponent<MultiBoltManager>();

		camScript = Camera.main.GetComponent<Cam>();

		if(player) {
			playerSprite = player.GetComponent<tk2dSpriteAnimator>();
			playerSprite.Play("idleFight");
		}

		if(os) {
			os.GetComponent<AnimateMaterialProperties>().enabled = false;
			eyeMaterial = os.renderer.material;
		}

	}

	void Update() {
		// Begin Next Event
		if(nextEventTime > 0) {
			nextEventTime -= Time.deltaTime;
			if(nextEventTime <= 0) {
				NextEvent();
			}
		}

		UpdateOS();
	}

	// Events
	private void NextEvent() {

		// After the final stage the ending starts instead of another prompt.
		if(currentEventStage >= eventsBeforeEnd) {

			StopCoroutine("ShiftPosition");
			StartCoroutine("End");

		} else {

			// Times
			newFailTime = failTime - (failChangeTime * currentEventStage);
			newRevealTime = newFailTime / (3);

			// Start Pulse
			StartCoroutine("OSEyePulse", 1);

			// Audio
			LevelAudioManager.Play("Purple Cloud Charge", 0.8f + newRevealTime + newFailTime, true);

			// Button
			currentEvent = new GameObject("Notification Button", typeof(ButtonEvent)).GetComponent<ButtonEvent>();

			string[] possibleButtons = new string[1];

			// Range over the integers 0 to 3 never yields 3, so the default case never runs.
			switch(UnityEngine.Random.Range(0, 3)) {
				case 0:
					possibleButtons[0] = "Cache";
					break;
				case 1:
					possibleButtons[0] = "Cancel";
					break;
				case 2:
					possibleButtons[0] = "Interact";
					break;
				default:
					break;
			}

			// Particle
			laserChargeParticle.Play();

			// Setup ButtonEvent
			currentEvent.Setup(ButtonEvent.ButtonType.Single, 0, 0, 0, 0.1f + newRevealTime, 0.3f + newRevealTime + newFailTime, false, false, PassFail, possibleButtons);

		}

	}

	// Makes the OS eye pulse
	private IEnumerator OSEyePulse(float time) {

		float lerp = 0;
		
		while(lerp < 1) {

			lerp += Time.deltaTime / time;
			eyeMaterial.SetFloat("_Hue", Mathf.Lerp(1 - (lerp * 0.4f), 0.6f + (lerp * 0.4f), lerp));
			eyeMaterial.SetFloat("_Value", Mathf.Lerp(0.5f - (lerp * 0.1f), 0.4f + (lerp * 0.1f), lerp));

			yield return false;

		}

 	}
 	/// <summary>
 	/// Runs every frame. Requires both player and os to be set.
 	/// </summary>
 	private void UpdateOS() {

		// Look at Player
		Vector3 playerPosition = player.position;
		// The look target is pushed back along z so the eye's rotation stays mostly facing
		// forward.
		playerPosition.z = os.position.z - 69.75f;

		os.LookAt(playerPosition);

		// New OS Move Position
		if(canMove && currentEventStage <= eventsBeforeEnd) {
			// canMove is cleared as soon as the coroutine starts, so only one move runs at a time.
			StartCoroutine("ShiftPosition", null);
		}
 	}

	// Coroutines
	private IEnumerator ShiftPosition() {

		// Stop Moving Again
		canMove = false;

		// Get new point
		Vector3 newTargetPosition = Vector3.zero;

		// Retries until the target is at least 10 units away. The 40x20 box makes this always
		// reachable.
		do {
			newTargetPosition = new Vector3(Random.Range(osMoveBounds.min.x, osMoveBounds.max.x), Random.Range(osMoveBounds.min.y, osMoveBounds.max.y), os.position.z);
		} while(Vector3.Distance(newTargetPosition, os.position) < minimumOSMoveDistance); // Make sure new location isn't pointless

		while(Vector3.Distance(newTargetPosition, os.position) > minimumMoveProximity) {
			// Eases in exponentially, stopping within 1 unit of the target.
			os.position = Vector3.Lerp(os.position, newTargetPosition, Time.deltaTime * 2);
			yield return false;
		}

		// Wait until next move event
		yield return new WaitForSeconds(Random.Range(moveTimeMin, moveTimeMax));

		// Move!
		canMove = true;
	}

	#region Boss Events

	private void PassFail(int score, int goal) {
		StartCoroutine(LaserSalvo(score >= goal));
	}

	// Fires a salvo of 20 lasers ranging from accurate to not
	private IEnumerator LaserSalvo(bool pass) {

		// Move Player
		do {
			// Picks a landing x within 23 units of the centre at 100, and at least 8 units from
			// the player's current x.
			safeLocation = UnityEngine.Random.Range(100 - playerMoveableRadius, 100 + playerMoveableRadius);
		} while(UnityEngine.Mathf.Abs(player.position.x - safeLocation) < safeLeeway * 2);

		// Play Animations
		if(pass) {  // Player doesn't move if they fail

			LevelAudioManager.Play("Player Dash");

			// Values for animation
			float halfWayX = Mathf.Lerp(player.position.x, safeLocation, 0.5f);
			float lerp = 0;
			// Scales the distance by pi/2 to set the particle count for the arc.
			float circumferenceOfMove = Mathf.Abs(player.position.x - safeLocation) * 1.5707964f; // Start doing math from this point on .... dirty math

			dashParticle.Emit((int)circumferenceOfMove);
			ParticleSystem.Particle[] dashParts = new ParticleSystem.Particle[dashParticle.particleCount];

			// Start Point
			Vector3 startPoint = player.position;

			// End Point
			Vector3 endPoint = new Vector3(safeLocation, -242.0f + Mathf.Sqrt(Mathf.Pow(250, 2) - Mathf.Pow(safeLocation - 100.0f, 2)), 0);
			// Near the centre the end point is raised by 0.6.
			if(safeLocation > 100 - 4 && safeLocation < 100 + 4) {
				endPoint.y += 0.6f;
			}


			int lastParticleDealtWith = 0;

			while(lerp < 1) {

				// Make sure Player moving and not projectile
				lerp += Time.deltaTime * 5;

				dashParticle.GetParticles(dashParts);

				if(playerSprite) {
					// SPRITE PLAYING!
					if(safeLocation < player.position.x) {
						playerSprite.Play("fightDodgeLeft");
					} else {
						playerSprite.Play("fightDodgeRight");
					}
				}

				// 1. Position lasers depending on the Player's position
				// 2. Set initial velocity depending on the Player's movement direction
				for(int i = lastParticleDealtWith;i < dashParts.Length * Mathf.Clamp01(lerp);i++) {

					// Position
					float particleXPos = Mathf.Lerp(player.position.x, safeLocation, (float)i / (float)dashParts.Length) - 100;
					float particleYPos = Mathf.Sqrt(Mathf.Pow(250, 2) - Mathf.Pow(particleXPos, 2));

					Vector3 particleDir = new Vector3(particleXPos, particleYPos, 0).normalized;

					dashParts[i].position = new Vector3(100, -242, 0) + (particleDir * Random.Range(250.25f, 251.75f));

					// Velocity
					Vector3 particleVel = Vector3.Cross(particleDir, Vector3.forward) * 2;
					if(endPoint.x < startPoint.x) {
						particleVel.x *= -1;
					}

					dashParts[i].velocity = particleVel;

					lastParticleDealtWith = i;

				}

				dashParticle.SetParticles(dashParts, dashParts.Length);

				// Slerps around the origin, not along the arena circle. The dash lasts 0.2
				// seconds.
				player.position = Vector3.Slerp(startPoint, endPoint, lerp);

				yield return false;
			}

		}

		// Turn off the particle
		laserChargeParticle.Stop();

		/* -- Start Laser Fire -- */
		for(int i = 0;i < lasersInSalvo;i++) {

			// Play Audio
			LevelAudioManager.Play("Laser Blast");

			// Player Decide if Awful / Unsafe / Safe Site
			float missAmount = 0;

			// On a failed prompt, the third laser targets the player's own x.
			if(!pass && i == 2) { // Awful
				missAmount = player.position.x;
			} else { // Unsafe / Safe Site
				do {
					// All other lasers land within 27.5 units of the centre but never within 4
					// units of the safe spot.
					missAmount = Random.Range(100 - 27.5f, 100 + 27.5f);
				}
				while(Mathf.Abs(safeLocation - missAmount) < safeLeeway);
			}

			// Effects
			StopCoroutine("ScreenFlash");
			// Restarting the flash keeps it going, since the new flash starts at half of the
			// current alpha.
			StartCoroutine("ScreenFlash");

			// Fire Player's Bolt
			boltManager.NewBolt(new Vector3(100, 30, 0), new Vector3(missAmount, -242.0f + Mathf.Sqrt(Mathf.Pow(250, 2) - Mathf.Pow(missAmount - 100.0f, 2))), BoltType.SearchBoltNormal);

			// Finish with delay until next
			yield return new WaitForSeconds(laserSalvoDelay);
		}
		/* -- End Laser Fire -- */



		if(playerSprite) {
			// SPRITE PLAYING!
			playerSprite.Play("idleFight");
		}


		currentEventStage++;

		// Next event
		nextEventTime = 1.1f - (changeBetweenEvents * currentEventStage);

		yield break;
	}

	// Flashes a white screen
	private IEnumerator ScreenFlash() {

		// Initial Values
		float lerp = screenFlashSprite.color.a / 2;

		while(lerp < 1) {

			lerp += Time.deltaTime * 2;

			float alpha1 = Mathf.Lerp(0, 0.5f, lerp);
			float alpha2 = Mathf.Lerp(0.5f, 0, lerp);

			// Rises to about 0.25 and then falls back to 0 over half a second.
			screenFlashSprite.color = new Color(1, 1, 1, Mathf.Lerp(alpha1, alpha2, lerp));

			yield return false;
		}

		yield break;
	}

	#endregion

	#region End Event

	// Ending animation that OS does when player has broken through
	private IEnumerator End() {

		// Go to center point
		safeLocation = 100;

		// Values for animation
		float halfWayX = Mathf.Lerp(player.position.x, safeLocation, 0.5f);
		float lerp = 0;

		// Start Point
		Vector3 startPoint = player.position;

		// Initial Mid Point
		Vector3 midPoint = new Vector3(halfWayX, 6 + Mathf.InverseLerp(8, 25, Mathf.Abs(safeLocation - player.position.x)) * 4 + 4, 0);

		// End Point
		Vector3 endPoint = new Vector3(safeLocation, -242.0f + Mathf.Sqrt(Mathf.Pow(250, 2) - Mathf.Pow(safeLocation - 100.0f, 2)), 0);
		endPoint.y += 0.6f;

		// Animate outwards until Smile Os pops up
		while(lerp < 1) {

			// OS eyeball follows player
			os.position = Vector3.Lerp(os.position, new Vector3(100, 20, os.position.z), Time.deltaTime * 2);

			// Make sure Player moving and not projectile
			lerp += Time.deltaTime;

			Vector3 lerpPos1 = Vector3.Lerp(startPoint, midPoint, lerp);
			Vector3 lerpPos2 = Vector3.Lerp(midPoint, endPoint, lerp);

			player.position = Vector3.Lerp(lerpPos1, lerpPos2, lerp);

			yield return false;
		}

		// Together with the time spent parking the eye, makes up 4 seconds before the cinematic.
		float waitTime = 4;

		// Helmut OUT
		helmetUI.Play("HelmetUITopOut");

		// Wait until OS is in place
		while(Vector3.Distance(os.position, new Vector3(100, 20, os.position.z)) > 0.1f) {

			waitTime -= Time.deltaTime;

			os.position = Vector3.Lerp(os.position, new Vector3(100, 20, os.position.z), Time.deltaTime * 2);
			yield return false;
		}

		// Wait some more
		if(waitTime > 0) {
			yield return new WaitForSeconds(waitTime);
		}


		// All Convos to Neo Dialogue
		boltManager.ChangeBolts();

		// Play Cinematic
		finalStageCinematic.OnCinematicComplete += BeginNeoEvent;
		finalStageCinematic.StartCinematic();

		yield break;

	}

	#region NEO THINGS

	// Neo's Event

	private void BeginNeoEvent() {
		StartCoroutine(NeoEvent());
	}

	private IEnumerator NeoEvent() {

		// Make Neo Eyes Appear
		endAnimation.Play("NeoBeginning");

		// Wait for Spotlight to appear
		yield return new WaitForSeconds(1);

		// Helmet Pop
		helmetUI.Play("HelmetUITopIn");

	}

	// QTE Mash Over
	private void BeginNeoWeighted() {

		// Create Button Events
		currentEvent = new GameObject("Notification Button", typeof(ButtonEvent)).GetComponent<ButtonEvent>();

		// Setup ButtonEvent
		currentEvent.Setup(ButtonEvent.ButtonType.Mash, 0.2f, 0.03f, 0.035f, 0f, 9999f, false, false, NeoEventFinished, new string[]{ "Cache" });

		// Play from 0.2f to the end of animation
		endAnimation.Stop();
		// Setting the clip by hand so that mashing can scrub it with NeoEventWeighted.
		endAnimation["NeoWeighted"].enabled = true;
		endAnimation["NeoWeighted"].weight = 1;
		endAnimation["NeoWeighted"].normalizedTime = 0.2f;

		// Pass delegate for button mashing
		currentEvent.AttachToMashScore(NeoEventWeighted); // Float parameter

	}

	// Final Salvo
	private void BeginFinalSalvo() {
		StartCoroutine("NeoSalvo");
	}
	private IEnumerator NeoSalvo() {


		// Fire until stopped
		while(true) {

			Vector3 targetPoint = player.position + new Vector3(UnityEngine.Random.Range(-2.25f, 2.25f), 0, 0);
			// Each bolt is clipped to the first hit on layer 27 within 25 units. If nothing is
			// hit, hit.point is (0,0).
			RaycastHit2D hit = Physics2D.Raycast(neoBoltSpawn1, (targetPoint - neoBoltSpawn1).normalized, 25f, 1 << 27);

			targetPoint = hit.point;

			boltManager.NewBolt(neoBoltSpawn1, targetPoint, BoltType.NeoSalvoBolt);


			// Second bolt!
			targetPoint = player.position + new Vector3(UnityEngine.Random.Range(-2.25f, 2.25f), 0, 0);
			hit = Physics2D.Raycast(neoBoltSpawn2, (targetPoint - neoBoltSpawn2).normalized, 25f, 1 << 27);

			targetPoint = hit.point;

			boltManager.NewBolt(neoBoltSpawn2, targetPoint, BoltType.NeoSalvoBolt);



			// Audio
			LevelAudioManager.Play("Laser Blast");

			// White screen
			StopCoroutine("ScreenFlash");
			StartCoroutine("ScreenFlash");

			// Two bolts are fired every 0.1 seconds until EndGameCinematic stops it by name.
			yield return new WaitForSeconds(0.1f);
		}

	}

	private void NeoEventWeighted(float weight) {
		endAnimation["NeoWeighted"].normalizedTime = weight;
	}

	// OS dialogue after Weighted
	private void NeoEventFinished(int score1, int score2) {

		// Remove Weighted clip
		endAnimation["NeoWeighted"].enabled = false;
		endAnimation["NeoWeighted"].weight = 0;

		// Helmet Pop
		helmetUI.Play("HelmetUITopOut");

		// Play Final Cinematic
		endAnimation.Play("NeoFinished");

	}

	#endregion

	// End of game hahahahahaha
	private void EndGameCinematic() {
		// Kill Bolt Setup
		StopCoroutine("NeoSalvo");

		StartCoroutine(CoreOverload());
	}

	private IEnumerator CoreOverload() {

		// Shake!
		if(camScript) {
			// Shakes for 2 seconds, then shakes again with different flags, and then leaves a
			// permanent shake running.
			camScript.ShakeCamera(Vector3.one * 0.5f, 2, 0.02f, false, true);
		}

		yield return new WaitForSeconds(2);

		if(camScript) {
			camScript.ShakeCamera(Vector3.one * 0.5f, 2, 0.02f, true, false);
		}

		// THIS IS THE END END
		endGameCinematic.StartCinematic();

		yield return new WaitForSeconds(2);

		coreAudio1.SetActive(false);
		coreAudio2.SetActive(true);

		if(camScript) {
			camScript.ShakeCameraPermanent(Vector3.one * 0.5f, 0.02f);
		}

		this.enabled = false;
	}

	#endregion

}
