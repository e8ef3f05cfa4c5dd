using UnityEngine;
using System.Collections.Generic;

public class MuralDoor : MonoBehaviour
{
	public List<MuralSymbolDispenser> dispensers = new List<MuralSymbolDispenser>();
	private bool open = true;

	private void Update()
	{
		// Any dispenser still waiting for a plate turns open off; it is set back to true each
		// frame before the check.
		open = true;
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
