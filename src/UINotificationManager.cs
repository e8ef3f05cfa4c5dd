/*
 * Keeps the pool of notification slots and decides when to show a new message. Each UINotification
 * adds itself to the static manager's list from its Start, so this Awake must have run first.
 * NewNotification fills the first free slot and pushes every slot in use up, giving only the new
 * one a timed slide-out. While the player is locked or a cinematic letterbox is showing, messages
 * other than FakeBoss are queued, and one coroutine shows them once control returns.
 * HighestPriorityNotification reads the slots in use and ClearNotifications dismisses them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UINotificationManager : MonoBehaviour
{
    private List<UINotification> notificationList;

    struct OutstandingNotification
    {
        public NotificationType type;
        public string content;
        public string objectID;

        public OutstandingNotification(NotificationType newType, string newContent, string newObjectID)
        {
            type = newType;
            content = newContent;
            objectID = newObjectID;
        }
    }

    private List<OutstandingNotification> outstandingNotifications;

    /// <summary>
    /// Holds the static instance set in Awake; every static method reaches the lists and tuning
    /// values through it. The most recently awakened manager is the one used.
    /// </summary>
    private static UINotificationManager manager;
    public AnimationCurve pushCurve;
    public AnimationCurve slideCurve;
    public Vector2 additionalSpacing;
    public float pushTime;
    public float slideTime;
    /// <summary>
    /// Seconds the newest notification stays up before its timed slide, passed to Push as
    /// screenTime.
    /// </summary>
    private float onScreenTime = 4f;

    /// <summary>
    /// Set while the queue coroutine runs, so further queued messages join the list instead of
    /// starting a second coroutine.
    /// </summary>
    private bool waitingForNotificationAvailability;

    public enum NotificationType
    {
        /// <summary>
        /// HighestPriorityNotification compares these numeric values, so reordering them changes
        /// which notification wins.
        /// </summary>
        None = 0,
        Memory = 1,
        Item = 2,
        Quest = 3,
        PrimaryQuest = 4,
        QuestComplete = 5,
        PrimaryQuestComplete = 6,
        ChallengeRoomChallenge = 7,
        FakeBoss = 8,
        DLCStore = 9
    }

    // Use this for initialization
    void Awake()
    {
        manager = this;
        notificationList = new List<UINotification>();
        outstandingNotifications = new List<OutstandingNotification>();
    }

    #region [ Public Methods ]

    public static void AddNotificationToList(UINotification noti)
    {
        manager.notificationList.Add(noti);
    }

    public static bool NewNotification(NotificationType type, string content, string objectID)
    {
        // Returns true only when a free slot was filled. If every slot is in use, the message is
        // dropped and the method falls through to false.
        if (manager.NotificationsAllowed())
        {
            for (int i = 0; i < manager.notificationList.Count; i++)
            {
                if (!manager.notificationList[i].InUse)
                {
                    manager.notificationList[i].Setup(type, content, objectID, manager.additionalSpacing);

                    // Move all notification slots up
                    for (int j = 0; j < manager.notificationList.Count; j++)
                    {
                        // Setup has already marked the new slot in use, so it is pushed too, with
                        // the timed slide added; older slots just rise by one step.
                        if (manager.notificationList[j].InUse)
                        {
                            if (j == i)
                            {
                                manager.notificationList[j].Push(manager.pushTime, manager.slideTime, manager.onScreenTime,
                                                               manager.pushCurve, manager.slideCurve);
                            }
                            else
                            {
                                manager.notificationList[j].Push(manager.pushTime, manager.pushCurve);
                            }
                        }
                    }
                    return true;
                }
            }
        }
        else
        {
            // special case for fake boss items
            if (type == NotificationType.FakeBoss)
            {
                // A FakeBoss message is shown at once even while control is locked, using the same
                // slot search and pushes as above.
                for (int i = 0; i < manager.notificationList.Count; i++)
                {
                    if (!manager.notificationList[i].InUse)
                    {
                        manager.notificationList[i].Setup(type, content, objectID, manager.additionalSpacing);

                        // Move all notification slots up
                        for (int j = 0; j < manager.notificationList.Count; j++)
                        {
                            if (manager.notificationList[j].InUse)
                            {
                                if (j == i)
                                {
                                    manager.notificationList[j].Push(manager.pushTime, manager.slideTime, manager.onScreenTime,
                                                                   manager.pushCurve, manager.slideCurve);
                                }
                                else
                                {
                                    manager.notificationList[j].Push(manager.pushTime, manager.pushCurve);
                                }
                            }
                        }
                        return true;
                    }
                }
            }
            else
            {
                // instead of giving a notification, add it to an outstanding notification; waiting for control back to the player
                manager.AddOutstandingNotification(new OutstandingNotification(type, content, objectID));

                // Returns false for a queued message even though it will be shown later.
                return false;
            }
        }
		
		return false;
    }

    bool NotificationsAllowed()
    {
        // If there is no Player-tagged object, the player counts as unlocked. Otherwise the
        // controller must have no lock time left and must not be locked.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player)
        {
            PlayerController playerCont = player.GetComponent<PlayerController>();

            if (playerCont.GetLockControlsTime > 0f || playerCont.PlayerLocked)
                return false;
        }

        if (CinematicLetterbox.lerpAmount > 0f)
            return false;

        return true;
    }

    void AddOutstandingNotification(OutstandingNotification noti)
    {
        outstandingNotifications.Add(noti);
        if (!waitingForNotificationAvailability)
        {
            waitingForNotificationAvailability = true;
            StartCoroutine(WaitForNotifications());
        }
    }

    IEnumerator WaitForNotifications()
    {
        // The player is looked up once; if none exists, only the letterbox keeps the wait going.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        PlayerController playerCont = null;
        if (player)
        {
            playerCont = player.GetComponent<PlayerController>();
        }


        while ((playerCont && (playerCont.GetLockControlsTime > 0f || playerCont.PlayerLocked)) ||
               CinematicLetterbox.lerpAmount > 0f)
        {
            // The condition is checked again on every frame until control is back.
            yield return false;
        }

        // Queued messages are shown in order within the same frame, each in the first free slot
        // with the pushes above. A message that finds no free slot is skipped and then discarded
        // by the Clear below.
        for (int o = 0; o < outstandingNotifications.Count; o++)
        {
            for (int i = 0; i < notificationList.Count; i++)
            {
                if (!notificationList[i].InUse)
                {
                    notificationList[i].Setup(outstandingNotifications[o].type, outstandingNotifications[o].content, outstandingNotifications[o].objectID, additionalSpacing);

                    // Move all notification slots up
                    for (int j = 0; j < notificationList.Count; j++)
                    {
                        if (notificationList[j].InUse)
                        {
                            if (j == i)
                            {
                                notificationList[j].Push(manager.pushTime, manager.slideTime, manager.onScreenTime,
                                                               manager.pushCurve, manager.slideCurve);
                            }
                            else
                            {
                                notificationList[j].Push(manager.pushTime, manager.pushCurve);
                            }
                        }
                    }
                    break;
                }
            }
        }

        outstandingNotifications.Clear();
        waitingForNotificationAvailability = false;
    }

    public static string HighestPriorityNotification()
    {
        NotificationType priority = NotificationType.None;
        int notiIndex = -1;

        for (int i = 0; i < manager.notificationList.Count; i++)
        {
            if (manager.notificationList[i].InUse)
            {
                // Only Memory, Item, Quest and PrimaryQuest (values below 5) are considered, and
                // an in-use None never wins, since 0 > 0 is false.
                if ((int)manager.notificationList[i].NotificationType < (int)NotificationType.QuestComplete)
                {
                    if ((int)manager.notificationList[i].NotificationType > (int)priority)
                    {
                        notiIndex = i;

                        // PrimaryQuest records its priority as Quest, so a later Quest cannot beat
                        // it but a later PrimaryQuest replaces it. For example, slots Item,
                        // PrimaryQuest, Quest give "Quest#" plus the PrimaryQuest slot's ID.
                        if (manager.notificationList[i].NotificationType == NotificationType.PrimaryQuest)
                            priority = NotificationType.Quest;
                        else
                            priority = manager.notificationList[i].NotificationType;
                    }
                }
            }
        }

        // With no qualifying slot the result is just "None".
        if (notiIndex > -1)
            return priority.ToString() + "#" + manager.notificationList[notiIndex].ObjectID;
        else
            return priority.ToString();
    }

    public static void ClearNotifications()
    {
        for (int i = 0; i < manager.notificationList.Count; i++)
        {
            if (manager.notificationList[i].InUse)
            {
                // Each slot in use slides out from its current x and is marked free when that
                // slide ends.
                manager.notificationList[i].Slide(manager.slideTime, manager.slideCurve);
            }
        }
    }


    #endregion
}
