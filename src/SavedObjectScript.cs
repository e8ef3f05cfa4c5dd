/*
 * When it awakes, applies a saved one-off outcome to a scene object. If GameStats save data marks
 * the key level-objectname as solved, it plays the animation, closes or opens a DoorScript, or
 * hides the object, as mySaveType says. Complete records the solve.
 */
using UnityEngine;

public class SavedObjectScript : MonoBehaviour {
	
	string saveName;
	
	public enum SaveType {
		UnityAnimation,
		DoorOpen,
		DoorClose,
		Activate,
		Deactivate
	}
	
	public SaveType mySaveType;
	
	void Awake() {
		saveName = Application.loadedLevelName + "-" + name;
		if (GameStats.stats.save.CheckSolve(saveName)) {
			if (mySaveType == SaveType.UnityAnimation && animation) {
				animation.Play();
			}
			else if (mySaveType == SaveType.DoorClose) {
				DoorScript door = GetComponent<DoorScript>();
				if (door) {
					door.Close(false);
				}
			}
			else if (mySaveType == SaveType.DoorOpen) {
				DoorScript door = GetComponent<DoorScript>();
				if (door) {
					door.Open(false);
				}
			}
			else if (mySaveType == SaveType.Deactivate) {
				gameObject.SetActive(false);
			}
		}
		else {
			// Activate objects stay hidden until solved.
			if(mySaveType == SaveType.Activate)
			{
				gameObject.SetActive(false);
			}
		}
	}
	
	public void Complete() {
		GameStats.stats.save.SetSolve(saveName);
	}
}
