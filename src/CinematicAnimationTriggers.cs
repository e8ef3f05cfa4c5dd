using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on the level's animation, which several cutscenes share. The CinematicManager playing a
/// scene holds it through CurrentManager. CinematicAnimation plays a one-shot level clip without
/// completing its step; this completes it for the holding manager once the clip has ended.
/// </summary>
public class CinematicAnimationTriggers : MonoBehaviour
{
	public CinematicManager CurrentManager;

	private bool waitingForEnd;

	void Update()
	{
		if (!animation)
		{
			return;
		}

		if (waitingForEnd && !animation.isPlaying)
		{
			waitingForEnd = false;
			if (CurrentManager)
			{
				CurrentManager.ExecuteComplete();
			}
		}

		// Looping clips never end, so only a one-shot clip holds up a step.
		if (animation.isPlaying && animation.wrapMode == WrapMode.Once)
		{
			waitingForEnd = true;
		}
	}

	/// <summary>
	/// Called when a scene using this animation starts or is reset: a one-shot clip still playing
	/// from an interrupted run is stopped, so its end cannot complete a step of the new run.
	/// </summary>
	public void DoReset()
	{
		if (waitingForEnd)
		{
			waitingForEnd = false;
			if (animation)
			{
				animation.Stop();
			}
		}
	}
}
