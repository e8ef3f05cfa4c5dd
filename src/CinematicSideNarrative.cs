/*
 * Drives SideNarrative objects from numbered cinematic events. Each Execute applies the flagged
 * calls of every instance whose eventNumber matches the 1-based event count, then advances the
 * counter and reports the step to the CinematicManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class CinematicSideNarrative : MonoBehaviour
{
	
	[System.Serializable]
	public class Instance
	{
		public SideNarrative sideNar;
		public int eventNumber;
		public bool doSetStage;
		public int stage;
		public bool stepStageForward;
		public bool externalMoveOn;
		public bool changeUpdateFacing;
		public bool doUpdate;
		public bool setButtonClear;
        public bool delayExternalMoveOn;
	}
	
	CinematicManager manager;
	int eventCounter;
	
	public List<Instance> instances = new List<Instance>();
	
	void Start()
	{
		manager = GetComponent<CinematicManager>();
	}

	public void Execute()
	{		
		for (int i = 0; i < instances.Count; ++i)
		{
			Instance element = instances[i];
			if (element.eventNumber == (eventCounter + 1))
			{
				
				if (element.stepStageForward)
				{
					element.sideNar.ForceProgressState();
				}
				if (element.externalMoveOn)
				{
                    element.sideNar.ExternalMoveOn(element.delayExternalMoveOn);
				}
				if (element.changeUpdateFacing)
				{
					element.sideNar.UpdateFacing(element.doUpdate);
				}
				// Every matching instance sets button visibility one way or the other. Leaving
				// setButtonClear off still makes the button visible.
				if (element.setButtonClear)
                {
					element.sideNar.TurnButtonInvisible(true);
				}
				else
				{
					element.sideNar.TurnButtonInvisible(false);
				}
				// Runs after ForceProgressState, so when both flags are set, the explicit stage is
				// applied last.
				if (element.doSetStage)
				{
					element.sideNar.SetToStage(element.stage);					
				}			
			}
		}
		
		eventCounter++;
		manager.ExecuteComplete();
	}
	
	public void DoReset()
	{
		eventCounter = 0;
	}
}
