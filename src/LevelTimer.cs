/*
 * Counts down a challenge-room time limit after a start delay and shows the remaining seconds on a
 * child TextMesh. It listens to the death and respawn delegates of the object tagged Player. A
 * death while time remains pauses the countdown until the next respawn. Once time has run out, the
 * next death plays the fail animation if one is assigned, and otherwise ends the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LevelTimer : MonoBehaviour
{
    [Tooltip("How long after the level is loaded should the timer start")]
    public float initialDelay = 5.0f;
    [Tooltip("How much time the player has to complete the map (in seconds)")]
    public float timerStartTime = 180.0f;

    TextMesh timerText;
    [Tooltip("Animation to play if time runs out")]
    public Animation failAnim;
    float timeLeft;
    bool timerActive;
    bool pausingTimer;

    /// <summary>
    /// Start runs as a coroutine, so the countdown only begins initialDelay seconds after load; the
    /// starting time is read from PlayerPrefs, 120 if unset.
    /// </summary>
    IEnumerator Start()
    {
        PlayerMechanics player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMechanics>();
        player.DeathDelegate += OnPlayerDeath;
        player.RespawnDelegate += OnPlayerRespawn;

        timerText = GetComponentInChildren<TextMesh>();
        timeLeft = PlayerPrefs.GetInt("ChallengeRoomTime", 120);
        timerText.text = "Time Remaining: " + timeLeft.ToString("F1") + "s";
        yield return new WaitForSeconds(initialDelay);
        timerActive = true;
    }

    void Update()
    {

        if (timerActive)
        {
            if (!pausingTimer)
            {
                timeLeft -= Time.deltaTime;

                timerText.text = "Time Remaining: " + timeLeft.ToString("F1") + "s";

                if (timeLeft <= 10)
                {
                    // Under ten seconds the text blinks, visible for half of each quarter second:
                    // at 9.9s the remainder is 0.15 so it shows, and at 9.8s it is 0.05 so it
                    // hides.
                    timerText.renderer.enabled = (timeLeft % 0.25f > 0.125f);

                    if (timeLeft <= 0)
                    {
                        // The text is forced visible so the final message never stays hidden by
                        // the blink.
                        timerText.renderer.enabled = true;
                        timerText.text = "Last Life... Make it Count!";
                        timerActive = false;
                    }
                }
            }
        }
    }

    void OnPlayerDeath()
    {
        if (timeLeft > 0)
        {
            pausingTimer = true;
            return;
        }

        if (failAnim)
        {
            failAnim.Play("ChallengeRoomChallengeFail");
            return;
        }

        GameStats.stats.EndLevel(Application.loadedLevelName, "DemoStartScreen", false, false, false, 1);
    }

    void OnPlayerRespawn()
    {
        pausingTimer = false;
    }
}
