using UnityEngine;
using System.Collections.Generic;

public class MuralDoor : MonoBehaviour
{
	public List<MuralSymbolDispenser> dispensers = new List<MuralSymbolDispenser>();
	private bool open = true;

	private void Update()
	{
		// Any dispenser still waiting for a plate turns open off; nothing here sets it back to
		// true.
		for(int i = 0; i < dispensers.Count; i++)
		{
			if(dispensers[i].WaitingForPlate())
			{
				open = false;
			}
		}
		
		if(open)
		{
			collider.enabled = true;
		}
		else
		{
			collider.enabled = false;
		}
	}
}
