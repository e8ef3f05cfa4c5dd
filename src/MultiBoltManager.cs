/*
 * Pools lightning bolts that use the manager's transform as their coordinate space. NewBolt reuses
 * a spare Bolt, or builds one from freshly instantiated particle and strike prefabs. The manager's
 * Update advances every in-use bolt and moves it to the spare stack once it reports finished. Each
 * Bolt fills a preallocated particle buffer segment by segment over strikeTime, then plays its
 * strike effect and waits 0.5 s. ChangeBolts rebuilds every bolt with the second prefab pair and
 * leaves them all spare.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MultiBoltManager : MonoBehaviour {
	private const int numberOfParticles = 20;
	private const float particleOverlap = 3F;
	private const float startSize = 1.5f;
	private const float strikeTime = 0.1f;
	public GameObject strikeParticle; //this is the generic electricity hit effect.
	public GameObject strikeParticle2;
	public GameObject boltParticleSystem;
	public GameObject boltParticleSystem2;
	/// <summary>
	/// This field is static, so every manager and every Bolt share it. It holds the transform from
	/// the most recent Start, and bolt positions are converted into that transform's local space.
	/// </summary>
	public static Transform myTransform;
	private List<Bolt> inUseBolts = new List<Bolt>();
	private Stack<Bolt> spareBolts = new Stack<Bolt>();
	
	/// <summary>
	/// Particle buffers are sized from the bolt's length, so the constructor, Setup and
	/// ChangeBoltType all rebuild them when the endpoints or systems change.
	/// </summary>
	[System.Serializable]
	private class Bolt{
		private Transform myTransform;
		private GameObject strikeParticle;
		private ParticleSystem myPart;
		private ParticleSystem myPart2;
		private Vector3 startingPoint;
		private Vector3 targetPoint;
		private int particlesEmitted;
		private float boltFrequency;
		private float lerp;
		private float endTime = 0;
		private float lastBoltPoint;
		private ParticleSystem.Particle[] parts;
		private ParticleSystem.Particle[] parts2;
		public Bolt(Transform newTrans, GameObject strikePart, Vector3 newStart, Vector3 newTarget, ParticleSystem newPart, ParticleSystem newPart2 = null){
			myTransform = newTrans;
			myPart = newPart;
			myPart2 = newPart2;
			strikeParticle = strikePart;
			startingPoint = newStart;
			targetPoint = newTarget;
			// Uses one segment per 0.5 units, truncated. Example: a 5-unit bolt gives 10 segments,
			// a 200-particle buffer and a boltFrequency of 0.1.
			int lengthOfBolt = (int)((targetPoint - startingPoint).magnitude / 0.5f);
			parts = new ParticleSystem.Particle[lengthOfBolt * numberOfParticles];
			boltFrequency = 1F / lengthOfBolt;
			if(myPart2){parts2 = new ParticleSystem.Particle[lengthOfBolt * numberOfParticles];}

			lastBoltPoint = 0;
			lerp = 0;
			particlesEmitted = 0;
		}

		public GameObject StrikeParticle{get{return strikeParticle;}}
		public ParticleSystem MyPart{get{return myPart;}}

		public void ChangeBoltType(GameObject strikePart, ParticleSystem newPart, ParticleSystem newPart2 = null){
			myPart = newPart;
			myPart2 = newPart2;
			strikeParticle = strikePart;
			int lengthOfBolt = (int)((targetPoint - startingPoint).magnitude / 0.5f);
			parts = new ParticleSystem.Particle[lengthOfBolt * numberOfParticles];
			boltFrequency = 1F / lengthOfBolt;
			if(myPart2){parts2 = new ParticleSystem.Particle[lengthOfBolt * numberOfParticles];}
		}
		
		public void Setup(Vector3 newStart, Vector3 newTarget){
			startingPoint = newStart;
			targetPoint = newTarget;
			int lengthOfBolt = (int)((targetPoint - startingPoint).magnitude / 0.5f);
			parts = new ParticleSystem.Particle[lengthOfBolt * numberOfParticles];
			boltFrequency = 1F / lengthOfBolt;
			if(myPart2){parts2 = new ParticleSystem.Particle[lengthOfBolt * numberOfParticles];}
			
			lastBoltPoint = 0;
			lerp = 0;
			particlesEmitted = 0;
		}
		
		/// <summary>
		/// Returns true only after the bolt has drawn and its 0.5 s tail has elapsed; that signal
		/// tells the manager to recycle it.
		/// </summary>
		public bool Update(float deltaTime){
			if(lerp < 1){
				//start bolt logic stuff
				
				float useTime = deltaTime == 0 ? 0.02f : deltaTime;
				// With strikeTime at 0.1, a bolt draws in about 0.1 s. A 0.02 s frame adds 0.2,
				// which covers two segments of a 10-segment bolt.
				lerp += useTime / (strikeTime);
				
				while((lastBoltPoint + boltFrequency <= lerp) && (lastBoltPoint + boltFrequency <= 1)){
					//add lightning
					
					lastBoltPoint += boltFrequency;
					// particlesEmitted counts the buffer slots holding this bolt's particles. Each
					// segment fills the next 20, and only that many entries are written back.
					particlesEmitted += numberOfParticles;
					
					myPart.Emit(numberOfParticles);
					myPart.GetParticles(parts);
					
					for(int i = (particlesEmitted-numberOfParticles); i < particlesEmitted; i++){
						parts[i].position = myTransform.InverseTransformPoint(Vector3.Lerp(startingPoint, targetPoint,lastBoltPoint));

						if(parts[i].position == Vector3.zero){
							Debug.Log("ZERO! "+startingPoint+", "+ targetPoint+", "+lastBoltPoint, myPart.gameObject);
						}
					}
					
					myPart.SetParticles(parts,particlesEmitted);
					
					if(myPart2){
						myPart2.Emit(numberOfParticles);
						myPart2.GetParticles(parts2);
						
						//add lightning
						for(int i = (particlesEmitted-numberOfParticles); i < particlesEmitted; i++){
							// The second system is shifted strikeTime (0.1) units along world
							// forward from the first.
							parts2[i].position = myTransform.InverseTransformPoint(Vector3.Lerp(startingPoint+Vector3.forward*strikeTime, targetPoint+Vector3.forward*strikeTime,lastBoltPoint));
							if(parts2[i].position == Vector3.zero){
								Debug.Log("ZERO! "+startingPoint+", "+ targetPoint+", "+lastBoltPoint, myPart.gameObject);
							}
						}
						
						myPart2.SetParticles(parts2,particlesEmitted);
					}
				}
				
				//add flash
				if(lerp >= 1){
					// This runs on the frame lerp crosses 1. On later calls, the else branch
					// counts down the tail instead.
					LevelAudioManager.Play("Explosion From Laser");
					if(strikeParticle){
						strikeParticle.transform.position = targetPoint;
						strikeParticle.particleSystem.Play();
					}
					endTime = 0.5f;
				}
				//end bolt logic
			}else{
				endTime -= deltaTime;
				if(endTime <= 0){
					return true;
				}
			}
			return false;
		}
	}

	// Use this for initialization
	void Start () {
		myTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
		for(int i = 0; i < inUseBolts.Count; i++){
			// RemoveAt shifts the list, so i is stepped back to avoid skipping the next bolt.
			if(inUseBolts[i].Update(Time.deltaTime)){
				spareBolts.Push(inUseBolts[i]);
				inUseBolts.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Rebuilds every bolt, in use or spare, with the second bolt and strike prefabs, and leaves
	/// them all in the spare stack. A bolt that is mid-strike stops being updated.
	/// </summary>
	public void ChangeBolts(){
		//adding all spares to inUse
		for(int i = 0; i < spareBolts.Count; i++, i--){
			// The i++ and i-- cancel, so i stays 0 and the loop runs until the stack is empty.
			inUseBolts.Add(spareBolts.Pop());
		}

		//changing the existing spares
		for(int i = 0; i < inUseBolts.Count; i++, i--){
			// Uses the same pattern: element 0 is rebuilt and removed on each pass until the list
			// is empty.
			Bolt newBolt = inUseBolts[i];
			// Destroys the old particle system and strike objects, because the bolt takes new
			// instances.
			Destroy(newBolt.MyPart.gameObject);
			Destroy(newBolt.StrikeParticle);
			// Prefabs are spawned at (100, 0, 0). The strike effect is only moved to the target
			// when it plays.
			GameObject targetBolt = (GameObject)Instantiate(boltParticleSystem2, new Vector3(100, 0, 0), Quaternion.identity);
			GameObject targetBoltStrike = (GameObject)Instantiate(strikeParticle2, new Vector3(100, 0, 0), Quaternion.identity);
			ParticleSystem part = null;
			if(targetBolt.transform.childCount > 0){
				part = targetBolt.transform.GetChild(0).particleSystem;
			}
			newBolt.ChangeBoltType(targetBoltStrike, targetBolt.particleSystem, part);

			spareBolts.Push(newBolt);
			inUseBolts.RemoveAt(i);
		}
	}

	/// <summary>
	/// boltType only matters when a new Bolt is built. A reused spare keeps the systems it already
	/// has.
	/// </summary>
	public void NewBolt(Vector3 startPoint, Vector3 targetPoint, BoltType boltType = BoltType.SearchBoltNormal){
		if(spareBolts.Count == 0){
			GameObject targetBolt;
			GameObject targetBoltStrike;
			if(boltType == BoltType.SearchBoltNormal){
				targetBolt = (GameObject)Instantiate(boltParticleSystem, new Vector3(100, 0, 0), Quaternion.identity);
				targetBoltStrike = (GameObject)Instantiate(strikeParticle, new Vector3(100, 0, 0), Quaternion.identity);
			}else{
				targetBolt = (GameObject)Instantiate(boltParticleSystem2, new Vector3(100, 0, 0), Quaternion.identity);
				targetBoltStrike = (GameObject)Instantiate(strikeParticle2, new Vector3(100, 0, 0), Quaternion.identity);
			}
			ParticleSystem part = null;
			ParticleSystem part2 = null;
			// The prefab's first child supplies the optional second particle system.
			Transform childPart = targetBolt.transform.GetChild(0);
			part = targetBolt.GetComponent<ParticleSystem>();
			if(childPart){
				part2 = childPart.GetComponent<ParticleSystem>();
			}
			inUseBolts.Add(new Bolt(myTransform, targetBoltStrike, startPoint, targetPoint, part, part2));
		}else{
			Bolt newBolt = spareBolts.Pop();
			newBolt.Setup(startPoint, targetPoint);
			inUseBolts.Add(newBolt);
		}
	}
}
