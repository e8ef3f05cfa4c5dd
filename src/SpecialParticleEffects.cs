/*
 * Pulls each listed particle system's current particles to random x positions within ±range,
 * keeping their y and z. It then holds them there for 2 s while their lifetime runs down to zero.
 */
using UnityEngine;
using System.Collections;

public class SpecialParticleEffects : MonoBehaviour {
	public ParticleSystem[] parts;

	public void DragTogether(float range){
		for(int i = 0; i < parts.Length; i++){
			StartCoroutine(Drag(range, parts[i]));
		}
	}

	private IEnumerator Drag(float range, ParticleSystem part){
		// Works on a snapshot of the particles, and each SetParticles writes back that snapshot's
		// count.
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[part.particleCount];
		part.GetParticles(particles);
		Vector3[] targets = new Vector3[particles.Length];
		for(int i = 0; i < targets.Length; i++){
			targets[i] = particles[i].position;
			targets[i].x = Random.Range(-range,range);
		}
		bool finished = false;
		float speed = 0;
		while(!finished){
			// Speed ramps toward 30 units/s at 20 per second, reaching it after 1.5 s.
			speed = Mathf.MoveTowards(speed, 30, Time.deltaTime * 20);
			finished = true;
			for(int i = 0; i < particles.Length; i++){
				particles[i].velocity = Vector3.zero;
				particles[i].lifetime = 2;
				particles[i].position = Vector3.MoveTowards(particles[i].position, targets[i], speed * Time.deltaTime);
				// MoveTowards lands exactly on the target, so this equality eventually holds for
				// every particle.
				if(particles[i].position != targets[i]){finished = false;}
			}
			part.SetParticles(particles, particles.Length);
			yield return false;
		}
		float time = 2;
		while(time > 0){
			time -= Time.deltaTime;
			for(int i = 0; i < particles.Length; i++){
				particles[i].position = targets[i];
				particles[i].lifetime = time;
			}
			part.SetParticles(particles, particles.Length);
			yield return false;
		}
	}
}
