using UnityEngine;

[System.Serializable]
public class BezierPoint {
	
	public Vector3 inTan;
	public Vector3 outTan;
	
	public BezierPoint (Vector3 iT, Vector3 oT) {
		inTan = iT;
		outTan = oT;
	}
	
	/// <summary>
	/// Cubic Bezier from p1 to p2 with oT and iT as control points. At t 0.5 the weights are 0.125,
	/// 0.375, 0.375 and 0.125.
	/// </summary>
	public static Vector3 BezierLerp(Vector3 p1, Vector3 oT, Vector3 p2, Vector3 iT, float t) {
        // Clamp the t value
        t = Mathf.Clamp01(t);
       
        // Calculate the necessary values
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        float uuu = uu * u;
        float ttt = tt * t;
       
        // Create 4 vectors that we'll use to compute our new point with
        Vector3 p = uuu * p1;
        p += 3 * uu * t * oT;
        p += 3 * u * tt * iT;
        p += ttt * p2;
       
        return p;
    }
}
