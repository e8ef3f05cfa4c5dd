/*
 * Plays sounds from tk2d animation frame events. Frames whose eventInfo has the "Audio- " tag name
 * a sound to play, but only while the sprite is visible. The extra "IL- " tag picks the
 * non-positional Play overload instead of playing at this object's position.
 */
using UnityEngine;

public class AnimationAudioScript : MonoBehaviour
{
    tk2dSpriteAnimator mySprite;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means a disabled object gets no events. The
    /// animator is looked up only the first time.
    /// </summary>
    void OnEnable()
    {
        if (!mySprite)
        {
            mySprite = GetComponent<tk2dSpriteAnimator>();
        }
        mySprite.AnimationEventTriggered += AnimTrigger;
    }

    void OnDisable()
    {
        mySprite.AnimationEventTriggered -= AnimTrigger;
    }

    void AnimTrigger(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip currentClip, int currentFrame)
    {
        string info = currentClip.GetFrame(currentFrame).eventInfo;

        if (info.Contains("Audio- "))
        {
            // A sprite with zero alpha stays silent.
            if (mySprite.Sprite.color.a > 0.0f)
            {
                info = info.Replace("Audio- ", string.Empty);

                // For example, "Audio- IL- Door" becomes "Door" and is passed to Play(info, true).
                if (info.Contains("IL- "))
                {
                    info = info.Replace("IL- ", string.Empty);
                    LevelAudioManager.Play(info, true);
                }
                else
                {
                    LevelAudioManager.Play(info, transform.position);
                }
            }
        }
    }
}
