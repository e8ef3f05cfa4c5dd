/*
 * Runs one quick-time button prompt. Setup stores the type, timings and button names, shows the
 * prompt on the static HelmetUI and subscribes onComplete. Each Update waits out the reveal delay,
 * then counts down the fail timer and compares this frame's Cache, Cancel and Interact inputs with
 * the expected names. Single needs one correct press, Multiple needs the names pressed in order,
 * and Mash needs score to reach 1 by pressing faster than it drains. Completion invokes
 * CompleteAction with progress and total; Delete then destroys the object, except for a failed
 * tutorial event, which resets and reappears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ButtonEventInfo
{
    public ButtonEvent.ButtonType buttonType;
    public float mashButtonScoreRate;
    public float mashButtonDropRate;
    public float failTime;
    public List<string> buttonInputs;
}

public class ButtonEvent : MonoBehaviour {

    /// <summary>
    /// Must be assigned before any Setup call, since Setup and Reset both draw through it.
    /// </summary>
    public static HelmetUI ui;

    /// <summary>
    /// Receives progress and total. Success sends 1,1 for Single and Mash; Multiple and failures
    /// send buttonIndex and the name count.
    /// </summary>
    Action<int, int> CompleteAction;
    Action<float> OnMash;
    Action OnCorrectMultipleInput;
    Action CorrectButtonAction;
    Action IncorrectButtonAction;

    string[] buttonPresses;

    string[] buttonTexts;

    int buttonIndex;

    float countDownTimer;
    float savedCountDownTime;

    float scoreTarget;
    float score;

    float savedRevealTime;
    float buttonRevealDelay;

    float myScoreRate;
    float myDropRate;

    bool isTutorial;
    bool isFakeBoss;

    public enum ButtonType
    {
        Single,
        Multiple,
        Mash
    }

    ButtonType myType;

    public int ButtonIndex { get { return buttonIndex; } }
    public float FailTime { get { return countDownTimer; } }
    public bool IsTutorial { get { return isTutorial; } }

	public void Setup(ButtonType newType, float startingScore, float scoreRate, float dropRate, float revealTime, float failTime, bool tutorial, bool fakeBoss, Action<int, int> onComplete, params string[] buttonNames)
    {
        if (revealTime < 1.124f)
        {
            LevelAudioManager.Play("Warning Beep", revealTime, false);
        }
        else
        {
            LevelAudioManager.Play("Warning Beep");
        }

        isTutorial = tutorial;

        isFakeBoss = fakeBoss;
        // A non-positive revealTime leaves buttonRevealDelay unchanged, so on a fresh component
        // the countdown starts immediately.
        if(revealTime > 0)
        {
            buttonRevealDelay = revealTime;
            savedRevealTime = revealTime;
        }

        countDownTimer = failTime;
        savedCountDownTime = failTime;

        myType = newType;

        buttonTexts = buttonNames;

        // The rates matter only for Mash; other types ignore them.
        if(myType == ButtonType.Mash)
        {
            myDropRate = dropRate;
            myScoreRate = scoreRate;
        }

        score = startingScore;
        // The target starts equal to the score so the score does not jump on the first frame.
        scoreTarget = score;

        ui.NewEvent(myType, this, buttonTexts, buttonRevealDelay, false);

        if (onComplete != null)
        {
            // Added with +=, as AttachToOnComplete also does, so a handler subscribed both ways
            // fires twice.
            CompleteAction += onComplete;
        }

        // One slot for each of the three inputs read in Update.
        buttonPresses = new string[3];
    }

	void Update () 
    {
        // The decrement and the check run in the same frame, so the countdown begins the frame the
        // reveal delay crosses zero.
        if (buttonRevealDelay > 0)
        {
            buttonRevealDelay -= Time.deltaTime;
        }

        if (buttonRevealDelay <= 0)
        {
            countDownTimer -= Time.deltaTime;

            // On timeout the progress reached so far is reported before the event is deleted.
            if (countDownTimer <= 0)
            {
                if (CompleteAction != null)
                {
                    CompleteAction(buttonIndex, buttonTexts.Length);
                }

                LevelAudioManager.Play("UI Fail");

                Delete(false);
                return;
            }

            // An empty string means not pressed. buttonTexts are compared against these exact
            // names, so they must be Cache, Cancel or Interact.
            buttonPresses[0] = GameInputManager.CacheInput ? "Cache" : string.Empty;
            buttonPresses[1] = GameInputManager.CancelInput ? "Cancel" : string.Empty;
            buttonPresses[2] = GameInputManager.InteractInput ? "Interact" : string.Empty;

            // main button loop
            switch (myType)
            {
                case ButtonType.Single:
                    // No break follows a correct press, so other inputs pressed in the same frame
                    // are still checked; Destroy takes effect only after the frame.
                    for (int i = 0; i < buttonPresses.Length; i++)
                    {
                        if (buttonPresses[i] == buttonTexts[0])
                        {
                            LevelAudioManager.Play("UI Button Press Correct");

                            LevelAudioManager.Play("UI Success");

                            if (CorrectButtonAction != null)
                            {
                                CorrectButtonAction();
                            }

                            if (CompleteAction != null)
                            {
                                CompleteAction(1, 1);
                            }

                            Delete(true);

                        }
                        else if(buttonPresses[i] != string.Empty)
                        {
                            LevelAudioManager.Play("UI Error");

                            // Each wrong press costs 0.2 s and the UI timer is updated to match.
                            countDownTimer -= 0.2f;
                            ui.ChangeTimeLeft(countDownTimer);

                            if (IncorrectButtonAction != null)
                            {
                                IncorrectButtonAction();
                            }
                        }
                    }
                    break;
                case ButtonType.Multiple:
                    // In fake-boss mode any press at all fails the event.
                    if (isFakeBoss)
                    {
                        for (int i = 0; i < buttonPresses.Length; i++)
                        {
                            if (buttonPresses[i] != string.Empty)
                            {
                                LevelAudioManager.Play("UI Error");

                                if (CompleteAction != null)
                                {
                                    CompleteAction(buttonIndex, buttonTexts.Length);
                                }
                                Delete(false);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < buttonPresses.Length; i++)
                        {
                            // Example: with names Cache then Interact, Cache moves the index to 1
                            // and a later Interact makes it 2, completing with 2,2. The break
                            // limits progress to one step per frame.
                            if (buttonPresses[i] == buttonTexts[buttonIndex])
                            {
                                if (CorrectButtonAction != null)
                                {
                                    CorrectButtonAction();
                                }

                                LevelAudioManager.Play("UI Button Press Correct");

                                buttonIndex += 1;

                                if (buttonIndex >= buttonTexts.Length)
                                {
                                    LevelAudioManager.Play("UI Success");

                                    if (CompleteAction != null)
                                    {
                                        CompleteAction(buttonIndex, buttonTexts.Length);
                                    }

                                    Delete(true);
                                }
                                break;
                            }
                            else if (buttonPresses[i] != string.Empty)
                            {
                                LevelAudioManager.Play("UI Error");

                                countDownTimer -= 0.2f;
                                ui.ChangeTimeLeft(countDownTimer);

                                if (IncorrectButtonAction != null)
                                {
                                    IncorrectButtonAction();
                                }

                                // reset button loop
                                buttonIndex = 0;
                            }
                        }
                    }
                    break;
                case ButtonType.Mash:
                    // The target drains at dropRate per second, floored at 0, and the score chases
                    // it by at most 1 per second. For example, score 0.5, target 0.9 and deltaTime
                    // 0.02 give a score of 0.52.
                    scoreTarget -= myDropRate * Time.deltaTime;
                    scoreTarget = Mathf.Max(0, scoreTarget);

                    score = Mathf.MoveTowards(score, scoreTarget, Time.deltaTime);

                    for (int i = 0; i < buttonPresses.Length; i++)
                    {
                        if (buttonPresses[i] == buttonTexts[0])
                        {
                            LevelAudioManager.Play("UI Button Press Correct");

                            // Each correct press lifts the target by scoreRate with no upper
                            // limit, so the score keeps rising toward it until it reaches 1.
                            scoreTarget += myScoreRate;

                            if (CorrectButtonAction != null)
                            {
                                CorrectButtonAction();
                            }
                        }
                        else if (buttonPresses[i] != string.Empty)
                        {
                            LevelAudioManager.Play("UI Error");

                            countDownTimer -= 0.2f;
                            ui.ChangeTimeLeft(countDownTimer);

                            if (IncorrectButtonAction != null)
                            {
                                IncorrectButtonAction();
                            }
                        }
                    }

                    if (OnMash != null)
                    {
                        OnMash(score);
                    }

                    // The score reaching 1 wins, and CompleteAction reports 1,1 as for Single.
                    if (score >= 1)
                    {
                        LevelAudioManager.Play("UI Success");

                        if (CompleteAction != null)
                        {
                            CompleteAction(1, 1);
                        }

                        Delete(true);
                    }
                    break;
            }
        }
	}

    public void Delete(bool win)
    {
        // A win always destroys the event; a loss destroys it unless it is a tutorial, which
        // resets instead.
        if (win)
        {
            Destroy(this.gameObject);
        }
        else if (!isTutorial)
        {
            Destroy(this.gameObject);
        }
        else
        {
            Reset();
        }
    }

    public void AttachToMashScore(System.Action<float> MashFeedback)
    {
        OnMash += MashFeedback;
    }

    public void DetachFromMashScore(System.Action<float> MashFeedback)
    {
        OnMash -= MashFeedback;
    }

	public void AttachToOnComplete(System.Action<int, int> onComplete)
	{
		CompleteAction += onComplete;
	}

	public void DetachFromOnComplete(System.Action<int, int> onComplete)
	{
		CompleteAction -= onComplete;
	}


    public void AttachToCorrectButtonPress(System.Action onButtonPress)
    {
        CorrectButtonAction += onButtonPress;
    }

    public void DetachFromCorrectButtonPress(System.Action onButtonPress)
    {
        CorrectButtonAction -= onButtonPress;
    }

    public void AttachToIncorrectButtonPress(System.Action onButtonPress)
    {
        IncorrectButtonAction += onButtonPress;
    }

    public void DetachFromIncorrectButtonPress(System.Action onButtonPress)
    {
        IncorrectButtonAction -= onButtonPress;
    }

    /// <summary>
    /// Restores the timer and reveal delay, zeroes the index and scores rather than restoring
    /// startingScore, and shows the event again with the flag set to true.
    /// </summary>
    void Reset()
    {
        countDownTimer = savedCountDownTime;
        buttonIndex = 0;
        score = 0;
        scoreTarget = 0;

        if (savedRevealTime > 0)
        {
            buttonRevealDelay = savedRevealTime;
        }

        ui.NewEvent(myType, this, buttonTexts, buttonRevealDelay, true);
    }
}
