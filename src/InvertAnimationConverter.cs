using UnityEngine;

/// <summary>
/// Lets an animation drive the invert tear, copying it to the target script each frame.
/// </summary>
public class InvertAnimationConverter : MonoBehaviour {

    public InvertPostProcessScript targetScript;
	
	public float tearAmount;
	
	
	// Update is called once per frame
	void Update () {
	
        if (targetScript)
        {
            targetScript.tearAmount = tearAmount;
        }  
	}
}
