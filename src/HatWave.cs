/*
 * Each frame, punts every collider on physics layer 23 within 2.5 times the sprite's x scale,
 * through that collider's SeaGullPunt component.
 */
using UnityEngine;

public class HatWave : MonoBehaviour {
    private Transform myTransform;
    private tk2dSprite mySprite;

	// Use this for initialization
	void OnEnable () {
        myTransform = this.transform;
        mySprite = this.GetComponent<tk2dSprite>();
	}
	
	// Update is called once per frame
	void Update () {
       // 1 << 23 selects only layer 23; e.g. scale 2 gives radius 5. Every hit must carry
       // SeaGullPunt.
       Collider[] crabZone = Physics.OverlapSphere(myTransform.position, mySprite.scale.x * 2.5f, 1 << 23);

       for (int i = 0; i < crabZone.Length; i++)
       {
           crabZone[i].GetComponent<SeaGullPunt>().Punt(myTransform);
       }
	}
}
