using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fires myTurrets[i] on ticks where shotTimings[i] is true. Each timings list needs at least
/// ticksPerLoop entries.
/// </summary>
public class TurretSynchroniser : MonoBehaviour {

    /*Helper class for the inspector*/
    [System.Serializable]
    public class Shots
    {
        public List<bool> timings = new List<bool>();
    }

    /*Turret sync can be looped, repeat for a number of loops, or played one the the turrets are reset*/
    public enum PlayType
    {
        Loop,
        Repeats,
        Single
    };

    public GUISkin skin;
    public PlayType playType;

    public List<Turrets> myTurrets = new List<Turrets>();
    public List<Shots> shotTimings = new List<Shots>();

    /*Settings for each synchronisation*/
    public int numberOfRepeats;
    public int ticksPerLoop;
    int currentTick;
    int repeatsLeft;

    public bool playing = false;
    public float secondsPerTick;
    float timeToNextTick;


    // Update is called once per frame
    void Update () {
        if (playing)
        {
            timeToNextTick -= Time.deltaTime;

            if (timeToNextTick <= 0f)
            {
                // A sequence starts on tick 0 with no repeats left over from the last one.
                if (currentTick == 0 && repeatsLeft < 1)
                    repeatsLeft = numberOfRepeats;

                for (int i = 0; i < shotTimings.Count; i++)
                {
                    if (shotTimings[i].timings[currentTick] == true)
                    {
                        myTurrets[i].CreateBullet();
                    }
                }

                timeToNextTick = secondsPerTick;
                currentTick++;

                // Wraps after tick ticksPerLoop - 1. Single, or Repeats with none left, also
                // disables this component until Play.
                if (currentTick > ticksPerLoop - 1)
                {
                    repeatsLeft--;
                    if (playType == PlayType.Single || (playType == PlayType.Repeats && repeatsLeft < 1))
                    {
                        playing = false;
                      
						this.enabled = false;
                    }

                    currentTick = 0;
                }
            }
        }
	}

    /// <summary>
    /// Resumes from currentTick, which is 0 after a finished sequence.
    /// </summary>
    public void Play()
    {
		this.enabled = true;

        playing = true;
    }
}
