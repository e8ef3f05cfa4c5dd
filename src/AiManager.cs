/*
 * Relays a trigger volume's player enter and exit events, and damage calls, to optional delegates
 * that other components assign, and keeps whether the player is inside and its transform. Damage
 * changes no health here; it only forwards the amount to DamageFunction. DamageColourise tints the
 * parent renderer's material for 0.1 seconds, so Start must have fetched that material first.
 */
using UnityEngine;
using System.Collections;

public class AiManager : MonoBehaviour {
	
	public delegate void OnEnterFunctions();
	public delegate void OnExitFunctions();
	public delegate void OnDamageFunctions(int damageDealt);
	
	public  OnEnterFunctions EnterFunction;
	public  OnExitFunctions ExitFunction;
	public  OnDamageFunctions DamageFunction;
	
	bool playerInRange = false;
	Transform character;
	
	public int health = 0;
	public int Health {
		get { return health; }
		set { health = value; }
	}
	
	public Color damageColour;
	
	Material myMat;
	
	public bool PlayerInRange {
		get { return playerInRange; }
	}
	public Transform Character {
		get { return character; }
	}
	
	void Start () {
		myMat = transform.parent.renderer.material;
	}
	
	public void DamageColourise () {
		StartCoroutine("DamageColouriseYield");
	}
	
	IEnumerator DamageColouriseYield () {
		
		myMat.color = damageColour;
		
		yield return new WaitForSeconds(0.1f);
		
		// Restores plain white, not whatever colour the material had before the tint.
		myMat.color = Color.white;
				
	}
	
	void OnTriggerEnter (Collider other) {
		if (other.tag == "Player") {
			character = other.transform;
			playerInRange = true;

			if (EnterFunction != null) 
				EnterFunction();
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (other.tag == "Player") {
			character = null;
			playerInRange = false;
			
			if (ExitFunction != null)
				ExitFunction();
		}
	}
	
	public void Damage (int damageDealt) {
		if (DamageFunction != null)
			DamageFunction(damageDealt);
	}
}
