using UnityEngine;

/// <summary>
/// A map section's trigger area: when the player enters it, the level's MapManager is told which
/// section the player is in.
/// </summary>
public class MapSectionTrigger : MonoBehaviour
{
	public int sectionID;

	private MapManager map;

	void Awake()
	{
		map = GameObject.FindGameObjectWithTag("MapManager").GetComponent<MapManager>();
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			map.EnteredSection(sectionID);
		}
	}
}
