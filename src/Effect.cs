using UnityEngine;

/// <summary>
/// Destroys its object Duration seconds after Start.
/// </summary>
public class Effect : MonoBehaviour {
	
	public float Duration;
	private float duration;

	// Use this for initialization
	void Start () {
		// Uses real time, so the countdown runs even while time scale is paused.
		duration = Time.realtimeSinceStartup + Duration;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Time.realtimeSinceStartup > duration)
        {
            GameObject.Destroy(this.gameObject);
        }
	}
}
