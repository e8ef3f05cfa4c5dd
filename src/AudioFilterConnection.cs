using UnityEngine;

//controls the parameters of the played distortion and low pass filters
//no manual things; relies on animation
public class AudioFilterConnection : MonoBehaviour
{
	
	public AudioDistortionFilter distortionFilter;
	public AudioLowPassFilter lowPassFilter;
	
	public float lowPassFreq;
	public float distortionValue;
	// Use this for initialization
	void Start ()
	{
		// Disables itself only when both filters are missing; with one present, LateUpdate keeps
		// pushing the animated value to that one.
		if(!distortionFilter && !lowPassFilter)
		{
			enabled = false;
		}
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		// Runs in LateUpdate so the values written by animation this frame are copied to the
		// filters.
		if(distortionFilter)
		{
			distortionFilter.distortionLevel = distortionValue;
		}
		if(lowPassFilter)
		{
			lowPassFilter.cutoffFrequency = lowPassFreq;
		}
	}
	
	public void AudioFiltersOn()
	{
		if(distortionFilter) distortionFilter.enabled = true;
		if(lowPassFilter) lowPassFilter.enabled = true;
	}
	
	public void AudioFiltersOff()
	{
		if(distortionFilter) distortionFilter.enabled = false;
		if(lowPassFilter) lowPassFilter.enabled = false;
	}
}
