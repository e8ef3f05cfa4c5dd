/*
 * Caches the transform of the player-tagged object at start and holds a distance-to-speed curve.
 */
using UnityEngine;

public class TempleRunManager : MonoBehaviour {

	public AnimationCurve distanceSpeedCurve;
	Transform playerTransform;

	void Start ()
	{
		playerTransform = GameObject.FindWithTag("Player").transform;
		 
	}
	
	void Update ()
	{
		
	    
	}

    public float CalculateDistance()
    {
        return 0f;
    }
}
