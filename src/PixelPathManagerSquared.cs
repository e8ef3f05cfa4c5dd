/*
 * Runs the listed paths one after another, each completion starting the next, then plays
 * "MuralDoorIn" after the last; an empty list starts nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PixelPathManagerSquared : MonoBehaviour {
	
	public Animation DoorAnimation;
	
	public List<PixelPathManager> paths = new List<PixelPathManager>();
	int currentPathIndex = 0;
	
	
	// Use this for initialization
	void Start () {
		
		if (paths.Count > 0) {
			paths[0].Begin(PathComplete);
		}
		
	}
	
	void PathComplete (){
		currentPathIndex ++;
		
		if (currentPathIndex >= paths.Count) {
			DoorAnimation.Play ("MuralDoorIn");
		} else {
			paths[currentPathIndex].Begin(PathComplete);
		}
	}
}
