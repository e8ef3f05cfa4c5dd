/*
 * Flies a rocket along a quadratic Bezier curve from its spawn point, through an arc point, to a
 * target point. It reaches the target after timeToTarget seconds and explodes there or on touching
 * the player. The target is a random, velocity-biased spot near the player unless CinematicRocket
 * fixed it before Start. A static list of live rockets lets ScrambleRockets make them harmless and
 * push their targets away from the player. A player respawn deletes every rocket still subscribed
 * to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WormRocket : MonoBehaviour {
    /// <summary>
    /// Created on the first Start; rockets leave it when they explode or are deleted.
    /// </summary>
    static List<WormRocket> rockets;
    public float timeToTarget = 2;
    public float trackSpeed = 5;
    private Transform childSprite;
    private Transform myTransform;
    private Transform player;
    private PlayerController playerStats;
    private Vector3 startPoint;
    private Vector3 arcPoint;
    private Vector3 targetPoint;
    private Vector3 pos1;
    private Vector3 pos2;
    private Vector3 facingPos;
    private bool scrambled;
    /// <summary>
    /// Curve parameter, increased by deltaTime / timeToTarget; with timeToTarget 2 it is 0.5 after
    /// one second.
    /// </summary>
    float lerp;
    private float bendValue = 10;
    /// <summary>
    /// Read only in Start.
    /// </summary>
    private bool trackToPlayer = true;
	// Use this for initialization
	void Start () {
        if (rockets == null)
            rockets = new List<WormRocket>();
        rockets.Add(this);
        myTransform = transform;
        startPoint = myTransform.position;
        player = GameObject.FindGameObjectWithTag("Player").transform;
        playerStats = player.GetComponent<PlayerController>();
        player.GetComponent<PlayerMechanics>().RespawnDelegate += this.Delete;

        if (trackToPlayer) {
            float predictedPos = playerStats.characterMovement.velocity.x * timeToTarget; //how far the player will have moved when the rocket hits the target
            float rangeControl = Mathf.InverseLerp(playerStats.characterMovement.runSpeed * 0.25f, playerStats.characterMovement.runSpeed * -1, predictedPos);//the faster the player is moving wards the target, the greater the chance is that the rocketw will close in faster
            // Example: runSpeed 8, velocity.x -4 and timeToTarget 2 give predictedPos -8 and
            // rangeControl InverseLerp(2, -8, -8) = 1, so up to the full -8 adds to a ±4 jitter.
            targetPoint = player.position + new Vector3(Random.Range(-4f, 4f) + (predictedPos * Random.Range(0, rangeControl)), 0, 0);
            if (RocketSpawner.Scrambled) {
                scrambled = true;
                // Pushes the target one unit further from the player along its offset; a zero
                // offset stays put, since a normalized zero vector is zero.
                targetPoint += (targetPoint - player.position).normalized * 1;
            }
            Vector3 randomArc = Random.insideUnitSphere * 10;
            // The arc point sits 30 units above the start, jittered by up to 10 in x and y.
            arcPoint = startPoint + new Vector3(randomArc.x, randomArc.y + 30, 0);
        }
        else {
            // Perpendicular to the start-to-target direction in the xy plane, so bendValue bows
            // the arc sideways from the midpoint.
            Vector3 rotVector = Vector3.Cross(Vector3.forward, (targetPoint - startPoint).normalized);
            arcPoint = Vector3.Lerp(startPoint, targetPoint, 0.5f) + (rotVector * bendValue);
        }

        childSprite = myTransform.GetChild(0);
        // Unparented so the marker stays at the target while the rocket moves.
        childSprite.parent = null;
        childSprite.position = targetPoint + new Vector3(0, 0, -3);
	}
	
	// Update is called once per frame
	void Update () {
        facingPos = myTransform.position;
        lerp += Time.deltaTime / timeToTarget;
        pos1 = Vector3.Lerp(startPoint, arcPoint, lerp);
        pos2 = Vector3.Lerp(arcPoint, targetPoint, lerp);
        // Two nested lerps form a quadratic Bezier: at lerp 0.5 the position is a quarter start, a
        // half arc point and a quarter target.
        myTransform.position = Vector3.Lerp(pos1, pos2, lerp);
        facingPos = myTransform.position - facingPos;
        // Extends the last step ahead of the new position so LookAt2D faces the direction of
        // travel.
        facingPos = myTransform.position + facingPos;
        myTransform.LookAt2D(facingPos);
        if (scrambled) {
            childSprite.position = Vector3.MoveTowards(childSprite.position, targetPoint + new Vector3(0, 0, -3), Time.deltaTime * 10);
        }
        // Explode disables the component before its first wait, so Update starts it only once.
        if (lerp >= 1)
            StartCoroutine(Explode());
	}

    void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            // A rocket that is already exploding, disabled but with a widened collider, still
            // kills an unscrambled player on contact.
            if (this.enabled)
                StartCoroutine(Explode());
            if (!scrambled)
                other.GetComponent<PlayerMechanics>().Death();
        }
    }

    /// <summary>
    /// Widens the collider to a radius of 1.5 for the blast, plays the explosion, and removes the
    /// rocket after 0.667 s.
    /// </summary>
    IEnumerator Explode() {
        Destroy(childSprite.gameObject);
        this.GetComponent<CapsuleCollider>().radius = 1.5f;
        LevelAudioManager.Play("Cannon Hit", myTransform.position);
        this.enabled = false;
        myTransform.position += new Vector3(0, 0, -1);
        this.GetComponent<tk2dSpriteAnimator>().Play("CannonballExplosion");
        yield return new WaitForSeconds(0.667f);
        rockets.Remove(this);
        Destroy(this.gameObject);
        if (player)
            player.GetComponent<PlayerMechanics>().RespawnDelegate -= this.Delete;
    }
    /// <summary>
    /// On player respawn, removes the rocket and its marker at once, without an explosion.
    /// </summary>
    void Delete() {
        if (player)
            player.GetComponent<PlayerMechanics>().RespawnDelegate -= this.Delete;
        if (childSprite)
            Destroy(childSprite.gameObject);
        Destroy(this.gameObject);
        rockets.Remove(this);
    }
    /// <summary>
    /// Makes the rocket harmless: its collider goes off, respawn no longer deletes it, and its
    /// target moves 1 to 2.5 units further from the player, which the marker then follows in
    /// Update.
    /// </summary>
    void ScrambleMe() {
        if (player)
            player.GetComponent<PlayerMechanics>().RespawnDelegate -= this.Delete;
        this.collider.enabled = false;
        scrambled = true;
        targetPoint += (targetPoint - player.position).normalized * (Random.Range(1f, 2.5f));
    }
    public static void ScrambleRockets() {
        if (rockets == null)
            return;
        for (int index = rockets.Count - 1; index > -1; index--)
            rockets[index].ScrambleMe();
    }

    /// <summary>
    /// Must run before Start, which reads trackToPlayer to choose between aiming at the player and
    /// this fixed target.
    /// </summary>
    public void CinematicRocket(Vector3 tar, float timeTo, float newBend = 10) { //cinematic rocket sets it so that the target point can be controlled, as well as the time it will take to get there 
        targetPoint = tar;
        timeToTarget = timeTo;
        trackToPlayer = false;
        bendValue = newBend;
    }
}
