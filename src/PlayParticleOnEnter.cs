/*
 * Starts particle systems when a Player-tagged collider enters this trigger: all of them in this
 * object and its children, or just its own.
 */
using UnityEngine;

public class PlayParticleOnEnter : MonoBehaviour {

	public bool inChildren;
	
	void OnTriggerEnter(Collider other){
		if(other.tag == ("Player")){
			if(inChildren){
				ParticleSystem[] parts = GetComponentsInChildren<ParticleSystem>();
				if(parts.Length > 0){
					for(int i = 0; i < parts.Length; i++){
						parts[i].Play();
					}
				}
			}else{
				particleSystem.Play();
			}
		}
	}
}
