using UnityEngine;

/// <summary>
/// Shows the hat camera UI by scaling its transform from two curves evaluated at alphaValue. Update
/// moves alphaValue by speed each frame, toward 1 while FadingIn and toward 0 while FadingOut,
/// until the state reaches the target. SetTargetState starts a fade only when the target changes.
/// On and Off are the settled states.
/// </summary>
public class HatCamUiObject : MonoBehaviour
{
	public enum HatCamStates {Off, On, FadingIn, FadingOut};
    /// <summary>
    /// Start replaces these starting values with Off through ForceOff.
    /// </summary>
    private HatCamStates currentState = HatCamStates.FadingIn;
    private HatCamStates targetState = HatCamStates.On;
    private float alphaValue;
    public AnimationCurve woop;
    public AnimationCurve whip;
    public float speed;

	void Start()
	{
		ForceOff();
	}
	
	void Update()
	{
        if (currentState != targetState)
        {
            if (currentState == HatCamStates.FadingIn)
            {
                // The step is per frame, not scaled by time; with speed 0.1, going from 0 to 1
                // takes 10 frames.
                alphaValue = FloatMoveTowards(alphaValue, 1, speed);

                // The exact comparison works because FloatMoveTowards lands exactly on the end
                // value instead of overshooting.
                if (alphaValue == 1)
                {
                    currentState = targetState;
                }
            }
            else if (currentState == HatCamStates.FadingOut)
            {
                alphaValue = FloatMoveTowards(alphaValue, 0, speed);

                if (alphaValue == 0)
                {
                    if (targetState == HatCamStates.Off)
                    {
                        currentState = targetState;
                    }
                    else if (targetState == HatCamStates.On)
                    {
                        currentState = HatCamStates.FadingIn;
                    }
                }
            }

            SetAlphaValue();
        }
    }

    public void SetTargetState(HatCamStates newTargetState)
    {
        // Repeating the current target is ignored, so HatCam calling this every frame does not
        // restart a fade.
        if (targetState != newTargetState)
        {
            targetState = newTargetState;

            if (targetState == HatCamStates.On)
            {
                // A fade resumes from the current alphaValue, not from an end point.
                currentState = HatCamStates.FadingIn;
            }

            else if (targetState == HatCamStates.Off)
            {
                currentState = HatCamStates.FadingOut;
            }
        }
    }

    /// <summary>
    /// Example: from 0.95 to 1 with amount 0.1, deltaPos is 0.05, so Min returns 0.05 and the
    /// result is exactly 1.
    /// </summary>
    private float FloatMoveTowards(float from, float to, float amount)
    {
        float deltaPos = to - from;
        float delta = Mathf.Sign(deltaPos);

        if (delta == 1)
        {
            return from + Mathf.Min(amount, deltaPos);
        }
        else
        {
            return from + Mathf.Max(-amount, deltaPos);
        }
    }	
	
	void ForceOff()
	{
        alphaValue = 0;
        targetState = HatCamStates.Off;
        currentState = HatCamStates.Off;
        SetAlphaValue();
	}

    void SetAlphaValue()
    {
        // The scale is twice the curve values, so the size at alpha 0 depends on what both curves
        // give at 0.
        transform.localScale = new Vector3(woop.Evaluate(alphaValue), whip.Evaluate(alphaValue), 1f) * 2f;
    }

}
