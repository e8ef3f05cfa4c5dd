/*
 * Counts down the time from TimeLeftToBeatDevs and shows it as HH:MM. Each digit position can
 * drive several sprites at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class DigitalClock : MonoBehaviour
{
    public List<tk2dSprite> digitA;
    public List<tk2dSprite> digitB;
    public List<tk2dSprite> digitC;
    public List<tk2dSprite> digitD;
    float timeRemaining;
    int hoursRemaining, minutesRemaining, minutesLastFrame;

	// Use this for initialization
	void Start ()
    {
        SyncTime();
	}
	
	// Update is called once per frame
	void Update ()
    {
        minutesLastFrame = minutesRemaining;
        

        timeRemaining = Mathf.Max(timeRemaining - Time.deltaTime, 0.0f);
        int seconds = Mathf.CeilToInt(timeRemaining);
        // The ceiling of the seconds is rounded down to a whole minute. For example, 3725.3 s
        // gives 3726 and then 3720, which is 1 hour and 2 minutes, shown as 01:02.
        seconds -= seconds % 60;
        hoursRemaining = (seconds - (seconds % 3600)) / 3600;
        minutesRemaining = (seconds - (hoursRemaining * 3600)) / 60;

        // Sprites are changed only when the minute value differs from the previous frame.
        if (minutesLastFrame != minutesRemaining)
        {
            for (int i = 0; i < digitA.Count; i++)
            {
                // For hours of 9 or less, the tens digit is "0" and the units digit is the whole
                // value. For example, 7 shows as "0" and "7".
                digitA[i].SetSprite(hoursRemaining > 9 ? hoursRemaining.ToString()[0].ToString() : "0");
            }

            for (int i = 0; i < digitB.Count; i++)
            {
                digitB[i].SetSprite(hoursRemaining > 9 ? hoursRemaining.ToString()[1].ToString() : hoursRemaining.ToString());
            }

            for (int i = 0; i < digitC.Count; i++)
            {
                digitC[i].SetSprite(minutesRemaining > 9 ? minutesRemaining.ToString()[0].ToString() : "0");
            }

            for (int i = 0; i < digitD.Count; i++)
            {
                digitD[i].SetSprite(minutesRemaining > 9 ? minutesRemaining.ToString()[1].ToString() : minutesRemaining.ToString());
            }
        }
	}

    void SyncTime()
    {
        timeRemaining = GameStats.stats.TimeLeftToBeatDevs();
    }
}
