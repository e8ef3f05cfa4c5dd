/*
 * Declares a current index and an InvertPostProcessScript reference, with no methods.
 */
using UnityEngine;

public class CinematicPostProcessAdjust : MonoBehaviour
{
	int currentIndex = 0;
	
	InvertPostProcessScript invertScript;
}
