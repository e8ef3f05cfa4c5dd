/*
 * At start, checks one save entry, either a solve flag or a level state compared with
 * requiredLevelState. On failure it disables the collider or deactivates the object; on success it
 * only re-enables the collider.
 */
using UnityEngine;
using System;

/// <summary>
/// Toggle components and gameobjects active and inactive
/// </summary>
public class ActivateBasedOnState : MonoBehaviour {

	public enum CheckType {Solve, LevelState};
	public CheckType checkType;
	public enum ActionType {ColiderEnabled, GameObjectActive};
	public ActionType actionToPerform;

	public String check = "Store_BonusNarrative";
	public GameStats.Levels.levelState requiredLevelState = GameStats.Levels.levelState.completed;

	void Start () {
		bool passed;
		switch (checkType) {
			case CheckType.Solve:
				passed = GameStats.stats.save.CheckSolve(check);
				break;
			case CheckType.LevelState:
				passed = GameStats.stats.save.CheckLevelState(check) == requiredLevelState;
				break;
			default:
				// Not reached for the two defined values; returns without changing anything.
				return;
		}

		// A passing check leaves an object set to GameObjectActive untouched.
		if (passed) {
			if (actionToPerform == ActionType.ColiderEnabled)
				collider.enabled = true;
		}
		else {
			switch (actionToPerform) {
				case ActionType.ColiderEnabled:
					collider.enabled = false;
					break;
				case ActionType.GameObjectActive:
					gameObject.SetActive(false);
					break;
			}
		}
	}
}
