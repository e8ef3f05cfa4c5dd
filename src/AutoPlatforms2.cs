/*
 * Moves and/or rotates a platform in FixedUpdate between a back pose captured on Awake and a
 * forward pose offset by Movement and Rotation. A shared lerpVal runs from 0 to 1 over TimeForFwd
 * or TimeForBkwd. Reaching 1 sets halfWay and returning to 0 sets finished. The direction-change
 * block then reverses the platform, optionally waiting for partners through
 * AutoPlatFormSynchParent and for ReturnDelay or ActionDelay. SameDirection instead rebases both
 * poses at each end so the platform keeps advancing one way. Each step's displacement is pushed to
 * players on the child Platform, and Reset restores the pose and flags saved on Awake.
 */
using UnityEngine;

public class AutoPlatforms2 : MonoBehaviour {
	public float ActionDelay;
	public float ReturnDelay;
	public float StartLevelDelay;
	public bool Forward; //True is fwd, false is back
	public bool SameDirection;
    public bool constant;
    /// <summary>
    /// Seconds left before motion resumes; while this is above zero, FixedUpdate only counts it
    /// down.
    /// </summary>
    float delay = 0; //used for delays after finishes, and when starting level

    public float Rotation;
    Quaternion backRot;
    Quaternion forwardRot;

    public Vector3 Movement;
    Vector3 forwardPos;
    Vector3 backPos;

	public float TimeForFwd;
	public float TimeForBkwd;
    /// <summary>
    /// Seconds for the current leg, trimmed by any overshoot carried from the previous leg or from
    /// the delay.
    /// </summary>
    float currentTimeForMovement;

    float lerpVal;
    /// <summary>
    /// Seconds by which the last step ran past the end of a leg; it is subtracted from the next
    /// leg's duration.
    /// </summary>
    float overLerpVal;
	Transform myTransform;

    public bool dynamicX;
    public bool dynamicY;

	public bool waitForPartnersHalfWay;
	public bool waitForPartnersAtEnd;

	private AutoPlatFormSynchParent parentSynch;

	[System.NonSerialized]
	public Vector3 move;

	Vector3 oldPos;
	Vector3 playerMovement;
	bool sameMovement = false;
	Platform platform;

	public bool halfWay;
	/// <summary>
	/// Set to 2 on reaching the back. The direction change needs it above 0 and the partner test
	/// treats 1 or more as done.
	/// </summary>
	public int finished;
	bool StartAgain;

    public Vector3 PlayerMovement { get { return playerMovement; } }
    public AutoPlatFormSynchParent ParentSynch { get { return parentSynch; } set { parentSynch = value; } }

    struct SavedInfo
    {
        public bool wasFwd;
        public bool wasHalfWay;
        public int wasFinished;
        public Vector3 startPos;
        public Quaternion startRot;

        public SavedInfo(Quaternion startingRot, Vector3 startingPos, bool isFwd, bool isHalfWay, int isFinished)
        {
            startRot = startingRot;
            startPos = startingPos;
            wasFwd = isFwd;
            wasHalfWay = isHalfWay;
            wasFinished = isFinished;
        }
    }

    SavedInfo savedInfo;

	void Awake () {
        // Registers for level resets, which requires an object tagged LevelManager in the scene.
        GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>().AddToList(this.gameObject, LevelManager.ResetType.AutoPlatform);

        myTransform = this.transform;
		platform = GetComponentInChildren<Platform>();

		oldPos = myTransform.position;

        forwardPos = myTransform.position + Movement;
        backPos = myTransform.position;
        
        // The forward rotation keeps only z: the start z plus Rotation degrees, with x and y set
        // to zero.
        forwardRot = Quaternion.Euler(0, 0, this.myTransform.rotation.eulerAngles.z + Rotation);
        backRot = myTransform.rotation;

        delay = StartLevelDelay;

        if (Forward)
        {
            currentTimeForMovement = TimeForFwd;
        }
        else
        {
            currentTimeForMovement = TimeForBkwd;
        }

        // Snapshot for Reset, taken after every other Awake value is set.
        savedInfo = new SavedInfo(transform.rotation, transform.position, Forward, halfWay, finished);
	}

	void FixedUpdate () { 
        
        move = transform.position;

		//check if waiting at the start
        if(delay <= 0)
        {
			#region Rotation
			if(Rotation != 0)
			{
				//if moving forward, and not at end
				if(Forward && lerpVal < 1)
				{
					lerpVal += Time.fixedDeltaTime / currentTimeForMovement;
					if(lerpVal > 1)
					{
						overLerpVal = (lerpVal - 1) * currentTimeForMovement;
					}
					else
					{
						overLerpVal = 0;
					}

					this.myTransform.rotation = Quaternion.Lerp(backRot, forwardRot, lerpVal);
					frameCount++;
				}

				//if moving back and not back at start
				else if(!Forward && lerpVal > 0)
				{
					lerpVal -= Time.fixedDeltaTime / currentTimeForMovement;
					if(lerpVal < 0)
					{
						overLerpVal = -(lerpVal * currentTimeForMovement);
					}
					else
					{
						overLerpVal = 0;
					}
					frameCount++;

					this.myTransform.rotation = Quaternion.Lerp(backRot, forwardRot, lerpVal);
				}
				

				// At the end of a leg the current rotation becomes the new start, so the next leg
				// turns Rotation further in the same direction.
				if(SameDirection)
				{
					if(lerpVal >= 1)
					{
						backRot = myTransform.rotation;

                        forwardRot = Quaternion.Euler(0, 0, this.myTransform.rotation.eulerAngles.z + Rotation);
					}
				}
				else
				{
					if(lerpVal >= 1 && Forward)
					{
						halfWay = true;
					}

					if(lerpVal <= 0 && !Forward)
					{
						finished = 2;
					}
				}
			}
			#endregion
			#region Movement
			if(Movement.magnitude > 0)
            {
                // Copying the current x into both endpoints makes Lerp leave x unchanged, so only
                // the other axes follow the lerp.
                if (dynamicX)
                {
                    forwardPos = new Vector3(this.myTransform.position.x, forwardPos.y, forwardPos.z);
                    backPos = new Vector3(this.myTransform.position.x, backPos.y, backPos.z);
                }

                if (dynamicY)
                {
                    forwardPos = new Vector3(forwardPos.x, this.myTransform.position.y, forwardPos.z);
                    backPos = new Vector3(backPos.x, this.myTransform.position.y, backPos.z);
                }

                if (dynamicX && dynamicY)
                    Debug.LogError("Both dynamicX and dynamicY active");

				//if moving forward, and not at end
				if(Forward && (lerpVal < 1 || Rotation != 0))
				{
					if(Rotation == 0)
						lerpVal += Time.fixedDeltaTime / currentTimeForMovement;
					if(lerpVal > 1)
					{
						overLerpVal = (lerpVal - 1) * currentTimeForMovement;
					}
					else
					{
						overLerpVal = 0;
					}

					this.myTransform.position = Vector3.Lerp(backPos, forwardPos, lerpVal);
					frameCount++;
				}
				
				//if moving back and not back at start
				else if(!Forward && (lerpVal > 0 || Rotation != 0))
				{
					if(Rotation == 0)
						lerpVal -= Time.fixedDeltaTime / currentTimeForMovement;
					if(lerpVal < 0)
					{
						overLerpVal = -(lerpVal * currentTimeForMovement);
					}
					else
					{
						overLerpVal = 0;
					}
					frameCount++;

					this.myTransform.position = Vector3.Lerp(backPos, forwardPos, lerpVal);
				}

				// The player push comes from the actual displacement; sameMovement stops the same
				// delta being applied twice.
				if(oldPos != myTransform.position)
				{
					playerMovement = myTransform.position - oldPos;
					oldPos = myTransform.position;
					sameMovement = false; //let player move again
				}

				if(platform && playerMovement != Vector3.zero && !sameMovement && platform.players.Count > 0)
				{
					for(int i = 0; i < platform.players.Count; i++)
					{
                        if (platform.players[i] != null)
                            platform.players[i].PlatformMovement(playerMovement);
					}
                    sameMovement = true;
				}

				if(lerpVal >= 1 && Forward)
				{
					halfWay = true;
				}

				if(lerpVal <= 0 && !Forward)
				{
					finished = 2;
				}
				// Rebases both endpoints at the end so the next leg moves Movement further the
				// same way.
				if(SameDirection && lerpVal >= 1)
				{
					backPos = myTransform.position;
					forwardPos = myTransform.position + Movement;
				}
			}
			#endregion
		}
		else
		{
			// If the delay ends below zero, the leftover shortens the leg; for example, a delay of
			// -0.01 turns a 2 s leg into 1.99 s.
			delay -= Time.fixedDeltaTime;

			if (delay < 0){
                currentTimeForMovement += delay;}
		}

        // move now holds this step's displacement.
        move = transform.position - move;

		#region Platform Direction Change
		if(!SameDirection)
		{
			// Reverses once halfway, first waiting for all partners if waitForPartnersHalfWay is
			// set. lerpVal restarts at 1 and the leg is shortened by the overshoot.
			if(Forward && halfWay && (!waitForPartnersHalfWay || CheckPartnersHalf()))
            {
				Forward = false; //go backwards
				finished = 0;
				if(ReturnDelay > 0)
				{
					delay = ReturnDelay;
                }
                currentTimeForMovement = TimeForBkwd - overLerpVal;
                lerpVal = 1;
            } 
            else if(!Forward && finished > 0 && (!waitForPartnersAtEnd || CheckPartnersFin()))
            {
                // Back at the start, the platform goes forward again, waiting for partners to
                // finish if waitForPartnersAtEnd is set.
                Forward = true; //go forwards
				halfWay = false;
				if(ActionDelay > 0)
				{
					delay = ActionDelay;
                }
                currentTimeForMovement = TimeForFwd - overLerpVal;
                lerpVal = 0;
			}
		}
		else
		{
			// The endpoints were already rebased in the movement block, so lerpVal restarts at 0
			// for the next leg.
			if(lerpVal >= 1)
			{
				if(ActionDelay > 0)
				{
					delay = ActionDelay;
                }
				lerpVal = 0;
                currentTimeForMovement = TimeForFwd - overLerpVal;
            }
		}
        
		#endregion
	}


	int frameCount =0;
	float calculatedFrames;


	/// <summary>
	/// Without a synch parent there is nothing to wait for.
	/// </summary>
	private bool CheckPartnersFin()
	{
		if(parentSynch)
			return parentSynch.CheckPartnersFin(this);
		else
			return true;
	}

	private bool CheckPartnersHalf()
	{
		if(parentSynch)
			return parentSynch.CheckPartnersHalf(this);
		else
			return true;
	}
	
	/// <summary>
	/// Rebuilds the endpoints from the saved start, discarding any rebasing done by SameDirection
	/// or the dynamic axes.
	/// </summary>
	public void Reset()
	{
        lerpVal = 0;
        overLerpVal = 0;

        delay = StartLevelDelay;

        this.myTransform.position = savedInfo.startPos;
        this.myTransform.rotation = savedInfo.startRot;
        oldPos = savedInfo.startPos;

        backPos = savedInfo.startPos;
        forwardPos = savedInfo.startPos + Movement;
        backRot = savedInfo.startRot;
        forwardRot = Quaternion.Euler(0, 0, savedInfo.startRot.eulerAngles.z + Rotation);

        this.Forward = savedInfo.wasFwd;
        this.halfWay = savedInfo.wasHalfWay;
        this.finished = savedInfo.wasFinished;
	}
}
