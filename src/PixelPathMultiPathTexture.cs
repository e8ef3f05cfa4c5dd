/*
 * Gives child PixelPathManagers one shared writable copy of this renderer's texture and uploads it
 * for them. Awake makes the copy and hands it to each child before their Start runs. While any
 * child runs, Update uploads at most applyTextureFramerate times per second; once none run, it
 * uploads once more and disables itself until Initiate re-enables it.
 */
using UnityEngine;

public class PixelPathMultiPathTexture : MonoBehaviour {

	PixelPathManager[] paths;
	Texture2D tex;
	
	float nextApplyTextureTime;
	public float applyTextureFramerate = 24f;

	void Awake () {
		Renderer rend = renderer;
		
		paths = GetComponentsInChildren<PixelPathManager>();
		
		CopyTexture(rend);
		
		for (int i = 0; i < paths.Length; i ++) {
			paths[i].SetTextureFromParent(this);
		}
	}
	
	void Update () {
		
		bool complete = true;
		
		for (int i = 0; i < paths.Length; i ++) {
			if (paths[i].currentlyRunning)
				complete = false;
		}
		
		if (complete) {
			enabled = false;
			tex.Apply(false);
		} else {
			if (nextApplyTextureTime < 0) {
				tex.Apply(false, false);	
				SetApplyTextureTime();
			} else {
				nextApplyTextureTime -= Time.deltaTime;
			}

		}
	}
	
	void CopyTexture(Renderer rend) {
		Texture2D startTex = (Texture2D)rend.material.GetTexture(0);
		
		tex = new Texture2D(startTex.width, startTex.height, TextureFormat.ARGB32, false);
		Color[] pix = startTex.GetPixels();
		tex.SetPixels(pix);
		tex.wrapMode = TextureWrapMode.Clamp;
		tex.filterMode = FilterMode.Point;
		tex.mipMapBias = 0;
		tex.Apply(false, false);

		rend.material.SetTexture(0,tex);
	}
	
	void SetApplyTextureTime () {
		nextApplyTextureTime += 1f / applyTextureFramerate;
	}
	
	public void Initiate () {
		enabled = true;
	}
}
