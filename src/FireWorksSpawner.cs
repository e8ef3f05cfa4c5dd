/*
 * Launches fireworks in timed volleys from a pool of tk2d sprite objects. Update alternates a
 * countdown between volleys with a run of shots whose count and spacing are drawn at random from
 * the min/max fields. Each shot goes to FindFreeShot, which reuses the first idle FireWorkInfo or
 * creates a new sprite object and adds it to the pool. Every frame, each busy pool entry is
 * advanced with PushForward: it plays the launch clip, then the explode clip raised above the
 * launch point, then marks the entry idle for reuse. The pool only grows, and its objects stay in
 * the scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FireWorksSpawner : MonoBehaviour
{
    /// <summary>
    /// One pooled firework: its GameObject, whether it is busy, and the seconds left in its current
    /// clip.
    /// </summary>
    [Serializable]
    class FireWorkInfo
    {
        public bool isUsed = false;
        float timeUntilFree = 0f;

        GameObject myObject;

        public FireWorkInfo(GameObject newObject, string anim, Vector3 position, Color newColor)
        {
            isUsed = true;

            myObject = newObject;
            myObject.transform.position = position;
            tk2dSpriteAnimator myAnimator = myObject.GetComponent<tk2dSpriteAnimator>();
            myAnimator.Play(anim);
            myObject.GetComponent<tk2dSprite>().color = newColor;
            // Clip length in seconds is the frame count over fps; e.g. 24 frames at 12 fps gives 2
            // seconds. The constructor sets position, clip and color but not scale.
            timeUntilFree = myAnimator.CurrentClip.frames.Length / myAnimator.CurrentClip.fps;
        }

        public void Animate(string anim, Vector3 position, Color newColor, Vector3 newScale)
        {
            isUsed = true;
            myObject.transform.position = position;
            tk2dSpriteAnimator myAnimator = myObject.GetComponent<tk2dSpriteAnimator>();
            myAnimator.Play(anim);
            timeUntilFree = myAnimator.CurrentClip.frames.Length / myAnimator.CurrentClip.fps;
            tk2dSprite mySprite = myObject.GetComponent<tk2dSprite>();
            mySprite.color = newColor;
            mySprite.scale = newScale;
        }

        /// <summary>
        /// Switches the same object to another clip without touching color or scale; PushForward
        /// uses it for the explode stage.
        /// </summary>
        void SelfAnimate(string anim, Vector3 position)
        {
            isUsed = true;
            myObject.transform.position = position;
            tk2dSpriteAnimator myAnimator = myObject.GetComponent<tk2dSpriteAnimator>();
            myAnimator.Play(anim);
            timeUntilFree = myAnimator.CurrentClip.frames.Length / myAnimator.CurrentClip.fps;
        }

        /// <summary>
        /// Called each frame while busy. When the launch clip's time runs out, it swaps to
        /// explodeAnim. When the explode clip's time runs out, it frees the slot. The clip name
        /// check tells the two stages apart.
        /// </summary>
        public void PushForward(string explodeAnim)
        {
            timeUntilFree -= Time.deltaTime;

            if (timeUntilFree <= 0)
            {
                if (myObject.GetComponent<tk2dSpriteAnimator>().CurrentClip.name != explodeAnim)
                {
                    Vector3 newPosition = myObject.transform.position;
                    // Raises the explosion by the sprite's bounds max y, so it appears above the
                    // launch sprite's position.
                    newPosition.y += myObject.GetComponent<tk2dSprite>().GetBounds().max.y;
                    SelfAnimate(explodeAnim, newPosition);
                }
                else
                {
                    Idle();
                }
            }
        }

        /// <summary>
        /// Marks the slot free so FindFreeShot can reuse it.
        /// </summary>
        public void Idle()
        {
            isUsed = false;
            timeUntilFree = 0f;
        }
    }

    public tk2dSpriteAnimation library;

    public string launchAudio;
    public string explodeAudio;

    public string launchAnimation;
    public string explodeAnimation;

    public Color[] colors;

    public float maxTimeBetweenVolleys;
    public float minTimeBetweenVolleys;

    public float maxTimeBetweenShots;
    public float minTimeBetweenShots;

    public int maxShotCount;
    public int minShotCount;

    public float maxLeft;
    public float maxRight;

    public int minScale;
    public int maxScale;

    /// <summary>
    /// Seconds until the next volley starts; shots fire only while this is at or below zero.
    /// </summary>
    float volleyTime;
    /// <summary>
    /// Seconds until the next shot in the current volley.
    /// </summary>
    float shotTime;
    /// <summary>
    /// Shots left in the volley; the volley ends when this drops below zero.
    /// </summary>
    int shotCount;
    List<FireWorkInfo> sprites = new List<FireWorkInfo>();

    // Use this for initialization
    void Start()
    {
        volleyTime = UnityEngine.Random.Range(minTimeBetweenVolleys, maxTimeBetweenVolleys);
    }
	
	// Update is called once per frame
	void Update()
    {
        // A volley with shotCount n fires n + 1 shots. E.g. with n = 1: fire, wait, drop to 0,
        // fire again, wait, drop to -1, then restart the volley countdown. shotTime is left at or
        // below zero, so the next volley's first shot fires on its first frame.
        if (volleyTime <= 0f)
        {
            if (shotTime <= 0f)
            {
                FindFreeShot();

                shotTime = UnityEngine.Random.Range(minTimeBetweenShots, maxTimeBetweenShots);
            }
            else
            {
                shotTime -= Time.deltaTime;

                if (shotTime <= 0f)
                {

                    shotCount--;

                    if (shotCount < 0)
                    {
                        volleyTime = UnityEngine.Random.Range(minTimeBetweenVolleys, maxTimeBetweenVolleys);
                    }
                }
            }
        }
        else
        {
            volleyTime -= Time.deltaTime;

            if (volleyTime <= 0f)
            {
                // Integer Random.Range excludes the maximum, so counts run from minShotCount to
                // maxShotCount - 1.
                shotCount = UnityEngine.Random.Range(minShotCount, maxShotCount);
            }
        }

        // Runs every frame, during and between volleys, so fireworks already launched keep
        // finishing.
        for (int i = 0; i < sprites.Count; i++)
        {
            if (sprites[i].isUsed)
            {
                sprites[i].PushForward(explodeAnimation);
            }
        }
    }

    void FindFreeShot()
    {
        for (int i = 0; i < sprites.Count; i++)
        {
            if (!sprites[i].isUsed)
            {
                // colors must hold at least one entry. Scale uses integer Random.Range, so it lies
                // from minScale to maxScale - 1. x is drawn between maxLeft and maxRight, y is 0
                // and z is 3.
                sprites[i].Animate(launchAnimation, new Vector3(UnityEngine.Random.Range(maxLeft, maxRight), 0, 3), colors[UnityEngine.Random.Range(0, colors.Length)], Vector3.one * UnityEngine.Random.Range(minScale, maxScale));
                return;
            }
        }
        // No idle slot exists, so this creates a new object with both tk2d components. It gives
        // the animator the shared library before any clip plays, then adds the entry to the pool
        // already busy.
        GameObject newObject = new GameObject("Firework", new Type[] { typeof(tk2dSprite), typeof(tk2dSpriteAnimator) });
        newObject.GetComponent<tk2dSpriteAnimator>().Library = library;
        sprites.Add(new FireWorkInfo(newObject, launchAnimation, new Vector3(UnityEngine.Random.Range(maxLeft, maxRight), 0, 3), colors[UnityEngine.Random.Range(0, colors.Length)]));
    }
}
