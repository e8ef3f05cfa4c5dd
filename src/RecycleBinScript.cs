using UnityEngine;
using System.Collections;

/// <summary>
/// A recycle bin that RecycleBinReset triggers send back to a height: at once, or resetDelayTime
/// seconds later. A new reset replaces one still waiting.
/// </summary>
public class RecycleBinScript : MonoBehaviour
{
	public float resetDelayTime = 1.0f;

	public void NewReset(float height, bool delay)
	{
		StopAllCoroutines();
		if (delay)
		{
			StartCoroutine(ResetAfterDelay(height));
		}
		else
		{
			ResetTo(height);
		}
	}

	IEnumerator ResetAfterDelay(float height)
	{
		yield return new WaitForSeconds(resetDelayTime);
		ResetTo(height);
	}

	void ResetTo(float height)
	{
		transform.position = new Vector3(transform.position.x, height, transform.position.z);
		if (rigidbody)
		{
			rigidbody.velocity = Vector3.zero;
		}
	}
}
