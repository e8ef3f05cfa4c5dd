/*
 * Starts a full-screen fade in or out over fadeTime seconds and reports completion right after
 * starting it, without waiting for the fade to end.
 */
using UnityEngine;

public class CinematicFade : MonoBehaviour
{
	private CinematicManager manager;
	public float fadeTime;
	
	void Start () {
		manager = GetComponent<CinematicManager>();
	}
		
	public void Execute(bool fadeIn)
	{   
		FadeboxScript.fadebox.SetFadebox(fadeIn ? FadeboxScript.FadeboxState.fadingGameIn : FadeboxScript.FadeboxState.fadingGameOut, fadeTime);
		manager.ExecuteComplete();
	}
}
