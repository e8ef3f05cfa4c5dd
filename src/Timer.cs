/*
 * Shows a countdown by posing the TimerCountdown animation at a chosen normalized time each frame
 * instead of letting it play. StartTimer poses it at 1 and enters the power-up state, where Update
 * rewinds it to 0 over powerUpTime while fading the shell in. The countdown state then advances it
 * from 0 to 1 over the given length, plays the shell's own animation and switches off. SetTime
 * jumps to a given remaining time, and ForceEndTimer hides the shell and stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class Timer : MonoBehaviour {

    /// <summary>
    /// Update dispatches on this state. Off does nothing, so a finished or forced-off timer stays
    /// posed where it was left.
    /// </summary>
    private enum TimerStates
    {
        Off,
        PoweringUp,
        CountingDown
    }

    #region [ Private Vars ]
    private TimerStates timerState = TimerStates.Off;

    private float powerUpTime = .25f;
    private float powerDownTime = .1f;

    private float countdownTime;
    private float countdownTimer;

    private float segmentAnimationTime;

    private List<float> segmentAnimationBeginTimes = new List<float>();
    private int segmentIndexCounter;
    private List<tk2dAnimationAdapter> segments = new List<tk2dAnimationAdapter>();
    private tk2dAnimationAdapter timerShell;

    private Animation myAnim;
    #endregion

    // Use this for initialization
    void Start()
    {
        // setup
        timerShell = transform.FindChild("Shell").GetComponent<tk2dAnimationAdapter>();

        // get references
        myAnim = animation;
    }

    // Update is called once per frame
    void Update()
    {
        switch (timerState)
        {
            case TimerStates.Off:
                break;
            case TimerStates.PoweringUp:
                PoweringUp();
                break;
            case TimerStates.CountingDown:
                Countdown();
                break;
        }
    }

    #region [ Public Functions ]

    public void StartTimer(float timerLength)
    {
        timerState = TimerStates.PoweringUp;
        countdownTime = timerLength;

        // setup time counters
        segmentAnimationBeginTimes.Clear();
        float totalAnimTime = countdownTime / 12f;

        for (int i = 0; i < 12; i++)
        {
            segmentAnimationBeginTimes.Add(timerLength - ((i + 1) * totalAnimTime) + segmentAnimationTime);
        }

        timerShell.color = Color.clear;

        // reset the ball countdown animation
        myAnim["TimerCountdown"].normalizedTime = 1f;
        // The pose at 1 is where PoweringUp starts rewinding from. Enabling, sampling and
        // disabling again applies that pose once without the clip playing on by itself.
        myAnim["TimerCountdown"].weight = 1f;
        myAnim["TimerCountdown"].enabled = true;
        myAnim.Sample();
        myAnim["TimerCountdown"].enabled = false;

    }

    public void SetTime(float newT)
    {
        // newT is the time left: with countdownTime 10 and newT 4, countdownTimer becomes 6 and
        // the pose 0.6. The state is not changed, so a running Countdown carries on from 6.
        countdownTimer = countdownTime - newT;
        float lerper = countdownTimer / countdownTime;

        myAnim["TimerCountdown"].normalizedTime = lerper;
        myAnim["TimerCountdown"].enabled = true;
        myAnim.Sample();
        myAnim["TimerCountdown"].enabled = false;

        if (lerper >= 1f)
        {
            // end of countdown
            timerShell.animation.Play();
            timerState = TimerStates.Off;
        }
    }

    #endregion

    #region [ Timer FSM ]

    void PoweringUp()
    {
        // Rewinds by deltaTime/powerUpTime per frame, clamped at 0. At 60 fps with 0.25 that is
        // about 0.067 a frame, or roughly 15 frames, while the shell's alpha rises as 1 - lerper.
        float lerper = Mathf.Max(myAnim["TimerCountdown"].normalizedTime - Time.deltaTime / powerUpTime, 0f);
        timerShell.color = new Color(1f, 1f, 1f, 1f - lerper);

        myAnim["TimerCountdown"].normalizedTime = lerper;
        myAnim["TimerCountdown"].enabled = true;
        myAnim.Sample();
        myAnim["TimerCountdown"].enabled = false;

        if (lerper <= 0f)
        {
            // time to start
            BeginCountdown();
        }
    }

    void BeginCountdown()
    {
        timerState = TimerStates.CountingDown;

        // Starting at powerUpTime counts the power-up toward the length: with a length of 10 the
        // pose starts at 0.025 and reaches 1 after 9.75 more seconds.
        countdownTimer = powerUpTime;

        segmentIndexCounter = 0;
    }

    void Countdown()
    {
        countdownTimer += Time.deltaTime;
        float lerper = countdownTimer / countdownTime;

        myAnim["TimerCountdown"].normalizedTime = lerper;
        myAnim["TimerCountdown"].enabled = true;
        myAnim.Sample();
        myAnim["TimerCountdown"].enabled = false;

        if (lerper >= 1f)
        {
            // end of countdown
            timerShell.animation.Play();
            timerState = TimerStates.Off;
        }
    }

    #endregion

    #region [ Public Functions ]

    public void ForceEndTimer()
    {
        timerState = TimerStates.Off;

        timerShell.color = Color.clear;

        myAnim["TimerCountdown"].normalizedTime = 1f;
        myAnim["TimerCountdown"].enabled = true;
        myAnim.Sample();
        myAnim["TimerCountdown"].enabled = false;
    }
    #endregion
}
