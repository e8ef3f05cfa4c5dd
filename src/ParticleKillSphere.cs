using UnityEngine;

/// <summary>
/// Pushes particles out to the surface of a sphere centred on killObject and sends them outward at
/// speed 20.
/// </summary>
public class ParticleKillSphere : MonoBehaviour {
	public Transform killObject;
	Transform myTransform;
	SphereCollider killSphere;
	Vector3 killPos;
	
	ParticleSystem part;
	
	void Start (){
		myTransform = transform;
		part = GetComponent<ParticleSystem>();
		if(!killObject){
			// With no killObject the script turns itself off, so LateUpdate never reads the null
			// collider.
			enabled = false;
		}else{
			killSphere = killObject.GetComponent<SphereCollider>();
		}
	}
	
	void LateUpdate () {
		if(killSphere.enabled){
			// Particles are compared in this system's local space, which matches a system
			// simulating in local space.
			killPos = myTransform.InverseTransformPoint(killObject.position); // Gets the local position of the killObject in the reference of this particle system.
			
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[part.particleCount]; //new list for our particles
	
	        part.GetParticles(particles); //All the particles we can find
	
	        for (int i = 0; i < particles.Length; i++)
	        {
				Vector3 dist = particles[i].position - killPos; //distance from each particle
	            // The squared distance is compared against radius squared, so for radius 2 the particles
	            // pushed out are those within 2 units.
	            if (dist.sqrMagnitude < killSphere.radius * killSphere.radius)
	            { // Who's inside the killSphere's radius
					// Z is dropped before normalizing, so particles are pushed out only in the XY
					// plane; one sitting exactly on the centre in XY normalizes to zero and ends
					// up at killPos.
					dist.z = 0;
					dist.Normalize(); //get distance direction
					particles[i].velocity = dist * 20f;
					dist = killPos + dist*killSphere.radius;
	                particles[i].position = dist; //if is inside the collider, let him go
	            }
	        }
	        // The array length was read before GetParticles; the same count is written back.
	        part.SetParticles(particles, particles.Length);
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.DrawSphere(killPos, .1f);
	}

}
