/*
 * Sprays objects, usually coins, from this position in timed clusters after Dispense is called,
 * and records in the save that it has started. Each dispensed coin gets a numbered name, so coins
 * already collected are skipped on later visits.
 */
using UnityEngine;
using System.Collections.Generic;

#region Private Variables
	
public class ObjectDispenser : MonoBehaviour
{
	public GameObject objectPrefab;
	public Vector2 VectorA, VectorB;
	public bool started;
	public float minDelay, maxDelay;
	private float nextTime;
	public int numberOfCoins;
	public int coinsDispensedEachCluster;
	private string saveName;

	// Speeds boss fights by just setting objects active / inactive
	public bool instantiateObjects = true;
	private List<GameObject> objects = new List<GameObject>();
	
	#endregion
	
	#region MonoBehavior Functions
	
	// Use this for initialization
	void Start () 
	{
		// The key joins the level name, the object name and the position's text form.
		saveName = Application.loadedLevelName + name + transform.position;
		
		// With instantiation off, the children are reused, and coin number n activates child n -
		// 1.
		if(!instantiateObjects)
		{
			Transform goTransform = transform;
			
			for(int i = 0; i < goTransform.childCount; i++)
			{
				objects.Add(goTransform.GetChild(i).gameObject);
			}
		}
		
		if (GameStats.stats.save.CheckSolve(this.saveName))
			started = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (started)
		{
			if (nextTime > 0)
			{
				nextTime -= Time.deltaTime;
			}
			
			if (nextTime <= 0)
			{
				// With 5 coins left and clusters of 2, the first cluster handles coins 5 and 4 and
				// leaves 3; at zero coins the loop no longer runs.
				for(int i = Mathf.Min(numberOfCoins, coinsDispensedEachCluster), j = 0; j < i; j++)
				{
					// A coin already collected is skipped but still counted down.
					if (!GameStats.stats.save.CheckIfCollected(saveName + numberOfCoins))
					{
						Vector3 velocity = new Vector3(Random.Range(VectorA.x, VectorB.x), 
						                               Random.Range(VectorA.y,VectorB.y), 0);
						
						GameObject tempObject; 
						
						if(instantiateObjects)
						{
							tempObject = Instantiate(objectPrefab, transform.position, Quaternion.identity) as GameObject;
						}
						else
						{
							tempObject = objects[numberOfCoins - 1];
							tempObject.SetActive(true);
						}
						
						tempObject.rigidbody.velocity = velocity;
						
						Coin coin = tempObject.GetComponentInChildren<Coin>();
						
						if (coin)
						{
							coin.gameObject.name = saveName + numberOfCoins;
							
							coin.dispensedCoin = true;
						}
					}
					
					numberOfCoins--;
				}
							
				// Each cluster waits a random delay between minDelay and maxDelay.
				nextTime = Random.Range(minDelay, maxDelay);
			}
		}
		
	}
	
	#endregion
	
	#region Public Functions
	
	public void Dispense()
	{
		LevelAudioManager.Play("Dropping Coins", 20f, transform.position);
		started = true;
		GameStats.stats.save.SetSolve(this.saveName);
	}
	
	#endregion
}
