/*
 * Forces the particle system's start colour to startColour every frame, after Update.
 */
using UnityEngine;

public class ParticleAnimation : MonoBehaviour {

	ParticleSystem part;
	
	public Color startColour;
	
	void Start () {
		part = particleSystem;
	}
	
	void LateUpdate () {
		part.startColor = startColour;
	}
}
