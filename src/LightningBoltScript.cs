/*
 * Draws a lightning bolt from this object's position to a target by placing particles along the
 * line over strikeTime seconds. A spawner calls Init before Start runs. Start picks the branch
 * points and the particle spacing. Update advances the lerp, places particles, spawns child bolts
 * at the branch points and fires the strike effect once at the end. With a hold duration, the
 * placed points are kept as ParticlePoint objects that keep re-emitting, and every 0.02 s they are
 * moved onto randomly bent Bezier curves until the object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class LightningBoltScript : MonoBehaviour {
	private const int numberOfParticles = 20;
	private float lerp;
	public GameObject branch;
	public GameObject strikeParticle;
	public float startSize;
	public float strikeTime;
	public float bendValue;
	public float flickerTime;
	public bool doBranch = true;
	private int branchNumber;
	private Transform myTransform;
	private BezierPoint currentBezier;
	private BezierPoint oldBezier;

	private Vector3 startingPoint;
	private Vector3 targetPoint;
	private List<float> bendPoints = new List<float>();
	private List<float> branchPoints = new List<float>();
	private List<ParticlePoint> particlePoints = new List<ParticlePoint>();
	private int currentBranch = 0;
	private float boltFrequency;
	private float lastBoltPoint = 0;
	private float holdDur;

	private ParticleSystem myPart;
	private ParticleSystem myPart2;

	/// <summary>
	/// Must be called right after Instantiate, before Start, because Start reads targetPoint,
	/// branchNumber and holdDur. Depth 1 is the root bolt, and each branch passes its own depth
	/// plus one. Depth 3 or more is destroyed, so a branch's own branches do not survive. Size,
	/// strike time and bend are divided by depth, so depth 2 halves each.
	/// </summary>
	public void Init(Vector3 newTargetPoint, int newBranchNumber, float holdDuration){
		myTransform = transform;
		myPart = particleSystem;
		Transform part2 = null;
		if(myTransform.childCount > 0){part2 = myTransform.GetChild(0);}
		if(part2){myPart2 = part2.particleSystem;}
		startingPoint = myTransform.position;
		targetPoint = newTargetPoint;

		branchNumber = newBranchNumber;

		holdDur = holdDuration;
		if(branchNumber > 2){
			if(Application.isPlaying){Destroy(gameObject);}
			else{DestroyImmediate(gameObject);}
		}else{
			startSize /= branchNumber;
			strikeTime /= branchNumber;
			bendValue /= branchNumber;
		}
	}

	private void Start(){
		// Random.Range with ints excludes the max, so this gives 1 to 3 branches.
		int newBranch = Random.Range(1,4);
		if(holdDur > 0){
			currentBezier = new BezierPoint(targetPoint, startingPoint);
			oldBezier = new BezierPoint(targetPoint, startingPoint);
		}
		if(doBranch){
			for(int i = 0; i < newBranch; i++){
				// Each point is a fraction along the bolt. Update handles them in list order, so a
				// point waits until every earlier entry has been passed.
				branchPoints.Add(Random.Range(0.1f, 0.9f));
			}
		}
		// This is the fraction of the bolt's length between emission points. Example: startSize
		// 1.5 on a 10-unit bolt gives 0.05, which is 20 points about 0.5 units apart.
		boltFrequency = startSize / 3 / (targetPoint - startingPoint).magnitude;
		// startSize was already divided by depth in Init. A depth-2 branch from a prefab size of 2
		// therefore ends at 0.5, and its second system at 0.75.
		myPart.startSize = startSize / branchNumber;
		if(myPart2){myPart2.startSize = (startSize /branchNumber) * 1.5F;}
	}
	
	private void Update(){
		if(!Pause.gamePaused){
			// Time.deltaTime is 0 when the time scale is 0. Substituting 0.02 keeps the bolt
			// advancing then.
			float deltaTime = Time.deltaTime == 0 ? 0.02f : Time.deltaTime;
			lerp += deltaTime / strikeTime;

			// Catches up on every point passed this frame, and never goes past the end of the
			// bolt.
			while(((lastBoltPoint + boltFrequency) <= lerp) && ((lastBoltPoint + boltFrequency) <= 1)){
				lastBoltPoint += boltFrequency;
				if(holdDur > 0){
					// In hold mode the point is stored rather than emitted; its ParticlePoint then
					// emits there every frame.
					particlePoints.Add(new ParticlePoint(myTransform.InverseTransformPoint(Vector3.Lerp(startingPoint, targetPoint, lastBoltPoint))));
				}else{
					//add lightning
					myPart.Emit(numberOfParticles);
					// Treats the last 20 particles returned as the ones just emitted, and moves
					// only those onto the current point.
					ParticleSystem.Particle[] parts = new ParticleSystem.Particle[myPart.particleCount];
					myPart.GetParticles(parts);
					
					for(int i = (parts.Length-numberOfParticles); i < parts.Length; i++){
						parts[i].position = myTransform.InverseTransformPoint(Vector3.Lerp(startingPoint, targetPoint,lastBoltPoint));
					}
					myPart.SetParticles(parts,parts.Length);

					if(myPart2){
						myPart2.Emit(numberOfParticles);
						ParticleSystem.Particle[] parts2 = new ParticleSystem.Particle[myPart2.particleCount];
						myPart2.GetParticles(parts2);
						
						for(int i = (parts2.Length-numberOfParticles); i < parts2.Length; i++){
							parts2[i].position = myTransform.InverseTransformPoint(Vector3.Lerp(startingPoint, targetPoint,lastBoltPoint));
						}
						myPart2.SetParticles(parts2,parts2.Length);
					}
				}

			}

			if(doBranch){
				//add branches
				while(currentBranch < branchPoints.Count && lerp > branchPoints[currentBranch]){
					GameObject newBranch = (GameObject)Instantiate(branch,Vector3.Lerp(startingPoint, targetPoint, branchPoints[currentBranch]), Quaternion.identity);
					// This is a perpendicular in the XY plane. The integer Random.Range gives an
					// offset of -5 to 4 units from the main target.
					Vector3 perpVector = Vector3.Cross(Vector3.forward,(targetPoint - startingPoint)).normalized;
					newBranch.GetComponent<LightningBoltScript>().Init(targetPoint + (perpVector * Random.Range(-5,5)), branchNumber + 1, holdDur);
					currentBranch += 1;
				}
			}

			//add flash
			if(lerp >= 1 && !ended){
				// The ended flag makes this block run only once, even though lerp stays at or
				// above 1 in later frames.
				ended = true;
				// Only the root bolt plays the sound and the strike effect, so branches add no
				// extra flashes.
				if(branchNumber == 1){
					LevelAudioManager.Play("Explosion From Laser");
					if(strikeParticle){Instantiate(strikeParticle,targetPoint,Quaternion.identity);}
				}
				// The object lives 0.5 s plus the hold time after the strike. Outside play mode, a
				// coroutine counts this down instead.
				if(Application.isPlaying){
					Destroy(gameObject, 0.5f + holdDur);
				}
				else{StartCoroutine(DestroyAfter());}
			}

			if(holdDur > 0){
				for(int i = 0; i < particlePoints.Count; i++){
					// Re-emits at every stored point in each system, which keeps the held bolt
					// visible.
					particlePoints[i].Update(myPart, numberOfParticles);
					if(myPart2){particlePoints[i].Update(myPart2, numberOfParticles);}
				}

				flickerTime -= deltaTime;
				if(flickerTime <= 0){
					// Saves the previous tangents so this flicker can blend from the old curve.
					oldBezier.outTan = currentBezier.outTan;
					oldBezier.inTan = currentBezier.inTan;

					flickerTime = 0.02f;
					if(Random.Range(0,2) == 1){
						// The outgoing tangent sits 10–34% along the line and is pushed sideways
						// by bendValue/2 to bendValue. A coin flip picks the side, since the two
						// Cross orders give opposite normals.
						currentBezier.outTan = Vector3.Lerp(startingPoint, targetPoint, Random.Range(0.1f,0.34f)) + (Vector3.Cross((startingPoint - targetPoint).normalized, Vector3.forward) * Random.Range(bendValue/2, bendValue));
					}else{
						currentBezier.outTan = Vector3.Lerp(startingPoint, targetPoint, Random.Range(0.1f,0.34f)) + (Vector3.Cross(Vector3.forward, (startingPoint - targetPoint).normalized) * Random.Range(bendValue/2, bendValue));
					}
					if(Random.Range(0,2) == 1){
						// The incoming tangent does the same at 67–90% along the line.
						currentBezier.inTan = Vector3.Lerp(startingPoint, targetPoint, Random.Range(0.67f,0.9f)) + (Vector3.Cross((startingPoint - targetPoint).normalized, Vector3.forward) * Random.Range(bendValue/2, bendValue));
					}else{
						currentBezier.inTan = Vector3.Lerp(startingPoint, targetPoint, Random.Range(0.67f,0.9f)) + (Vector3.Cross(Vector3.forward, (startingPoint - targetPoint).normalized) * Random.Range(bendValue/2, bendValue));
					}

					// Spreads the stored points over the curve by index. Example: with
					// lastBoltPoint near 1 and 20 points, the step is 0.05 and t runs from 0 to
					// 0.95.
					float BezierLerp = (lastBoltPoint)/particlePoints.Count;
					for(int i = 0; i < particlePoints.Count; i++){
						// flickerTime was just set to 0.02, so flickerTime * 50 is 1. The Lerp
						// therefore returns the point on the curve built from the previous
						// tangents.
						particlePoints[i].Flicker(myPart, myTransform.InverseTransformPoint(Vector3.Lerp(BezierPoint.BezierLerp(startingPoint, currentBezier.outTan, targetPoint, currentBezier.inTan, BezierLerp * i),
						                                                                               BezierPoint.BezierLerp(startingPoint, oldBezier.outTan, targetPoint, oldBezier.inTan, BezierLerp * i), flickerTime * 50)));
						if(myPart2){particlePoints[i].Flicker(myPart2, myTransform.InverseTransformPoint(Vector3.Lerp(BezierPoint.BezierLerp(startingPoint, currentBezier.outTan, targetPoint, currentBezier.inTan, BezierLerp * i),
						                                                                                               BezierPoint.BezierLerp(startingPoint, oldBezier.outTan, targetPoint, oldBezier.inTan, BezierLerp * i), flickerTime * 50)));}
					}
				}
			}
		}
	}
	
	private bool ended = false;
	/// <summary>
	/// Counts down in edit mode by adding 0.02 per yielded frame. With holdDur 0, the object is
	/// destroyed after 25 yields.
	/// </summary>
	private IEnumerator DestroyAfter(){
		float i = 0;
		while(i < 0.5f + holdDur){
			yield return false;
			i += 0.020f;
		}
		DestroyImmediate(gameObject);
	}

	/// <summary>
	/// Represents one held point of the bolt. It remembers its local position so it can keep
	/// emitting there and find its own particles when moved.
	/// </summary>
	private class ParticlePoint{
		Vector3 pos;
		float timeTilNext;

		public ParticlePoint(Vector3 newPos){
			pos = newPos;
		}

		public void Update(ParticleSystem part, int count){
			float deltaTime = Time.deltaTime == 0 ? 0.02f : Time.deltaTime;
			timeTilNext -= deltaTime;

			// Emits one particle per 0.02 s of frame time, so a 0.05 s frame gives 3. Each is
			// placed as the last particle returned. The loop runs at least once because deltaTime
			// is always positive here.
			for(float i = 0; i < deltaTime; i += 0.02f){
				part.Emit(1);
				ParticleSystem.Particle[] parts = new ParticleSystem.Particle[part.particleCount];
				part.GetParticles(parts);
				parts[parts.Length-1].position = pos;
				part.SetParticles(parts,parts.Length);
				timeTilNext = part.duration/2;
			}
			// Emits a burst of count particles at the point once the timer has run out.
			if(timeTilNext <= 0){
				//add lightning
				part.Emit(count);
				ParticleSystem.Particle[] parts = new ParticleSystem.Particle[part.particleCount];
				part.GetParticles(parts);
				
				for(int i = (parts.Length-count); i < parts.Length; i++){
					parts[i].position = pos;
				}
				part.SetParticles(parts,parts.Length);
				timeTilNext = part.duration/2;
			}

		}

		/// <summary>
		/// Moves this point to newPoint and carries along every particle sitting exactly at the old
		/// position. Exact comparison works because those positions were assigned from pos.
		/// </summary>
		public void Flicker(ParticleSystem part, Vector3 newPoint){
			Vector3 oldPos = pos;
			pos = newPoint;

			ParticleSystem.Particle[] parts = new ParticleSystem.Particle[part.particleCount];
			part.GetParticles(parts);
			
			for(int i = 0; i < parts.Length; i++){
				if(parts[i].position == oldPos){
					parts[i].position = pos;
				}
			}

			part.SetParticles(parts,parts.Length);
		}
	}
}
