/*
 * Drives a door by switching its child sprite animations between Open and Close clips and turning
 * its collider off while open. An animated change waits 0.4 seconds before switching the collider,
 * and a non-animated change switches it at once. A double-switch door needs two Open calls inside
 * a time window before it opens. A permanently solving door stores a key built from level, name
 * and position in the save data. When that key is found, Awake forces the door into its solved
 * state and later Open and Close calls only report state through the one-shot ReturnState
 * callback.
 */
using System;
using System.Collections;
using UnityEngine;
using SmoothMoves;

public class DoorScript : MonoBehaviour
{
    private ParticleSystem particleSys;
    private tk2dSprite doorFrame;
    private tk2dSpriteAnimator[] animatedSprites;
	private BoneAnimation[] bones;
    private float emissionRate;
    private float lifeTime;
    private bool particlesFadingOut;
    private bool particlesFadingIn;
    public float normalDoorWindow = 0.2f;
    public float cloneDoorWindow = 1f;
    
    public SolveScript solveObject;
	public bool open;
    public bool notControlledBySwitch;
	public bool doubleSwitch;
    public bool permanentlySolveDoor;
    private bool alreadyPermanentlySolved;
    public DoorSolveType solveType;
    public enum DoorSolveType {None, Open, Close};

    /// <summary>
    /// Number of Open calls on a double-switch door; Close resets it to 0, and so does the window
    /// ending with fewer than two calls.
    /// </summary>
    private int pulledDoors;
    /// <summary>
    /// One-shot listener: each branch that reports a state invokes it with the current open value
    /// and then sets it to null, so a caller must assign it again before each Open or Close it
    /// wants answered.
    /// </summary>
    public Action<bool> ReturnState;

    public bool AlreadyPermanentlySolved
    {
        get
        {
            return alreadyPermanentlySolved;
        }
    }

    void Awake()
    {
        animatedSprites = GetComponentsInChildren<tk2dSpriteAnimator>();
        
		// A double-switch door starts on the closed frame sprite and needs a child named "Sprite0"
		// holding a tk2dSprite.
		if (doubleSwitch)
		{
            doorFrame = transform.FindChild("Sprite0").GetComponent<tk2dSprite>();
			doorFrame.SetSprite("GEN3_DOORFRAME_02");
		}

        // The key joins level name, object name and position with commas; two doors with the same
        // name at the same position in one level would share a save entry.
        string name = Application.loadedLevelName + "," + gameObject.name + "," + gameObject.transform.position.x + "," + gameObject.transform.position.y + "," + gameObject.transform.position.z;

        if (permanentlySolveDoor)
        {
            if (GameStats.stats.save.CheckSolve(name))
            {
                // Clears autoplay so that when Start runs, the default clip does not replace the
                // clip that Solve starts below.
                for (int i = 0; i < animatedSprites.Length; i++)
                {
                    animatedSprites[i].playAutomatically = false;
                }

                Solve();
                return;
            }
            else
            {
                if (solveObject)
                {
                    // If the door is not yet saved as solved, it waits for solveObject to raise
                    // its permanent-solve event, which saves the key and solves the door.
                    solveObject.MyPermanentSolves += PermanentSolve;
                }

                return;
            }
        }

    }

    void PermanentSolve()
    {
        // Builds the same key format as Awake so the next load of the level finds this entry.
        string name = Application.loadedLevelName + "," + gameObject.name + "," + gameObject.transform.position.x + "," + gameObject.transform.position.y + "," + gameObject.transform.position.z;

        GameStats.stats.save.SetSolve(name);

        Solve();
    }

    /// <summary>
    /// Sets the solved flag first, which turns Open and Close into report-only calls. It then
    /// cancels any pending collider change and drives the door toward solveType. None leaves the
    /// door as it is, and a door already in the target state is not animated again.
    /// </summary>
    void Solve()
    {
        alreadyPermanentlySolved = true;
        StopCoroutine("TriggerChange");

        switch (solveType)
        {
            case DoorSolveType.None:
                break;

            case DoorSolveType.Open:
                if (!open)
                {
                    SpritePlay(true, true);
                    StartCoroutine("TriggerChange", true);
                    open = true;
                }
                break;

            case DoorSolveType.Close:
                if (open)
                {
                    SpritePlay(false, true);
                    StartCoroutine("TriggerChange", false);
                    open = false;
                }
                break;
        }
    }

    void Start()
    {
        // Doors with no switch snap to their inspector open value without animation; a door
        // already solved in Awake ignores this because Open and Close skip solved doors.
        if (notControlledBySwitch)
        {
            if (open)
            {
                Open(false, false);
            }
            else
            {
                Close(false);
            }
        }

    }

    public void Open(bool animate, bool clonePull = false)
    {
        if (!alreadyPermanentlySolved)
        {
            if (!doubleSwitch)
            {
                SpritePlay(true, animate);
                if (animate)
                {
                    // Stopping first leaves only one delayed collider change pending, so an
                    // earlier Close coroutine cannot re-enable the collider after the door has
                    // opened.
                    StopCoroutine("TriggerChange");
                    StartCoroutine("TriggerChange", true);
                }
                else
                {
                    StopCoroutine("TriggerChange");
                    collider.enabled = false;
                }
                open = true;

                if (ReturnState != null)
                {
                    ReturnState(open);
                    ReturnState = null;
                }
            }
            else
            {
                pulledDoors++;
                // With normalDoorWindow 0.2, calls at t=0 and t=0.15 open the door; a call at
                // t=0.25 comes after the first window has reset the count to 0, so it counts as a
                // first pull again.
                if (pulledDoors == 2)
                {
                    doorFrame.SetSprite("GEN3_DOORFRAME_01");
                    SpritePlay(true, animate);

                    if (animate)
                    {
                        StopCoroutine("TriggerChange");
                        StartCoroutine("TriggerChange", true);
                    }
                    else
                    {
                        StopCoroutine("TriggerChange");
                        collider.enabled = false;
                    }
                    open = true;

                    if (ReturnState != null)
                    {
                        ReturnState(open);
                        ReturnState = null;
                    }
                }
                else
                {
                    doorFrame.SetSprite("GEN3_DOORFRAME_04");
                    // A clone pull uses cloneDoorWindow, which is 1 second by default, instead of
                    // the 0.2 second normal window.
                    StartCoroutine(DoubleDoorWindow(clonePull));
                }
            }
       }
        else
        {
            // A solved door still answers the callback, with its unchanged state.
            if (ReturnState != null)
            {
                ReturnState(open);
                ReturnState = null;
            }
        }
    }

    public void Close(bool animate)
    {
        if (!alreadyPermanentlySolved)
        {
            open = false;
            SpritePlay(false, animate);

            // Closing a double-switch door discards any partial pull and restores the closed
            // frame.
            if (doubleSwitch)
            {
                doorFrame.SetSprite("GEN3_DOORFRAME_02");
                pulledDoors = 0;
            }

            if (animate)
            {
                StopCoroutine("TriggerChange");
                StartCoroutine("TriggerChange", false);
            }
            else
            {
                StopCoroutine("TriggerChange");
                collider.enabled = true;
            }

            if (ReturnState != null)
            {
                ReturnState(open);
                ReturnState = null;
            }
        }
        else
        {
            if (ReturnState != null)
            {
                ReturnState(open);
                ReturnState = null;
            }
        }
    }

    /// <summary>
    /// The parameter shadows the field; the 0.4 second wait lets the animation play before the
    /// collider changes.
    /// </summary>
    IEnumerator TriggerChange(bool open)
    {
        yield return new WaitForSeconds(0.4f);
        collider.enabled = !open;
    }

    /// <summary>
    /// Each child animator's clip name comes from its current clip, or its default clip when none
    /// has played, by swapping "Close" and "Open"; for example "DoorClose" becomes "DoorOpen". The
    /// null check fills the array if it is still empty.
    /// </summary>
    void SpritePlay(bool isOpen, bool animate)
    {
        if (animatedSprites == null)
        {
            animatedSprites = GetComponentsInChildren<tk2dSpriteAnimator>();
        }

        for (int i = 0; i < animatedSprites.Length; i++)
        {
            string animationName = string.Empty;

            if (animatedSprites[i].CurrentClip != null)
            {
                animationName = animatedSprites[i].CurrentClip.name;
            }
            else
            {
                animationName = animatedSprites[i].DefaultClip.name;
            }

            if (isOpen)
            {
                animationName = animationName.Replace("Close", "Open");
            }

            else if (!isOpen)
            {
                animationName = animationName.Replace("Open", "Close");
            }

            animatedSprites[i].Play(animationName);

            // Without animation the clip is stopped on its last frame, so the door shows fully
            // open or closed at once.
            if (!animate)
            {
                animatedSprites[i].Stop();
                animatedSprites[i].SetFrame(animatedSprites[i].CurrentClip.frames.Length - 1);
            }
        }
    }

    /// <summary>
    /// After the window, a door that did not get its second pull within it goes back to zero pulls
    /// and the closed frame, and reports closed; if the second pull came in time, pulledDoors is 2
    /// and nothing changes.
    /// </summary>
    IEnumerator DoubleDoorWindow(bool clonePull)
    {
        yield return new WaitForSeconds(clonePull ? cloneDoorWindow : normalDoorWindow);

        if (pulledDoors < 2)
        {
            pulledDoors = 0;
            open = false;
            doorFrame.SetSprite("GEN3_DOORFRAME_02");

            if (ReturnState != null)
            {
                ReturnState(open);
                ReturnState = null;
            }
        }

    }
}
