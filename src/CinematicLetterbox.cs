using UnityEngine;

public class CinematicLetterbox : MonoBehaviour
{
	private CinematicManager	manager;
	private bool				intro = false;
	private bool				outro = false;
	public GameObject			letterboxCamera;
	public static	GameObject	textCam;
	private Transform			blind1;
	private Transform			blind2;
	private static	MonoBehaviour 	controllingObject;
	/// <summary>
	/// Shared by every letterbox: rises to 1 on intro and falls to 0 on outro, so a new letterbox
	/// continues from wherever the bars currently are.
	/// </summary>
	public static float			lerpAmount;
	
	public static MonoBehaviour ControllingObject
	{
		get {return controllingObject;}
		set {controllingObject = value;}
	}
	
	private void Start()
	{
		manager = GetComponent<CinematicManager>();
	}
	
	// hook the two functions so that they're only ever called from within fixedupdate, making them framerate independant
	private void FixedUpdate()
	{
		// do appropriate action per frame if it's active
		if(intro)
			Intro();
		else if(outro)
			Outro();
	}
	
	// opening = if true :
	// we're turning on the letterbox so we fade the HUD and add the letterbox camera ontop
	// if false we're closing the letterbox again
	public void SetUpLetterbox(bool opening)
	{
		if(opening)
		{
			UINotificationManager.ClearNotifications();
			// instantiate the camera
			CreateCamera();
			
			// fade the HUD out, while the forescreen hides the rest of the game
			GameStats.stats.UI.Fade(FadeboxScript.FadeboxState.fadingGameOut, 1.0f);
			
			// hide the hatcam during cinematics
			GameObject hatCamObj = GameObject.FindGameObjectWithTag("CacheMarker");
			if(hatCamObj && Application.loadedLevelName != "Gen1Core1Narrative" && Application.loadedLevelName != "Gen1Core1NarrativeDemo")
			{
				HatCam hatCam = hatCamObj.GetComponentInChildren<HatCam>();
				hatCam.HideHatCam();
			}
			
			GameStats.stats.UI.Fade(FadeboxScript.FadeboxState.fadingGameIn, 1.0f);
			intro = 	true;	// this activates the intro script
		}
		else
		{
			outro = true;
			CreateCamera();
		}
	}
	
	private void CreateCamera()
	{
		// Claiming control makes any other letterbox still animating stop at its next FixedUpdate.
		controllingObject = this;
		// textCam is static, so one camera is shared across instances; each instance still fetches
		// its own blind references.
		if(!textCam)
		{
			// instantiate the letter box, and move it far away so it doesn't interfere with the scene
			textCam = Instantiate(letterboxCamera, new Vector3(-1000, 0, 0), Quaternion.identity) as GameObject;
				
			// Grab the 2 transforms of the components so we can resize them appropriately
			blind1 = textCam.transform.FindChild("Blind1");
			blind2 = textCam.transform.FindChild("Blind2");
		}
		else
		{
			// Grab the 2 transforms of the components so we can resize them appropriately
			blind1 = textCam.transform.FindChild("Blind1");
			blind2 = textCam.transform.FindChild("Blind2");
		}
	}
	
	public void Execute(bool open)
	{
		if(open)
		{
			SetUpLetterbox(open);
			// Opening doesn't wait for the slide. Closing completes only from Outro, once the bars
			// are out.
			manager.ExecuteComplete();	// go to next event immediately
		}
		else
		{
			SetUpLetterbox(open);
		}
	}
	
	private void Intro()
	{
		// intro, lerp in 
		if(controllingObject == this)
		{
			// At 2 per second a full slide takes 0.5 s, e.g. 25 steps of 0.02 s.
			lerpAmount += Time.fixedDeltaTime * 2;

			// Bars move from y ±18.5 at 0 to ±15.5 at 1. Vector3.Lerp clamps t, so an overshooting
			// lerpAmount leaves them at the ends.
			blind1.localPosition = Vector3.Lerp(new Vector3(0, 18.5f, 2), new Vector3(0, 15.5f, 2), lerpAmount);
			blind2.localPosition = Vector3.Lerp(new Vector3(0, -18.5f, 2), new Vector3(0, -15.5f, 2), lerpAmount);
			
			if(lerpAmount >= 1)
			{
				intro = false;	// turn off intro thingo
			}
		}
		else
		{
			intro = false;
		}
	}
	
	private void Outro()
	{
		// outro, lerp out
		if(controllingObject == this)
		{
			lerpAmount -= Time.fixedDeltaTime * 2;
			
			blind1.localPosition = Vector3.Lerp(new Vector3(0, 18.5f, 2), new Vector3(0, 15.5f, 2), lerpAmount);
			blind2.localPosition = Vector3.Lerp(new Vector3(0, -18.5f, 2), new Vector3(0, -15.5f, 2), lerpAmount);
			
			if(lerpAmount <= 0)
			{
				outro = false;
					
				// unhide the hatcam after cinematics
				GameObject hatCamObj = GameObject.FindGameObjectWithTag("CacheMarker");
				if(hatCamObj && Application.loadedLevelName != "Gen1Core1Narrative" && Application.loadedLevelName != "Gen1Core1NarrativeDemo")
				{
					HatCam hatCam = hatCamObj.GetComponentInChildren<HatCam>();
					hatCam.ShowHatCam();
				}

				manager.ExecuteComplete();
			}
		}
		else
		{
			outro = false;
			// A letterbox that lost control still completes its step, so the cinematic doesn't
			// stall.
			manager.ExecuteComplete();
		}
	}
}
