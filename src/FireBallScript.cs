/*
 * Moves a pooled projectile that BulletManager hands out. SetupBullet launches it, and FixedUpdate
 * moves it by its velocity while bending that velocity by a decay vector and turning the sprite to
 * face it. The projectile explodes when its lifespan ends or when it enters a trigger tagged
 * BulletDestroy or Player. Explode plays a sprite clip or a particle object, or just hides the
 * sprite. After that, coroutines switch off the collider and trail particles and put the object
 * back under the manager under the index given by SetIndex.
 */
using UnityEngine;
using System.Collections;

public class FireBallScript : MonoBehaviour
{
    private Vector3 bulletVelocity = Vector3.zero;
    private Vector3 bulletVelocityDecay = Vector3.zero;
    private int bulletManagerIndex;

    private float duration;
    private tk2dSpriteAnimator sprite;


    public string bulletClipName = "Cannonball";
    public string explosionClipName = "CannonballExplosion";

    public GameObject explosionParticleObj;
    private GameObject explosionParticle;

    private Transform myTransform;
    private bool shouldMove;

    /// <summary>
    /// Read only in Awake through AnimationByMultiplier, where values at or below 1 leave the clip
    /// fps unchanged.
    /// </summary>
    private float turretAnimMultiplier;

    private ParticleSystem[] particles;
    private float[] emissionRate;

    public float TurretAnimMultiplier
    {
        get
        {
            return turretAnimMultiplier;
        }

        set
        {
            turretAnimMultiplier = value;
        }
    }

    void Awake()
    {
        myTransform = transform;
        sprite = GetComponent<tk2dSpriteAnimator>();
        AnimationByMultiplier(turretAnimMultiplier);

        if (explosionParticleObj)
        {
            explosionParticle = Instantiate(explosionParticleObj) as GameObject;
            explosionParticle.SetActive(false);
            explosionParticle.transform.parent = transform;
            explosionParticle.transform.localPosition = Vector3.zero;
        }

        particles = GetComponentsInChildren<ParticleSystem>();
        // Keeps each child particle system's starting emission rate so PlayParticles can restore
        // it after DestroyCollider sets it to zero.
        emissionRate = new float[particles.Length];
        for (int i = 0; i < particles.Length; i++)
        {
            emissionRate[i] = particles[i].emissionRate;
        }
    }

    void FixedUpdate()
    {
        if (!shouldMove)
        {
            return;
        }

        // duration holds an absolute expiry time; zero is its starting value before the first
        // SetupBullet.
        if (duration != 0 && Time.time > duration)
        {
            Explode();
            return;
        }

        if (bulletVelocityDecay != Vector3.zero)
        {
            // Example: velocity (10,0,0), decay (0,9.8,0) and a 0.02 step give (10,-0.196,0), so
            // the projectile curves downward and turns to face its new heading.
            bulletVelocity -= bulletVelocityDecay * Time.deltaTime;
            // A zero velocity is skipped because Atan2(0,0) returns 0, which would snap the sprite
            // to face right.
            if (bulletVelocity != Vector3.zero)
            {
                SetRotation(bulletVelocity);
            }
        }

        myTransform.position += bulletVelocity * Time.deltaTime;

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "BulletDestroy" || other.tag == "Player")
        {
            Explode();
        }
    }

    public void SetupBullet(Vector3 launch, Vector3 decay, float lifespan)
    {
        collider.enabled = true;
        sprite.Play(bulletClipName);
        sprite.renderer.enabled = true;
        bulletVelocity = launch;
        SetRotation(launch);
        bulletVelocityDecay = decay;
        duration = Time.time + lifespan;
        // Trail emission comes back 0.1 seconds after launch.
        StartCoroutine(PlayParticles(0.1f));
        shouldMove = true;
    }

    public void SetRotation(Vector3 facing)
    {
        // Example: facing (0,1,0) gives 90 degrees, so the sprite points up.
        float targetAngle = Mathf.Atan2(facing.y, facing.x) * Mathf.Rad2Deg;
        myTransform.rotation = Quaternion.Euler(0, 0, targetAngle);
    }

    IEnumerator PlayParticles(float delay)
    {
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].emissionRate = emissionRate[i];
        }
    }

    public void Explode()
    {
        LevelAudioManager.Play("Cannon Hit", 20f, myTransform.position);
        shouldMove = false;
        if (explosionClipName != null && explosionClipName != string.Empty)
        {
            sprite.Play(explosionClipName);
            // The delay is the clip length: frame count divided by fps.
            StartCoroutine("RemoveObject", sprite.CurrentClip.frames.Length / sprite.CurrentClip.fps);
        }
        else if (explosionParticle)
        {
            explosionParticle.SetActive(true);
            ParticleSystem particle = explosionParticle.particleSystem;
            explosionParticle.transform.position = myTransform.position;
            particle.Play();
            sprite.Stop();
            sprite.renderer.enabled = false;
            // The wait covers the particle duration plus the longest particle life, so the last
            // particles finish before the object is pooled.
            StartCoroutine("RemoveObject", particle.startLifetime + particle.duration);
        }
        else
        {
            sprite.Stop();
            sprite.renderer.enabled = false;
        }

        // The collider and trail particles switch off 0.1 seconds after Explode while the
        // explosion visuals carry on.
        StartCoroutine("DestroyCollider", 0.1f);

    }

    IEnumerator DestroyCollider(float delay)
    {
        yield return new WaitForSeconds(delay);
        DestroyCollider();
    }

    void DestroyCollider()
    {
        collider.enabled = false;
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].emissionRate = 0;
            particles[i].Clear();
        }
    }

    IEnumerator RemoveObject(float delay)
    {
        yield return new WaitForSeconds(delay);
        RemoveObject();
    }

    void RemoveObject()
    {
        // Puts the projectile back under the manager at its origin, with zero velocity, until the
        // next SetupBullet.
        myTransform.parent = BulletManager.bulletManager.transform;
        myTransform.localPosition = Vector3.zero;

        if (explosionParticle)
        {
            explosionParticle.SetActive(false);
        }
        sprite.Stop();
        sprite.renderer.enabled = false;

        bulletVelocity = Vector3.zero;
        BulletManager.bulletManager.SetBulletNotInUse(bulletManagerIndex);


    }

    void AnimationByMultiplier(float multiplier)
    {
        if (multiplier > 1)
        {
            sprite.ClipFps *= multiplier;
        }
    }

    public void SetIndex(int index)
    {
        bulletManagerIndex = index;
    }

    public void ForceReset()
    {
        shouldMove = false;
        // Stops coroutines first so a pending RemoveObject, DestroyCollider or PlayParticles
        // cannot run after this immediate reset.
        StopAllCoroutines();
        DestroyCollider();
        RemoveObject();
    }
}
