using UnityEngine;

[ExecuteInEditMode()]
[AddComponentMenu("Image Effects/Invert Post Process")]
public class MushroomPostProcessScript : ImageEffectBase {
	
	private float sineTime;
	
	private void Update() {
		// Time only advances while unpaused, so the wobble holds still during pause.
		if(!Pause.gamePaused) sineTime += Time.deltaTime;
	}
	
	private void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// While paused the material keeps its last time, so the held frame is still drawn.
		if(!Pause.gamePaused) {
			material.SetFloat("_SineTime", sineTime);
		}
		Graphics.Blit (source, destination, material);
	}
}
