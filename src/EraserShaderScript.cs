/*
 * Feeds the shader the screen rectangle covered by this object's box collider, as 0 to 1 screen
 * coordinates, and can fade its distortion out.
 */
using UnityEngine;
using System.Collections;

public class EraserShaderScript : MonoBehaviour
{
	public bool spitOut;

	private Material myMat;
	private BoxCollider box;
	private Camera mainCam;

	void Start()
	{
		myMat = renderer.material;

		box = (BoxCollider)collider;

		mainCam = Camera.main;
	}

	void OnWillRenderObject()
	{

		Bounds bound = box.bounds; 
		var min = mainCam.WorldToScreenPoint(bound.min);
		var max = mainCam.WorldToScreenPoint(bound.max);
		// Dividing by screen size turns pixel positions into 0 to 1 values; with spitOut the two y
		// values are swapped, flipping the rectangle vertically.
		min.x /= Screen.width;
		min.y /= Screen.height;
		max.x /= Screen.width;
		max.y /= Screen.height;

		if (spitOut)
		{
			myMat.SetVector("MinScreenUV",new Vector4(min.x, max.y));
			myMat.SetVector("MaxScreenUV",new Vector4(max.x, min.y));
		}
		else
		{
			myMat.SetVector("MinScreenUV",new Vector4(min.x, min.y));
			myMat.SetVector("MaxScreenUV",new Vector4(max.x, max.y));	
		}
	}

	/// <summary>
	/// Run as a coroutine; DistortValue falls from 1 to about 0 over one second.
	/// </summary>
	public IEnumerator PowerDown()
	{
		float lerp = 1;

		while (lerp > 0)
		{
			lerp -= Time.deltaTime;

			myMat.SetFloat("DistortValue", lerp);

			yield return false;
		}
	}
}
