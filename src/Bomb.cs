/*
 * Drives a falling bomb: each physics step adds fallRate as downward acceleration to its velocity,
 * then moves by that velocity. Once Time.time passes the deadline from SetUpBullet, or on touching
 * anything not tagged Enemy, Bullet or Trigger, it spawns the explosion prefab at its pose and
 * destroys itself.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {

    public GameObject explosion;
    // movement variables
    public int damage;
    public float fallRate;
    private Vector3 movement;
    private Transform myTransform;
    public float maxBombDuration;

    // Use this for initialization
    void Start() {
        myTransform = transform;
    }

    void FixedUpdate() {

        movement += Vector3.down * fallRate * Time.deltaTime;

        myTransform.position += movement * Time.deltaTime;

        if (Time.time >= maxBombDuration) {
            Explode();
        }

    }

    void Explode() {
        Debug.DrawRay(myTransform.position, new Vector3(1f, 0f, 0f));

        Instantiate(explosion, myTransform.position, myTransform.rotation);
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag != "Enemy" && other.tag != "Bullet" && other.tag != "Trigger") {
            Explode();
        }
    }

    // Called by another script to set up variables of the bomb.
    public void SetUpBullet(float bombFallRate, float maximumBombDuration, int bombDamage) {
        damage = bombDamage;
        fallRate = bombFallRate;
        // This is an absolute deadline: set up at time 5 with a duration of 3, the bomb explodes
        // at the first step at or after 8.
        maxBombDuration = Time.time + maximumBombDuration;
    }
}
