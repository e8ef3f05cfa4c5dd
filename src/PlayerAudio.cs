/*
 * Plays the player's sound effects. Each action method hands its clip to PlayOneShot, which
 * forwards it to LevelAudioManager.Play only when the clip is set and active is true, so setting
 * Active to false mutes every one of them.
 */
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
	public AudioClip jumpSFX;
	public AudioClip deathSFX;
	public AudioClip cacheSFX;
	public AudioClip placecacheSFX;
    public AudioClip cancelcacheSFX;
	public AudioClip respawnSFX;
	public AudioClip heavyLandSFX;
    public AudioClip hattrappedSFX;

    public bool active = true;

    public bool Active { get { return active; } set { active = value; } }

	public void Jump()
	{
		PlayOneShot (jumpSFX);
	}
	
	public void PlaceCache()
	{
		PlayOneShot (placecacheSFX);
	}

    public void CancelCache()
    {
        PlayOneShot(cancelcacheSFX);
    }
	
	public void Respawn()
	{
		PlayOneShot (respawnSFX);
	}
	
	public void Cache()
	{
		PlayOneShot (cacheSFX);
	}

	public void Death()
	{
		PlayOneShot (deathSFX);
	}
	
	public void HeavyLand()
	{
		PlayOneShot (heavyLandSFX);
	}
    
    public void HatTrapped()
	{
		PlayOneShot (hattrappedSFX);
	}
	
	/// <summary>
	/// An unassigned or destroyed clip fails Unity's object truth test, so a missing sound is
	/// skipped without error.
	/// </summary>
	public void PlayOneShot(AudioClip clip)
	{
		if(clip && active)
		{
            LevelAudioManager.Play(clip);
        }
	}

	public void UserTriggerDelegate( tk2dSpriteAnimator _sprite, tk2dSpriteAnimationClip clip, int frame )
	{
		if (clip.frames[frame].eventInfo.Contains("Audio"))
		{
		}

	}
}
