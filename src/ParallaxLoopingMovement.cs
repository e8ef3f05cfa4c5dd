/*
 * Scrolls the children of this object within a box of half-size extents and wraps them around. In
 * LoopingSegments, the first child is moved and the rest are kept in a chain behind it,
 * linkDistance apart along the movement direction; when the first child wraps, the list is
 * reordered. In ResetPosition, each child keeps its own unrounded position in realPosition, which
 * wraps on its own, and the transform gets a copy rounded to hundredths. children and realPosition
 * are filled once in Start in child order and share indices.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class ParallaxLoopingMovement : MonoBehaviour {

    public enum LoopType { LoopingSegments, ResetPosition }
    public LoopType myLoopType;

    public Vector3 movement;
    public Vector3 extents;
    /// <summary>
    /// Spacing between consecutive children in LoopingSegments; ResetPosition does not read it.
    /// </summary>
    public float linkDistance;

    Transform myTransform;
    List<Transform> children = new List<Transform>();
    /// <summary>
    /// Unrounded local positions, so the rounding applied in ResetPosition does not build up over
    /// frames.
    /// </summary>
    List<Vector3> realPosition = new List<Vector3>();
    public bool showGizmo = false;
    private void Start() {
        myTransform = transform;

        for(int i = 0; i < myTransform.childCount; i++) {
            children.Add(myTransform.GetChild(i));
            realPosition.Add(children[i].localPosition);
        }
    }

    private void OnDrawGizmosSelected() {
        if (showGizmo) {
            Gizmos.color = Color.red;
            // Draws only the x range of the loop box, with a fixed height of 10.
            Gizmos.DrawWireCube(transform.position, new Vector3(extents.x * 2, 10, 0));
        }
    }

    private void Update() {
        switch (myLoopType) {
            #region LoopingSegments
            case LoopType.LoopingSegments:
                Transform first = children[0];

                first.Translate(movement * Time.deltaTime);

                for (int i = 1; i < children.Count; i++) {
                    // Child i sits i times linkDistance behind the leader; e.g. with movement
                    // (2,0,0) and linkDistance 3, child 2 is six units to the left of child 0.
                    children[i].position = first.position - ((float)i * (movement.normalized * linkDistance));
                }

                bool recalculate = false;
                if (movement.x != 0) {
                    if (first.localPosition.x > extents.x) {
                        // Wraps and keeps the overshoot: with extents.x 10, local x 10.5 becomes
                        // -9.5.
                        first.localPosition = new Vector3(-extents.x + (first.localPosition.x - extents.x), first.localPosition.y, first.localPosition.z);
                        recalculate = true;
                    }
                    if (first.localPosition.x < -extents.x) {
                        // farAmount is negative here; local x -10.5 with extents 10 gives -0.5, so
                        // the child lands at 9.5.
                        float farAmount = first.localPosition.x + extents.x;

                        first.localPosition = new Vector3(extents.x + farAmount, first.localPosition.y, first.localPosition.z);
                        recalculate = true;
                    }
                }
                if (movement.y != 0) {
                    if (first.localPosition.y > extents.y) {
                        first.localPosition = new Vector3(first.localPosition.x, -extents.y + (first.localPosition.y - extents.y), first.localPosition.z);
                        recalculate = true;
                    }
                    if (first.localPosition.y < -extents.y) {
                        first.localPosition = new Vector3(first.localPosition.x, extents.y + (first.localPosition.y + extents.y), first.localPosition.z);
                        recalculate = true;
                    }
                }

                if(recalculate) {
                    // After any wrap, SortChildren chooses children[0] again.
                    SortChildren();
                }
                
                break;
            #endregion
            #region ResetPosition
            case LoopType.ResetPosition:
                for (int i = 0; i < children.Count; i++) {
                    Transform current = children[i];

                    // Accumulates movement in the unrounded copy; the rounded pos taken here is
                    // what is written to the transform this frame.
                    realPosition[i] += movement * Time.deltaTime;
                    Vector3 pos = realPosition[i];

                    if (movement.x != 0) {
                        if (realPosition[i].x > extents.x) {
                            // % keeps the sign of the left operand, so x 10.5 with extents 10
                            // gives overX 0.5 and the child restarts at -9.5; below, -10.5 % -10
                            // is -0.5, which gives 9.5.
                            float overX = realPosition[i].x % extents.x;
                            realPosition[i] = new Vector3(-extents.x + overX, realPosition[i].y, realPosition[i].z);
                        } else if (realPosition[i].x < -extents.x) {
                            float overX = realPosition[i].x % -extents.x;
                            realPosition[i] = new Vector3(extents.x + overX, realPosition[i].y, realPosition[i].z);
                        }
                        pos.x = Mathf.Round(pos.x * 100) / 100;

                        // The transform is written only for an axis that moves; a child moving on
                        // both axes is written twice with the same pos.
                        current.localPosition = pos;
                    }

                    if (movement.y != 0) {
                        if (realPosition[i].y > extents.y) {
                            float overY = realPosition[i].y % extents.y;
                            realPosition[i] = new Vector3(realPosition[i].x, -extents.y + overY, realPosition[i].z);
                        } else if (realPosition[i].y < -extents.y) {
                            float overY = realPosition[i].y % -extents.y;
                            realPosition[i] = new Vector3(realPosition[i].x, extents.y + overY, realPosition[i].z);
                        }
                        pos.y = Mathf.Round(pos.y * 100) / 100;

                        current.localPosition = pos;
                    }
                }
                break;
            #endregion
        }
    }

    /// <summary>
    /// Sorts children by distance from a point 500 times the reversed movement away from the
    /// origin, then reverses the list, so the child farthest from that point becomes children[0].
    /// </summary>
    private void SortChildren() {
        Vector3 oppositeMovement = -movement * 500;
        children = children.OrderBy(go => Vector3.Distance(oppositeMovement, go.transform.position)).ToList();
        children.Reverse();
    }
}
