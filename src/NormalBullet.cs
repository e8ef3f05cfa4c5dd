/*
 * Drives a bullet that speeds up along its own forward direction each physics step. It spawns the
 * explosion prefab and destroys itself when the deadline from SetUpBullet passes, or when it
 * touches something outside its list of ignored tags.
 */
using UnityEngine;

public class NormalBullet : MonoBehaviour
{
    public GameObject explosion;
    // movement variables
    public int damage;
    public float speed;
    public float acceleration;
    private Vector3 movement;
    private Transform myTransform;
    public float maxBulletDuration;

    // Use this for initialization
    void Start() {
        myTransform = transform;
    }

    void FixedUpdate() {

        // speed feeds the velocity rather than setting it, so a speed of 10 gives roughly 10 units
        // per second after one second and 20 after two.
        movement += speed * myTransform.forward * Time.deltaTime;

        myTransform.position += movement * Time.deltaTime;

        if (Time.time >= maxBulletDuration) {
            BulletExplode();
        }
    }

    void BulletExplode() {
        Instantiate(explosion, transform.position, transform.rotation);
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag != "Ground" && other.tag != "Bullet" 
            && other.tag != "Trigger" && other.tag != "Player" 
            && other.tag != "Item" && other.tag != "Token") {
            BulletExplode();
        }
    }

    // Called by another script to set up variables of the enemy bullet.
    public void SetUpBullet(float bulletSpeed, float bulletAccel, float maximumBulletDuration, int bulletDamage) {
        speed = bulletSpeed;
        damage = bulletDamage;
        // Stored as an absolute time that FixedUpdate compares against Time.time.
        maxBulletDuration = Time.time + maximumBulletDuration;
    }
}
