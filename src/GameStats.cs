/*
 * Keeps one persistent game-state object holding the save record, screen, audio and rumble
 * settings, deathrun state and debug key handlers. Awake claims the static stats slot, loads the
 * save and survives scene changes. OnLevelWasLoaded then refreshes generation and hologram tint
 * and puts a returning player back at a checkpoint, section or stored position. Level exits go
 * through EndLevel, which records completion, adds play time, writes the save and opens LoadScene,
 * with the destination left in nextScene. SaveData keeps progress as name-keyed lists searched by
 * string, and many of its Check methods register an unknown name on first query so later Set calls
 * can find it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XInputDotNetPure;

public class GameStats : MonoBehaviour
{
    /// <summary>
    /// Copied into SaveData.versionInfo by ResetSaveData, so a freshly reset save records this
    /// value.
    /// </summary>
    public const string versionInfo = "1.4";

    /// <summary>
    /// XML text loaded from Resources in Awake; GetLevelDisplayName and GetPlateDisplayName parse
    /// it on every call and need it loaded first.
    /// </summary>
    private TextAsset levelNameFile = null;

    [System.Serializable]
    public class CheatsClass
    {
        public bool challengeroom = false;

        [System.NonSerialized]
        public bool fiveChips = false;
    }

    /// <summary>
    /// True from an EndLevel call with seamlessLoad set until the next scene other than LoadScene
    /// loads, when OnLevelWasLoaded clears it.
    /// </summary>
    public bool SeamlessLoading { get { return currentlySeamlessLoading; } }
    private bool currentlySeamlessLoading = false;

    /// <summary>
    /// Set from the loaded scene name by CalculateGeneration; MultiGen covers any scene whose name
    /// contains none of Gen1 to Gen4, and GenInt reports it as 0.
    /// </summary>
    private enum Gen
    {
        Gen1,
        Gen2,
        Gen3,
        Gen4,
        MultiGen
    }
    private Gen currentGen;
	/// <summary>
	/// The single instance. Awake sets it to the first GameStats created outside LoadScene and
	/// makes any later copy destroy its own GameObject. Other code reaches the save through it, as
	/// CheckLevelState does for the plate count.
	/// </summary>
	public static GameStats stats;
    public bool hubUpgrade = false;
                
	/// <summary>
	/// Cleared on every scene load handled by OnLevelWasLoaded.
	/// </summary>
	public bool paused = false;
    public bool hasPlate = false;
    public Interface ui;
    public GUIStyle style;
    /// <summary>
    /// nextScene holds the destination while LoadScene is showing. lastScene holds the scene left
    /// behind, except that Gen4Core2 is never recorded, and LastLevelGeneration parses it.
    /// </summary>
    public string nextScene, lastScene;

    // Variable for returning to the level after playing the boss or hub
	[System.NonSerialized]
    public Vector3 lastPlayerPos;
    /// <summary>
    /// Name handed to every Checkpoint object when returning; emptied after use so a later return
    /// does not reuse it.
    /// </summary>
    public string lastCheckpoint;
    [System.NonSerialized]
    public int lastSectionIndex;
    [System.NonSerialized]
    public bool returningToLevel, returnToCheckpoint, returnToSection;
    [System.NonSerialized]
    public int lastSectionID;

	private Color aPixelStoryRed = new Color((204/255f), (10/255f), (44/255f));

	// Controlling the Resolution
    public enum Resolutions
    {
        /// <summary>
        /// Each name encodes width and height as w plus four digits and h plus four digits, which
        /// ResolutionToXYComponents parses. Values run from largest to smallest, so
        /// SetDefaultHighestResolution tries the largest first and ChangeResolution steps through
        /// them by index.
        /// </summary>
        w1920h1080 = 0,
        w1600h0900 = 1,
        w1366h0768 = 2,
        w1280h0720 = 3
    }
    /// <summary>
    /// currentResolution is the size applied to the screen. currentResolutionOptionDisplayed is the
    /// option shown while the player browses, and it is synced with the applied one by
    /// ResolutionToDisplayedResolution and by both SetResolution overloads.
    /// </summary>
    public Resolutions currentResolution = Resolutions.w1280h0720;
    public Resolutions currentResolutionOptionDisplayed = Resolutions.w1280h0720;
    public bool fullScreen = true;

    /// <summary>
    /// Invoked after every Screen.SetResolution call made by either SetResolution overload.
    /// </summary>
    public System.Action OnResolutionChanged;

	/// <summary>
	/// Current cheat time scale: 1 is normal, 2 on starting fast forward, and 4 after four seconds
	/// of scaled time.
	/// </summary>
	public int fastFwdSpeed;
    private float ffStartTime;
    public CheatsClass cheatOptions;

    /// <summary>
    /// leftRumble and rightRumble hold the last clamped motor values for GetRumble.
    /// triggerValueLastFrame holds the trigger axis from the previous Cheats call, so FastForwards
    /// can tell a fresh press.
    /// </summary>
    private float leftRumble, rightRumble, triggerValueLastFrame;

    // Save Variables
    [System.Serializable]
    public class SaveData
    {
        /// <summary>
        /// Spendable coin balance. ClearTempCoins adds one per banked coin and BuyChallengeRoom
        /// subtracts prices.
        /// </summary>
        public int coins = 0;
        /// <summary>
        /// Kept in the range 0 to 1 by AdjustMusicVolume and AdjustSFXVolume; MusicVolume and
        /// SFXVolume scale these by MASTER_VOLUME for playback.
        /// </summary>
        public float volumeMusic = 0.5f;
        public float volumeSFX = 0.5f;
        public bool controllerVibration = true;
        /// <summary>
        /// Applied at load through VSyncEnabled, which also sets QualitySettings.
        /// </summary>
        public bool vSync = true;
        public bool muralRoomUnlocked = false;
        public string currentPrimaryQuest = string.Empty;
        public bool inventoryUnlocked, memoryUnlocked;
        /// <summary>
        /// Seconds, summed by AddLevelTime on each saving exit and compared against the speedrun
        /// limit.
        /// </summary>
        public float totalTimeInSave = 0;
        /// <summary>
        /// ResetSaveData carries this over, so resets do not lose the completion count.
        /// </summary>
        public int timesGameCompleted = 0;
        public bool crcUnlocked = false;
        /// <summary>
        /// Null until ResetSaveData stamps the GameStats version constant.
        /// </summary>
        public string versionInfo = null;

        /// <summary>
        /// Each list holds name-keyed records searched linearly, by exact string or by substring.
        /// The names carry parts such as level, plate, Chip, Coin or Slot that the counting methods
        /// match with Contains.
        /// </summary>
        public List<StringSave> unseenMapContent = new List<StringSave>();        
        /// <summary>
        /// Holds every level with its lock state, prerequisites and price; CheckLevelState reports
        /// a level missing from here as locked.
        /// </summary>
        public List<Levels> levelsCompleted = new List<Levels>();
        /// <summary>
        /// Coins and chips by name; the value turns true once collected.
        /// </summary>
        public List<BoolSave> collectables = new List<BoolSave>();
        /// <summary>
        /// Puzzle and trigger flags, including the castle entries counted by NumberOfCastlesCrashed
        /// and the SaveComplete flag.
        /// </summary>
        public List<BoolSave> solve = new List<BoolSave>();
        public List<InventoryItem> items = new List<InventoryItem>();
        public List<StringSave> fastTravel = new List<StringSave>();        
        public List<IntSave> narrativeStages = new List<IntSave>();
        public List<IntSave> sections = new List<IntSave>();
        public List<BoolSave> notifications = new List<BoolSave>();
        /// <summary>
        /// Entries named Plate plus the plate number; the count of entries is OverallPlateCount.
        /// </summary>
        public List<StringSave> completedPlateLevels = new List<StringSave>();                     

        // Get a List of Unseen Content (in which the contents have been placed in unseenMapContent and not yet removed)
        public List<string> UnseenContentList {
            // Builds a fresh list of names, so callers cannot change the saved records through it;
            // an empty store gives an empty list.
            get {
                List<string> namesOfUnseenContent = new List<string>();
                if (unseenMapContent.Count > 0)
                {
                    for (int i = 0; i < unseenMapContent.Count; i++)
                    {
                        namesOfUnseenContent.Add(unseenMapContent[i].stringName);
                    }
                }
                return namesOfUnseenContent;
            }
        }
        // Get Number of Unseen Content (in which the contents have been placed in unseenMapContent and not yet removed)
        public int UnseenContentCount { 
            get { return unseenMapContent.Count; }
        }
        // Function for adding or removing strings to unseen map content, which are used for the map awards that appear to inform the player of new map content
        public void SetContent(string name, bool seenContent)
        {
            // Remove content from list first in case there is duplication (otherwise duplication bug which crashes game.)
            for (int i = unseenMapContent.Count - 1; i >= 0; i--)
            {
                // The loop runs from the end so RemoveAt never shifts an entry not yet visited.
                // When marking content seen, every copy of the name is removed. When adding, an
                // existing copy ends the call with an error before anything is added.
                if (unseenMapContent[i].stringName == name)
                {
                    if (seenContent)
                    {
                        unseenMapContent.RemoveAt(i);
                    }
                    else
                    {
                        Debug.LogError("Brightwick: Content [" + name + "] already exists in unseenMapContent list and you are trying to add it again.");
                        return;
                    }
                }
            }

            // Only the unseen path adds. A name that reaches this point was not present, so each
            // name is stored at most once.
            if (!seenContent)
            {
                // Set New Content Map Section (for player recognition of new areas);
                StringSave newStringSave = new StringSave(name);
                unseenMapContent.Add(newStringSave);
            }
            else
            {
                Debug.LogError("Brightwick: Content [" + name + "] does not exist in unseenMapContent list and you are trying to remove it.");
            }
        }
        // Removes content from the unseenMapContent List if an unseen content object with the same name exists.
        public void RemoveContentIfExists(string name)
        {
            // Returns after the first match, so only one entry is removed. An absent name does
            // nothing and logs nothing, unlike SetContent.
            for (int i = 0; i < unseenMapContent.Count; i++)
            {
                if (unseenMapContent[i].stringName == name)
                {                    
                    unseenMapContent.RemoveAt(i);
                    return;
                }
            }            
        }
        // If level is completed, then set it in list levelsCompleted to complete
        public void Completed(string name)
        {
            // Marks every entry with this name as completed and reports each one to
            // SteamAchievements when that instance exists. An unknown name changes nothing here.
            for (int i = 0; i < levelsCompleted.Count; i++)
            {
                if (levelsCompleted[i].levelName == name)
                {
                    levelsCompleted[i].state = Levels.levelState.completed;
                    if (SteamAchievements.steamAchievements) SteamAchievements.steamAchievements.CompletedLevel(name);
                }
            }
            // Check for if a required completed level is completed and if so, trigger new level availability
            for(int i = 0; i < levelsCompleted.Count; i ++)
            {
                // Each level that lists the finished one as a prerequisite is then rechecked. A
                // level that lists it twice is checked twice, which only repeats the same result.
                for(int ii = 0; ii < levelsCompleted[i].requiredCompletedLevels.Count; ii ++)
                {
                    if (levelsCompleted[i].requiredCompletedLevels[ii] == name)
                    {
                        CheckAllRequiredLevelsCompleted(levelsCompleted[i].levelName);
                    }
                }
            }            
        }
        /// <summary>
        /// Returns as soon as any prerequisite found in the list is not completed; prerequisite
        /// names that are not in the list are ignored. If every prerequisite that was found is
        /// completed and the level is still locked, only a core level becomes unlocked.
        /// </summary>
        private void CheckAllRequiredLevelsCompleted(string levelName)
        {
            // int of the levelCompleted index
            int levelCompletedIndex = 0;
            for (int i = 0; i < levelsCompleted.Count; i++)
            {
                if (levelsCompleted[i].levelName == levelName)
                {
                    levelCompletedIndex = i;
                    for (int ii = 0; ii < levelsCompleted[i].requiredCompletedLevels.Count; ii++)
                    {
                        for (int j = 0; j < levelsCompleted.Count; j++)
                        {
                            if (levelsCompleted[j].levelName == levelsCompleted[i].requiredCompletedLevels[ii])
                            {
                                // if state is not completed, break out of function and return
                                if (levelsCompleted[j].state != Levels.levelState.completed) return;
                            }
                        }
                    }
                }
            }
            // Level is Unlocked
            if (levelsCompleted[levelCompletedIndex].state == Levels.levelState.locked)
            {
                // Character index 5 separates core levels from challenge rooms. In Gen1Core1 it is
                // 'o' (G, e, n, 1, C, o); in Gen1Chal1 it is 'h'. Levels already unlocked or
                // completed are not touched.
                char[] tempNameArray = levelsCompleted[levelCompletedIndex].levelName.ToCharArray();
                // if the level name is a core level (e.g. Gen1Core1 and not Gen1Chal1) then the state is unlocked, challenge rooms stay locked (must be bought)
                if (tempNameArray[5] == 'o') levelsCompleted[levelCompletedIndex].state = Levels.levelState.unlocked;
                // Otherwise leave as locked
                else levelsCompleted[levelCompletedIndex].state = Levels.levelState.locked;
            }
        }
        // Uses LevelName string to return the state of the level 0 = locked, 1 = unlocked, 2 = completed
        public Levels.levelState CheckLevelState(string name)
        {
            // Special case for final gem unlocked by player or if has got one gem already
            if (name == "Gen4Core2")
            {
                // Gen4Core2 ignores its stored entry. It counts as unlocked once the mural room is
                // open or any plate is completed, and this method never reports it as completed.
                if (muralRoomUnlocked || GameStats.stats.OverallPlateCount() > 0) return Levels.levelState.unlocked;
                else return Levels.levelState.locked;
            }
            else
            {
                // Other levels return the state of the first matching entry; an unlisted name logs
                // a warning and reads as locked.
                for (int i = 0; i < levelsCompleted.Count; i++)
                {
                    if (levelsCompleted[i].levelName == name)
                    {
                        return levelsCompleted[i].state;
                    }
                }
                Debug.LogWarning("BrightwickError: Level Not Found. Add Level: " + name + " to the GameStats in the StartMenu");
                return Levels.levelState.locked;
            }
        }
        // Check the Coins and Chips list if the item has been collected already, in which case return true, otherwise add it to the list as uncollected return false.
        public bool CheckIfCollected(string name)
        {
            // The first query registers an unknown name with value false. That is what lets
            // Collected find the name later; Collected on a name never queried does nothing.
            for (int i = 0; i < collectables.Count; i++)
            {
                if (collectables[i].boolName == name)
                {
                    return collectables[i].boolValue;
                }
            }
            // If not found, add to collectables as unclollected
            BoolSave newCollectable = new BoolSave(name);
            collectables.Add(newCollectable);
            return false;
        }
        //Set the names item to the collected in the collectables list
        public void Collected(string name)
        {
            // Only the first match is set.
            for (int i = 0; i < collectables.Count; i++)
            {
                if (collectables[i].boolName == name)
                {
                    collectables[i].boolValue = true;
                    return;
                }
            }
        }
        public int NumberOfCastlesCrashed()
        {
            int castlesCrashed = 0;
            for (int i = 0; i < solve.Count; i++)
            {
                // Counts the solved entries containing "AchiCastle"; CheckSolve registers unsolved ones as false.
                if (solve[i].boolName.Contains("AchiCastle") && solve[i].boolValue) castlesCrashed++;
            }
            return castlesCrashed;
        }
        // Add or remove coins accoriding to the input
        public void AddRemoveCoins(int amount)
        {
            // Negative amounts spend. No lower bound is applied here, so BuyChallengeRoom checks
            // the balance before calling.
            coins += amount;
        }
        /// <summary>
        /// Same lookup-or-register pattern as CheckIfCollected: the first query for a name adds it
        /// as false.
        /// </summary>
        public bool CheckSolve(string name)
        {
            for (int i = 0; i < solve.Count; i++)
            {
                if (solve[i].boolName == name)
                {
                    return solve[i].boolValue;
                }
            }
            // Otherwise must not contain this solve, so add it to list, have false and return false
            BoolSave newSolve = new BoolSave(name);
            solve.Add(newSolve);
            return false;
        }
        // Function to set a particular solve to true
        public void SetSolve(string name)
        {
            // The name must already exist, for example from an earlier CheckSolve; otherwise an
            // error is logged and nothing is set.
            for (int i = 0; i < solve.Count; i++)
            {
                if (solve[i].boolName == name)
                {
                    solve[i].boolValue = true;
                    return;
                }
            }
            Debug.LogError("Solve: " + name + " :Could Not Be Found.");
        }
        /// <summary>
        /// This overload can also clear a flag; a missing name is ignored without logging.
        /// </summary>
        public void SetSolve(string name, bool newVal)
        {
            for (int i = 0; i < solve.Count; i++)
            {
                if (solve[i].boolName == name)
                {
                    solve[i].boolValue = newVal;
                    return;
                }
            }
        }
        /// <summary>
        /// Unknown items are registered and reported as Available, which NumberOfIconicItems treats
        /// as not collected.
        /// </summary>
        public Item.ItemState CheckItem(string itemName)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].name == itemName)
                {
                    return items[i].itemState;
                }
            }
            // If not found, add to items as available
            InventoryItem newItem = new InventoryItem(itemName);
            items.Add(newItem);
            return Item.ItemState.Available;
        }
        public void SetItem(string itemName, Item.ItemState state)
        {
            // Every entry with the name is updated; an item that was never registered is not
            // added.
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].name == itemName)
                {
                    items[i].itemState = state;
                }
            }
        }
        public List<InventoryItem> GetInventory()
        {
            // Returns new InventoryItem objects for picked-up items, so editing the result does
            // not change the save.
            List<InventoryItem> inventoryItems = new List<InventoryItem>();
            for (int i = 0; i < items.Count; i++)
            {
                if(items[i].itemState == Item.ItemState.PickedUp)
                {
                    InventoryItem inventory = new InventoryItem(items[i].name, Item.ItemState.PickedUp);
                    inventoryItems.Add(inventory);
                }
            }
            return inventoryItems;
        }       
        public int NumberOfIconicItems()
        {
            int iconicItems = 0;
            for (int i = 0; i < items.Count; i++)
            {
                string itemName = items[i].name;
                // Counts the collected items containing "Iconic"; CheckItem registers unseen ones as available.
                if (itemName.Contains("Iconic") && items[i].itemState != Item.ItemState.Available) iconicItems++;
            }
            return iconicItems;
        }
        public void SetSection(string name, int state)
        {
            // Changes every matching entry; a name not yet registered through CheckSection is
            // ignored.
            for (int i = 0; i < sections.Count; i++)
            {
                if (name == sections[i].intName)
                {
                    sections[i].intValue = state;
                }
            }
        }
        public int CheckSection(string name, int initialValue)
        {
            // A name not yet present is stored with initialValue; a name already present gives its
            // stored value.
            for (int i = 0; i < sections.Count; i++)
            {
                if (name == sections[i].intName)
                {
                    return sections[i].intValue;
                }
            }
            IntSave newSection = new IntSave(name, initialValue);
            sections.Add(newSection);
            return 0;
        }
        /// <summary>
        /// Matches sections whose names contain levelName, so section names are expected to embed
        /// the level name. All sections are scanned, and the result is true if any match is
        /// Unlocked or CheckPointFound.
        /// </summary>
        public bool HasAvailableFastTravelSection(string levelName)
        {
            bool returnVal = false;
            for (int i = 0; i < sections.Count; i++)
            {
                if(sections[i].intName.Contains(levelName))
                {
                    // if the section is completed (4)
					// or available (2) then this returns true as a fast travel section.
					if( sections[i].intValue == (int) MapManager.SectionState.Unlocked 
                        || sections[i].intValue == (int) MapManager.SectionState.CheckPointFound ) returnVal = true;
                }
            }
            return returnVal;
        }
        /// <summary>
        /// Returns the full names of every notification whose name contains levelName, whatever its
        /// value.
        /// </summary>
        public List<string> ListOfLevelNotifications(string levelName)
        {
            List<string> retVal = new List<string>();
            for (int i = 0; i < notifications.Count; i++)
            {
                if(notifications[i].boolName.Contains(levelName))
                {
                    retVal.Add(notifications[i].boolName);
                }
            }
            return retVal;
        }
        public bool CheckNotification(string name, bool initialValue)
        {
            // A new name is stored with initialValue, and that same value is returned.
            for (int i = 0; i < notifications.Count; i++)
            {
                if (notifications[i].boolName == name)
                {
                    return notifications[i].boolValue;
                }
            }
            BoolSave newSection = new BoolSave(name, initialValue);
            notifications.Add(newSection);
            return initialValue;
        }
        public void SetNotification(string name, bool newValue)
        {
            // Changes all matches; unregistered names are ignored.
            for (int i = 0; i < notifications.Count; i++)
            {
                if (notifications[i].boolName == name)
                {
                    notifications[i].boolValue = newValue;
                }
            }
        }
        public void SetFastTravelPoint(string checkpointName)
        {
            // Keeps the list free of duplicates in first-registration order, which is the order
            // GetFastTravelPoints returns.
            for (int i = 0; i < fastTravel.Count; i++)
            {
                if (checkpointName == fastTravel[i].stringName)
                {
                    // Already registered, so return
                    return;
                }
            }
            // Otherwise add new fast-travel point
            StringSave newPoint = new StringSave(checkpointName);
            fastTravel.Add(newPoint);
        }
        public List<string> GetFastTravelPoints()
        {
            List<string> fastTravelPoints = new List<string>();
            for (int i = 0; i < fastTravel.Count; i++)
            {
                fastTravelPoints.Add(fastTravel[i].stringName);
            }
            return fastTravelPoints;
        }
        /// <summary>
        /// A new stage starts at 0 through the one-argument IntSave constructor.
        /// </summary>
        public int CheckNarrativeStage(string name)
        {
            for (int i = 0; i < narrativeStages.Count; i++)
            {
                if (narrativeStages[i].intName == name)
                {
                    return narrativeStages[i].intValue;
                }
            }
            IntSave newStage = new IntSave(name);
            narrativeStages.Add(newStage);
            return 0;
        }
        //Check narrative stages and add new one with initialValue if it does not exist already.
        public int CheckNarrativeStage(string name, int initalValue)
        {
            for (int i = 0; i < narrativeStages.Count; i++)
            {
                if (narrativeStages[i].intName == name)
                {
                    return narrativeStages[i].intValue;
                }
            }
            IntSave newStage = new IntSave(name, initalValue);
            narrativeStages.Add(newStage);
            return initalValue;
        }        
        /// <summary>
        /// Only the first match changes. An unregistered name is ignored, so a CheckNarrativeStage
        /// call has to come first.
        /// </summary>
        public void SetNarrativeStage(string name, int stage)
        {
            for (int i = 0; i < narrativeStages.Count; i++)
            {
                if (narrativeStages[i].intName == name)
                {
                    narrativeStages[i].intValue = stage;
                    return;
                }
            }
        }
        /// <summary>
        /// Callers pass Plate plus the number, the form IsPlateCompleted searches for. A repeat
        /// logs an error and adds nothing, so OverallPlateCount counts each plate once.
        /// </summary>
        public void SetCompletedPlate(string levelName)
        {
            for(int i = 0; i < completedPlateLevels.Count; i++)
            {
                if(completedPlateLevels[i].stringName == levelName)
                {
                    Debug.LogError("Brightwick: Plate has already been completed");
                    return;
                }
            }
            StringSave newPlate = new StringSave(levelName);
            completedPlateLevels.Add(newPlate);
        }
        public bool IsPlateCompleted(int plateIndex)
        {
            for (int i = 0; i < completedPlateLevels.Count; i++)
            {
                if (completedPlateLevels[i].stringName == "Plate" + plateIndex)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Counts collected entries whose names contain Plate plus the index; plate 3, for example,
        /// looks for Plate3. PickedUpChip compares this count with 8.
        /// </summary>
        public int PlateChipCount(int plateIndex)
        {
            int chipCount = 0;
            for (int i = 0; i < collectables.Count; i++)
            {
                if (collectables[i].boolValue && collectables[i].boolName.Contains("Plate" + plateIndex))
                {
                    chipCount++;
                }
            }
            return chipCount;
        }
        /// <summary>
        /// Also parses the text after the first Slot in each matching name as an integer, so a name
        /// ending in Slot5 gives 5. Matching names need a number right after Slot, or int.Parse
        /// throws. The return value equals the array length.
        /// </summary>
        public int PlateChipCount(int plateIndex, out int [] chipArray)
        {
            List<int> ints = new List<int>();
            // Count the number of chips (incase they aren't listed obviously)
            for (int i = 0; i < collectables.Count; i++)
            {
                if (collectables[i].boolValue && collectables[i].boolName.Contains("Plate" + plateIndex))
                {
                    string chipReduction = collectables[i].boolName.Remove(0, collectables[i].boolName.IndexOf("Slot") + 4);
                    ints.Add(int.Parse(chipReduction));
                }
            }
            chipArray = ints.ToArray();

            return ints.Count;
        }
        public void UnlockedMuralRoom()
        {
            if(!muralRoomUnlocked) muralRoomUnlocked = true;
        }
        //Getter for time spent playing
        public float TimeInSave {
            get { return totalTimeInSave; }
            set { totalTimeInSave = value; }
        }
    }
    /// <summary>
    /// Set by LoadGame from the save file and replaced by ResetSaveData. Most members below read it
    /// directly, so it must be set before they run.
    /// </summary>
    public SaveData save = null;
    // CLASSES ---- What can be attributed to a save file
    [System.Serializable]
    public class BoolSave
    {
        /// <summary>
        /// A name paired with a bool; the one-argument constructor leaves the value false.
        /// </summary>
        public string boolName;
        public bool boolValue;
        public BoolSave(string name) {
            this.boolName = name;
        }
        public BoolSave(string name, bool val)
        {
            this.boolName = name;
            boolValue = val;
        }
    }
    [System.Serializable]
    public class IntSave
    {
        /// <summary>
        /// A name paired with an int; the one-argument constructor starts the value at 0.
        /// </summary>
        public string intName;
        public int intValue;
        public IntSave(string name)
        {
            intName = name;
            intValue = 0;
        }
        public IntSave(string name, int val)
        {
            intName = name;
            intValue = val;
        }
    }
    [System.Serializable]
    public class StringSave
    {
        public string stringName;

        public StringSave(string name)
        {
            this.stringName = name;
        }
    }
    [System.Serializable]
    public class Levels
    {
        /// <summary>
        /// requiredCompletedLevels names the levels that must all be completed before
        /// CheckAllRequiredLevelsCompleted unlocks this one. price is what BuyChallengeRoom
        /// charges. levelBoughtIn names the level a challenge room belongs to, which the
        /// LevelChalRooms counts match on.
        /// </summary>
        public string levelName;
        public levelState state;

        public List<string> requiredCompletedLevels;
        public int price;
        public string levelBoughtIn = "For Chal Rooms Only";

        public enum levelState
        {
            locked,
            unlocked,
            completed
        }
    }
    [System.Serializable]
    public class InventoryItem
    {
        /// <summary>
        /// The one-argument constructor leaves itemState at the enum's default value.
        /// </summary>
        public Item.ItemState itemState;
        public string name;
        public InventoryItem(string itemName){
            name = itemName;
        }
        public InventoryItem(string itemName, Item.ItemState state)
        {
            name = itemName;
            this.itemState = state;
        }
    }

    /// <summary>
    /// In LoadScene no instance registers or persists here. Elsewhere, the first instance becomes
    /// stats, loads the save and resolution settings, loads the level-name XML, survives scene
    /// changes, and sets generation and hologram state for the opening scene; any later instance
    /// destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        // Stops aggressively placed level names (accidentally pressing the golden ship levels on keyboard) from descending into the initial level
        if(Application.loadedLevelName != "LoadScene") {
            if(stats)
                Destroy(gameObject);
            else
            {
                stats = this;
                LoadGame();
                // Hides the mouse pointer for the whole session.
                Screen.showCursor = false;

                levelNameFile = (TextAsset)Resources.Load("LevelNames");
                DontDestroyOnLoad(this.gameObject);
                CalculateGeneration();
                HologramShader();
            }
        }
    }
    
	void LoadGame()
    {
        // With a save file, the window's current size is matched to a Resolutions value and the
        // saved vSync setting is applied. Without one, save is left as it was and only the largest
        // available resolution is chosen.
        if (SaveLoad.HasSaveFile())
        {
            Load();
            GameDimensionsToResolution();
            VSyncEnabled = save.vSync;
        }
        else
        {
            SetDefaultHighestResolution();
        }
    }

	/// <summary>
	/// Runs only on the persistent instance and not for LoadScene itself, so this work happens once
	/// the destination scene is open.
	/// </summary>
	void OnLevelWasLoaded()
	{
        // Ensures application does not continue to see against the game by placing the application into the LoadScene
        if (Application.loadedLevelName 
            != "LoadScene" && stats && stats == this)
		{
			// The loading screen has handed over to this scene, so a seamless load is over.
			SeamlessLoadFinished();
			CalculateGeneration();
			HologramShader();
			CinematicLetterbox.lerpAmount = 0;

            // If player is returning from 'DemoEnd' then they reload the save file
            if (Application.loadedLevelName == "DemoStartScreen") LoadGame();

			// Return Paused if returning to newly loaded level
			paused = false;
			// Cleared first so the restore runs once per return; the Hub keeps its own spawn.
			if(returningToLevel)
			{
				returningToLevel = false;
				if(Application.loadedLevelName == "Hub"){
					return;
				}

				GameObject spawnPointGo = GameObject.Find("SpawnPoint");
				// The spawn point is first moved to a far position. The branches below then place
				// it, or leave placement to the checkpoints.
				if(spawnPointGo) spawnPointGo.transform.position = new Vector3(-1000, 1000, 1000);
				// With a stored checkpoint name, every Checkpoint in the scene receives it and,
				// when returnToCheckpoint is set, is asked to return the player; the name is then
				// emptied.
				if(lastCheckpoint != string.Empty && lastCheckpoint != null)
				{
                    GameObject[] objects = GameObject.FindGameObjectsWithTag("Checkpoint");
                    for (int i = 0; i < objects.Length; i++) {
                        objects[i].GetComponent<Checkpoint>().LastCheckpoint = lastCheckpoint;
                        if (returnToCheckpoint) {
                            objects[i].GetComponent<Checkpoint>().ReturnPlayerToCheckpoint = true;
                        }
                    }
					lastCheckpoint = string.Empty;
					
				}
                else if (returnToCheckpoint) {
					// Without a stored name, a checkpoint return uses the saved position directly.
					GameObject.Find("SpawnPoint").transform.position = lastPlayerPos;
					GameObject.FindGameObjectWithTag("Player").transform.position = lastPlayerPos;
				}

                // A section return takes priority. The position restore runs only when neither a
                // section return nor a checkpoint return was asked for.
                if (returnToSection) {
                    GameObject.FindWithTag("MapManager").GetComponent<MapManager>().SetPlayerToSection(lastSectionID);
                    returnToSection = false;
                }
				else if(!returnToCheckpoint)
				{
					if(spawnPointGo) spawnPointGo.transform.position = lastPlayerPos;
					GameObject.FindGameObjectWithTag("Player").transform.position = lastPlayerPos;
					GameObject.FindGameObjectWithTag("MapManager").GetComponent<MapManager>().SectionIndex = lastSectionIndex;
				}
			}
		}
	}

	/// <summary>
	/// Gen1 is tested first, so a scene name containing two generation tags takes the one checked
	/// earlier. Names such as Hub or MainMenu give MultiGen.
	/// </summary>
	void CalculateGeneration()
	{
		if(Application.loadedLevelName.Contains("Gen1")){
            currentGen = Gen.Gen1;
		}
		else if(Application.loadedLevelName.Contains("Gen2"))
		{
			currentGen = Gen.Gen2;
		}
		else if(Application.loadedLevelName.Contains("Gen3"))
		{
			currentGen = Gen.Gen3;
		}
		else if(Application.loadedLevelName.Contains("Gen4"))
		{
			currentGen = Gen.Gen4;
		}
		else{
			currentGen = Gen.MultiGen;
		}
	}

    /// <summary>
    /// Scales the saved volumes for playback: a saved music volume of 0.8 becomes a MusicVolume of
    /// 0.4.
    /// </summary>
    private const float MASTER_VOLUME = 0.5f;

	/// <summary>
	/// Recolours every object tagged Search. Once Gen4Core1 is completed, and outside Gen4Core2,
	/// sprites and bone animations get a partly transparent tint and the hologram shader; otherwise
	/// they get white and the matching tk2d shader back.
	/// </summary>
	void HologramShader()
	{
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Search");
		if(objects != null)
		{
			Renderer[] renderers = new Renderer[objects.Length];
			for(int i = 0; i < renderers.Length; i++)
			{
				renderers[i] = objects[i].renderer;
			}

            // sharedMaterial is the material asset itself, so one change affects every renderer
            // that uses that material, not just this object.
            if (save.CheckLevelState("Gen4Core1") == Levels.levelState.completed && Application.loadedLevelName != "Gen4Core2")
			{
				Shader shader = Shader.Find("Custom/HologramShader");
				for(int i = 0; i < renderers.Length; i++)
				{
					tk2dBaseSprite sprite = objects[i].GetComponent<tk2dBaseSprite>();
					SmoothMoves.BoneAnimation animation = objects[i].GetComponent<SmoothMoves.BoneAnimation>();

					if(sprite) 
                    {
                        sprite.color = new Color(0, 0.8f, 1, 0.6f);
                    }
                    else if (animation)
                    {
                        animation.SetMeshColor(new Color(0, 0.8f, 1, 0.6f));
                    }

                    // The shader is swapped only when it differs and the hardware supports it; the
                    // tint above is applied either way.
                    if (renderers[i].sharedMaterial.shader.name != shader.name && shader.isSupported)
					{
                        renderers[i].sharedMaterial.shader = shader;
					}
				}
			}
			else
			{
				for(int i = 0; i < renderers.Length; i++)
				{
					tk2dBaseSprite sprite = objects[i].GetComponent<tk2dBaseSprite>();
					SmoothMoves.BoneAnimation renderer = objects[i].GetComponent<SmoothMoves.BoneAnimation>();
					if(sprite)
					{
						sprite.color = Color.white;
						// Sprites and bone animations get different shaders back. Objects with
						// neither component keep their current shader.
						Shader shader = Shader.Find("tk2d/LitBlendVertexColor");
						if(renderers[i].sharedMaterial.shader.name != shader.name)
						{
							renderers[i].sharedMaterial.shader = shader;
						}
					}
                    else if(renderer)
					{
						renderer.SetMeshColor(Color.white);
						Shader shader = Shader.Find("tk2d/BlendVertexColor");
						if(renderers[i].sharedMaterial.shader.name != shader.name)
						{
							renderers[i].sharedMaterial.shader = shader;
						}
					}
				}
			}
		}
	}	

	/// <summary>
	/// Replaces save with whatever SaveLoad returns for this fixed file name; Save writes to the
	/// same name, so the shown code uses a single slot.
	/// </summary>
	void Load()
	{
        save = (SaveData)SaveLoad.LoadFile("APS-SaveSlot1.dat");
	}
	void Save()
	{
        SaveLoad.SaveFile("APS-SaveSlot1.dat", save);
        // The achievements hook runs after each write.
        if (SteamAchievements.steamAchievements) SteamAchievements.steamAchievements.GameSaved();
	}

	/// <summary>
	/// Refreshes the chip cheat state, runs fast forward while F or the trigger is held, and maps
	/// single keys to the other cheats. Its frame-to-frame trigger tracking assumes one call per
	/// frame.
	/// </summary>
	public void Cheats()
	{
        CheatChipCount();

        if (Input.GetKey(KeyCode.F) || Input.GetAxisRaw("Xbox Trigger") > 0.2f)
        {
            FastForwards();
        }
        else if (fastFwdSpeed > 1)
        {
            // Releasing both F and the trigger returns time to normal, but only if fast forward
            // had raised it, so other timeScale changes are left alone.
            fastFwdSpeed = 1;
            Time.timeScale = fastFwdSpeed;
        }
        // Stored after FastForwards has run, so during that call it still holds the previous
        // frame's value.
        triggerValueLastFrame = Input.GetAxisRaw("Xbox Trigger");

        if (Input.GetKeyDown(KeyCode.Home))
        {
            // Reloads the current scene directly, not through LoadScene, so EndLevel's saving and
            // coin handling do not run.
            Application.LoadLevel(Application.loadedLevelName);
        }
        if (Input.GetKeyDown(KeyCode.PageDown))
            UnlockAllLevels();
        if (Input.GetKeyDown(KeyCode.Insert))
            AllLevelCoins();
        if (Input.GetKeyDown(KeyCode.End))
            LevelEnd();
        if (Input.GetKeyDown(KeyCode.Backspace))
            Chips();
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            // Acts on the first player that is not a clone, so clones never place or use the flag.
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            for (int i = 0; i < players.Length; i++)
            {
                PlayerMechanics PM = players[i].GetComponent<PlayerMechanics>();
                if (PM != null && !PM.IsClone)
                {
                    PM.PlaceCheatFlag();
                    break;
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            for (int i = 0; i < players.Length; i++)
            {
                PlayerMechanics PM = players[i].GetComponent<PlayerMechanics>();
                if (PM != null && !PM.IsClone)
                {
                    PM.TeleportToCheatFlag();
                    break;
                }
            }
        }
        // Reveals the map and registers every checkpoint, except in challenge rooms.
        if (Input.GetKeyDown(KeyCode.PageUp) && !cheatOptions.challengeroom)
        {
            MapManager mapMngr = GameObject.FindGameObjectWithTag("MapManager").GetComponent<MapManager>();
            if (mapMngr.inLevelMap)
            {
                mapMngr.gotMap = true;
                // Unlock all checkpoints and rotate through setting the latest checkpoint to all checkpoints
                UnlockAllCheckpoints();
            }
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            Save();
        }
        // P wipes all achievements and stats and O toggles their display, both only when the
        // SteamAchievements instance exists.
        if (Input.GetKeyDown(KeyCode.P) && SteamAchievements.steamAchievements) {
            SteamAchievements.steamAchievements.WipeAllAchievements();
            SteamAchievements.steamAchievements.WipeAllStats();            
        }
        if (Input.GetKeyDown(KeyCode.O) && SteamAchievements.steamAchievements) {
            SteamAchievements.steamAchievements.ToggleShowAchiStates();
        }
    }
    /// <summary>
    /// A smaller key set: 9 saves, Home reloads the scene, and End and C load fixed demo scenes
    /// directly.
    /// </summary>
    void InsomniaCheats()
    {
        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            Save();
        }
        if (Input.GetKeyDown(KeyCode.Home)){
            Application.LoadLevel(Application.loadedLevelName);
        }
        if (Input.GetKeyDown(KeyCode.End))
        {
            Application.LoadLevel("DemoStartScreen");
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            Application.LoadLevel("Gen1Chal1Demo");
        }
    }
    /// <summary>
    /// Maps the generation from CalculateGeneration to 1 to 4, or 0 for MultiGen; -1 is returned
    /// only for a value outside the enum.
    /// </summary>
    public int GenInt { 
        get {
            switch (currentGen)
            {
                case Gen.Gen1:
                    return 1;
                case Gen.Gen2:
                    return 2;
                case Gen.Gen3:
                    return 3;
                case Gen.Gen4:
                    return 4;
                case Gen.MultiGen:
                    return 0;
                default:
                    return -1;
            }
        }
    }
	
    public Interface UI {
        get {
            return ui;
        }
        set {
            ui = value;
        }
    }
    public bool Paused {
        get {
            return paused;
        }
        set {
            paused = value;
        }
    }
    //Use this call for buttons
    public void EndLevel(string currentLevel, string newLevel, bool levelComplete, bool saveGame)
    {
        // During a deathrun, finishing a room never marks it completed in the save.
        if (deathrunActive) levelComplete = false;
        // This overload needs a Pause object in the scene; the seamless overload below checks for
        // one first.
        GameObject.FindGameObjectWithTag("Pause").GetComponent<Pause>().Active = false;
        
        // The Hub is never recorded as completed, and finishing Gen4Core2 also counts a game
        // completion.
        if (levelComplete && currentLevel.ToString() != "Hub")
        {
            save.Completed(currentLevel);
            if (currentLevel == "Gen4Core2")
            {
                GameComplete();
            }
        }

        // Time is added before the write so the saved total includes this level; the start menu
        // adds none.
        if (saveGame)
        {
            // Check to make sure the controller is not just playing through the StartMenu
            if (currentLevel != "StartMenu")
            { 
                AddLevelTime(); 
            }
            Save();
        }

		// nextScene carries the destination across the loading screen, because LoadLevel itself
		// opens only LoadScene.
		nextScene = newLevel;
        LoadLevel(newLevel.ToString());
    }
    //Use this call for seamless loads - Note: Delay only works in seamless loads
    public void EndLevel(string currentLevel, string newLevel, bool levelComplete, bool saveGame, bool seamlessLoad, float delay)
    {
        if (deathrunActive) levelComplete = false;
        GameObject pauseGO = GameObject.FindGameObjectWithTag("Pause");
        if (pauseGO) pauseGO.GetComponent<Pause>().Active = false;

        // This overload also never marks MainMenu as completed, and it does not call GameComplete.
        if (levelComplete && currentLevel.ToString() != "Hub" && currentLevel.ToString() != "MainMenu")
        {            
            save.Completed(currentLevel);
        }       

        if (saveGame)
        {
            // Check to make sure the controller is not just playing through the StartMenu
            if (currentLevel != "StartMenu")
            {
                AddLevelTime();
            }
            Save();
        }

        nextScene = newLevel;
        // Set before the load starts, so SeamlessLoading reads true during LoadScene until
        // OnLevelWasLoaded clears it.
        currentlySeamlessLoading = seamlessLoad;

        // A seamless load starts with no delay. The delay argument is used only when seamlessLoad
        // is false, and it is waited out in scaled time.
        if (seamlessLoad)
        {            
            StartCoroutine(LoadLevel(currentLevel, newLevel, 0));
        }
        else
        {
            StartCoroutine(LoadLevel(currentLevel, newLevel, delay));     
        }
    }
    /// <summary>
    /// Saves and loads Gen4Core2 directly, skipping LoadScene and ClearTempCoins, and marks nothing
    /// completed. lastScene keeps the level the player came from.
    /// </summary>
    public void EndLevelFinalGem(string currentLevel)
    {
        GameObject pauseGO = GameObject.FindGameObjectWithTag("Pause");
        if (pauseGO) pauseGO.GetComponent<Pause>().Active = false;

        // Check to make sure the controller is not just playing through the StartMenu
        if (currentLevel != "StartMenu")
        {
            AddLevelTime();
        }
        Save();

        // The Final End Level does Not count as the Level, but rather the last level visited for lampy sections
        if (currentLevel != "Gen4Core2")
        {
            lastScene = currentLevel;
        }
        Application.LoadLevel("Gen4Core2");
    }
    public void SeamlessLoadFinished()
    {
        currentlySeamlessLoading = false;
    }
    /// <summary>
    /// Time scale is restored first because the EndLevel coroutine waits with WaitForSeconds, which
    /// uses scaled time and would not finish while the scale is 0. Coins picked up this attempt are
    /// reset rather than banked.
    /// </summary>
    public void ExitFromPause()
    {        
        Time.timeScale = 1;
        ClearTempCoins(false);
        EndLevel(Application.loadedLevelName, "MainMenu", false, true, false, 0);
    }

	/// <summary>
	/// Empties the attempt's coin buffer. With keepCollectables, each coin is banked: its name is
	/// marked collected and 1 is added to the balance, so three buffered coins add 3. Otherwise
	/// each coin is reset and the UI is told the coins were lost. The buffer is cleared in both
	/// cases, so a second call does nothing more.
	/// </summary>
	public void ClearTempCoins(bool keepCollectables)
	{
        // In case the player died and comes back to main menu, all collectables will be reset
		int cachedListSize = tempCoinsCollected.Count;
		if(keepCollectables)
		{
			for(int i = 0; i < tempCoinsCollected.Count; i ++)
			{
                save.Collected(tempCoinsCollected[i].GetName);
                save.AddRemoveCoins(1);
			}
		}
		else
		{
            for(int i = 0; i < tempCoinsCollected.Count; i ++)
			{
				tempCoinsCollected[i].ResetCoin();
			}
		}
        tempCoinsCollected.Clear();

        if (!keepCollectables && ui) ui.LoseCoins();        
	}

    /// <summary>
    /// Coins wait here and reach the save only when ClearTempCoins banks them on a level exit.
    /// </summary>
    public void PickedUpCoin(Coin collectableGameObject)
    {
        tempCoinsCollected.Add(collectableGameObject); 
    }

    /// <summary>
    /// Chips, unlike coins, are written to the save at once. When this chip brings a plate that is
    /// not yet completed to eight collected chips, the plate is marked complete, MuralPlateEntry is
    /// set, and the player is flagged as having taken the final chip. SetSolve logs an error unless
    /// MuralPlateEntry was registered earlier.
    /// </summary>
    public void PickedUpChip(Chip collectable)
    {
        save.Collected(collectable.GetName);    

        if(!save.IsPlateCompleted(collectable.plateNumber) && save.PlateChipCount(collectable.plateNumber) == 8){
			// Pass reference to playerMechanics so player receives a speed boost to encourage collecting the gem
			ui.playerMechanics.CollectedFinalChip = true;
            ui.playerMechanics.FinalChipPlateNum = collectable.plateNumber;

            // Set plateLevel as complete in save
			save.SetCompletedPlate("Plate" + collectable.plateNumber);
            // Set trigger for room outside of mural room to unlock
            save.SetSolve("MuralPlateEntry");
        }
    }
    /// <summary>
    /// Uses the first level with this name and returns false when it is missing or the balance is
    /// short. A purchase takes the price, shows it in the UI and unlocks the room. The first time
    /// all fifteen rooms are owned, a notification is posted and crcUnlocked is set so it is not
    /// posted again.
    /// </summary>
    public bool BuyChallengeRoom(string name)
    {
        for (int i = 0; i < save.levelsCompleted.Count; i++)
        {
            if (name == save.levelsCompleted[i].levelName)
            {
                if (save.coins >= save.levelsCompleted[i].price)
                {
                    save.AddRemoveCoins(-save.levelsCompleted[i].price);
                    ui.SpentCoins(save.levelsCompleted[i].price);
                    save.levelsCompleted[i].state = Levels.levelState.unlocked;
                    if (BoughtAllChalRooms() && !save.crcUnlocked)
                    {
                        UINotificationManager.NewNotification(UINotificationManager.NotificationType.ChallengeRoomChallenge, "Challenge Room Challenge unlocked", string.Empty);
                        save.crcUnlocked = true;
                    }
                    return true;
                }
                else return false;
            }
        }
        return false;
    }
    /// <summary>
    /// Gives 0 when the name is not listed.
    /// </summary>
    public int ChallengeRoomPrice(string name)
    {        
        for (int i = 0; i < save.levelsCompleted.Count; i++)
        {
            if (name == save.levelsCompleted[i].levelName)
            {
                return save.levelsCompleted[i].price;
            }
        }
        return 0;
    }
    /// <summary>
    /// Counts challenge rooms, found by Chal in the name, that are unlocked or completed. A count
    /// of exactly 15 gives true, matching the fifteen rooms ResetDeathrunRooms builds.
    /// </summary>
    public bool BoughtAllChalRooms()
    {
        int numOfLevelsBoughtIn = 0;
        for (int i = 0; i < save.levelsCompleted.Count; i++)
        {
            if (save.levelsCompleted[i].levelName.Contains("Chal") && save.levelsCompleted[i].state != Levels.levelState.locked) 
                numOfLevelsBoughtIn++;
        }
        return numOfLevelsBoughtIn == 15;
    }
	
    /// <summary>
    /// Time.timeSinceLevelLoad counts scaled time from the current scene's load, so 120 seconds in
    /// a level adds 120, and time under fast forward counts at its scaled rate.
    /// </summary>
    void AddLevelTime()
    {
        save.TimeInSave += Time.timeSinceLevelLoad;
    }
    // Time devs beat the demo for in SPEEDRUN - This is the fastest time anyone has finished the demo
    private const float DEV_SPEEDRUN_TIME_SECS = 5400f; //90 mins
    /// <summary>
    /// At 5000 seconds played this returns 400; past 5400 it stays at 0.
    /// </summary>
    public float TimeLeftToBeatDevs()
    {
        return Mathf.Max(DEV_SPEEDRUN_TIME_SECS - save.TimeInSave, 0f);
    }
    /// <summary>
    /// Also true at exactly 5400 seconds.
    /// </summary>
    public bool BeatTheDevs()
    {
        return save.TimeInSave <= DEV_SPEEDRUN_TIME_SECS;
    }

    //Set the game to complete
    public void GameComplete()
    {
        // SaveComplete must already be in the solve list for this call to set it, since this
        // overload ignores missing names.
        save.SetSolve("SaveComplete", true);
        save.timesGameCompleted++;            
    }
	
    /// <summary>
    /// Records the scene being left, except Gen4Core2, banks the buffered coins and opens
    /// LoadScene. The destination travels in nextScene, which EndLevel sets.
    /// </summary>
    public void LoadLevel(string levelName)
	{
        if (Application.loadedLevelName != "Gen4Core2")
        {
            lastScene = Application.loadedLevelName;
        }
        ClearTempCoins(true);
        Application.LoadLevel("LoadScene");
	}

    /// <summary>
    /// Coroutine form used by the seamless EndLevel. It waits delay seconds of scaled time, then
    /// does what the overload above does, but records currentLevel as given instead of reading the
    /// active scene.
    /// </summary>
    private IEnumerator LoadLevel(string currentLevel, string levelName, float delay)
    {        
        yield return new WaitForSeconds(delay);

        if (currentLevel != "Gen4Core2")
        {
            lastScene = currentLevel;
        }

        ClearTempCoins(true);
        Application.LoadLevel("LoadScene");
    }

    public string LastLevel {
        get { return lastScene; }
    }

    /// <summary>
    /// Reads the character after the first three: Gen2Core1 becomes 2Core1 and then 2. A name
    /// without Gen gives 0, and a non-digit in that position logs an error and gives 0.
    /// </summary>
    public int LastLevelGeneration {
        get {
            if (lastScene.Contains("Gen"))
            {
                string genString = lastScene;
                genString = genString.Remove(0, 3);
                genString = genString.Remove(1);
                int intParse = 0;
                if (int.TryParse(genString, out intParse))
                {
                    return intParse;
                }
                else {
                    Debug.LogError("Brightwick: Last Generation Parse Failed");
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Listeners attach here and VolumeChanged calls them. The Adjust methods do not call it, so
    /// code that changes the volume calls VolumeChanged itself.
    /// </summary>
    public System.Action VolumeChangedDelegate = null;

    public void VolumeChanged()
    {
        if(VolumeChangedDelegate != null) VolumeChangedDelegate();
    }

    //returns the new volume value
    public float AdjustMusicVolume(float amount)
    {
        // Clamped to 0 to 1: 0.9 plus 0.2 stores 1.
        save.volumeMusic = Mathf.Clamp(save.volumeMusic + amount, 0f, 1f);
        return save.volumeMusic;
    }
    //returns the new volume value
    public float AdjustSFXVolume(float amount)
    {
        save.volumeSFX = Mathf.Clamp(save.volumeSFX + amount, 0f, 1f);
        return save.volumeSFX;
    }

    /// <summary>
    /// Playback values, halved by MASTER_VOLUME; the Actual properties expose the stored 0 to 1
    /// setting.
    /// </summary>
    public float MusicVolume
    {
        get { return MASTER_VOLUME * save.volumeMusic; }
    }
    public float SFXVolume
    {
        get { return MASTER_VOLUME * save.volumeSFX; }
    }
    public float ActualMusicVolume
    {
        get { return save.volumeMusic; }
        set { save.volumeMusic = value; }
    }
    public float ActualSFXVolume{
        get { return save.volumeSFX; }
        set { save.volumeSFX = value; }
    }
    
    /// <summary>
    /// Acts only when the Xbox pad is the displayed control method. The stored values update even
    /// with vibration off, so GetRumble still reports them, but the pad is driven only when
    /// vibration is on. An intensity of -1.5 becomes 1.
    /// </summary>
    public void SetRumble(float intensity) {
        if (GameInputManager.displayedControlMethod == GameInputManager.ControlMethods.XboxPad)
        {
            this.leftRumble = this.rightRumble = Mathf.Min(Mathf.Abs(intensity), 1);
            if (save.controllerVibration) GamePad.SetVibration(PlayerIndex.One, this.leftRumble, this.rightRumble);
        }
    }
    /// <summary>
    /// This overload returns before storing anything when vibration is off.
    /// </summary>
    public void SetRumble(float leftIntensity, float rightIntensity) {
        if (!save.controllerVibration) return;

        if (GameInputManager.displayedControlMethod == GameInputManager.ControlMethods.XboxPad)
        {
            this.leftRumble = Mathf.Min(Mathf.Abs(leftIntensity), 1);
            this.rightRumble = Mathf.Min(Mathf.Abs(rightIntensity), 1);
            if (save.controllerVibration) GamePad.SetVibration(PlayerIndex.One, this.leftRumble, this.rightRumble);
        }
    }
    /// <summary>
    /// Zero whenever the pad is not the displayed control method.
    /// </summary>
    public Vector2 GetRumble() {
        if (GameInputManager.displayedControlMethod == GameInputManager.ControlMethods.XboxPad)
        {
            return new Vector2(this.leftRumble, this.rightRumble);
        }
        else
        {
            return Vector2.zero;
        }
    }
	
	/// <summary>
	/// A fresh press, meaning F pressed this frame or the trigger at or below 0.2 last frame, sets
	/// 2x and restarts the timer. After four seconds of Time.time, which is itself scaled and so
	/// takes about two real seconds at 2x, the speed rises to 4x.
	/// </summary>
	void FastForwards()
	{
        if (Input.GetKeyDown(KeyCode.F) || triggerValueLastFrame <= 0.2f)
        {
            fastFwdSpeed = 2;
            ffStartTime = Time.time;
            Time.timeScale = fastFwdSpeed;
        }
        if (fastFwdSpeed == 2 && Time.time > ffStartTime + 4)
        {
            fastFwdSpeed = 4;
            Time.timeScale = fastFwdSpeed;
        }
	}

	/// <summary>
	/// Moves every Coin-tagged object to one unit above the player, so all of them are within the
	/// player's reach.
	/// </summary>
	public void AllLevelCoins()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		GameObject[] coins = GameObject.FindGameObjectsWithTag("Coin");
		for(int i = 0; i < coins.Length; i ++)
		{
            coins[i].transform.position = player.transform.position + new Vector3(0, 1, 0);
		}
	}

	/// <summary>
	/// Teleports the player onto the object named Level End; a scene without it logs an error.
	/// </summary>
	public void LevelEnd()
	{
		GameObject levelEnd = GameObject.Find("Level End");
		if(levelEnd)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            player.transform.position = levelEnd.transform.position;
		}
        else
        {
            Debug.LogError("Brightwick Error: No Level End Game Object has been found");
        }
	}

	/// <summary>
	/// The first use in a level moves five chips to the player and sets fiveChips, and later uses
	/// move all chips. CheatChipCount sets fiveChips whenever fewer than seven chips remain, so
	/// such levels move every chip at once. Challenge rooms are excluded.
	/// </summary>
	public void Chips()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		GameObject[] chips = GameObject.FindGameObjectsWithTag("Chip");
		
		if(!cheatOptions.challengeroom)
		{
            if (chips.Length > 0)
            {
                if (!cheatOptions.fiveChips)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        chips[i].transform.position = player.transform.position;
                    }
                    cheatOptions.fiveChips = true;
                }
                else
                {
                    for (int i = 0; i < chips.Length; i++)
                    {
                        chips[i].transform.position = player.transform.position;
                    }
                }
            }
		}
        else Debug.LogWarning("Brightwick Warning: Use End Level Cheat to collect Chip. Press 'End'.");
	}

	// The Page Up Key controls this cheat
	public void UnlockAllCheckpoints()
	{
		// Marks each section entered and sets the current index to that section before
		// HitCheckpoint, so each checkpoint is recorded against its own section. The saved index
		// is put back afterwards.
		MapManager manager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<MapManager>();
		if(manager.inLevelMap)
		{
			manager.gotMap = true;
			int curentIndex = manager.currentSectionIndex;
			for(int i = 0; i < manager.sections.Count; i ++)
			{
				manager.sections[i].EnteredThisSection();
				// Change Index to last checkpoint
				manager.currentSectionIndex = i;
				// Trigger the checkpoint to add the player into that act, but it will not place their cursor in there, hense a cheat in order 
				if(manager.sections[i].assignedCheckpoint) manager.HitCheckpoint(manager.sections[i].assignedCheckpoint.Name);
            }

			// Return Index and Pointer Back to current location
			manager.currentSectionIndex = curentIndex;
		}
	}

	/// <summary>
	/// Marks every level completed, challenge rooms included, without going through Completed, so
	/// no achievements are reported and no prerequisite checks run.
	/// </summary>
	public void UnlockAllLevels()
	{
        for (int i = 0; i < save.levelsCompleted.Count; i++)
        {
            save.levelsCompleted[i].state = Levels.levelState.completed;
        }
	}

    /// <summary>
    /// Turns the UI camera on or off; the scene needs an object named UICamera.
    /// </summary>
    public void HideUI()
    {
        Camera UICameraRef = GameObject.Find("UICamera").GetComponent<Camera>();

        if (UICameraRef.enabled) UICameraRef.enabled = false;
        else UICameraRef.enabled = true;
    }

    /// <summary>
    /// Adopts blankSave itself as the new save, carries over the volume, vibration, vSync,
    /// completion count and crcUnlocked, and then stamps versionInfo; everything else comes from
    /// blankSave. A null template leaves the current save untouched.
    /// </summary>
    public void ResetSaveData(SaveData blankSave)
    {
        if (blankSave != null)
        {
            float volMusic = save.volumeMusic;
            float volSFX = save.volumeSFX;
            bool vibration = save.controllerVibration;
            bool vSync = save.vSync;
            int timesBeat = save.timesGameCompleted;
            bool crcUnlocked = save.crcUnlocked;

            save = blankSave;
            save.volumeMusic = volMusic;
            save.volumeSFX = volSFX;
            save.controllerVibration = vibration;
            save.vSync = vSync;
            save.timesGameCompleted = timesBeat;
            save.crcUnlocked = crcUnlocked;
            save.versionInfo = versionInfo;
        }
        else
        {
            Debug.LogError("Brightwick Error: Save Template Cannot Be Found.");
        }        
    }

    /// <summary>
    /// The three counts below match rooms by their levelBoughtIn field: this one counts rooms that
    /// are not locked, the next counts completed rooms, and the last counts all rooms.
    /// </summary>
    public int LevelChalRoomsUnlocked(string levelName)
    {
        int numOfChalUnlocked = 0;
        for (int i = 0; i < save.levelsCompleted.Count; i++)
        {
            if (save.levelsCompleted[i].levelBoughtIn == levelName && save.levelsCompleted[i].state != Levels.levelState.locked)
            {
                numOfChalUnlocked++;
            }
        }
        return numOfChalUnlocked;
    }
    public int LevelChalRoomsCompleted(string levelName)
    {
        int numOfChalCompleted = 0;
        for (int i = 0; i < save.levelsCompleted.Count; i++)
        {
            if (save.levelsCompleted[i].levelBoughtIn == levelName && save.levelsCompleted[i].state == Levels.levelState.completed)
            {
                numOfChalCompleted++;
            }
        }
        return numOfChalCompleted;
    }
    public int LevelChalRooms(string levelName)
    {
        int numOfChal = 0;
        for (int i = 0; i < save.levelsCompleted.Count; i++)
        {
            if (save.levelsCompleted[i].levelBoughtIn == levelName)
            {
                numOfChal++;
            }
        }
        return numOfChal;
    }
    /// <summary>
    /// Counts completed rooms whose names contain Gen, the number and Chal, such as Gen2Chal for
    /// generation 2.
    /// </summary>
    public int GenerationChalRoomsComplete(int gen)
    {
        int numOfChalComplete = 0;
        for (int i = 0; i < save.levelsCompleted.Count; i++)
        {
            if (save.levelsCompleted[i].levelName.Contains("Gen" + gen + "Chal") && save.levelsCompleted[i].state == Levels.levelState.completed ) numOfChalComplete++;
        }
        return numOfChalComplete;
    }

    /// <summary>
    /// Matching is by substring: a name counts when it contains Chip and levelName and is
    /// collected. TotalCoinCount and OverallChipCount drop the level filter.
    /// </summary>
    public int LevelChipCount(string levelName)
    {
        int chipCount = 0;
        for(int i = 0; i < save.collectables.Count; i ++)
        {
            string name = save.collectables[i].boolName;
            if (name.Contains("Chip") && name.Contains(levelName) && save.collectables[i].boolValue == true)
            {
                chipCount ++;
            }
        }
        return chipCount;
    }
    public int LevelCoinCount(string levelName)
    {
        int coinCount = 0;
        for (int i = 0; i < save.collectables.Count; i++)
        {
            string name = save.collectables[i].boolName;
            if (name.Contains("Coin") && name.Contains(levelName) && save.collectables[i].boolValue == true)
            {
                coinCount++;
            }
        }
        return coinCount;
    }
    public int TotalCoinCount()
    {
        int totalCoinCount = 0;
        for (int i = 0; i < save.collectables.Count; i++)
        {
            string name = save.collectables[i].boolName;
            if (name.Contains("Coin") && save.collectables[i].boolValue == true)
            {
                totalCoinCount++;
            }
        }
        return totalCoinCount;
    }

    public int GenerationChipCount(string gen)
    {
        int totalChipCount = 0;
        for (int i = 0; i < save.collectables.Count; i++)
        {
            string name = save.collectables[i].boolName;
            if (name.Contains("Chip") && name.Contains(gen) && save.collectables[i].boolValue == true)
            {
                totalChipCount++;
            }
        }
        return totalChipCount;
    }
    /// <summary>
    /// Uses the first four characters of the active scene, so Gen2Core1 gives Gen2. In a Gen1
    /// scene, Gen4 chips are counted too. The active scene name needs at least four characters.
    /// </summary>
    public int GenerationChipCount()
    {
        int totalChipCount = 0;
        string currentGen = Application.loadedLevelName.Remove(4);
        for (int i = 0; i < save.collectables.Count; i++)
        {
            string name = save.collectables[i].boolName;
            if (name.Contains("Chip"))
            {
                if (name.Contains(currentGen) || (currentGen == "Gen1" && name.Contains("Gen4")))
                {
                    if (save.collectables[i].boolValue == true)
                    {
                        totalChipCount++;
                    }
                }
            }
        }
        return totalChipCount;
    }
    public int OverallChipCount()
    {
        int totalChipCount = 0;
        for (int i = 0; i < save.collectables.Count; i++)
        {
            string name = save.collectables[i].boolName;
            if (name.Contains("Chip") && save.collectables[i].boolValue == true)
            {
                totalChipCount++;
            }
        }
        return totalChipCount;
    }
    public int OverallPlateCount()
    {
        return save.completedPlateLevels.Count;
    }
    /// <summary>
    /// Maps core levels to plates 1 to 6, and two groups of challenge rooms (with Gen4Core2 in the
    /// second) to plates 7 and 8, then takes that plate's colour; unknown names give black.
    /// </summary>
    public Color GetGemColorFromLevelName(string levelName)
    {
        switch(levelName)
        {
            case "Gen1Core1":
                return GetGemColorFromPlateNumber(1);
			case "Gen1Core2":
                return GetGemColorFromPlateNumber(2);
			case "Gen2Core1":
				return GetGemColorFromPlateNumber(3);
			case "Gen2Core2":
                return GetGemColorFromPlateNumber(4);
			case "Gen3Core1":
				return GetGemColorFromPlateNumber(5);
			case "Gen3Core2":
                return GetGemColorFromPlateNumber(6);
            case "Gen1Chal1":
            case "Gen1Chal2":
            case "Gen1Chal3":
            case "Gen2Chal1":
            case "Gen2Chal2":
            case "Gen3Chal1":
            case "Gen3Chal2":
            case "Gen3Chal5":
                return GetGemColorFromPlateNumber(7);
            case "Gen1Chal4":
            case "Gen1Chal5":
			case "Gen2Chal3":
			case "Gen2Chal4":
			case "Gen2Chal5":
			case "Gen3Chal3":
			case "Gen3Chal4":
            case "Gen4Core2":
                return GetGemColorFromPlateNumber(8);
            default:
                return Color.black;
        }
    }	
	/// <summary>
	/// A fixed colour for each plate from 1 to 8; any other number gives black.
	/// </summary>
	public Color GetGemColorFromPlateNumber(int plateNumber)
	{
		switch(plateNumber)
		{
			case 1:
                return new Color(251 / 255f, 238 / 255f, 59 / 255f);
			case 2:
                return new Color(9 / 255f, 255 / 255f, 31 / 255f);
			case 3:
                return new Color(201 / 255f, 7 / 255f, 7 / 255f);
			case 4:
                return new Color(2 / 255f, 0 / 255f, 199 / 255f);
			case 5:
                return new Color(199 / 255f, 100 / 255f, 22 / 255f);
			case 6:
                return new Color(90 / 255f, 25 / 255f, 180 / 255f);//90, 25, 180
			case 7:
				return new Color(0 / 255f, 255 / 255f, 255 / 255f);//Cyan
			case 8:
				return new Color(255 / 255f, 0 / 255f, 255 / 255f);//Magenta
			default:
                return Color.black;
		}
    }

    /// <summary>
    /// Returns the highest generation whose first core level is not locked, checking from 4 down
    /// and falling back to 1. Each check can log CheckLevelState's missing-level warning.
    /// </summary>
    public int LatestGenInt()
    {        
        if (save.CheckLevelState("Gen4Core1") != Levels.levelState.locked)
        {
            return 4;
        }
        else if (save.CheckLevelState("Gen3Core1") != Levels.levelState.locked)
        {
            return 3;
        }
        else if (save.CheckLevelState("Gen2Core1") != Levels.levelState.locked)
        {
            return 2;
        }
        else
        {
            return 1;
        }
    }
    public bool MuralRoomUnlocked()
    {
        return save.muralRoomUnlocked;
    }
    /// <summary>
    /// The hub counts as open once Gen1Core2 is unlocked or completed.
    /// </summary>
    public bool HUBUnlocked()
    {
        if (save.CheckLevelState("Gen1Core2") != Levels.levelState.locked)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Parses the whole XML text on each call, finds the first element named Event whose id
    /// attribute equals the scene name, and returns the text of its first child element. No match
    /// gives an empty string.
    /// </summary>
    public string GetLevelDisplayName(string applicationLevelName)
    {
        string retVal = string.Empty;
        XDocument xDoc = XDocument.Parse(levelNameFile.text);

        XElement newElement = xDoc.Descendants().Where(newElement2 => newElement2.Name == "Event" && newElement2.Attribute("id").Value == applicationLevelName).FirstOrDefault();
        if (newElement != null)
        {
            XElement[] currentChildren = newElement.Elements().ToArray(); //Gets the Condition elements
            retVal = currentChildren[0].Value; //Gets whats written inside the Condition elements

            return retVal;
        }
        return string.Empty;
    }

	/// <summary>
	/// Same lookup, with the id built from Plate, the number and DisplayName, as in
	/// Plate3DisplayName.
	/// </summary>
	public string GetPlateDisplayName(int plateNumber)
	{
		string retVal = string.Empty;
		XDocument xDoc = XDocument.Parse(levelNameFile.text);
		
		XElement newElement = xDoc.Descendants().Where(newElement2 => newElement2.Name == "Event" && newElement2.Attribute("id").Value == "Plate" + plateNumber + "DisplayName").FirstOrDefault();
		if (newElement != null)
		{
			XElement[] currentChildren = newElement.Elements().ToArray(); //Gets the Condition elements
			retVal = currentChildren[0].Value; //Gets whats written inside the Condition elements
			return retVal;
		}
		return string.Empty;
    }

    public void ToggleControllerVibration()
    {
        // Toggle vibration
        save.controllerVibration = !save.controllerVibration;
    }

    // VIBRATION
    public bool VibrationEnabled {
        get { return save.controllerVibration; }
        set { save.controllerVibration = value; }
    }

    // VSYNC
    public void ToggleVSync()
    {
        VSyncEnabled = !save.vSync;
    }

    /// <summary>
    /// Writes the save and applies the setting at once: 1 waits for each vertical blank, while 0
    /// turns that off and caps the frame rate at 120. Unity ignores targetFrameRate while
    /// vSyncCount is above 0, so the cap left behind has no effect once vSync is back on.
    /// </summary>
    public bool VSyncEnabled {
        get { return save.vSync; }
        set
        {
            save.vSync = value;
            QualitySettings.vSyncCount = save.vSync ? 1 : 0; if (!value) Application.targetFrameRate = 120;
        }
    }


    // FULLSCREEN
    public void ToggleFullScreen()
    {
        // Reapplies the current resolution in the new mode; SetResolution also resets the
        // displayed option.
        fullScreen = !fullScreen;
        SetResolution();
    }

    /// <summary>
    /// Steps the displayed option by one index and returns its label. nextRes moves toward larger
    /// sizes: from index 0, w1920h1080, it wraps to 3, w1280h0720. Nothing is applied until
    /// ResolutionToDisplayedResolution.
    /// </summary>
    public string ChangeResolution(bool nextRes)
    {
        int curResolutionInt = (int)currentResolutionOptionDisplayed;
        int i = curResolutionInt;
        while (true)
        {
            if (nextRes) i--; else i++;
            if (i == System.Enum.GetNames(typeof(Resolutions)).Length) i = 0;
            else if (i == -1) i = System.Enum.GetNames(typeof(Resolutions)).Length - 1;

            currentResolutionOptionDisplayed = (Resolutions)i;
            return ResolutionToGameReadyString();            
        }       
    }
    /// <summary>
    /// Applies the displayed option when the display lists that exact size, and returns true.
    /// Otherwise the displayed option snaps back to the applied one and false is returned.
    /// </summary>
    public bool ResolutionToDisplayedResolution()
    {
        if (IsResolutionAvailable(currentResolutionOptionDisplayed))
        {
            currentResolution = currentResolutionOptionDisplayed;
            SetResolution();
            return true;
        }
        else currentResolutionOptionDisplayed = currentResolution;
        return false;
    }

    /// <summary>
    /// Because the enum runs from largest to smallest, the first available entry is the largest. If
    /// none is listed, nothing changes.
    /// </summary>
    private void SetDefaultHighestResolution()
    {
        for (int i = 0; i < System.Enum.GetNames(typeof(Resolutions)).Length; i++)
        {
            if (IsResolutionAvailable((Resolutions)i))
            {
                fullScreen = true;
                currentResolution = (Resolutions)i;
                SetResolution();
                return;
            }
        }
    }
    /// <summary>
    /// Both SetResolution overloads copy the applied value into the displayed option, push it to
    /// Screen with the fullScreen flag, and notify listeners.
    /// </summary>
    private void SetResolution()
    {
        Vector2 resXY = ResolutionToXYComponents(currentResolution);
        currentResolutionOptionDisplayed = currentResolution; // To ensure the value on display matches the new actual resolution
        Screen.SetResolution((int)resXY.x, (int)resXY.y, fullScreen);

        if(OnResolutionChanged != null) OnResolutionChanged();
    }
    public void SetResolution(Resolutions newResolution) {
        currentResolution = newResolution;
        currentResolutionOptionDisplayed = currentResolution; // To ensure the value on display matches the new actual resolution
        Vector2 resXY = ResolutionToXYComponents(currentResolution);
        Screen.SetResolution((int)resXY.x, (int)resXY.y, fullScreen);

        if (OnResolutionChanged != null) OnResolutionChanged();
    }
    /// <summary>
    /// Needs an exact width and height match among Screen.resolutions; refresh rate is not
    /// compared.
    /// </summary>
    public bool IsResolutionAvailable(Resolutions resolution)
    {
        Vector2 resXY = ResolutionToXYComponents(resolution);
        Resolution[] availableResolutions = Screen.resolutions;
        for (int i = 0; i < availableResolutions.Length; i++)
        {
            if (availableResolutions[i].width == (int)resXY.x && availableResolutions[i].height == (int)resXY.y) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Matches the window's current pixel size to an enum entry and keeps the current fullscreen
    /// state. A size with no match logs an error and falls back to the largest available
    /// resolution.
    /// </summary>
    private void GameDimensionsToResolution()
    {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        for (int i = 0; i < System.Enum.GetNames(typeof(Resolutions)).Length; i++)
        {
            Vector2 resolutionXY = ResolutionToXYComponents((Resolutions)i);
            if (screenWidth == resolutionXY.x && screenHeight == resolutionXY.y)
            {
                currentResolution = (Resolutions)i;
                currentResolutionOptionDisplayed = currentResolution;
                fullScreen = Screen.fullScreen;
                return;
            }
        }
        Debug.LogError("Brightwick: Application starting in unknown resolution (" + screenWidth + ", " + screenHeight + ")");
        SetDefaultHighestResolution();
    }
    /// <summary>
    /// Reads the four digits after w and the four after h: w1920h1080 gives 1920 and 1080, and
    /// w1600h0900 gives 1600 and 900, since the leading zero parses away. Every enum name must keep
    /// that exact layout.
    /// </summary>
    private Vector2 ResolutionToXYComponents(Resolutions resolution)
    {
        string resString = resolution.ToString();
        int width = int.Parse(resString.Substring(1, 4));
        int height = int.Parse(resString.Substring(6, 4));
        return new Vector2(width, height);
    }
    /// <summary>
    /// Formats a label such as 1366 x 768; the overload below uses the displayed option.
    /// </summary>
    public string ResolutionToGameReadyString(Resolutions resolution)
    {
        Vector2 resXY = ResolutionToXYComponents(resolution);
        int x = (int)resXY.x;
        int y = (int)resXY.y;
        return x.ToString() + " x " + y.ToString();
    }
    public string ResolutionToGameReadyString()
    {
        Vector2 resXY = ResolutionToXYComponents(currentResolutionOptionDisplayed);
        int x = (int)resXY.x;
        int y = (int)resXY.y;
        return x.ToString() + " x " + y.ToString();
    }

    public Color APixelStoryRed {
        get { return aPixelStoryRed; }
    }

	/// <summary>
	/// With fewer than seven chips in the scene, fiveChips is set so the Chips cheat moves every
	/// chip at once instead of five first.
	/// </summary>
	void CheatChipCount()
	{
		GameObject[] chips = GameObject.FindGameObjectsWithTag("Chip");
		if(chips.Length < 7)
		{
            cheatOptions.fiveChips = true;
		}
        else
        {
            cheatOptions.fiveChips = false;
        }
	}

    /// <summary>
    /// Coins picked up in the current attempt, kept out of the save until ClearTempCoins banks or
    /// resets them.
    /// </summary>
    public List<Coin> tempCoinsCollected = new List<Coin>();
	public List<Chip> tempChipsCollected = new List<Chip>();

    /// <summary>
    /// Deathrun state. deathrunActive stops EndLevel from marking rooms completed, roomsCompleted
    /// counts cleared rooms toward 15, deathrunRooms holds the rooms not yet drawn, and
    /// finalChalRoom holds the room kept back for last.
    /// </summary>
    public bool deathrunActive = false;
    public int roomsCompleted = 0;
    public List<string> deathrunRooms = new List<string>();
    public string finalChalRoom = string.Empty;
    /// <summary>
    /// Builds Gen1Chal1 through Gen3Chal5: chal wraps from 6 to 1 and raises gen, giving fifteen
    /// names in order. Random.Range on ints excludes the upper bound, so indexes 0 to 4 pick one
    /// Gen1 room as the final room and remove it, leaving fourteen.
    /// </summary>
    public void ResetDeathrunRooms()
    {
        deathrunRooms.Clear();
        int gen = 1;
        int chal = 1;
        // Add list of chal rooms... NOTE IF YOU CHANGE THIS - CHANGE THE FINAL CHAL ROOM PROBABILITY
        for (int i = 0; i < 15; i++)
        {
            deathrunRooms.Add("Gen" + gen + "Chal" + chal);
            chal++;
            if (chal == 6)
            {
                chal = 1;
                gen++;
            }
        }
        // After adding, find a random room within the boss gen (for variety) and set it to be the final chal room...
        // NOTE IF YOU CHANGE THIS - CHANGE THE DEATHRUN LIST TOTAL
        int random = Random.Range(0, 5);
        finalChalRoom = deathrunRooms[random];
        deathrunRooms.RemoveAt(random);
    }

    /// <summary>
    /// The first call starts a run. Calls then return the fourteen rooms in random order, then the
    /// kept-back final room, and after that MainMenu.
    /// </summary>
    public string GetNextDeathrunChallengeRoom()
    {
        if (!deathrunActive){
            deathrunActive = true;
            roomsCompleted = 0;
            ResetDeathrunRooms();
        }
        string retVal = string.Empty;
        if (deathrunRooms.Count > 0)
        {
            // Select a random room
            int random = Random.Range(0, deathrunRooms.Count);
            retVal = deathrunRooms[random];
            // Remove from list
            deathrunRooms.RemoveAt(random);
        }
        else if (finalChalRoom != string.Empty)
        {
            retVal = finalChalRoom;
            finalChalRoom = string.Empty;
        }
        else
        {
            retVal = "MainMenu";
        }        
        return retVal;
    }
    /// <summary>
    /// True only on the call that brings the count to exactly 15, which also triggers the deathrun
    /// achievement when SteamAchievements exists. It neither ends the run nor clears
    /// deathrunActive.
    /// </summary>
    public bool DeathrunRoomComplete()
    {
        roomsCompleted++;        
        if (roomsCompleted == 15)
        {
            // Player completed all challenge rooms... I'm not sure what to do at this stage... so lets give an achievement, and let the player chill here...
            if (SteamAchievements.steamAchievements)
                SteamAchievements.steamAchievements.TriggerAchievement(SteamAchievements.Achievements.ACHI_CHALROOMS_DEATHRUN);
            return true;
        }
        return false;
    }

    // - Rumble Actions - //
    void OnApplicationExit() {
        // Zero intensity stops both motors through the single-argument SetRumble, which acts only
        // when the Xbox pad is the displayed control method.
        this.SetRumble(0f);
    }
}
