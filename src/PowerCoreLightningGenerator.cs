/*
 * Parses a '#'-separated command into a bolt target and spawns a LightningBoltScript bolt at
 * spawnPoint, parented to this object. Example: "1#2#0#0.5" targets (1,2,0) with a 0.5 s hold.
 * Both "1#2#0" and "1#2#0#x" give a hold of 0. Fewer than three fields, or a coordinate that fails
 * to parse, returns null.
 */
using UnityEngine;

public class PowerCoreLightningGenerator : MonoBehaviour {
	public GameObject lightningBolt;
	public Vector3 spawnPoint;
	public Vector3 exampleShootPoint;

	public GameObject CreateBolt(string input){
		string[] data = input.Split('#');
		if(data.Length > 2){
			float x = 0;
			float y = 0;
			float z = 0;
			if(float.TryParse(data[0], out x) && float.TryParse(data[1], out y) && float.TryParse(data[2], out z)){
				//lightning parameters complete
				float holdDuration = 0;
				if(data.Length > 3 && float.TryParse(data[3], out holdDuration)){
					//hold this lightning bolt for time x.
					GameObject lightning = (GameObject)Instantiate(lightningBolt,spawnPoint,Quaternion.identity);
					lightning.GetComponent<LightningBoltScript>().Init(new Vector3(x, y, z), 1, holdDuration);
					// Parenting happens after Init, so the bolt's start point has already been
					// captured in world space.
					lightning.transform.parent = transform;
					return lightning;
				}else{
					GameObject lightning = (GameObject)Instantiate(lightningBolt,spawnPoint,Quaternion.identity);
					lightning.GetComponent<LightningBoltScript>().Init(new Vector3(x, y, z), 1, 0);
					lightning.transform.parent = transform;
					return lightning;
				}
			}
		}
		return null;
	}
}
