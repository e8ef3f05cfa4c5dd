/*
 * Adds a randomly changing offset on top of a light's intensity. The offset moves toward a random
 * target in 0..Variation at ChangeSpeed per second, holds there for HangAtTarget seconds, then
 * picks a new target.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour
{
    private Light myLight;
    public float Variation;
    public float ChangeSpeed;
    public float HangAtTarget;

    private float hang;
    private float target;
    public float baseIntensity;
    private float adjustedIntensity;
    private bool hanging;

    // Use this for initialization
    void Start()
    {
        myLight = GetComponent<Light>();

        do
        {
            // Rejecting negative draws leaves a value between 0 and Variation.
            target = Random.Range(-Variation, Variation);
        }
        while (target < 0);
    }

    // Update is called once per frame
    void Update()
    {
        // The base is recovered each frame by removing last frame's offset, so intensity changes
        // made elsewhere carry through; e.g. intensity 2 with offset 0.3 gives base 1.7.
        baseIntensity = myLight.intensity - adjustedIntensity;

        if (adjustedIntensity != target && baseIntensity != 0)
        {
            adjustedIntensity = Mathf.MoveTowards(adjustedIntensity, target, ChangeSpeed * Time.deltaTime);
            myLight.intensity = baseIntensity + adjustedIntensity;
        }
        else if (Time.time > hang && hanging && baseIntensity != 0)
        {
            hanging = false;
            do
            {
                target = Random.Range(-Variation, Variation);
            }
            while(target < 0);
        }
        else
        {
            // Reaching the target sets the hold deadline once, and the branch above picks a new
            // target when that deadline passes. While the base is exactly 0, nothing is written
            // and no new target is picked.
            if (!hanging) hang = Time.time + HangAtTarget;
            hanging = true;
        }
    }
}
