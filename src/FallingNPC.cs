/*
 * Moves an object through a list of waypoints, using simulated gravity along one axis while easing
 * its cross-axis position between the previous and the next waypoint. Setup binds
 * direction-specific comparison and interpolation delegates, which FixedUpdate, the index search
 * and the nearest-point lookup all share. Each fixed step speeds up the velocity and advances past
 * a waypoint that the new position crosses. Once every point is passed, it disables itself and
 * starts the cinematic. Player death and respawn callbacks detach the looping background and, when
 * parented, place the object below the player and recompute the current waypoint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FallingNPC : MonoBehaviour {

    /// <summary>
    /// Selects the axis and sign of acceleration in FixedUpdate and, through Setup, which delegates
    /// are bound; changing it at runtime needs Setup to run again.
    /// </summary>
    public MovementDirection currentDirection = MovementDirection.Down;
    /// <summary>
    /// Units per second squared added to the moving axis each fixed step; with a 0.02 s step, 45
    /// changes velocity by 0.9 per step.
    /// </summary>
    public float gravityPower = 45;
    /// <summary>
    /// Clamps only the moving axis; FixedUpdate never changes the other velocity component.
    /// </summary>
    public float maximumFallSpeed = 35;
    /// <summary>
    /// Ordered along the movement direction; authored in the parent's space and converted to world
    /// space in Start when parented.
    /// </summary>
    public List<Vector3> points = new List<Vector3>();
    /// <summary>
    /// Tangent handles matched to points by index, read only by FindNearestPoint when bezier is
    /// requested.
    /// </summary>
    public List<BezierPoint> bezierPoints = new List<BezierPoint>();
    /// <summary>
    /// Progress from 0 to 1 between lastPoint and the current waypoint along the movement axis.
    /// </summary>
    private float lerp;
    private tk2dSprite fallerSprite;
    /// <summary>
    /// Starting velocity; RespawnFunc resets it to (0, -6, 0).
    /// </summary>
    public Vector3 velocity = new Vector3(0, -12, 0);
    public CinematicManager cinematic;
    /// <summary>
    /// Set by Checkpoint to a point on the waypoint path and used by DoRespawn.
    /// </summary>
    private Vector3 checkpoint;
    /// <summary>
    /// Previous waypoint, or the start position, that the easing interpolates from.
    /// </summary>
    private Vector3 lastPoint;
    private Vector3 position;
    /// <summary>
    /// Result of the step, applied by ReturnPosition while keeping the transform's z.
    /// </summary>
    private Vector3 newPosition;
    private Vector3 lastPos;
    private Quaternion currentTargetRotation;
    private Transform myTransform;
    public Transform loopingBackground;
    public Transform camera;
    /// <summary>
    /// Index of the next waypoint not yet passed.
    /// </summary>
    private int currentPointIndex;
    /// <summary>
    /// Gates movement in FixedUpdate; DoRespawn clears it while repositioning.
    /// </summary>
    private bool falling = true;
    private bool parented;
    //calculating points
    private System.Func<Vector3, Vector3, Vector3, bool> Between;
    /// <summary>
    /// Compares a to b along the movement axis: Past means a is beyond b in the direction of
    /// travel, and Before means b is not yet reached.
    /// </summary>
    private System.Func<Vector3, Vector3, ComparisonReturn> DoCompare;
    private System.Func<Vector3, Vector3, Vector3, Vector3> Lerp; //function pointers!
    private delegate Vector3 BezierDelegate(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector3 e); //for bezier Lerping
    private BezierDelegate BezierLerp;
    /// <summary>
    /// Before is 4, so the values are not contiguous; only equality checks are made on them.
    /// </summary>
    private enum ComparisonReturn { None, Equal, Past, Before = 4 }
    public enum MovementDirection { Up, Down, Left, Right }
	// Use this for initialization
	void Start () {
        //find player to find out when they specificly die
        GameObject playerReference = GameObject.FindGameObjectWithTag("Player");
        // Requires an object tagged Player that carries PlayerMechanics; otherwise this throws.
        PlayerMechanics playerMech = playerReference.GetComponent<PlayerMechanics>();
        playerMech.DeathDelegate += this.DeathFunc;
        playerMech.RespawnDelegate += this.RespawnFunc;

        myTransform = this.transform;
        fallerSprite = this.GetComponentInChildren<tk2dSprite>();
        // Waypoints are authored relative to the parent, so they are converted once here;
        // positions below are then read in world space as well.
        if (myTransform.parent != null) {
            //convert points into worldspace if the object is a child object
            parented = true;
            Transform parentTran = myTransform.parent;
            for (int index = 0; index < points.Count; index++)
                points[index] = parentTran.TransformPoint(points[index]);
        }
        // The easing starts from the object's own start position until the first waypoint is
        // passed.
        if (parented) lastPoint = myTransform.position;
        else lastPoint = myTransform.position;
        // Delegates must be bound before the first FixedUpdate, since DirectionPointCheck calls
        // DoCompare.
        Setup();
	}
	
	void FixedUpdate () {
        if (falling) {
            //get position
            if (parented) position = myTransform.position;
            else position = myTransform.position;
            //move in the correct direction
            switch (currentDirection) {
                case MovementDirection.Up:
                    //accelerate
                    velocity.y += gravityPower * Time.fixedDeltaTime;
                    // Example: velocity.y of 34.5 plus 0.9 would be 35.4 and is clamped to 35.
                    if (velocity.y > maximumFallSpeed) velocity.y = maximumFallSpeed;
                    break;
                case MovementDirection.Down:
                    velocity.y -= gravityPower * Time.fixedDeltaTime;
                    if (velocity.y < -maximumFallSpeed) velocity.y = -maximumFallSpeed;
                    break;
                case MovementDirection.Left:
                    velocity.x -= gravityPower * Time.fixedDeltaTime;
                    if (velocity.x < -maximumFallSpeed) velocity.x = -maximumFallSpeed;
                    break;
                case MovementDirection.Right:
                    velocity.x += gravityPower * Time.fixedDeltaTime;
                    if (velocity.x > maximumFallSpeed) velocity.x = maximumFallSpeed;
                    break;
            }
            //update position
            lastPos = position;
            // Only the moving axis of this result is kept; the cross axis is overwritten by the
            // easing below.
            position += velocity * Time.fixedDeltaTime;
            //check if position has passed trigger point
            if (DirectionPointCheck(currentPointIndex)) {
                lastPoint = points[currentPointIndex];
                currentPointIndex++;   
            }
            // Checked after advancing so points is never indexed past its end; disabling stops
            // later steps.
            if (currentPointIndex >= points.Count) {
                this.enabled = false;
                if (cinematic)
                    cinematic.StartCinematic();
                return;
            }
            // Interpolation uses the movement axis: Up and Down take the ratio from y and ease x,
            // Left and Right take it from x and ease y; it reads the transform position.
            if (currentDirection == MovementDirection.Left || currentDirection == MovementDirection.Right) {
                // The ratio uses the transform position from before this step's write. Example:
                // with lastPoint.x 0, next point 10 and transform x 4, lerp is 0.4, and y moves
                // 0.352 of the way by SmoothStep.
                lerp = Mathf.InverseLerp(lastPoint.x, points[currentPointIndex].x, myTransform.position.x);
                position.y = Mathf.SmoothStep(lastPoint.y, points[currentPointIndex].y, lerp);
            }
            else {
                lerp = Mathf.InverseLerp(lastPoint.y, points[currentPointIndex].y, myTransform.position.y);
                position.x = Mathf.SmoothStep(lastPoint.x, points[currentPointIndex].x, lerp);
            }
            //set position
            newPosition = position;
            // Sprite flipping applies only when parented: a move of more than 0.025 toward
            // negative x flips the sprite.
            if (parented) {
                if (lastPos.x - position.x > 0.025f) fallerSprite.FlipX = true;
                else fallerSprite.FlipX = false;
                myTransform.position = ReturnPosition(myTransform.position);
            }
            else myTransform.position = ReturnPosition(myTransform.position);
        }
    }
    /// <summary>
    /// Needs Camera.main with a Cam component; the background is unparented here, and RespawnFunc
    /// puts it back under camera.
    /// </summary>
    void DeathFunc() {
        Camera.main.GetComponent<Cam>().ShakeCamera(new Vector3(0.5f, 0.5f, 0), 1, 0, false, true);
        if (loopingBackground != null)
            loopingBackground.parent = null;
    }
    /// <summary>
    /// Only a parented faller is reset: the background returns under camera at zero offset, the
    /// faller goes 10 units below the player's local position, and velocity restarts at -6. In
    /// every case the component ends disabled, so it does not move until it is enabled again.
    /// </summary>
    void RespawnFunc() {
        //replace it at hand position
        GameObject playerReference = GameObject.FindGameObjectWithTag("Player");
        if (parented) {
            loopingBackground.parent = camera;
            loopingBackground.localPosition = Vector3.zero;
            myTransform.localPosition = playerReference.transform.localPosition + new Vector3(0, -10, 0);
            playerReference.GetComponent<Animations>().ChangeAnimation("longFall");
            // Position must be refreshed before CalculateCurrentIndex, which compares it against
            // each waypoint.
            position = myTransform.position;
            velocity = new Vector3(0, -6, 0);
            // Can return -1 when every point is already passed; the last point is then used so
            // the run ends on the next step once enabled.
            currentPointIndex = CalculateCurrentIndex();
            if (currentPointIndex < 0) currentPointIndex = points.Count - 1;
        }
        this.enabled = false;
    }
    /// <summary>
    /// Returns the first waypoint the position has not passed and sets lastPoint to the waypoint
    /// before it, or to the transform position for index 0. It returns -1 with lastPoint unchanged
    /// when every waypoint is passed. Example moving Down from y 5 with points at y 10, 3 and 0:
    /// index 0 is passed, index 1 is not, so it returns 1.
    /// </summary>
    int CalculateCurrentIndex() {
        for (int index = 0; index < points.Count; index++) {
            if (!DirectionPointCheck(index)) {
                if (index > 0) lastPoint = points[index - 1];
                else lastPoint = myTransform.position;
                return index;
            }
        }
        return -1;
    }
    /// <summary>
    /// Equal counts as not passed, so a position exactly on a waypoint advances only once it moves
    /// beyond it.
    /// </summary>
    bool DirectionPointCheck(int index) {
        if (DoCompare(position, points[index]) == ComparisonReturn.Past)
            return true;
        return false;
    }
    /// <summary>
    /// Stores the Bezier-interpolated path point for location as the respawn target used by
    /// DoRespawn.
    /// </summary>
    public void Checkpoint(Vector3 location) {
        checkpoint = FindNearestPoint(location, true);
    }
    /// <summary>
    /// Uses the first waypoint the point has not passed (Before or Equal) and interpolates on the
    /// segment ending there, or on the first segment for index 0, by the point's fraction along the
    /// movement axis. It returns Vector3.zero if every waypoint is passed. Index 0 reads points[1]
    /// and bezierPoints[1], so at least two points are needed. Example moving Down with points at y
    /// 10 and 0: a query at y 4 picks index 1, giving a ratio of 0.6.
    /// </summary>
    public Vector3 FindNearestPoint(Vector3 point, bool bezier) {
        //returns the closest point to any point in the fallingnpc set
        for (int index = 0; index < points.Count; index++) {
            if (DoCompare(point, points[index]) == ComparisonReturn.Before || DoCompare(point, points[index]) == ComparisonReturn.Equal) {
                if (index == 0) {
                    if (bezier)
                        return BezierLerp(points[index], bezierPoints[index].outTan, points[index + 1], bezierPoints[index + 1].inTan, point);
                    return Lerp(points[index], points[index + 1], point);
                }
                else {
                    if (bezier)
                        return BezierLerp(points[index - 1], bezierPoints[index - 1].outTan, points[index], bezierPoints[index].inTan, point);
                    return Lerp(points[index - 1], points[index], point);
                }
            }
        }
        return Vector3.zero;
    }
    

    /// <summary>
    /// Keeps the transform's current z so that the depth survives the move.
    /// </summary>
    Vector3 ReturnPosition(Vector3 inPos) {
        return new Vector3(newPosition.x, newPosition.y, inPos.z);
    }

    /// <summary>
    /// Up and Down share the vertical interpolators, and Left and Right share the horizontal ones;
    /// each pair differs only in its comparison and between tests. An undefined enum value leaves
    /// the delegates as they were.
    /// </summary>
    public void Setup() {
        switch (currentDirection) {
            case MovementDirection.Up:
                Between = UpBetween;
                DoCompare = UpComparison;
                Lerp = VerticalLerp;
                BezierLerp = VerticalBezierLerp;
                break;
            case MovementDirection.Down:
                Between = DownBetween;
                DoCompare = DownComparison;
                Lerp = VerticalLerp;
                BezierLerp = VerticalBezierLerp;
                break;
            case MovementDirection.Left:
                Between = LeftBetween;
                DoCompare = LeftComparison;
                Lerp = HorizontalLerp;
                BezierLerp = HorizontalBezierLerp;
                break;
            case MovementDirection.Right:
                Between = RightBetween;
                DoCompare = RightComparison;
                Lerp = HorizontalLerp;
                BezierLerp = HorizontalBezierLerp;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Past when a is above b, since this direction rises.
    /// </summary>
    ComparisonReturn UpComparison(Vector3 a, Vector3 b) {
        if (a.y == b.y)
            return ComparisonReturn.Equal;
        else if (a.y > b.y)
            return ComparisonReturn.Past;
        else if (a.y < b.y)
            return ComparisonReturn.Before;
        // Reached only when every comparison fails, as with NaN coordinates.
        return ComparisonReturn.None;
    }
    bool UpBetween(Vector3 a, Vector3 b, Vector3 c) {
        if (c.y >= a.y && c.y < b.y)
            return true;
        return false;
    }
    /// <summary>
    /// Interpolates the whole vector by c's vertical fraction between a and b; InverseLerp clamps,
    /// so c outside the segment yields an endpoint.
    /// </summary>
    Vector3 VerticalLerp(Vector3 a, Vector3 b, Vector3 c) {
        return Vector3.Lerp(a, b, Mathf.InverseLerp(a.y, b.y, c.y));
    }
    /// <summary>
    /// The same y fraction becomes the curve parameter for BezierPoint.BezierLerp between p1 and
    /// p2, with tangents oT and iT.
    /// </summary>
    Vector3 VerticalBezierLerp(Vector3 p1, Vector3 oT, Vector3 p2, Vector3 iT, Vector3 p) {
        return BezierPoint.BezierLerp(p1, oT, p2, iT, Mathf.InverseLerp(p1.y, p2.y, p.y));
    }
    /// <summary>
    /// Past when a is below b, since falling decreases y.
    /// </summary>
    ComparisonReturn DownComparison(Vector3 a, Vector3 b) {
        if (a.y == b.y)
            return ComparisonReturn.Equal;
        else if (a.y < b.y)
            return ComparisonReturn.Past;
        else if (a.y > b.y)
            return ComparisonReturn.Before;
        return ComparisonReturn.None;
    }
    bool DownBetween(Vector3 a, Vector3 b, Vector3 c) {
        if (c.y <= a.y && c.y > b.y)
            return true;
        return false;
    }
    /// <summary>
    /// Past when a is left of b.
    /// </summary>
    ComparisonReturn LeftComparison(Vector3 a, Vector3 b) {
        if (a.x == b.x)
            return ComparisonReturn.Equal;
        else if (a.x < b.x)
            return ComparisonReturn.Past;
        else if (a.x > b.x)
            return ComparisonReturn.Before;
        return ComparisonReturn.None;
    }
    bool LeftBetween(Vector3 a, Vector3 b, Vector3 c) {
        if (c.x <= a.x && c.y > b.y)
            return true;
        return false;
    }
    Vector3 HorizontalLerp(Vector3 a, Vector3 b, Vector3 c) {
        return Vector3.Lerp(a, b, Mathf.InverseLerp(a.x, b.x, c.x));
    }
    public Vector3 HorizontalBezierLerp(Vector3 p1, Vector3 oT, Vector3 p2, Vector3 iT, Vector3 p) {
        return BezierPoint.BezierLerp(p1, oT, p2, iT, Mathf.InverseLerp(p1.x, p2.x, p.x));
    }
    /// <summary>
    /// Past when a is right of b.
    /// </summary>
    ComparisonReturn RightComparison(Vector3 a, Vector3 b) {
        if (a.x == b.x)
            return ComparisonReturn.Equal;
        else if (a.x > b.x)
            return ComparisonReturn.Past;
        else if (a.x < b.x)
            return ComparisonReturn.Before;
        return ComparisonReturn.None;
    }
    bool RightBetween(Vector3 a, Vector3 b, Vector3 c) {
        if (c.x >= a.x && c.x < b.x)
            return true;
        return false;
    }

    /// <summary>
    /// Stops stepping and starts a fade. After one second it moves to the stored checkpoint and
    /// recomputes the waypoint index, and after another second it resumes.
    /// </summary>
    IEnumerator DoRespawn() {
        falling = false;
        FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOutIn, 2);
        yield return new WaitForSeconds(1);
        Vector3 movementToCheckpoint = myTransform.position;
        myTransform.position = checkpoint;
        movementToCheckpoint -= myTransform.position;
        currentPointIndex = CalculateCurrentIndex();
        yield return new WaitForSeconds(1);
        this.enabled = true;
        falling = true;
    }
}
