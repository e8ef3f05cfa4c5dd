/*
 * A trigger that pushes every tagged player sideways and up when one enters, and spawns two
 * particle effects at the entry height. The push points toward the side opposite the one entered:
 * a player entering from the left gets (7.5, 12, 0). With locking on, left or right input is
 * forced every frame until ten frames after the player leaves, and then the lock is released.
 */
using UnityEngine;

public class CrossGenParticle : MonoBehaviour {
	
	public GameObject particle1;
	public GameObject particle2;
	/// <summary>
	/// Frames left before forced input stops.
	/// </summary>
	private int playerOutTicker = 0;
	private Transform myTransform;
	public bool doParentParticles;
	public bool doLockingAndMimic;
	private bool mimicPlayerMovement;
	private bool mimicRight;
	private bool wasLocked;
	private bool playerInTrigger;
	private PlayerController[] players = new PlayerController[0];
	
	void Start () {
		myTransform = transform;
		// Players are gathered once here, so players spawned later are not affected.
		GameObject[] play = GameObject.FindGameObjectsWithTag("Player");
		players = new PlayerController[play.Length];
		for(int i = 0; i < play.Length; i++){
			players[i] = play[i].GetComponent<PlayerController>();
		}
		
	}
	
	void Update(){
		if(mimicPlayerMovement && doLockingAndMimic){
			for(int i = 0; i < players.Length; i++){
				// Forces right input when mimicRight is set and left input otherwise.
				players[i].SetInput(false, !mimicRight, mimicRight, false, false, false);
			}
		}
		if(playerOutTicker > 0){
			playerOutTicker--;
			if(playerOutTicker <= 0){
				mimicPlayerMovement = false;
				for(int i = 0; i < players.Length; i++){
					// Picks either a 0.5 s lock or a zero-length lock, depending on wasLocked.
					if(wasLocked)
						players[i].LockInput(0.5f);
					else 
						players[i].LockInput(0f, false);
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other){
		if(other.tag == "Player" && !playerInTrigger){
			playerInTrigger = true;
			mimicRight = other.transform.position.x < myTransform.position.x;
			// The players are held locked and fed the launch direction until shortly after they leave.
			mimicPlayerMovement = doLockingAndMimic;
			
			for(int i = 0; i < players.Length; i++){
				players[i].ApplyExternalForce(new Vector3(mimicRight ? 7.5f : -7.5f, 12, 0), true, false);
				if(doLockingAndMimic) players[i].LockInput(0.02f, true);
				animation.Play();
			}
			
			// Parented effects move with the trigger. The second effect is rotated 180 degrees.
			if(doParentParticles){
				GameObject spawn = (GameObject)Instantiate(particle1, new Vector3(myTransform.position.x, other.transform.position.y + 1, 0), Quaternion.identity);
				spawn.transform.parent = transform;
				spawn = (GameObject)Instantiate(particle2, new Vector3(myTransform.position.x, other.transform.position.y + 1, 0), Quaternion.Euler(new Vector3(0, 0, 180)));
				spawn.transform.parent = transform;
			}
			else {
				Instantiate(particle1, new Vector3(myTransform.position.x, other.transform.position.y + 1, 0), Quaternion.identity);
				Instantiate(particle2, new Vector3(myTransform.position.x, other.transform.position.y + 1, 0), Quaternion.Euler(new Vector3(0, 0, 180)));
			}
		}
	}
	
	void OnTriggerExit(Collider other){
		if(playerInTrigger){
			if(other.tag == "Player"){
				playerInTrigger = false;
				// Starts the ten-frame countdown only if input forcing began.
				if(mimicPlayerMovement) playerOutTicker = 10;
			}
		}
	}
	
	public void PlayWangAudio(){
		LevelAudioManager.Play("Disturbance", -1, 0.5f);
	}
}
