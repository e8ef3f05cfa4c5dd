/*
 * Forwards the transform of any MagicPlatform-tagged collider entering this trigger to the
 * HatScript on its parent.
 */
using UnityEngine;

public class MagicPlatformDetect : MonoBehaviour 
{
	private HatScript hatScript;
	
  	void Awake () {
  		hatScript = transform.parent.GetComponent<HatScript>();
  	}
  	
  	public void OnTriggerEnter(Collider other)
  	{
  		if (other.tag == "MagicPlatform")
  		{
  			hatScript.MagicPlatform(other.transform);
  		}
  	}
}
