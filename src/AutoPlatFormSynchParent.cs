/*
 * Collects the AutoPlatforms2 children on Awake and becomes their synch parent. It then reports
 * whether every partner other than the caller has reached halfway or finished.
 */
using UnityEngine;

public class AutoPlatFormSynchParent : MonoBehaviour {

	public AutoPlatforms2[] Partners;

	void Awake () {
		Partners = GetComponentsInChildren<AutoPlatforms2>();

        foreach(AutoPlatforms2 partner in Partners)
        {
            partner.ParentSynch = this;
        }
	}


	public bool CheckPartnersFin(AutoPlatforms2 me)
	{
		// With no partners there is nothing to wait for, so it reports true.
		if(Partners.Length < 1)
		{
			return true;
		}

		foreach(AutoPlatforms2 ap in Partners)
		{
			if(ap.finished < 1 && ap != me)
			{
				return false;
			}
		}
		
		return true;
	}

	public bool CheckPartnersHalf(AutoPlatforms2 me)
	{
		if(Partners.Length < 1)
		{
			return true;
		}
		
		foreach(AutoPlatforms2 ap in Partners)
		{
			if(!ap.halfWay && ap != me)
			{
				return false;
			}
		}
		
		return true;
	}
}
