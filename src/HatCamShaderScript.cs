/*
 * Fades the camera image through the base material by sending fadeVal to the shader before each
 * blit.
 */
using UnityEngine;

public class HatCamShaderScript : ImageEffectBase {

	private Material mat;
	
	[Range(0.0f,1.0f)]
	public float fadeVal = 1;
	
	private void OnEnable () {
		mat = material;
	}
	
	private void OnRenderImage (RenderTexture source, RenderTexture destination) {
		mat.SetFloat("_FadeInVal", fadeVal);
		Graphics.Blit(source, destination, mat);
	}
}
