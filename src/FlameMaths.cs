/*
 * Solves the constant-acceleration equations of motion for one unknown among initial velocity u,
 * final velocity v, acceleration a, distance s and time t. Each Get method takes the known values
 * plus an IgnoreTypes value naming the variable to leave out, then picks the equation that lacks
 * it; arguments that equation does not use are ignored. Passing the variable being solved for as
 * the one to ignore reaches the else branch, which logs an error and returns 0. GetTime reuses
 * GetFinalVelocity and GetInitialVelocity to fill in a missing velocity before dividing.
 */
using UnityEngine;

//
// Flame Engine Version 1
//
public class FlameMaths : MonoBehaviour {

    /// <summary>
    /// In every Get method none shares a branch with one named value, so it selects a default
    /// formula rather than combining all inputs.
    /// </summary>
    public enum IgnoreTypes { none, time, distance, acceleration, initialVelocity, finalVelocity };

    public static float GetTime(float u, float v, float a, float s, IgnoreTypes ignore)
    {
        if (ignore == IgnoreTypes.none || ignore == IgnoreTypes.distance)
        {
            // t = (v-u) / a 
            return (v - u) / a;
        }
        else if (ignore == IgnoreTypes.acceleration)
        {
            // t = 2 * s / (u + v)
            return (2f * s) / (u + v);
        }
        else if (ignore == IgnoreTypes.finalVelocity)
        {
            // v is first found without time; for example u = 0, a = 2, s = 9 gives v = 6 and then
            // t = 3. The 0 passed for t is unused by that branch.
            v = GetFinalVelocity(u, a, s, 0, IgnoreTypes.time);
            return (v - u) / a;
        }
        else if (ignore == IgnoreTypes.initialVelocity)
        {
            // Same idea in reverse: u comes from the time-free formula, so it carries that
            // formula's non-negative square root.
            u = GetInitialVelocity(v, a, s, 0, IgnoreTypes.time);
            return (v - u) / a;
        }
        else
        {
            Debug.LogError("Flame Math Error: Cannot calulate time variable.");
            return 0;
        }

    }

    public static float GetDistance(float u, float v, float a, float t, IgnoreTypes ignore)
    {
        if (ignore == IgnoreTypes.none || ignore == IgnoreTypes.acceleration)
        {
            // s = 1/2 * (u + v) * t
            return 0.5f * (u + v) * t;
        }
        else if (ignore == IgnoreTypes.time)
        {
            // s = (v^2 - u^2) / 2 * a
            return (v * v - u * u) / (2f * a);
        }
        else if (ignore == IgnoreTypes.initialVelocity)
        {
            return (v * t) - ((0.5f) * a * (t * t));
        }
        else if (ignore == IgnoreTypes.finalVelocity)
        {
            return (u * t) + ((0.5f) * a * (t * t));
        }
        else
        {
            Debug.LogError("Flame Math Error: Cannot calulate distance variable.");
            return 0;
        }
    }

    public static float GetInitialVelocity(float v, float a, float s, float t, IgnoreTypes ignore)
    {
        if (ignore == IgnoreTypes.none || ignore == IgnoreTypes.time)
        {
            // Mathf.Sqrt returns only the non-negative root, so a negative starting velocity comes
            // back positive, and a negative radicand gives NaN.
            return Mathf.Sqrt(v * v - 2f * a * s);
        }
        else if (ignore == IgnoreTypes.distance)
        {
            return v - a * t;
        }
        else if (ignore == IgnoreTypes.acceleration)
        {
            return (2f * s / t) - v;
        }
        else if (ignore == IgnoreTypes.finalVelocity)
        {
            return (s - ((0.5f) * a * (t * t))) / t;
        }
        else
        {
            Debug.LogError("Flame Math Error: Cannot calulate initial velocity variable.");
            return 0;
        }
    }

    public static float GetInitialVelocityWithFPS(float v, float a, float s, float FPS)
    {
        return 0;
    }

    public static float GetFinalVelocity(float u, float a, float s, float t, IgnoreTypes ignore)
    {
        if (ignore == IgnoreTypes.none || ignore == IgnoreTypes.distance)
        {
            return u + a * t;
        }
        else if (ignore == IgnoreTypes.time)
        {
            // Example: u = 0, a = 5, s = 10 gives sqrt(100) = 10; the same sign and NaN rules as
            // the initial-velocity square root apply.
            return Mathf.Sqrt(u * u + 2f * a * s);
        }
        else if (ignore == IgnoreTypes.acceleration)
        {
            return (2f * s / t) - u;
        }
        else if (ignore == IgnoreTypes.initialVelocity)
        {
            return (s + ((0.5f) * a * (t * t))) / t;
        }
        else
        {
            Debug.LogError("Flame Math Error: Cannot calulate final velocity variable.");
            return 0;
        }
    }

    public static float GetAcceleration(float u, float v, float s, float t, IgnoreTypes ignore)
    {
        if (ignore == IgnoreTypes.none || ignore == IgnoreTypes.distance)
        {
            return (v - u) / t;
        }
        else if (ignore == IgnoreTypes.time)
        {
            return (v * v - u * u) / (2f * s);
        }
        else if (ignore == IgnoreTypes.initialVelocity)
        {
            // Rearranges s = v*t - a*t^2/2 for a; t = 0 divides by zero.
            return (v * t - s) / (0.5f * (t * t));
        }
        else if (ignore == IgnoreTypes.finalVelocity)
        {
            return (s - u * t) / (0.5f * (t * t));
        }
        else
        {
            Debug.LogError("Flame Math Error: Cannot calulate acceleration variable.");
            return 0;
        }
    }

    /// <summary>
    /// Returns 1, -1 or 0; NaN also gives 0 because both comparisons are false for it.
    /// </summary>
    public static int Sign(float f)
    {
        if (f > 0)
            return 1;
        else if (f < 0)
            return -1;
        else
            return 0;
    }


}
