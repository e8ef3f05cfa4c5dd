/*
 * Exposes public fields that set color, scale, dimensions and animator fps on tk2d sprites and
 * text meshes. On enable it copies the current values from the components into the fields, so the
 * fields start out matching. LateUpdate then pushes the fields back to the components each frame
 * through whichever update delegate OnEnable chose. In parent mode one color and scale is applied
 * to all child sprites; otherwise the components on this object are driven.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dAnimationAdapter : MonoBehaviour {
	
	private tk2dBaseSprite sprite;
	private tk2dSlicedSprite sliced;
	private tk2dTiledSprite tiled;
	private tk2dTextMesh textMesh;
	
	private tk2dSpriteAnimator animator;
	
	public bool updateFPS = true;
	public bool parentAdapter = false;
	
	private tk2dBaseSprite[] sprites;
	private tk2dTextMesh[] texts;
	
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public Vector2 dimensions;
	
	public Color textColor = Color.white;
	public Vector3 textScale = Vector3.one;
	
	public Vector2 tiledDimensions;
	
	public float fps = 12;
	
	private System.Action DoUpdate;
	
	private void OnEnable () {
		if(parentAdapter) {
			sprites = GetComponentsInChildren<tk2dBaseSprite>();
			if(sprites != null && sprites.Length > 0) {
				color = sprites[0].color;
				scale = sprites[0].scale;
			}
			DoUpdate += ArrayUpdate;
		}
		else {
			sprite = GetComponent<tk2dBaseSprite>();
			sliced = GetComponent<tk2dSlicedSprite>();
			tiled = GetComponent<tk2dTiledSprite>();
			textMesh = GetComponent<tk2dTextMesh>();
			animator = GetComponent<tk2dSpriteAnimator>();
			
			if(sprite != null) {
				color = sprite.color;
				scale = sprite.scale;
			}
			
			// Tiled and sliced values are read after the base sprite, so when present they
			// overwrite color and scale.
			if(tiled) {
				tiledDimensions = tiled.dimensions;
				color = tiled.color;
				scale = tiled.scale;
			}
			if(sliced) {
				dimensions = sliced.dimensions;
				color = sliced.color;
				scale = sliced.scale;
			}
			
			if(textMesh != null) {
				textColor = textMesh.color;
				textScale = textMesh.scale;
			}
			DoUpdate += SingleUpdate;
		}
	}
	
	private void LateUpdate () {
		if(DoUpdate != null) {
			DoUpdate();
		}
	}
	
	private void SingleUpdate () {
		// Updating sprite
		if(sprite != null)
		{ 
			if(sprite.color != color || sprite.scale != scale)
			{
				sprite.color = color;
				sprite.scale = scale;
			}
		}
		
		// Updating sliced
		if(sliced != null)
		{
			if(sliced.dimensions != dimensions)
			{
				sliced.dimensions = dimensions;
				// Build runs again after a dimension change so the sprite takes on the new size.
				sliced.Build();
			}
		}
		
		// Updating tiled
		if(tiled != null)
		{ 
			if(tiled.dimensions != tiledDimensions)
			{
				tiled.dimensions = tiledDimensions;
				tiled.Build();
			}
		}
		
		// Updating text
		if(textMesh != null)
		{
			if(textMesh.color != textColor || textMesh.scale != textScale)
			{
				textMesh.color = textColor;
				textMesh.scale = textScale;
				// Commit applies the changed text color and scale to the text mesh.
				textMesh.Commit();
			}
		}
		
		// Updating fps
		if(updateFPS && animator != null) {
			if(animator.ClipFps != fps)
			animator.ClipFps = fps;
		}
	}
	
	private void ArrayUpdate () { 
		// Updating sprite
		if(sprites != null && sprites.Length > 0)
		{ 
			// Only the first sprite is checked for a change. When it differs, every child except
			// those named button receives the new color and scale.
			if(sprites[0].color != color || sprites[0].scale != scale)
			{
				for(int i = 0; i < sprites.Length; i++) {
					// Children named exactly button keep their own color and scale.
					if(sprites[i].name != "button") {
						sprites[i].color = color;
						sprites[i].scale = scale;
					}
				}
			}
		}
	}
}
