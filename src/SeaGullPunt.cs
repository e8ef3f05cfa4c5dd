using UnityEngine;
using System.Collections;

/// <summary>
/// A seagull (layer 23, SeaGull) that a hat wave punts: it flies off away from the wave at
/// puntSpeed and is gone after flyTime seconds. HatWave punts every gull in reach every frame, so
/// only the first punt counts.
/// </summary>
public class SeaGullPunt : MonoBehaviour
{
	public float puntSpeed = 20.0f;
	public float flyTime = 2.0f;

	private bool punted;
	private Vector3 velocity;

	void Update()
	{
		if (punted)
		{
			transform.position += velocity * Time.deltaTime;
		}
	}

	public void Punt(Transform punter)
	{
		if (punted)
		{
			return;
		}
		punted = true;

		// Away from the punter in the 2D plane; a gull right on top of it flies straight up.
		Vector3 away = transform.position - punter.position;
		away.z = 0.0f;
		if (away.sqrMagnitude < 0.0001f)
		{
			away = Vector3.up;
		}
		velocity = away.normalized * puntSpeed;

		Destroy(gameObject, flyTime);
	}
}
