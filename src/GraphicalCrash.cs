/*
 * Blits the camera image through the base material, sending pixelDisplacement as a float each
 * frame, and runs in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode()]
[AddComponentMenu("Image Effects/GraphicalCrash")]
public class GraphicalCrash : ImageEffectBase {
	
	public int pixelDisplacement = 0;
	private Texture2D glitchTex;
	private Material myMat;
	
	protected override void Start() {
		base.Start();
		myMat = material;
	}
	
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		myMat.SetFloat("_DisplacementAmount", pixelDisplacement);
		Graphics.Blit(source, destination, myMat);
	}
}
