/*
 * Registers with the level manager, then on the player's touch reports its IDs as solved, hides
 * itself and runs any permanent-solve callbacks; DoReset shows it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SolveScript : MonoBehaviour 
{
	public delegate void PermanentSolves();
	
	private PermanentSolves myPermanentSolves = null;
	
	public PermanentSolves MyPermanentSolves
	{
		get
		{
			return myPermanentSolves;
		}
        set
		{
			myPermanentSolves = value;
		}
	}
		
	public List<int> solvedIDs = new List<int>();
	public List<GameObject> solvees = new List<GameObject>();//needs to be populated by designer/programer

	int resetID=0;	
  
	

    // Use this for initialization
    void Start()
	{		
		resetID = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>().AddToList(this.gameObject, LevelManager.ResetType.SolveScript);
        // Adding the reset ID to the inspector-set list lets one SetSolved call cover this object
        // and any extra IDs.
        solvedIDs.Add(resetID);
    }
  
	void OnTriggerEnter( Collider other )
    {  
		if(other.tag == "Player")
		{
			
			GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>().SetSolved(solvedIDs.ToArray());//combined list in inspector
			this.gameObject.SetActive(false);
			if (myPermanentSolves != null)
			{
				myPermanentSolves();
			}
	
		}
    }
	
	public void DoReset()
	{
		this.gameObject.SetActive(true);
	}
}
