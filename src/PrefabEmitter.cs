using UnityEngine;

/// <summary>
/// Pools prefab instances and emits them like particles, with the emission rate read from a curve
/// across each duration-long cycle.
/// </summary>
public class PrefabEmitter : MonoBehaviour {
	
	public enum Shape{
		/// <summary>
		/// Each value picks the Emit method that sets where a pooled prefab is placed.
		/// </summary>
		None, //Standard Particle System Normal Emitter
		Box, // Standard Particle System Mesh Emitter
		Sphere // Standard Particle System Sphere Emitter
	}
	
	public GameObject[] prefab;
	
	public bool loop = true;
	public float duration = 1; // Duration controls everything once the particle system is loaded.
	public float prefabLifeTime = 1;
	public AnimationCurve emissionRate;
	
	public Shape emitterShape;
	
	public Vector3 boxDimensions;
	
	public float radius;
	
	public Vector3 startRotation;
	public Vector3 startRotation2;
	
	public Vector3 particleVelocity;
	public Vector3 particleAcceleration;
	public Vector3 particleRotationVelocity;
	public Vector3 particleRotationVelocity2;
	
	public float spriteScale;
	public float spriteScale2;
	
	private float time; // determines how much time has passed since the last dump of prefabs
	private float remainderSteps;
	private float remainderEmits;
	/// <summary>
	/// 60 steps per second, so one step lasts about 0.0167 seconds.
	/// </summary>
	private int sampleRate = 60; // how many emissions equal a second
	
	private Transform myTransform;
	private Vector3 position;
	private PrefabParticle[] prefabs; // our pool of recycled particles
	
	private delegate void EmitDelegate(int count);
	private EmitDelegate Emit;
	
	// Use this for initialization
	void Start () {
		switch(emitterShape){
			case Shape.None:
				Emit = EmitNone;
				break;
			case Shape.Box:
				Emit = EmitBox;
				break;
			case Shape.Sphere:
				Emit = EmitSphere;
				break;
		}
		myTransform = transform;
		float max = 0;
		float t = 0;
		// Samples the curve in steps of 1/(duration*60); for duration 1 that is 60 samples over t
		// from 0 to 1.
		while(t < 1){
			float value = emissionRate.Evaluate(t);
			if(value > max){
				max = value;
			}
			t += 1/(duration*sampleRate);
		}
		// Determine how many objects total that the emitter needs to have. Since prefabLifetime only effects instantiated prefabs and not those already spawned.
		int count = Mathf.CeilToInt(max*prefabLifeTime) + 1; // Plus 1 to act as a buffer
		
		prefabs = new PrefabParticle[count];
		position = myTransform.position;
		for(int i = 0; i < prefabs.Length; i++){
			// Each slot takes a random prefab from the array, so prefab must hold at least one
			// entry and each must carry a PrefabParticle.
			GameObject prefabInstantiated = (GameObject)Instantiate(prefab[Random.Range(0, prefab.Length)], position, Quaternion.identity);
			prefabs[i] = prefabInstantiated.GetComponent<PrefabParticle>();
			prefabs[i].transform.parent = myTransform;
		}
	}
	
	// Update is called once per frame
	void Update () {
		float newTime = time + Time.deltaTime;
		bool justLooped = loop && newTime > duration;
		if(justLooped){
			newTime = Mathf.Repeat(newTime, duration); // Mathf.Repeat snaps this time to 0 to the actual duration. So if duration was .75f and newTime was 1.5f the time would end up at .75f and not 0.0f as the second run through through the loop would only be .5f extra.
		}
		// After a loop the elapsed time is the tail of the old cycle plus the start of the new
		// one; with duration 1, time 0.9 and newTime 0.1 that gives 0.2.
		float elapsedTime = newTime < time ? duration - time + newTime : newTime - time;
		float amountToEmit = elapsedTime/(1f/sampleRate) + remainderSteps; // divide by .0166 as our sampleRate is 60 (i.e. 60 per second)
		// Fractional steps carry over, so 0.5 steps this frame and 0.5 next make one step.
		remainderSteps = amountToEmit % 1; // saving how much was left over from our modulo
		
		int steps = Mathf.FloorToInt(amountToEmit); // How many emissions over time we need to know about to determine how many particles to emit at a time
		float totalEmitted = 0;
		for(;steps>0;steps--){
			// Each step adds the mean of the curve at the start and end of that step (trapezoid
			// rule).
			totalEmitted += (emissionRate.Evaluate(time/duration) + emissionRate.Evaluate((time + duration/sampleRate)/duration))/2;
			time += 1/(duration*sampleRate); // increase by 0.0166'ed out
			time = Mathf.Repeat(time, duration);
		}
		time = newTime;
		
		// Leftover fractions of a particle carry to the next frame just as the steps do.
		float totalAtTime = totalEmitted/(duration*sampleRate) + remainderEmits;
		remainderEmits = totalAtTime % 1;
		
		
		if(Emit != null)
			Emit(Mathf.FloorToInt(totalAtTime));
	}
	
	/// <summary>
	/// Checks only the first count slots, so a busy slot in that range means one fewer particle
	/// rather than using a later free slot.
	/// </summary>
	void EmitNone(int count){
		for(int i = 0; i < count && i < prefabs.Length; i++){
			if(prefabs[i].LifeTime <= 0){
				Vector3 rot = new Vector3(Random.Range(startRotation.x, startRotation2.x), Random.Range(startRotation.y, startRotation2.y), Random.Range(startRotation.z, startRotation2.z));
				float spriteLocalScale = Random.Range(spriteScale, spriteScale2);
				// Every particle starts from the position cached in Start, so moving the emitter
				// afterwards does not move where particles appear.
				prefabs[i].Emitted(position, particleVelocity, particleAcceleration, rot, particleRotationVelocity, Vector3.one * spriteLocalScale, prefabLifeTime);
			}
		}
	}
	
	void EmitBox(int count){
		for(int i = 0; i < count; i++){
			// Searches the whole pool for the first free slot; when none is free the emission is
			// dropped.
			for(int j = 0; j < prefabs.Length; j++){
				if(prefabs[j].LifeTime <= 0){ // If a prefab is on cooldown
					Vector3 rot = new Vector3(Random.Range(startRotation.x, startRotation2.x), Random.Range(startRotation.y, startRotation2.y), Random.Range(startRotation.z, startRotation2.z));
					float spriteLocalScale = Random.Range(spriteScale, spriteScale2);
					prefabs[j].Emitted(position + new Vector3(Random.Range(-boxDimensions.x/2, boxDimensions.x/2), Random.Range(-boxDimensions.y/2, boxDimensions.y/2), Random.Range(-boxDimensions.z/2, boxDimensions.z/2)), particleVelocity, particleAcceleration, rot, particleRotationVelocity, Vector3.one * spriteLocalScale, prefabLifeTime);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Like EmitNone, only the first count slots are checked.
	/// </summary>
	void EmitSphere(int count){
		for(int i = 0; i < count && i < prefabs.Length; i++){
			if(prefabs[i].LifeTime <= 0){ // If a prefab is on cooldown
				Vector3 rot = new Vector3(Random.Range(startRotation.x, startRotation2.x), Random.Range(startRotation.y, startRotation2.y), Random.Range(startRotation.z, startRotation2.z));
				float spriteLocalScale = Random.Range(spriteScale, spriteScale2);
				prefabs[i].Emitted(position + Random.insideUnitSphere * radius, particleVelocity, particleAcceleration, rot, particleRotationVelocity, Vector3.one * spriteLocalScale, prefabLifeTime);
			}
		}
	}
	
	void OnDrawGizmos(){
		switch(emitterShape){
			case Shape.Box:
				Gizmos.DrawWireCube(transform.position, boxDimensions);
				break;
			case Shape.Sphere:
				Gizmos.DrawWireSphere(transform.position, radius);
				break;
		}
	}
}
