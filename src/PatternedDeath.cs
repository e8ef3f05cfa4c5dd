/*
 * Steps through a list of events, either delays or toggles of the objects' active state, in a
 * loop, or back and forth with pingPong. When switchActivated is set, it stays idle until
 * PulledBySwitch. It then runs one pass and disables itself, and it reports each completed pass
 * through CompleteDelegate. Reset plays the toggles back to index 0 to restore the objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatternedDeath : MonoBehaviour
{
	public enum PatternedDeathEventType
	{
		Delay,
		ToggleObjectEnabled
	}
	
	[System.Serializable]
	public class PatternedDeathEvent
	{
		public PatternedDeathEventType eventType;
		public float delayTime;
		public List<GameObject> objs = new List<GameObject>();
		public string description = string.Empty;
	}
	
	public bool switchActivated;
	public List<PatternedDeathEvent> patternedDeathEvents = new List<PatternedDeathEvent>();
	public bool pingPong;
	public System.Action<PatternedDeath> CompleteDelegate;
	public bool deactivateOnPong;
	public bool startForward = true;
	
	private int eventCounter;
	private bool forward = true;
	private float eventCountdownTimer;
	
	// Use this for initialization
	void Start ()
	{
		forward = startForward;
		// Starting backward begins at the last event.
		if (!forward)
			eventCounter = patternedDeathEvents.Count - 1;
		if (!switchActivated)
			DoEvent();
		else
			enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		eventCountdownTimer -= Time.deltaTime;
	
		// A loop rather than an if, so a long frame can run several events when short delays have
		// all run out.
		while (eventCountdownTimer < 0)
		{
			IncrementCounter();
			if (switchActivated)
			{
				// In switch mode, a looping pattern stops after it wraps to 0; a ping-pong pattern
				// stops right after it turns at the end and waits for the next pull to run back.
				if (eventCounter == 0 && !pingPong || (pingPong && !forward && eventCounter == patternedDeathEvents.Count - 1))
				{
					enabled = false;
					return;
				}
			}
			DoEvent();
			if (switchActivated && pingPong && eventCounter == 0)
			{
				enabled = false;
				return;
			}
		}
	}
	
	public void PulledBySwitch()
	{
		if (switchActivated)
		{
			// A pull while the pattern waits at the turn undoes it instead of running backward.
			if (deactivateOnPong && pingPong && !forward)
			{
				Reset();
				if (switchActivated && CompleteDelegate != null)
					CompleteDelegate(this);
			}
			else
			{
				DoEvent();
				enabled = true;
			}
		}
	}
	
	private void DoEvent()
	{
		switch(patternedDeathEvents[eventCounter].eventType)
		{
			case PatternedDeathEventType.Delay:
				// The timer is zero or negative here, so the overshoot carries over; with a 0.5 s
				// delay and a timer at -0.1, the next event fires after 0.4 s.
				float extra = eventCountdownTimer;
				eventCountdownTimer = patternedDeathEvents[eventCounter].delayTime+extra;
				break;
			case PatternedDeathEventType.ToggleObjectEnabled:
				for (int i = 0; i < patternedDeathEvents[eventCounter].objs.Count; i ++)
					patternedDeathEvents[eventCounter].objs[i].SetActive(!patternedDeathEvents[eventCounter].objs[i].activeSelf);
				break;
		}
	}
	
	private void IncrementCounter()
	{
		if (forward)
		{
			eventCounter ++;
			if (eventCounter == patternedDeathEvents.Count)
			{
				if (pingPong)
				{
					forward = false;
					// The counter steps back to the last index, so the end event runs again as the
					// first backward step.
					eventCounter -= 1;
				}
				else
				{
					eventCounter = 0;
				}
				if (switchActivated && CompleteDelegate != null)
					CompleteDelegate(this);
			}
		}
		else
		{
			eventCounter -= 1;
			if (eventCounter == 0)
			{
				forward = true;
				if (switchActivated && CompleteDelegate != null)
					CompleteDelegate(this);
			}
		}
	}

	public void Reset()
	{
		if (switchActivated)
		{
			if (enabled || !forward)
			{
				enabled = false;
				eventCounter ++;
				// The counter is raised by one and then lowered before each DoEvent, so events run
				// from the current index down to 0; with the counter at 2, they run at 2, 1 and 0,
				// and the counter ends at 0.
				for (int i = eventCounter-1; i >= 0; i --)
				{
					eventCounter --;
					DoEvent();
				}
			}
			eventCountdownTimer = 0;
			forward = true;
		}
	}
}
