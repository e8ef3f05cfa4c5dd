/*
 * Fires pooled bullets on a fixed-step timer after an initial delay. When synchronised, it fires
 * only when another component calls CreateBullet. The negative time left over from each countdown
 * (currentOverlap) is carried into the next interval, so the firing rhythm does not drift with the
 * physics step. In barrage mode each cycle fires barrageNumber shots spaced by
 * barrage.timeBetweenShots, then waits timeBetweenShots. Unsynchronised turrets register with the
 * level manager; Reset restores the delay and clears the timers.
 */
using UnityEngine;
using System;

public class Turrets : MonoBehaviour {

    public bool isSynchronised = false;

	public PlayerMechanics.CharacterGenerations gen;

    float nextShotTime;
	bool waiting;

    public bool useCannon = true;
    public float timeBetweenShots = 2f;
	public float initialDelay;
	float initialDelayTimer;
	float currentOverlap;

    public float turretAnimMultiplier = 1.0f;

	[Serializable]
	public class Bullet
	{
		public int prefabIndex;

		public Vector3 bulletLaunchVelocity;
		public Vector3 bulletVelocityDecay;

		public float bulletDuration;
	}
	public Bullet bullet;

	[Serializable]
	public class Barrage
	{
		public bool isBarrage;
		public int barrageNumber;
		public float timeBetweenShots;

		public float barrageWait;
		public int shotsFired;
		public bool fireBarrage;
	}
	public Barrage barrage;


    /*A delegate to handle the cannon sprite being synched with the timing*/
    delegate void StartCannonAnim();
	StartCannonAnim startCannonAnim;

	Transform myTransform;
	Transform firePoint;
	tk2dSpriteAnimator sprite;

	void Start ()
	{
		initialDelayTimer = initialDelay;

		firePoint = transform.FindChild("FirePoint");

        myTransform = transform;

        waiting = true;

        if (useCannon)
        {
            sprite = GetComponentInChildren<tk2dSpriteAnimator>();
        }
        
		startCannonAnim = SpriteDelegate;

		AnimationByMultiplier(turretAnimMultiplier);

        if (!isSynchronised)
        {
            GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>().AddToList(gameObject, LevelManager.ResetType.Turret);
        }
	}

	void FixedUpdate ()
	{
		if (!isSynchronised)
		{
			if (initialDelayTimer > 0f)
			{
				InitialDelay();
			}
			else
			{
				NormalTiming();
			}
		}
	}

	void InitialDelay()
	{
		initialDelayTimer -= Time.fixedDeltaTime;
	
		if (initialDelayTimer < 0f)
		{
			// The negative remainder is carried over. For example, a delay of 1.0 with a 0.3 step
			// ends at -0.2, which shortens the next interval by 0.2. Because nextShotTime starts
			// at 0, the first shot fires in this same step.
			currentOverlap = initialDelayTimer;

			NormalTiming();
		}
	}

	void NormalTiming()
	{
		bool shot = false;

		if (waiting)
		{
			if (nextShotTime > 0f)
			{
				nextShotTime -= Time.fixedDeltaTime;

				if (nextShotTime < 0f)
				{
					currentOverlap = nextShotTime;
				}
			}

			if (nextShotTime <= 0f)
			{
				CreateBullet();

				shot = true;

				waiting = false;

				if (barrage.isBarrage)
				{
					barrage.shotsFired++;
					barrage.fireBarrage = true;
				}

				ResetTimers();
			}
		}

		if (barrage.fireBarrage)
		{
			if (barrage.barrageWait > 0f)
			{
				barrage.barrageWait -= Time.fixedDeltaTime;

				if (barrage.barrageWait < 0f)
				{
					currentOverlap = barrage.barrageWait;
				}
			}

			// !shot stops a second bullet in the same step as a barrage's opening shot.
			if (barrage.barrageWait <= 0f && !shot)
			{	
				CreateBullet();

				barrage.shotsFired++;

				ResetTimers();
			}
		}
	}

	public void CreateBullet()
	{
		if (startCannonAnim != null)
		{
			startCannonAnim();
		}

		LevelAudioManager.Play("Cannon Fire", 20f, myTransform.position);

		FireBallScript fireBall = BulletManager.bulletManager.GetUnusedBullet(bullet.prefabIndex);
		fireBall.transform.position = firePoint.position;

		fireBall.TurretAnimMultiplier = turretAnimMultiplier;

		fireBall.GetComponent<FireBallScript>().SetupBullet(bullet.bulletLaunchVelocity, bullet.bulletVelocityDecay, bullet.bulletDuration);
	}
	
	void ResetTimers()
	{
		if (barrage.isBarrage)
		{
			if (barrage.shotsFired == barrage.barrageNumber)
			{
				barrage.shotsFired = 0;

				barrage.fireBarrage = false;
				
				ResetNextShotTime();
			}
			else
			{
				// With barrageNumber 3, the short wait is set after shots 1 and 2. After shot 3
				// shotsFired equals 3, and the long timer is set instead.
				barrage.barrageWait = barrage.timeBetweenShots + currentOverlap;
				currentOverlap = 0f;
			}
		}
		else
		{
			ResetNextShotTime();
		}
	}

	void ResetNextShotTime()
	{
		if (barrage.isBarrage)
		{
			nextShotTime = timeBetweenShots + barrage.barrageWait + currentOverlap;

			currentOverlap = 0f;

			barrage.barrageWait = 0f;
		}
		else
		{
			nextShotTime = timeBetweenShots + currentOverlap;

			currentOverlap = 0f;
		}

		waiting = true;
	}

	void SpriteDelegate()
	{
        if (useCannon)
        {
            if (sprite.Playing)
            {
            	sprite.Stop();
            }

            sprite.Play();
        }
    }

	public void Reset()
	{
        initialDelayTimer = initialDelay;
        // A zero next-shot time means the first shot after the delay fires at once.
        nextShotTime = 0f;
		barrage.barrageWait = 0f;
		currentOverlap = 0f;
	}

	public void AnimationByMultiplier(float multiplier)
	{
		if (multiplier > 1.0f)
		{
			// Only speeds the animation up; a multiplier of 1 or less leaves the clip rate as it
			// is.
			sprite.ClipFps *= multiplier;
		}
	}

	public void ActivateDeactivate(bool isActive)
	{
		this.enabled = isActive;
	}
}
