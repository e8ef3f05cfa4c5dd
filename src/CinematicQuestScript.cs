/*
 * Starts and completes quests at numbered cinematic events. On Start, quest IDs are prefixed with
 * the level name unless they begin with "Gen", and the MapManager fills each instance's display
 * title and main-quest flag from its first start and first complete quest. Each Execute handles
 * the instances whose eventNumber equals the 1-based count of Execute calls since DoReset. For
 * these it sets the primary quest, posts notifications and updates the map icons. It then reports
 * to the CinematicManager and advances the counter.
 */
using UnityEngine;

public class CinematicQuestScript : MonoBehaviour {

    /// <summary>
    /// One event's quest changes. The hidden fields are filled in Start and not set by hand.
    /// </summary>
    [System.Serializable]
    public class ObjectInfo
    {
        public int eventNumber;

        [HideInInspector]
        public string startQuestDisplay;
        [HideInInspector]
        public string completeQuestDisplay;
        [HideInInspector]
        public bool startMainQuest;
        [HideInInspector]
        public bool completeMainQuest;

        public string[] startQuests;

        public string[] completeQuests;
    }


    CinematicManager manager;
    int eventCounter;

    public ObjectInfo[] instances;

    // Use this for initialization
    void Start()
    {
        manager = GetComponent<CinematicManager>();

        //Load quest titles
        GameObject map = GameObject.FindGameObjectWithTag("MapManager");
        if (map)
        {
            MapManager MM = map.GetComponent<MapManager>();

            for (int i = 0; i < instances.Length; i++)
            {
                //Update quest names to be local
                for (int q = 0; q < instances[i].startQuests.Length; q++)
                {
                    // For example, in level "Lab", "FindKey" becomes "Lab_FindKey", while
                    // "Gen3Main" stays as it is. Without a MapManager, no prefix is added and the
                    // display fields stay as serialized.
                    if (!instances[i].startQuests[q].StartsWith("Gen"))
                        instances[i].startQuests[q] = Application.loadedLevelName + "_" + instances[i].startQuests[q];
                }
                for (int q = 0; q < instances[i].completeQuests.Length; q++)
                {
                    if (!instances[i].completeQuests[q].StartsWith("Gen"))
                        instances[i].completeQuests[q] = Application.loadedLevelName + "_" + instances[i].completeQuests[q];
                }

                //Find the names and bools of those quests and fill them in 
                if (instances[i].startQuests.Length > 0)
                {
                    // Only the first quest of each array sets the title, the main flag and the
                    // notification. The full arrays are used for map icons.
                    MM.GetQuestTitleAndMain(instances[i].startQuests[0], out instances[i].startQuestDisplay, out instances[i].startMainQuest);
                }
                if (instances[i].completeQuests.Length > 0)
                {
                    MM.GetQuestTitleAndMain(instances[i].completeQuests[0], out instances[i].completeQuestDisplay, out instances[i].completeMainQuest);
                }
            }
        }
    }

    public void Execute()
    {
        // activate each object that matches the current event count
        for (int i = 0; i < instances.Length; i++)
        {
            // eventNumber is 1-based, so the first Execute after DoReset matches eventNumber 1.
            // Several instances may share a number, and all of them run.
            if (instances[i].eventNumber == (eventCounter + 1))
            {
                if (instances[i].startQuests.Length > 0)
                {
                    // A main start quest also becomes the saved current primary quest.
                    if (instances[i].startMainQuest)
                        GameStats.stats.save.currentPrimaryQuest = instances[i].startQuests[0];

                    UINotificationManager.NewNotification(instances[i].startMainQuest ? UINotificationManager.NotificationType.PrimaryQuest : UINotificationManager.NotificationType.Quest, instances[i].startQuestDisplay, instances[i].startQuests[0]);
                }
                if (instances[i].completeQuests.Length > 0)
                {
                    UINotificationManager.NewNotification(instances[i].completeMainQuest ? UINotificationManager.NotificationType.PrimaryQuestComplete : UINotificationManager.NotificationType.QuestComplete, instances[i].completeQuestDisplay, instances[i].completeQuests[0]);
                }

                GameObject map = GameObject.FindGameObjectWithTag("MapManager");
                if (map)
                {
                    MapManager MM = map.GetComponent<MapManager>();
                    // The MapManager is looked up by tag on every matching instance. If it is
                    // missing, an error is logged but notifications have already been posted.
                    MM.SetNotificationsIcons(instances[i].startQuests, true);
                    MM.SetNotificationsIcons(instances[i].completeQuests, false);
                }
                else
                {
                    Debug.LogError("Lamplight Error: No Map Found");
                }
            }
        }
        manager.ExecuteComplete();
        eventCounter++;
    }

    public void DoReset()
    {
        eventCounter = 0;
    }
}
