/*
 * Fades groups of tk2d sprites and rotates an object according to the player's progress across
 * this trigger. Start registers each sprite once in a static list shared by every LerpTrigger, so
 * triggers that name the same sprite drive one LerpedSprite entry. Update measures the player's
 * 0..1 position along lerpDirection, and only in the trigger entered last does Lerp turn it into
 * target alphas and a z rotation. UpdateFades then eases each registered sprite's alpha toward its
 * target, once per frame across all triggers. ReturnFadesAndRots and SetFadesAndRots snapshot and
 * restore those targets and rotations as one float array.
 */
using UnityEngine;
using System.Collections.Generic;

public class LerpTrigger : MonoBehaviour
{
    public enum Directions { LeftToRight, RightToLeft, TopToBottom, BottomToTop };

    [System.Serializable]
    public class LerpedSprite
    {
        public float targetAlpha;
        public tk2dSprite sprite;

        public float lastCheckedPoint;

        public LerpedSprite(tk2dSprite newSprite)
        {
            sprite = newSprite;
        }
    }

    [System.Serializable]
    public class FadeSprite
    {
        public string notes = string.Empty;
        public List<tk2dSprite> sprite = new List<tk2dSprite>();
        public List<LerpedSprite> lerpedSprites = new List<LerpedSprite>();
        public float normalizedMinPoint;
        public float normalizedMinFade;
        public float normalizedMaxPoint;
        public float normalizedMaxFade;
    }

    [System.Serializable]
    public class RotateObject
    {
        public GameObject rotateObject;
        public float normalizedMinPoint;
        public float minRotation;
        public float normalizedMaxPoint;
        public float maxRotation;
    }

    public Directions lerpDirection;
    public List<FadeSprite> fadeSprites = new List<FadeSprite>();
    public RotateObject rotateObject = new RotateObject();

    private Transform player;
    /// <summary>
    /// Coordinates of the start and end of the trigger along the tracked axis. InverseLerp gives 0
    /// at leftPoint and 1 at rightPoint, whichever way round they lie.
    /// </summary>
    private float leftPoint;
    private float rightPoint;

    /// <summary>
    /// Updates left before player is dropped after an exit; 0 means no countdown is running.
    /// </summary>
    private int playerTicker;

    /// <summary>
    /// True from entry until the first Lerp, which lets that call overwrite every sprite outside
    /// its range.
    /// </summary>
    private bool automaticOverwrite;

    /// <summary>
    /// Lets only the first trigger to Update in a frame run UpdateFades; LateUpdate clears it.
    /// </summary>
    private static bool updatedFades;
    private static System.Collections.Generic.List<LerpedSprite> spritesInLevel;
    private static System.Collections.Generic.List<GameObject> rotationsInLevel;

    /// <summary>
    /// Last trigger the player entered; only it applies Lerp.
    /// </summary>
    private static LerpTrigger currentLerp;

    void Awake()
    {
        // For triggers loaded with a scene, Awake runs before any of their Start methods fill
        // these lists. A list still filled from before is therefore replaced with an empty one.
        if (spritesInLevel == null || (spritesInLevel.Count > 0))
        {
            spritesInLevel = new List<LerpedSprite>();
        }
        if (rotationsInLevel == null || (rotationsInLevel.Count > 0))
        {
            rotationsInLevel = new List<GameObject>();
        }
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < fadeSprites.Count; i++)
        {
            if (fadeSprites[i].sprite.Count > 0 && fadeSprites[i].lerpedSprites.Count < fadeSprites[i].sprite.Count)
            {
                Debug.LogError("Lamplight Error: This Lerp Trigger requires conversion to lerped sprites", this.gameObject);
            }

            for (int j = 0; j < fadeSprites[i].lerpedSprites.Count; j++)
            {
                // If several registry entries hold the sprite, the last match wins.
                int equals = -1;
                for (int k = 0; k < spritesInLevel.Count; k++)
                {

                    if (spritesInLevel[k].sprite == fadeSprites[i].lerpedSprites[j].sprite)
                    {
                        equals = k;
                    }
                }
                if (equals == -1)
                {
                    // The first trigger to name this sprite registers its own entry. The target is
                    // set to the current alpha, so nothing starts fading yet.
                    LerpedSprite newLerpedSprite = fadeSprites[i].lerpedSprites[j];
                    newLerpedSprite.targetAlpha = newLerpedSprite.sprite.color.a;
                    spritesInLevel.Add(newLerpedSprite);
                }
                else
                {
                    // Later triggers swap in the registered entry so that all of them write the
                    // same object.
                    fadeSprites[i].lerpedSprites[j] = spritesInLevel[equals];
                }
            }
        }

        if (rotateObject.rotateObject && !rotationsInLevel.Contains(rotateObject.rotateObject))
        {
            rotationsInLevel.Add(rotateObject.rotateObject);
        }

        switch (lerpDirection)
        {
            case Directions.LeftToRight:
                // Each end is the transform position plus or minus half the collider's world
                // bounds size along the axis, listed in the direction of travel.
                leftPoint = this.transform.position.x - (this.collider.bounds.size.x / 2);
                rightPoint = this.transform.position.x + (this.collider.bounds.size.x / 2);
                break;
            case Directions.RightToLeft:
                leftPoint = this.transform.position.x + (this.collider.bounds.size.x / 2);
                rightPoint = this.transform.position.x - (this.collider.bounds.size.x / 2);
                break;
            case Directions.TopToBottom:
                leftPoint = this.transform.position.y + (this.collider.bounds.size.y / 2);
                rightPoint = this.transform.position.y - (this.collider.bounds.size.y / 2);
                break;
            case Directions.BottomToTop:
                leftPoint = this.transform.position.y - (this.collider.bounds.size.y / 2);
                rightPoint = this.transform.position.y + (this.collider.bounds.size.y / 2);
                break;
        }
    }

    /// <summary>
    /// Layout: all registered sprite target alphas first, then each rotation object's z angle. E.g.
    /// 3 sprites and 2 rotations give 5 values, with index 3 holding the first rotation. Returns
    /// null when no sprite is registered, even if rotations are; a destroyed entry leaves 0.
    /// </summary>
    public static float[] ReturnFadesAndRots()
    {
        if ((spritesInLevel != null) && spritesInLevel.Count > 0)
        {
            float[] passState = new float[spritesInLevel.Count + rotationsInLevel.Count];
            for (int i = 0; i < passState.Length; i++)
            {
                if (i < spritesInLevel.Count)
                {
                    if (spritesInLevel[i] != null)
                    {
                        passState[i] = spritesInLevel[i].targetAlpha;
                    }
                }
                else
                {
                    int rotationIndex = i - spritesInLevel.Count;
                    if (rotationIndex < rotationsInLevel.Count)
                    {
                        if (rotationsInLevel[rotationIndex] != null)
                        {
                            passState[i] = rotationsInLevel[rotationIndex].transform.rotation.eulerAngles.z;
                        }
                    }
                }
            }
            return passState;
        }
        return null;
    }

    /// <summary>
    /// Reads the same layout back. Alphas set only targets, so sprites reach them through
    /// UpdateFades. Rotations replace z and keep x and y. Values past the registry counts are
    /// ignored.
    /// </summary>
    public static void SetFadesAndRots(float[] alphaAndRotation)
    {
        if ((spritesInLevel != null) && (spritesInLevel.Count > 0))
        {
            for (int i = 0; i < alphaAndRotation.Length; i++)
            {
                if (i < spritesInLevel.Count)
                {
                    if (spritesInLevel[i] != null)
                    {
                        spritesInLevel[i].targetAlpha = alphaAndRotation[i];
                    }
                }
                else
                {
                    int rotationIndex = i - spritesInLevel.Count;
                    if (rotationIndex < rotationsInLevel.Count)
                    {
                        if (rotationsInLevel[rotationIndex] != null)
                        {
                            Transform rotationReferenceTransform = rotationsInLevel[rotationIndex].transform;
                            Vector3 rotationReference = rotationReferenceTransform.rotation.eulerAngles;

                            rotationReferenceTransform.rotation = Quaternion.Euler(rotationReference.x, rotationReference.y, alphaAndRotation[i]);
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
        if (player)
        {
            float lerpValue = 0;
            // Every trigger that holds a player computes this, but only currentLerp uses it.
            if (lerpDirection == Directions.LeftToRight || lerpDirection == Directions.RightToLeft)
            {
                lerpValue = Mathf.InverseLerp(leftPoint, rightPoint, player.position.x);
            }
            else
            {
                lerpValue = Mathf.InverseLerp(leftPoint, rightPoint, player.position.y);
            }

            if (currentLerp == this)
            {
                Lerp(lerpValue);
            }
        }
        if (!updatedFades)
        {
            UpdateFades();
        }
        // After an exit this counts 2, 1, 0, so the trigger keeps applying Lerp for two more
        // Updates before dropping the player. Re-entering resets it to 0 and cancels the
        // countdown.
        if (playerTicker > 0)
        {
            playerTicker--;
            if (playerTicker == 0)
            {
                player = null;
            }
        }
    }

    void LateUpdate()
    {
        updatedFades = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            player = other.transform;
            playerTicker = 0;
            currentLerp = this;
            automaticOverwrite = true;
        }
    }

    void OnTriggerExit(Collider other)   
    {
        if (other.tag == "Player")
        {
            playerTicker = 2;
        }
    }

    void Lerp(float invLerp)
    {
        for (int i = 0; i < fadeSprites.Count; i++)
        {
            // Maps the overall position into this group's range and then to a fade. E.g. points
            // 0.2..0.6 and fades 1..0 at position 0.4 give perFadeLerp 0.5 and fade 0.5.
            float perFadeLerp = Mathf.InverseLerp(fadeSprites[i].normalizedMinPoint, fadeSprites[i].normalizedMaxPoint, invLerp);
            float fadeValue = Mathf.Lerp(fadeSprites[i].normalizedMinFade, fadeSprites[i].normalizedMaxFade, perFadeLerp);
            // Strictly inside the range, the group always writes its fade and the raw position.
            if (invLerp > fadeSprites[i].normalizedMinPoint && invLerp < fadeSprites[i].normalizedMaxPoint)
            {
                for (int j = 0; j < fadeSprites[i].lerpedSprites.Count; j++)
                {
                    fadeSprites[i].lerpedSprites[j].targetAlpha = fadeValue;
                    fadeSprites[i].lerpedSprites[j].lastCheckedPoint = invLerp;
                }
            }
            else
            {
                // Outside the range perFadeLerp is clamped to 0 or 1, so pointValue is the nearer
                // end, minPoint or maxPoint.
                float pointValue = Mathf.Lerp(fadeSprites[i].normalizedMinPoint, fadeSprites[i].normalizedMaxPoint, perFadeLerp);
                for (int j = 0; j < fadeSprites[i].lerpedSprites.Count; j++)
                {
                    // On the first call after entry every sprite is overwritten. Otherwise a
                    // sprite is written only when its lastCheckedPoint is at least as far from the
                    // position as minPoint is. E.g. with range 0.2..0.6 and last 0.4: at position
                    // 0.8 the distances are 0.4 and 0.6, so nothing is written. At position 0.0
                    // they are 0.4 and 0.2, so the target becomes the min fade and last becomes
                    // 0.2.
                    if (automaticOverwrite)
                    {
                        fadeSprites[i].lerpedSprites[j].targetAlpha = fadeValue;
                        fadeSprites[i].lerpedSprites[j].lastCheckedPoint = pointValue;
                    }
                    else if (Mathf.Abs(fadeSprites[i].lerpedSprites[j].lastCheckedPoint - invLerp) >= Mathf.Abs(fadeSprites[i].normalizedMinPoint - invLerp))
                    {
                        fadeSprites[i].lerpedSprites[j].targetAlpha = fadeValue;
                        fadeSprites[i].lerpedSprites[j].lastCheckedPoint = pointValue;
                    }
                }
            }
        }

        if (rotateObject.rotateObject)
        {
            // The same mapping for rotation, clamped to minRotation..maxRotation and written to z
            // only.
            float perRotationLerp = Mathf.InverseLerp(rotateObject.normalizedMinPoint, rotateObject.normalizedMaxPoint, invLerp);
            float rotationValue = Mathf.Lerp(rotateObject.minRotation, rotateObject.maxRotation, perRotationLerp);

            Vector3 euler = rotateObject.rotateObject.transform.rotation.eulerAngles;
            rotateObject.rotateObject.transform.rotation = Quaternion.Euler(euler.x, euler.y, rotationValue);
        }
        // Cleared so that only the first Lerp after entry forces the overwrite.
        automaticOverwrite = false;
    }

    void UpdateFades()
    {
        if (spritesInLevel != null && spritesInLevel.Count > 0)
        {
            for (int i = 0; i < spritesInLevel.Count; i++)
            {
                tk2dSprite thisSprite = spritesInLevel[i].sprite;
    
                if (thisSprite.color.a != spritesInLevel[i].targetAlpha)
                {
                    // MoveTowards with deltaTime changes alpha by at most 1 per second; e.g. going
                    // from 1 to 0 takes one second.
                    thisSprite.color = new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, Mathf.MoveTowards(thisSprite.color.a, spritesInLevel[i].targetAlpha, Time.deltaTime));
                }
            }
        }
        updatedFades = true;
    }
}
