/*
 * Records play time and deaths per demo section and writes a summary text file. Start clears the
 * save's coins, collectables, narrative stages and solves, unlocks only the first level and keeps
 * the object across scene loads. EnteredSection closes the previous record through SetData and
 * opens a new one. OnLevelWasLoaded closes the current record, stops timing and subscribes to the
 * new player's death event. DestroyDemoStats writes the report and destroys the object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DemoStats : MonoBehaviour 
{
	[Serializable] 
	public class DemoSectionStats
	{
		/// <summary>
		/// Set once time and deaths are recorded, so SetData never overwrites a finished record.
		/// </summary>
		public				bool dataSet;
		public				string sectionName;
		public				float timeInSection;
		public				int deathsInSection;
		
		public				DemoSectionStats(string name)
		{
			sectionName		= name;
		}
		
		public void			SetTimeAndDeaths(float time, int deaths)
		{
			timeInSection	= time;
			deathsInSection	= deaths;
			
			dataSet			= true;
		}
	}
	
	List<DemoSectionStats>	demoSectionStats	= new List<DemoSectionStats>();
	
	private	 bool			trackTime			= false;
	private	 string			currentDemoSectionName = string.Empty;
	
	public	 float			currentSectionTimer;
	public	 int			currentSectionDeaths;
	public	 float			totalTime;
	public	 int			totalDeaths;

	
	// Use this for initialization
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
		
		GameStats.stats.save.coins = 0;
		GameStats.stats.save.collectables.Clear();
		GameStats.stats.save.narrativeStages.Clear();
		GameStats.stats.save.solve.Clear();
		
		
		GameStats.stats.save.levelsCompleted[0].state = GameStats.Levels.levelState.unlocked;
		
		for (int i = 1; i < GameStats.stats.save.levelsCompleted.Count; i++)
		{
			GameStats.stats.save.levelsCompleted[i].state = GameStats.Levels.levelState.locked;
		}
	}	
	
	// Update is called once per frame
	void Update () 
	{
		// Timing runs only from EnteredSection until the next level load.
		if (trackTime)
		{
			currentSectionTimer += Time.deltaTime;
			totalTime 			+= Time.deltaTime;
		}
	}
	
	public void DestroyDemoStats()
	{
		string saveString = CreateStringToSave();
		
		// The name uses only the hour and minute, so two reports written in the same minute get
		// the same name.
		string fileLocation	= "UpdateShow\\UpdateShowData " + System.DateTime.Now.Hour + "-" + System.DateTime.Now.Minute;
		
		SaveLoad.WriteToTextFile(fileLocation, saveString);
				
		Destroy(gameObject);
	}
	
	void OnLevelWasLoaded()
	{
		trackTime = false;
		
		SetData();
		
		GameObject playerObject = GameObject.FindWithTag("Player");
		if (playerObject)
		{
			PlayerMechanics player = playerObject.GetComponent<PlayerMechanics>();
			
			if (player)
			{
				// Each loaded level has its own player, so the handler is attached again after
				// every load.
				player.DeathDelegate += OnPlayerDeath;
			}
		}
	}
	
	void OnPlayerDeath()
	{
		currentSectionDeaths++;	
		totalDeaths++;
	}
	
	public void EnteredSection(int ID)
	{
		// Re-entering the current section in the same level, for example "Level2Section3" again,
		// is ignored, and its timer keeps running.
		if (currentDemoSectionName != Application.loadedLevelName + "Section" + ID)
		{
			trackTime				= true;
			currentDemoSectionName	= Application.loadedLevelName + "Section" + ID;
			
			SetData();
			
			demoSectionStats.Add(new DemoSectionStats(currentDemoSectionName));
			
			currentSectionTimer		= 0;
			currentSectionDeaths	= 0;
		}
	}
	
	private void SetData()
	{
		// Only the newest record can still be open, and it is filled only once.
		if (demoSectionStats.Count > 0 && !demoSectionStats[demoSectionStats.Count-1].dataSet)
		{
			demoSectionStats[demoSectionStats.Count-1].SetTimeAndDeaths(currentSectionTimer, currentSectionDeaths);
		}
	}
	
	private string CreateStringToSave()
	{
		string result = string.Empty;
		
		result += "Total Time Played: " + totalTime + System.Environment.NewLine;
		result += "Total Deaths: " + totalDeaths + System.Environment.NewLine;
		result += "Coins: " + GameStats.stats.save.coins + System.Environment.NewLine;
		
		result += "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~" + System.Environment.NewLine;
		
		for (int i = 0; i < demoSectionStats.Count; i++)
		{
			result += "Section Name: " + demoSectionStats[i].sectionName + "  Section Time: " + demoSectionStats[i].timeInSection + "  Section Deaths: " + demoSectionStats[i].deathsInSection + System.Environment.NewLine;
		}
		
		return result;
	}
	
	public bool GotCoinAchi()
	{
		// True only when exactly 64 coins are saved.
		return GameStats.stats.save.coins == 64;
	}
	
	public bool GotTimeAchi()
	{
		// Under 360 seconds means under six minutes of tracked time in total.
		return totalTime < 360;
	}

	public bool GotNoDeathsAchi()
	{
		return totalDeaths == 0;
	}
}
