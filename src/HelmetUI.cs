/*
 * Drives the on-screen prompts for a ButtonEvent. NewEvent assigns button animations to the
 * sprites and subscribes Ended, then either runs the WarningMessage flash or goes straight to
 * SetupButtons and starts the timer. SetupButtons subscribes the press handlers and lays the
 * sprites out for the event type. For Multiple events each sprite keeps a score that NextButton
 * raises and BackToBeginning lowers, and FormatButton turns that score into alpha, scale and
 * position. Ended undoes the subscriptions and layout, then plays the Pass or Fail colour flash.
 */
using UnityEngine;
using System.Collections;

public class HelmetUI : MonoBehaviour
{
    [System.Serializable]
    public class buttonInfo
    {
        public tk2dSprite sprite;
        /// <summary>
        /// Layout score for Multiple events, fed through buttonEvaluation in FormatButton. It
        /// starts at 0.75 for sprite 0 and drops by 0.25 per button further down the sequence.
        /// </summary>
        public float currentScore;
    }

    public Timer timer;

    public tk2dSprite mashBarCentre;
    public tk2dSprite mashBar1;
    public tk2dSprite mashBar2;

    public AnimationCurve warningCurve;
    public tk2dSprite[] warningSprites;
    public Color normalColour;
    public Color warningColour;
    public tk2dSprite warningSprite;

    public ParticleSystem correctPressParticle;
    public ParticleSystem incorrectPressParticle;
    
    public buttonInfo[] buttons;
    public Animation chevrons;
    Transform speedOMeter;
    Transform revolutionMeter;
    Transform radarSweep;
    public AnimationCurve buttonEvaluation;
    public Vector3 buttonCentreLocation;
    public Vector3 buttonEdgeLocationL;
    public Vector3 buttonEdgeLocationR;

    int numberOfButtons;
    ButtonEvent currentControllingEvent;
    ButtonEvent.ButtonType currentEventType;
    
    void Start()
    {
        // Registers this instance in a static field on ButtonEvent.
        ButtonEvent.ui = this;

        for ( int i = 0; i < buttons.Length; i++ )
        {
            // All prompt sprites start fully transparent until an event shows them.
            buttons[i].sprite.color = Color.clear;
        }
    }

    public void NewEvent( ButtonEvent.ButtonType type, ButtonEvent newEvent, string[] newButtons, float warningMessageTime, bool reset = false )
    {
        currentEventType = type;
        currentControllingEvent = newEvent;
        numberOfButtons = newButtons.Length;

        // With reset set, the sprite animations and the OnComplete subscription from the earlier
        // call are kept as they are.
        if ( !reset )
        {
            // Sprite 0 shows button 0, and every later pair of sprites shows one button. Sprites 1
            // and 2 show button 1, and sprites 3 and 4 show button 2. With 3 buttons the loop
            // breaks at sprite 5, so 2*3-1 = 5 sprites are used, matching the count SetupButtons
            // and the coroutines use.
            int pair = 0;
            for (int i = 0; i < buttons.Length; i++)
            {
                if (i % 2 > 0)
                {
                    pair++;
                    if (pair >= newButtons.Length)
                    {
                        break;
                    }
                }
                buttons[i].sprite.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName(newButtons[pair], true, false) + "_LARGE");
            }

            currentControllingEvent.AttachToOnComplete( Ended );
        }

        if ( warningMessageTime > 0f )
        {
            // The timer starts only after the warning flash finishes, inside WarningMessage.
            StartCoroutine( WarningMessage( warningMessageTime, newEvent.FailTime ) );
        }
        else
        {
            SetupButtons();
            timer.StartTimer( newEvent.FailTime );
        }
    }

    public void ChangeTimeLeft( float newTime )
    {
        timer.SetTime( newTime );
    }

    void SetupButtons()
    {
        currentControllingEvent.AttachToCorrectButtonPress( CorrectInput );
        currentControllingEvent.AttachToIncorrectButtonPress( IncorrectInput );
        
        // Sprites not made visible here stay as Start or Ended left them, which is transparent.
        switch ( currentEventType )
        {
            case ButtonEvent.ButtonType.Single:
                buttons[0].sprite.color = Color.white;
                break;
            case ButtonEvent.ButtonType.Multiple:
                for ( int i = 0; i < buttons.Length; i++ )
                {
                    if ( i < numberOfButtons * 2 - 1 )
                    {
                        // Score is 0.75 minus 0.25 per step down the sequence. For i = 0 it is
                        // 0.75, for i = 1 and 2 it is 0.5, and for i = 3 and 4 it is 0.25. Even
                        // indices are laid out from the right edge and odd ones from the left.
                        buttons[i].currentScore = 0.75f - 0.25f * Mathf.CeilToInt(i / 2f);
                        FormatButton( buttons[i].sprite, buttons[i].sprite.transform, buttons[i].currentScore, i % 2 == 0 );
                    }
                    else
                    {
                        buttons[i].sprite.color = Color.clear;
                    }
                }
                break;
            case ButtonEvent.ButtonType.Mash:
                chevrons.Play( "ChevronsIn" );
                // The mash loop is queued so it starts only once ChevronsIn has finished.
                chevrons.PlayQueued( "MashChevrons" );
                buttons[0].sprite.color = Color.white;

                currentControllingEvent.AttachToMashScore( MashScore );
                break;
        }
    }

    void FormatButton ( tk2dSprite button, Transform buttonTrans, float score, bool right )
    {
        // The same curve value drives opacity, scale and position, so a sprite fades, shrinks and
        // slides toward its edge together.
        float evaluation = buttonEvaluation.Evaluate( score );
        button.color = new Color( 1f, 1f, 1f, buttonEvaluation.Evaluate( score ) );

        // Scores above 0.75 belong to a button that has moved past the front slot. A correct press
        // takes sprite 0 from 0.75 to 1.0, so it only slides between a point 0.3 below centre and
        // the centre, with no scale change.
        if ( score > 0.75f )
        {
            buttonTrans.localPosition = Vector3.Lerp( buttonCentreLocation + Vector3.down * 0.3f, buttonCentreLocation, evaluation );
        }
        else
        {
            button.scale = Vector3.Lerp( Vector3.one * 0.5f, Vector3.one, evaluation );
            if ( right )
            {
                buttonTrans.localPosition = Vector3.Lerp( buttonEdgeLocationR, buttonCentreLocation, evaluation );
            }
            else
            {
                buttonTrans.localPosition = Vector3.Lerp( buttonEdgeLocationL, buttonCentreLocation, evaluation );
            }
        }
    }

    void MashScore ( float score )
    {
        // Both bars stretch horizontally by the same mash score. Ended sets their width back to 0.
        mashBar1.scale = new Vector3( score, 1f, 1f );
        mashBar2.scale = new Vector3( score, 1f, 1f );
        mashBarCentre.color = Color.white;
    }

    void CorrectInput()
    {
        if ( correctPressParticle != null )
        {
            correctPressParticle.Emit(1);
        }
        if ( currentEventType == ButtonEvent.ButtonType.Multiple )
        {
            // Started by name so that Ended can stop it with StopCoroutine("NextButton").
            StartCoroutine( "NextButton" );
        }
    }

    void IncorrectInput()
    {
        if ( incorrectPressParticle != null )
        {
            incorrectPressParticle.Emit(1);
        }
        if ( currentEventType == ButtonEvent.ButtonType.Multiple )
        {
            // Started by name so that Ended can stop it with StopCoroutine("BackToBeginning").
            StartCoroutine( "BackToBeginning" );
        }
    }

    IEnumerator NextButton()
    {
        Transform[] buttonsTrans = new Transform[buttons.Length];
        for ( int i=0; i < buttonsTrans.Length; i++ )
        {
            buttonsTrans[i] = buttons[i].sprite.transform;
        }

        // Adds 0.25 in total to every active sprite at one unit per second, so the shift takes
        // about a quarter second. Mathf.Min trims the last frame so the total comes to exactly
        // 0.25.
        float scoreToGive = 0.25f;
        float givingScore = 0f;

        while ( scoreToGive > 0f )
        {           
            givingScore = Mathf.Min( Time.deltaTime, scoreToGive );
            scoreToGive -= givingScore;

            for ( int i = 0; i < buttons.Length; i++ )
            {
                if ( i < numberOfButtons * 2 - 1 )
                {
                    buttons[i].currentScore += givingScore;
                    FormatButton( buttons[i].sprite, buttonsTrans[i], buttons[i].currentScore, i % 2 == 0 );
                }
            }
            yield return false;
        }
    }

    IEnumerator BackToBeginning()
    {
        Transform[] buttonsTrans = new Transform[buttons.Length];
        for ( int i = 0; i < buttonsTrans.Length; i++ )
        {
            buttonsTrans[i] = buttons[i].sprite.transform;
        }

        // Removes 0.25 for each step of ButtonIndex at the same rate. For example, a ButtonIndex
        // of 2 takes away 0.5 over about half a second, which is the amount two NextButton runs
        // add.
        float scoreToTake = 0.25f * currentControllingEvent.ButtonIndex;
        float takingScore = 0f;

        while ( scoreToTake > 0f )
        {
            takingScore = Mathf.Min( Time.deltaTime, scoreToTake );
            scoreToTake -= takingScore;

            for ( int i = 0; i < buttons.Length; i++ )
            {
                if ( i < numberOfButtons * 2 - 1 )
                {
                    buttons[i].currentScore -= takingScore;
                    FormatButton( buttons[i].sprite, buttonsTrans[i], buttons[i].currentScore, i % 2 == 0 );
                }
            }
            yield return false;
        }
    }

    IEnumerator WarningMessage ( float time, float failTime )
    {
        if ( warningCurve != null )
        {
            // Stops any Pass flash still running, so the two do not both write to warningSprites.
            StopCoroutine( "Pass" );
            float t = 0f;
            float colLerp = 0f;
            while ( t < 1f )
            {
                // t goes from 0 to 1 over the given time in seconds. For example, with time 2,
                // each frame adds deltaTime/2.
                t = Mathf.MoveTowards( t, 1f, Time.deltaTime / time );
                colLerp = warningCurve.Evaluate( t );
                if ( colLerp > 0.5f )
                {
                    // Show the warning text
                    warningSprite.color = warningColour;
                }
                else
                {
                    // Hide the warning text
                    warningSprite.color = Color.clear;
                }
                for ( int i = 0; i < warningSprites.Length; i++ )
                {
                    warningSprites[i].color = Color.Lerp( normalColour, warningColour, colLerp );
                }
                yield return false;
            }
        }
        // If warningCurve is null there is no yield before this point, so setup and the timer
        // start at once inside the StartCoroutine call.
        SetupButtons();
        timer.StartTimer( failTime );
    }

    public void Ended( int numberCompleted, int numberRequired )
    {        
        for ( int i = 0; i < buttons.Length; i++ )
        {
            buttons[i].sprite.color = Color.clear;
        }

        timer.ForceEndTimer();

        switch ( currentEventType )
        {
            case ButtonEvent.ButtonType.Single:
                break;
            case ButtonEvent.ButtonType.Multiple:
                // Only named coroutines can be stopped this way, which is why NextButton and
                // BackToBeginning are started by string. Positions go back to centre so the next
                // event starts from a known layout.
                for ( int i = 0; i < buttons.Length; i++ )
                {
                    StopCoroutine( "NextButton" );
                    StopCoroutine( "BackToBeginning" );
                    buttons[i].sprite.transform.localPosition = buttonCentreLocation;
                    buttons[i].sprite.color = Color.clear;
                }
                break;
            case ButtonEvent.ButtonType.Mash:
                chevrons.CrossFade( "ChevronsOut", 0.5f );
                mashBar1.scale = new Vector3( 0f, 1f, 1f );
                mashBar2.scale = new Vector3( 0f, 1f, 1f );
                mashBarCentre.color = Color.clear;
                currentControllingEvent.DetachFromMashScore( MashScore );
                break;
        }

        currentControllingEvent.DetachFromCorrectButtonPress( CorrectInput );
        currentControllingEvent.DetachFromIncorrectButtonPress( IncorrectInput );

        if ( numberCompleted >= numberRequired )
        {
            currentControllingEvent.DetachFromOnComplete( Ended );
            StartCoroutine( "Pass" );
        }
        else
        {
            // Tutorial events keep Ended subscribed after a failure. Because NewEvent with reset
            // skips the subscription, a rerun of the event still reaches this method.
            if ( !currentControllingEvent.IsTutorial )
            {
                currentControllingEvent.DetachFromOnComplete( Ended );
            }
            StartCoroutine( "Fail" );
        }
    }

    IEnumerator Fail()
    {
        float t = 0f;
        float colLerp = 0f;
        while ( t < 1f )
        {
            // Runs for one second.
            t = Mathf.MoveTowards( t, 1f, Time.deltaTime );
            // Works out to 4t(1-t): 0 at both ends and 1 at t = 0.5. For example, t = 0.25 gives
            // 0.75, so the tint rises and falls back to normalColour.
            colLerp = Mathf.Lerp( Mathf.Lerp( 0f, 2f, t ), Mathf.Lerp( 2f, 0f, t ), t );
            // Red for the first half of each 0.334-second slice, which gives about three blinks.
            // At t = 1 the remainder is 0.332, so the sprite ends transparent.
            if ( t % 0.334f < 0.167f )
            {
                warningSprite.color = Color.red;
            }
            else
            {
                warningSprite.color = Color.clear;
            }
            for ( int i = 0; i < warningSprites.Length; i++ )
            {
                warningSprites[i].color = Color.Lerp( normalColour, new Color( 0.7f, 0.15f, 0.15f ), colLerp );
            }
            yield return false;
        }
    }

    IEnumerator Pass()
    {
        float t = 0f;
        float colLerp = 0f;
        while ( t < 1f )
        {
            t = Mathf.MoveTowards( t, 1f, Time.deltaTime );
            // Same rise-and-fall curve as Fail, using a green tint and no blinking.
            colLerp = Mathf.Lerp( Mathf.Lerp( 0f, 2f, t ), Mathf.Lerp( 2f, 0f, t ), t );
            for ( int i = 0; i < warningSprites.Length; i++ )
            {
                warningSprites[i].color = Color.Lerp( normalColour, new Color( 0.15f, 0.7f, 0.15f ), colLerp );
            }
            yield return false;
        }
    }
}
