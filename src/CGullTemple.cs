/*
 * Shows a numbered animation state; each change plays the current state's pop-out, waits 0.15 s,
 * then pops in the new one. All clips run at triple speed.
 */
using UnityEngine;
using System.Collections;

public class CGullTemple : MonoBehaviour 
{
	public Animation cGull;
	public int currentState = 1;
	
	private void Start()
	{
		cGull = GetComponent<Animation>();
		cGull.Play("CGullPopIn"+currentState);
		foreach (AnimationState state in cGull)
		{
			state.speed *= 3;
		}
	}
	
	public void ChangeState(int newState)
	{
		// A repeated state does nothing, so the pop-out is not replayed.
		if (newState == currentState)
			return;
		
		StartCoroutine(ChangeStateIE(newState));
	}
	
	private IEnumerator ChangeStateIE(int newState)
	{
		cGull.Play("CGullPopOut"+currentState);
		yield return new WaitForSeconds(0.15f);
		currentState = newState;
		cGull.Play("CGullPopIn"+currentState);
	}
	
	
}
