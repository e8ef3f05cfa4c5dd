/*
 * Spawns lightning bolts from '#'-separated string commands, either one bolt aimed at a point or a
 * timed salvo scattered around a point, each shot with a sound and a white screen flash. Also
 * switches the player's hand rocket particles on or off.
 */
using UnityEngine;
using System.Collections;

public class ClimbBoltGenerator : MonoBehaviour
{
	public GameObject[] boltTypes;
	public Transform[] spawnPoints;
	public tk2dSprite screenFlash;

	/// <summary>
	/// Expects spawnIndex#typeIndex#x#y#z; with fewer than five parts or any field that fails to
	/// parse nothing happens, and extra parts are ignored. For "1#2#4#6#0" bolt type 2 spawns at
	/// spawn point 1 with the "Player Laser" sound, aimed at (4, 6, 0).
	/// </summary>
	public void CreateBolt(string input)
	{
		string[] parts = input.Split(new[] {'#'});

		if (parts.Length > 4)
		{
			int spawnIndex = 0, typeIndex;
			float x, y, z = 0;

			if (int.TryParse(parts[0], out spawnIndex) && int.TryParse(parts[1], out typeIndex) &&
			    float.TryParse(parts[2], out x) && float.TryParse(parts[3], out y) && float.TryParse(parts[4], out z))

			{
				if (typeIndex == 2 || typeIndex == 3)
				{
					LevelAudioManager.Play("Player Laser");
				}
				else
				{
					LevelAudioManager.Play("Laser Blast");
				}

				var lbs = ((GameObject)Instantiate(boltTypes[typeIndex], spawnPoints[spawnIndex].position, Quaternion.identity)).GetComponent<LightningBoltScript>();

				// Restarting instead of stacking keeps a single Flash coroutine driving the
				// sprite's alpha.
				StopCoroutine("Flash");
				StartCoroutine("Flash");

				lbs.Init(new Vector3(x,y,z),1,0);
			}
		}
	}

	/// <summary>
	/// Expects spawnIndex#boltIndex#loops#x#y#width#height#delay; the spawn index comes first here
	/// although SalvoLoop takes the bolt index first.
	/// </summary>
	public void BoltSalvo(string input)
	{
		string[] parts = input.Split(new[] {'#'});

		if (parts.Length > 7)
		{
			int boltIndex = 0, spawnIndex = 0, loops = 0;
			float x, y, width, height, delay;

			if (int.TryParse(parts[0], out spawnIndex) && int.TryParse(parts[1], out boltIndex) && int.TryParse(parts[2], out loops) &&
			    float.TryParse(parts[3], out x) && float.TryParse(parts[4], out y) && float.TryParse(parts[5], out width) && 
				float.TryParse(parts[6], out height) && float.TryParse(parts[7], out delay))
			{
				StartCoroutine(SalvoLoop(boltIndex, spawnIndex, loops, delay, x, y, width, height));
			}
		}
	}

	private IEnumerator SalvoLoop(int boltIndex, int spawnIndex, int loops, float delay, float x, float y, float width, float height)
	{
		for (int i = 0; i < loops; i++)
		{
			LevelAudioManager.Play("Laser Blast");

			var newBolt = (GameObject)Instantiate(boltTypes[boltIndex], spawnPoints[spawnIndex].position, Quaternion.identity);
			
			// Each target is offset by up to width horizontally and height vertically from (x, y),
			// on z = 0; loops of 0 or less fire nothing.
			newBolt.GetComponent<LightningBoltScript>().Init(new Vector3(x + Random.Range(-width,width), y + Random.Range(-height, height),0),1,0);

			StopCoroutine("Flash");
			StartCoroutine("Flash");

			yield return new WaitForSeconds(delay);
		}
	}

	private IEnumerator Flash()
	{
		// Alpha works out to t minus t squared: 0 at t = 0, peaking at 0.25 when t = 0.5, and 0
		// again at t = 1, about half a second from a clear screen.
		float lerp = screenFlash.color.a / 2;

		while (lerp < 1)
		{
			lerp += Time.deltaTime * 2;

			float alpha1 = Mathf.Lerp(0, 0.5f, lerp);
			float alpha2 = Mathf.Lerp(0.5f, 0, lerp);

			screenFlash.color = new Color(1, 1, 1, Mathf.Lerp(alpha1, alpha2, lerp));

			yield return false;
		}
	}

	public void RightHandRocket(int on)
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		player.transform.FindChild("RightHand/RightHandRocket").particleSystem.emissionRate = on == 1? 200 : 0;
	}

	public void LeftHandRocket(int on)
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		player.transform.FindChild("LeftHand/LeftHandRocket").particleSystem.emissionRate = on == 1? 200 : 0;
	}
}
