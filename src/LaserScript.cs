/*
 * Waits one second, then fades the sprite from color1 to color2 while its vertical scale grows
 * from zero. lerp rises by half of deltaTime each frame, so this takes about two seconds.
 */
using System.Collections;
using UnityEngine;

public class LaserScript : MonoBehaviour
{
	public Color color1;

	public Color color2;

	private tk2dBaseSprite sprite;

	private float lerp;

	private void Start()
	{
		sprite = GetComponent<tk2dBaseSprite>();
		StartCoroutine(change());
	}

	private IEnumerator change()
	{
		yield return new WaitForSeconds(1f);
		while (lerp < 1f)
		{
			lerp += Time.deltaTime * 0.5f;
			sprite.color = Color.Lerp(color1, color2, lerp);
			sprite.scale = new Vector3(1f, lerp, 1f);
			yield return false;
		}
	}
}
