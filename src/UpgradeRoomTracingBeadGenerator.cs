using UnityEngine;

/// <summary>
/// Spawns beads at random mirrored offsets around its start position for the first 8.5 seconds of
/// running, at a rate read from SecondsPerClickOverTime.
/// </summary>
public class UpgradeRoomTracingBeadGenerator : MonoBehaviour {
	public GameObject bead;
	public int BeadsPerClick;
	private float SecondsPerClick; // How many seconds it takes to create a new bead.
	private float currentTime; // How much time has passed since our last bead was created. This starts as being equal to SecondsPerClick so that the first bead is created instantly.
	public Vector2 maxExtents;
	public Vector2 minExtents;
	public AnimationCurve SecondsPerClickOverTime;
	private float myTime;
	private Vector3 myPos;
	void Start () {
		myPos = transform.position;
		// A fixed seed makes the bead layout repeat on every run, and it also reseeds Random for
		// every other script in the scene.
		Random.seed = 3;
	}
	void Update () {
		// Once myTime passes 8.5 seconds no more beads are made, and Update then does nothing but
		// the compare.
		if(myTime < 8.5f){
			myTime += Time.deltaTime;
			SecondsPerClick = SecondsPerClickOverTime.Evaluate(myTime);
			if(currentTime <= 0f){
				for(int i = 0; i < BeadsPerClick; i++){
					Vector2 offset = new Vector2(Random.Range(minExtents.x, maxExtents.x), Random.Range(minExtents.y, maxExtents.y));
					// Four choices, each taken one time in four: flip x, flip y, flip both, or
					// flip neither, so the min/max box fills all four quadrants.
					int multiplyChoice = Random.Range(0, 4);
					switch(multiplyChoice){
					case(0) :
						offset.x *= -1;
						break;
					case(1) :
						offset.y *= -1;
						break;
					case(2) :
						offset.x *= -1;
						offset.y *= -1;
						break;
					}
					// Every bead sits 3.6 units further along z than this object.
					Vector3 offset5 = new Vector3(offset.x, offset.y, 3.6f);
					
					GameObject instBead = (GameObject)Instantiate(bead, myPos + offset5, Quaternion.identity);
					instBead.transform.parent = transform;
				}
				currentTime = SecondsPerClick; // Reset our currentTime variable so that once it hits zero again a new bead will be created.
			}else{
				currentTime -= Time.deltaTime;
			}
		}
	}
	
	public void StartBeads () {
		enabled = true;
	}
}
