/*
 * Serializable data for one banner: description text, how long it shows, and quest and main-quest
 * flags, all set by one constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class BannerInfo
{
    public string description;
    public float timedBannerDuration;
    public bool quest;
    public bool mainQuest;

    public BannerInfo(string title, float duration, bool isQuest, bool isMainQuest)
    {
        description = title;
        timedBannerDuration = duration;
        quest = isQuest;
        mainQuest = isMainQuest;
    }
}
