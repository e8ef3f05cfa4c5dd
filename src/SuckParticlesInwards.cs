/*
 * Steers a particle system's particles toward a target point, accelerating each one until it
 * reaches fullSpeed. Start also sets the particles' start lifetime from the FlameMaths travel-time
 * estimates.
 */
using UnityEngine;

public class SuckParticlesInwards : MonoBehaviour {
	private ParticleSystem part;
	private ParticleSystem.Particle[] parts;
	public enum TargetType: int{Point=0, Transform=1};
	public TargetType targetType;
	public Transform targetTrans;
	public Vector3 target;
	public float fullSpeed = 20;
	public float acceleration = 2;

	void Start () {
		part = GetComponent<ParticleSystem>();
		if(targetType == TargetType.Transform){
			// Stores the target in this object's local space, matching the particle positions it
			// is compared against in Update.
			target = transform.InverseTransformPoint(targetTrans.position);
		}else{
			target = transform.InverseTransformPoint(target);
		}

		float timeToTop = FlameMaths.GetTime(0, fullSpeed, acceleration, 0, FlameMaths.IgnoreTypes.distance);
		float timeToCentre = FlameMaths.GetTime(0, 0, acceleration, target.magnitude, FlameMaths.IgnoreTypes.finalVelocity);
		// If the centre is reached before top speed, that time is the lifetime. Otherwise the
		// lifetime is the time to top speed plus the remaining distance covered at fullSpeed.
		if(timeToCentre < timeToTop){
			part.startLifetime = timeToCentre;
		}else{
			float distToTop = FlameMaths.GetDistance(0, fullSpeed, acceleration, 0, FlameMaths.IgnoreTypes.time);
			timeToTop += (target.magnitude - distToTop) / fullSpeed;
			part.startLifetime = timeToTop;
		}
	}
	
	// Update is called once per frame
	void Update () {
		parts = new ParticleSystem.Particle[part.particleCount];
		part.GetParticles(parts);
		for(int i = 0; i < parts.Length; i++){
			// Particles already at fullSpeed keep their velocity. Slower ones are re-aimed at the
			// target, with their speed raised by acceleration per second.
			if(parts[i].velocity.sqrMagnitude < (fullSpeed * fullSpeed)){
				float speed = Mathf.MoveTowards(parts[i].velocity.magnitude, fullSpeed, acceleration * Time.deltaTime);
				parts[i].velocity = (target - parts[i].position).normalized * speed;
			}
		}
		part.SetParticles(parts, parts.Length);
	}
	private void OnDrawGizmos(){
		Gizmos.DrawWireSphere(target, 0.5f);
	}
}
