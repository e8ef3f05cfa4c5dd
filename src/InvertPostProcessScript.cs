using UnityEngine;

[ExecuteInEditMode()]
[AddComponentMenu("Image Effects/Invert Post Process")]
public class InvertPostProcessScript : ImageEffectBase {
	
	public float tearAmount;
	public float increaseTear = 0;
	
	public float bandAmount = 2;
	
	void Update() {
		// Tear grows by increaseTear per second while not paused.
		if(!Pause.gamePaused) tearAmount += increaseTear * Time.deltaTime;
	}
	
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// While paused the material keeps the last tear, so the held frame is still drawn.
		if(!Pause.gamePaused) {
			// Each frame uses a random tear between plus and minus tearAmount, which gives the
			// jitter.
			float tAmount = Random.Range(-tearAmount,tearAmount);
			material.SetFloat("_TearAmount", tAmount);
			material.SetFloat("_BandAmount", bandAmount);
		}
		Graphics.Blit (source, destination, material);
	}
}
