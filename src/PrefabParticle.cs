/*
 * A pooled object moved by PrefabEmitter. Emitted activates it with a position, motion, rotation,
 * sprite scale and lifetime. Update then applies velocity, acceleration and spin each frame and
 * deactivates the object when its lifetime runs out. A LifeTime of zero or less tells the emitter
 * the object is free to reuse.
 */
using UnityEngine;

public class PrefabParticle : MonoBehaviour {
	
	private Vector3 velocity;
	private Vector3 acceleration;
	private Vector3 rotationalVelocity;
	private Transform myTransform;
	
	private float lifeTime;
	public float LifeTime{
		get{
			return lifeTime;
		}
	}
	// Use this for initialization
	void Awake () {
		myTransform = transform;
		// Starts hidden until first emitted.
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		myTransform.position += velocity * Time.deltaTime;
		velocity += acceleration * Time.deltaTime;
		myTransform.Rotate(rotationalVelocity * Time.deltaTime);
		lifeTime -= Time.deltaTime;
		if(lifeTime <= 0){
			gameObject.SetActive(false);
		}
	}
	
	public void Emitted(Vector3 position, Vector3 newVelocity, Vector3 newAcceleration, Vector3 rotation, Vector3 newRotationalVelocity, Vector3 spriteScale, float newLifeTime){
		gameObject.SetActive(true);
		myTransform.position = position;
		velocity = newVelocity;
		acceleration = newAcceleration;
		myTransform.rotation = Quaternion.Euler(rotation);
		rotationalVelocity = newRotationalVelocity;
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		if(sprite != null){
			sprite.scale = spriteScale;
		}
		lifeTime = newLifeTime;
	}
}
