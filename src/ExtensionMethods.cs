using UnityEngine;
using System.Collections;

/// <summary>
/// Helpers the scripts call as if the engine had them.
/// </summary>
public static class ExtensionMethods
{
	/// <summary>
	/// Waits one frame, then as long as the game is paused, so the frame waited for is one in
	/// which the game runs. Run it with StartCoroutine.
	/// </summary>
	public static IEnumerator SingleFramePaused()
	{
		yield return null;
		while (Pause.gamePaused)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Turns the transform about z only, so its right (x) axis points at the target. A target on
	/// the transform's own position leaves the rotation as it is.
	/// </summary>
	public static void LookAt2D(this Transform transform, Vector3 target)
	{
		Vector3 direction = target - transform.position;
		if (direction.x == 0.0f && direction.y == 0.0f)
		{
			return;
		}
		transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
	}

	public static Vector3 AsVector3(this Vector2 vector)
	{
		return new Vector3(vector.x, vector.y, 0.0f);
	}

	/// <summary>
	/// Whether the target's position is inside the camera's view: within its viewport and in
	/// front of it.
	/// </summary>
	public static bool ContainedInView(this Camera camera, Transform target)
	{
		Vector3 viewportPoint = camera.WorldToViewportPoint(target.position);
		return viewportPoint.z > 0.0f
			&& viewportPoint.x >= 0.0f && viewportPoint.x <= 1.0f
			&& viewportPoint.y >= 0.0f && viewportPoint.y <= 1.0f;
	}
}
