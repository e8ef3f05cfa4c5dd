/*
 * Passes the camera image through the base class's material on every rendered frame. Before each
 * blit it copies the inspector sliders into shader floats.
 */
using UnityEngine;

public class CRT8BitPostProcessScript : ImageEffectBase {
	
	private Material mat;
	
	[Range(0.0f,1.0f)]
	public float verts_force;
	[Range(0.0f,1.0f)]
	public float verts_force_2;
	[Range(0.0f,1.0f)]
	public float scanLineColour = 0.5f;
	[Range(-3.0f,20.0f)]
	public float contrast;
	[Range(-200.0f,200.0f)]
	public float brightness;
	
	protected override void Start() {
		base.Start();
		mat = material;
	}
	
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// Both vert sliders are inverted before upload, so 0.25 in the inspector reaches the
		// shader as 0.75.
		mat.SetFloat("_VertsColor", 1.0f - verts_force);
		mat.SetFloat("_VertsColor2", 1.0f - verts_force_2);
		mat.SetFloat("_ScansColour", scanLineColour);
		mat.SetFloat ("_Contrast", contrast);
		mat.SetFloat("_Br", brightness);
		
		Graphics.Blit (source, destination, mat);
	}
}
