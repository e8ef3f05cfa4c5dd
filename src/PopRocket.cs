/*
 * Steers a homing projectile in three phases. It first eases in to entryPoint, then holds for
 * findTargetTime while a child marker shows the locked point, then accelerates forward and turns
 * toward that point at a capped rate. The locked point is either the target's position or a
 * prediction from its velocity, and it drifts toward the target in flight when trackingAmount is
 * positive.
 */
using UnityEngine;

public class PopRocket : MonoBehaviour {
    public int damage = 2;
    public float movementSpeed = 14;
    public float entrySpeed = 16;
    public float findTargetTime = 3;
    public float turningSpeed = 120;
    public float predictionAmount;
    public float trackingAmount;
    private Transform target;
    public Vector3 entryPoint;
    private bool onEntry;
    private float targetTime;
    private float currentSpeed;
    private Transform myTransform;
    private Vector3 targetPoint;
    private tk2dSpriteAnimator targetLock;
    private PlayerController player;
	// Use this for initialization
	void Start () {
        onEntry = true;
        if (!target)
            target = GameObject.FindGameObjectWithTag("Player").transform;
        // Prediction reads velocity from this component, so the target needs a PlayerController.
        player = target.GetComponent<PlayerController>();
        myTransform = transform;
        // The first child must carry a tk2dSpriteAnimator; it marks the locked point.
        targetLock = myTransform.GetChild(0).GetComponent<tk2dSpriteAnimator>();
    }
	
	void FixedUpdate () {
        if (onEntry)
            Entry();
        else {
            // targetTime is set only when entry ends; once it reaches zero the rocket flies.
            if (targetTime <= 0)
                TrackToTarget();
            else {
                targetTime -= Time.fixedDeltaTime;
                if (predictionAmount > 0)
                    Predict();
                else
                    targetPoint = target.position;
                targetLock.transform.position = targetPoint + new Vector3(0, 0, -1);
            }
        }
	}

    void Entry() {
        // Uses full entrySpeed beyond 2 units from entryPoint and scales down toward a fifth
        // inside that. Example: entrySpeed 16 at distance 1 gives Lerp(3.2, 16, 0.5) = 9.6.
        currentSpeed = (Vector3.Distance(myTransform.position, entryPoint) > 2) ? entrySpeed : Mathf.Lerp(entrySpeed / 5, entrySpeed, Vector3.Distance(myTransform.position, entryPoint)/2);
        myTransform.position = Vector3.MoveTowards(myTransform.position, entryPoint, currentSpeed * Time.fixedDeltaTime);
        // Exact equality works because MoveTowards returns the target itself once it is within one
        // step.
        if (myTransform.position == entryPoint) {
            onEntry = false;
            targetTime = findTargetTime;
            // Speed restarts from zero so TrackToTarget ramps it up.
            currentSpeed = 0;
        }
    }
    void TrackToTarget() {
        if (currentSpeed < movementSpeed)
            currentSpeed = Mathf.MoveTowards(currentSpeed, movementSpeed, (movementSpeed / 2) * Time.fixedDeltaTime);
        // Moves along the local forward axis, which the rotation below turns toward the locked
        // point.
        myTransform.Translate(Vector3.forward * currentSpeed * Time.fixedDeltaTime);
        if (trackingAmount > 0) {
            // Drifts at trackingAmount × 12 units per second; 0.5 gives 6.
            targetPoint = Vector3.MoveTowards(targetPoint, target.position, trackingAmount * 12 * Time.fixedDeltaTime);
        }
                
        Quaternion targetFacing = Quaternion.LookRotation(targetPoint - myTransform.position);
        myTransform.rotation = Quaternion.RotateTowards(myTransform.rotation, targetFacing, turningSpeed * Time.fixedDeltaTime);
    }
    void Predict() {
        float distance = Vector3.Distance(myTransform.position, target.position);
        // Example: distance 28 and movementSpeed 14 give predictionTime 3, so the offset is
        // velocity × fixedDeltaTime × 3.
        float predictionTime = (distance / movementSpeed) + 1;
        Vector3 enemyPosition = target.position + (player.characterMovement.velocity * Time.fixedDeltaTime * predictionTime);
        targetPoint = enemyPosition;
    }
    /// <summary>
    /// Start takes the PlayerController from target, so a non-player target must be set before
    /// Start runs.
    /// </summary>
    public void SetUpRocket(int rocketDamage, float rocketSpeed, float rocketEntrySpeed, float rocketFindTargetTime, float rocketPredictionAmount, float rocketTrackingAmount, float rocketTurningSpeed, Transform rocketTarget, Vector3 rocketEntryPoint) {
        damage = rocketDamage;
        movementSpeed = rocketSpeed;
        entrySpeed = rocketEntrySpeed;
        findTargetTime = rocketFindTargetTime;
        predictionAmount = rocketPredictionAmount;
        trackingAmount = rocketTrackingAmount;
        turningSpeed = rocketTurningSpeed;
        target = rocketTarget;
        entryPoint = rocketEntryPoint;
    }
    void DestroyBullet() {
        Destroy(this.gameObject);
    }
    void OnTriggerEnter(Collider other) {
    }
}
