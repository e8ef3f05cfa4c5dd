/*
 * Sets the _InOut float on a material between outdoorValue and indoorValue according to where the
 * player stands inside this box trigger. Start picks, by track type, the two ends of the box along
 * one axis and a Compare method that turns the player's position into a 0..1 lerp. Update then
 * writes the blended value each frame while this trigger holds control. The static
 * controllingTrigger hands control to whichever trigger the player entered last, so overlapping
 * triggers don't fight over the material. Indoor and Outdoor types skip tracking and write a fixed
 * value once on entry.
 */
using UnityEngine;
using System;

public class IndoorOutdoorTrigger : MonoBehaviour {
    /// <summary>
    /// Each name tells which side reads as indoors. E.g. RightIndoors goes from outdoorValue at the
    /// left edge to indoorValue at the right. CenterIndoors peaks at the middle, and CenterOutdoors
    /// bottoms out there.
    /// </summary>
    public enum TrackType {RightIndoors = 0, LeftIndoors = 1, BottomIndoors = 2, TopIndoors = 3, Indoor = 4, Outdoor = 5, CenterIndoors = 6, CenterOutdoors = 7}
    public Material myMat;
    public TrackType myTrackType;
    public float outdoorValue = 0.25f;
    public float indoorValue = 0.4f;

    /// <summary>
    /// Shared by all instances; only this trigger's Update writes the material.
    /// </summary>
    private static IndoorOutdoorTrigger controllingTrigger;

    private BoxCollider col;
    private float lerp;
    private bool inTrigger;
    private Transform player;
    private Transform myTransform;
    /// <summary>
    /// Ends of the box on the tracked axis, plus the middle for the center types. They are world
    /// coordinates when the trigger is unrotated and local ones when it is rotated.
    /// </summary>
    private float point1;
    private float point2;
    private float midPoint;

    /// <summary>
    /// Chosen in Start; stays null for Indoor and Outdoor, which never invoke it.
    /// </summary>
    Action Compare;

	void Start () {
        col = this.GetComponent<BoxCollider>();
        myTransform = this.transform;
        switch (myTrackType)
        {
            case TrackType.RightIndoors:
                // Any rotation switches to local space. The ends come from the collider's local
                // size, and the Inversed compare reads the player through InverseTransformPoint.
                // World bounds are axis-aligned and would not follow a rotated box.
                if (myTransform.rotation != Quaternion.Euler(0, 0, 0))
                {
                    point1 = -col.size.x / 2;
                    point2 = col.size.x / 2;
                    Compare += new Action(LRCompareInversed);
                }
                else
                {
                    point1 = col.bounds.min.x;
                    point2 = col.bounds.max.x;
                    Compare += new Action(LRCompare);
                }
                break;
            case TrackType.LeftIndoors:
                if (myTransform.rotation != Quaternion.Euler(0, 0, 0))
                {
                    point1 = -col.size.x / 2;
                    point2 = col.size.x / 2;
                    Compare += new Action(RLCompareInversed);
                }
                else
                {
                    point1 = col.bounds.min.x;
                    point2 = col.bounds.max.x;
                    Compare += new Action(RLCompare);
                }
                break;
            case TrackType.BottomIndoors:
                if (myTransform.rotation != Quaternion.Euler(0, 0, 0))
                {
                    // Top comes first, so the InverseLerp in TBCompare gives 0 at the top and 1 at
                    // the bottom.
                    point1 = col.size.y / 2;
                    point2 = -col.size.y / 2;
                    Compare += new Action(TBCompareInversed);
                }
                else
                {
                    point1 = col.bounds.max.y;
                    point2 = col.bounds.min.y;
                    Compare += new Action(TBCompare);
                }
                break;
            case TrackType.TopIndoors:
                if (myTransform.rotation != Quaternion.Euler(0, 0, 0))
                {
                    point1 = col.size.y / 2;
                    point2 = -col.size.y / 2;
                    Compare += new Action(BTCompareInversed);
                }
                else
                {
                    point1 = col.bounds.max.y;
                    point2 = col.bounds.min.y;
                    Compare += new Action(BTCompare);
                }
                break;
            case TrackType.CenterIndoors:
                if (myTransform.rotation != Quaternion.Euler(0, 0, 0))
                {
                    point1 = -col.size.x / 2;
                    point2 = col.size.x / 2;
                    midPoint = 0;
                    Compare += new Action(OIOCompareInversed);
                }
                else
                {
                    point1 = col.bounds.min.x;
                    point2 = col.bounds.max.x;
                    // Centered types split at the transform's x; each half runs from its edge to
                    // the middle.
                    midPoint = myTransform.position.x;
                    Compare += new Action(OIOCompare);
                }
                break;
            case TrackType.CenterOutdoors:
                if (myTransform.rotation != Quaternion.Euler(0, 0, 0))
                {
                    point1 = -col.size.x / 2;
                    point2 = col.size.x / 2;
                    midPoint = 0;
                    Compare += new Action(IOICompareInversed);
                }
                else
                {
                    point1 = col.bounds.min.x;
                    point2 = col.bounds.max.x;
                    midPoint = myTransform.position.x;
                    Compare += new Action(IOICompare);
                }
                break;
        }
	}

    void Update()
    {
        // Only the last-entered trigger writes, and only while enabled, which OnTriggerEnter and
        // OnTriggerExit manage.
        if (controllingTrigger == this)
        {
            Compare.Invoke();
            myMat.SetFloat("_InOut", Mathf.Lerp(outdoorValue, indoorValue, lerp));
        }
    }

    void LRCompare()
    {
        // InverseLerp clamps, so positions past either end give 0 or 1.
        lerp = Mathf.InverseLerp(point1, point2, player.position.x);
    }

    void LRCompareInversed()
    {
        lerp = Mathf.InverseLerp(point1, point2, myTransform.InverseTransformPoint(player.position).x);
    }

    void RLCompare()
    {
        lerp = Mathf.InverseLerp(point2, point1, player.position.x);
    }

    void RLCompareInversed()
    {
        lerp = Mathf.InverseLerp(point2, point1, myTransform.InverseTransformPoint(player.position).x);
    }

    void TBCompare()
    {
        lerp = Mathf.InverseLerp(point1, point2, player.position.y);
    }

    void TBCompareInversed()
    {
        lerp = Mathf.InverseLerp(point1, point2, myTransform.InverseTransformPoint(player.position).y);
    }

    void BTCompare()
    {
        lerp = Mathf.InverseLerp(point2, point1, player.position.y);
    }

    void BTCompareInversed()
    {
        lerp = Mathf.InverseLerp(point2, point1, myTransform.InverseTransformPoint(player.position).y);
    }

    /// <summary>
    /// Left of center uses min to mid and right of center uses max to mid, so lerp is 0 at both
    /// edges and 1 at the center. E.g. bounds 0..10 with the player at 7.5 gives InverseLerp(10, 5,
    /// 7.5) = 0.5, so _InOut = 0.25 + 0.5 × 0.15 = 0.325 with the default values.
    /// </summary>
    void OIOCompare()
    {
        if (player.position.x <= myTransform.position.x)
        {
            lerp = Mathf.InverseLerp(point1, midPoint, player.position.x);
        }
        else
        {
            lerp = Mathf.InverseLerp(point2, midPoint, player.position.x);
        }
    }

    /// <summary>
    /// Inverse variants test the player's local x, matching the rotated midPoint of 0.
    /// </summary>
    void OIOCompareInversed()
    {
        float localX = myTransform.InverseTransformPoint(player.position).x;
        if (localX <= 0)
        {
            lerp = Mathf.InverseLerp(point1, midPoint, localX);
        }
        else
        {
            lerp = Mathf.InverseLerp(point2, midPoint, localX);
        }
    }

    /// <summary>
    /// Mirror of OIOCompare: lerp is 0 at the center and rises to 1 at either edge.
    /// </summary>
    void IOICompare()
    {
        if (player.position.x <= myTransform.position.x)
        {
            lerp = Mathf.InverseLerp(midPoint, point1, player.position.x);
        }
        else
        {
            lerp = Mathf.InverseLerp(midPoint, point2, player.position.x);
        }
    }

    void IOICompareInversed()
    {
        float localX = myTransform.InverseTransformPoint(player.position).x;
        if (localX <= 0)
        {
            lerp = Mathf.InverseLerp(midPoint, point1, localX);
        }
        else
        {
            lerp = Mathf.InverseLerp(midPoint, point2, localX);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Tracking types store the player and turn Update on.
            if (myTrackType != TrackType.Indoor && myTrackType != TrackType.Outdoor)
            {
                player = other.transform;
                this.enabled = true;
            }
            else
            {
                // Fixed types write indoorValue (lerp 1) or outdoorValue (lerp 0) once and leave
                // Update off. They keep control until another trigger is entered.
                lerp = myTrackType == TrackType.Indoor ? 1 : 0;
                myMat.SetFloat("_InOut", Mathf.Lerp(outdoorValue, indoorValue, lerp));
                this.enabled = false;
            }
            controllingTrigger = this;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" && (myTrackType != TrackType.Indoor && myTrackType != TrackType.Outdoor))
        {
            if (controllingTrigger == this)
            {
                // One last Compare on exit writes the clamped end value for the side the player
                // left by. It then releases control, so no trigger updates the material until the
                // next entry.
                Compare.Invoke();
                myMat.SetFloat("_InOut", Mathf.Lerp(outdoorValue, indoorValue, lerp));
                controllingTrigger = null;
            }
            this.enabled = false;
        }
    }
}
