using UnityEngine;

public class CGullTempleTrigger : MonoBehaviour 
{
	public CGullTemple cGullTempleScript;//The big CGT script

	public int state=1;//Cgull's state that is set to if the player triggers this.

	/// <summary>
	/// What happens when the player steps into the CGT-S trigger.
	/// </summary>
	/// <param name="other">Other.</param>
	private void OnTriggerEnter(Collider other)
	{
		// Only colliders tagged Player switch the state, and every entry sends it again.
		if(other.tag == "Player")
		{
			cGullTempleScript.ChangeState(state);//Send the script info.
		}
	}
}
