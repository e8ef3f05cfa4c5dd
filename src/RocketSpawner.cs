/*
 * Spawns rocket prefabs at the spawner's position, either plain or as a scripted WormRocket aimed
 * at a point parsed from a '#'-separated string. It switches live rockets to scrambled mode, and a
 * static flag makes rockets spawned later start scrambled too.
 */
using UnityEngine;

public class RocketSpawner : MonoBehaviour {
    public GameObject Rocket;
    public Transform Spawner;
    public Transform player;
    /// <summary>
    /// Static, so it is shared by every spawner; nothing here sets it back to false.
    /// </summary>
    static bool scrambled;

    public static bool Scrambled {
        get { return scrambled; }
    }
	// Use this for initialization
	void Start () {
        player = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
	public void RocketSpawn() {
        Instantiate(Rocket, Spawner.position + new Vector3(0, 0, 1), Quaternion.identity);
        LevelAudioManager.Play("Cannon Fire", Spawner.position);
    }
    /// <summary>
    /// Expects x#y#z with optional bend and time; with fewer than three parsed numbers nothing
    /// spawns, and an unparseable bend or time becomes 0. Example: "1#2#0#5" aims at (1,2,0) with
    /// bend 5 and time 1.5.
    /// </summary>
    public void SpecificRocket(string input) {
        string[] values = input.Split('#');
        float x = 0, y = 0, z = 0, bend = 10, time = 1.5f;
        if (values.Length > 2 && float.TryParse(values[0], out x) && float.TryParse(values[1], out y) && float.TryParse(values[2], out z)) {
            if (values.Length > 3)
                float.TryParse(values[3], out bend);
            if (values.Length > 4)
                float.TryParse(values[4], out time);
            GameObject rocket = (GameObject)Instantiate(Rocket, Spawner.position + new Vector3(0, 0, 1), Quaternion.identity);
            rocket.GetComponent<WormRocket>().CinematicRocket(new Vector3(x, y, z), time, bend);
        }
    }
    public void ScrambleRockets() {
        WormRocket.ScrambleRockets();
        scrambled = true;
    }
}
