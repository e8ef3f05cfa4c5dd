using UnityEngine;

public class Key : MonoBehaviour {
	/* A script used to control the Key item.
	Puts itself in a list for the anti-softlock system so it can be activated again if need be*/
	
	private int resetID;
	public SolveScript solveObject;
	private string keyName;
	
	private void Awake () 
	{
		// Get name
		keyName = Application.loadedLevelName + "," + gameObject.name + "," + gameObject.transform.position.x + "," + 
            gameObject.transform.position.y + "," + gameObject.transform.position.z;
		
		// Keys permanently used in an earlier session stay hidden.
		if(GameStats.stats.save.CheckSolve(this.keyName))
		{
			gameObject.SetActive(false);
		}
   	}
   	
   	private void Start()
   	{
   		// Registers with the level's reset list; the returned ID is also given to the solve object
   		// so it can track this key.
   		resetID = GameObject.FindGameObjectWithTag(
			"LevelManager").GetComponent<LevelManager>().AddToList(this.gameObject, LevelManager.ResetType.Key);
			
		if (solveObject)
		{
			solveObject.solvedIDs.Add(resetID);
			
			solveObject.solvees.Add(this.gameObject);
		}
   	}
   	
   	// Sets to be picked up by anything with the PlayerKey script
	private void OnTriggerEnter(Collider other) 
	{
		if (other.tag == "Player" || other.tag == "Clone") 
		{
            // A player or clone can hold only one key at a time.
            if (! other.GetComponent<PlayerKey>().GotKey())
            {
				LevelAudioManager.Play("Key Pickup", this.transform.position);

				other.GetComponent<PlayerKey>().HasKey(this.gameObject);
				gameObject.SetActive(false);
            }
		}
	}
	
	//Resets key
	public void DoReset()
	{
		// Reappears on reset unless it was permanently solved.
		if (!GameStats.stats.save.CheckSolve(this.keyName))
		{
			gameObject.SetActive(true);
		}
	}
	
	public void PermanentSolve()
	{
		GameStats.stats.save.SetSolve(this.keyName);
		gameObject.SetActive(false);
	}
}
