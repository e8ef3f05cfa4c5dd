/*
 * Fades the game in or out by changing a black sprite's alpha, and by default sets the audio
 * listener volume to one minus that alpha. Awake stores the newest instance in the static fadebox
 * field. Update advances fadeLerp from 0 to 1 over fadeTime seconds, then returns to idle. Each
 * SetFadebox overload restarts progress at 0 and tells the UI.
 */
using UnityEngine;
using System.Collections;

public class FadeboxScript : MonoBehaviour
{
	public static FadeboxScript fadebox;
	
	public Color startColour = new Color (0, 0, 0, 1);
	
	private tk2dBaseSprite sprite;
	
	public float fadeTime = 3f;
	private float fadeLerp = 0;
	
	public bool fadeListener = true;
	
	public float initialDelay = 0f;
	/// <summary>
	/// Set once in Awake, so initialDelay only holds back fading right after load.
	/// </summary>
	private float delayTime = 0;
	
	public enum FadeboxState
	{
		fadingGameIn,
		fadingGameOut,
		fadingGameOutIn,
		idle
	}
	public FadeboxState fadeboxState;
	
	// Use this for initialization
	void Awake ()
	{
		fadebox = this;
		sprite = GetComponent<tk2dBaseSprite>();
		sprite.color = startColour;
		renderer.enabled = true;
		delayTime = Time.time + initialDelay;
	}
	
	void Update ()
	{
		if(fadeboxState == FadeboxState.idle || delayTime > Time.time)
		{
			return;
		}
		
		// With fadeTime 3 at 60 frames per second, each step adds about 0.0056, reaching 1 after
		// about 180 frames.
		fadeLerp = Mathf.MoveTowards (fadeLerp, 1, Time.deltaTime / fadeTime);
		
		if(fadeboxState == FadeboxState.fadingGameIn)
		{
			sprite.color = new Color (0, 0, 0, (Mathf.Lerp (1, 0, fadeLerp)));
			if(sprite.color.a < 0.025f)
			{
				sprite.color = new Color (0, 0, 0, 0);
			}
		}
		else if(fadeboxState == FadeboxState.fadingGameOut)
		{
			sprite.color = new Color (0, 0, 0, (Mathf.Lerp (0, 1, fadeLerp)));
			if(sprite.color.a > 0.975f)
			{
				sprite.color = new Color (0, 0, 0, 1);
			}
		}
		else if(fadeboxState == FadeboxState.fadingGameOutIn)
		{
			// The nested lerps give alpha 4t - 4t², so t of 0.5 gives full black and both ends are
			// clear.
			float tempAlpha1 = Mathf.Lerp (0, 2, fadeLerp);
			float tempAlpha2 = Mathf.Lerp (2, 0, fadeLerp);
			sprite.color = new Color (0, 0, 0, (Mathf.Lerp (tempAlpha1, tempAlpha2, fadeLerp)));
		}
		
		if(fadeListener)
		{
			AudioListener.volume = 1-sprite.color.a;
		}
		
		// The sprite keeps its last colour once idle.
		if(fadeLerp >= 1)
		{
			fadeboxState = FadeboxState.idle;
		}
	}
	
	public void SetFadebox (FadeboxState state)
	{
		fadeboxState = state;
		fadeTime = 3f;
		// Progress restarts at 0 regardless of the current alpha, so fading in begins from full
		// black.
		fadeLerp = 0;
		fadeListener = true;
		if(GameStats.stats.ui)
		{
			GameStats.stats.ui.Fade(fadeboxState, fadeTime);
		}
	}
	public void SetFadebox (FadeboxState state, float time)
	{
		fadeboxState = state;
		fadeTime = time;
		fadeLerp = 0;
		fadeListener = true;
		if(GameStats.stats.ui)
		{
			GameStats.stats.ui.Fade(fadeboxState, fadeTime);
		}
	}
	public void SetFadebox (FadeboxState state, float time, bool _fadeListener)
	{
		fadeboxState = state;
		fadeTime = time;
		fadeLerp = 0;
		fadeListener = _fadeListener;
		if(GameStats.stats.ui)
		{
			GameStats.stats.ui.Fade(fadeboxState, fadeTime);
		}
	}
	public void SetFadebox (FadeboxState state, float time, float delay)
	{
		// The state only changes once the coroutine's delay has passed.
		StartCoroutine(SetFadeBox(state, time, delay));
	}
	private IEnumerator SetFadeBox(FadeboxState state, float time, float delay)
	{
		yield return new WaitForSeconds(delay);
		fadeboxState = state;
		fadeTime = time;
		fadeLerp = 0;
		fadeListener = true;
		if(GameStats.stats.ui)
		{
			GameStats.stats.ui.Fade(fadeboxState, fadeTime);
		}
	}
	
	public void SetToClear()
	{
		sprite.color = Color.clear;
		fadeboxState = FadeboxState.idle;
	}
	
	public float Alpha
	{
		get
		{
			return sprite.color.a;
		}
		set
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
		}
	}
}
