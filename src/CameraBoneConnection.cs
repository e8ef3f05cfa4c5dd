/*
 * Pushes animated orthographic size, depth, viewport rect and background colour onto a camera in
 * LateUpdate, but only while attached and while that camera's Cam is in cinematic control;
 * AttachMainCamera or ReplaceCamera must run first so that camScript is set.
 */
using UnityEngine;

public class CameraBoneConnection : MonoBehaviour {

	public float orthographicSize;
	public float depth;
	public Rect viewingRect;
	public Color backgroundColour;
	
	private bool controlCamera = false;
	public Camera cam;
	private Cam camScript;
	
	// Update is called once per frame
	void LateUpdate () {
		if(controlCamera && cam && camScript.cinematicControl)
		{
			cam.orthographicSize = orthographicSize;
			cam.depth = depth;
			cam.rect = viewingRect;
			cam.backgroundColor = backgroundColour;
		}
	}
	
	
	public void AttachMainCamera()
	{
		if(!cam)
		{
			cam = GameObject.FindGameObjectWithTag("MainCamera").camera;
		}
		camScript = cam.GetComponent<Cam>();
		controlCamera = true;
	}
	public void ReplaceCamera(Cam theCamera)
	{
		camScript = theCamera;
		cam = theCamera.GetComponent<Camera>();
		controlCamera = true;
	}
	public void DetachMainCamera()
	{
		controlCamera = false;
	}
	
	public void ShakeCamera(string input)//this is a partially complete implementation of ShakeCamera, for use by event system
	{
		if(cam && !camScript)
		{
			camScript = cam.GetComponent<Cam>();
		}
		if(camScript)
		{
			// Expects at least three '-'-separated floats, e.g. "0.5-0.2-0.05" gives a permanent
			// shake of up to 0.5 by 0.2 with a new offset every 0.05 seconds; extra parts are
			// ignored and any parse failure does nothing.
			string[] parsedInput = input.Split('-');
			
			if(parsedInput.Length > 2)
			{
				Vector2 maxIntensity;
				float duration;
				if(float.TryParse(parsedInput[0], out maxIntensity.x) && float.TryParse(parsedInput[1], out maxIntensity.y) && float.TryParse(parsedInput[2], out duration))
				{
					camScript.ShakeCameraPermanent(maxIntensity, duration);
				}
			}
		}
	}
	public void StopShakeCamera()
	{
		if(camScript)
		{
			camScript.StopShake();
		}
	}
}
