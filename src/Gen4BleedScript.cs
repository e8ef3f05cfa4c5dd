/*
 * Blits the camera image through the base material, sending the lerp slider as _Lerp each frame.
 */
using UnityEngine;

public class Gen4BleedScript : ImageEffectBase {

	[Range(0.0f,1.0f)]
	public float lerp;
	
	void Start () {
		base.Start ();
	}
	
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		material.SetFloat("_Lerp", lerp);
		
		Graphics.Blit(source, destination, material);
	}
}
