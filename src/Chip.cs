/*
 * A collectible chip that bobs in place until the player touches it, then rises, spawns eight
 * beads and finishes once every bead has reported back through Collect. Start builds a save key
 * from the level, object name, world position, plate and slot. If that key is already saved as
 * collected, the chip adds itself to the UI and deactivates at once. After the eighth bead
 * arrives, the chip records the pickup and updates notifications. It then runs challenge,
 * Gen4Core2 or map logic, fires myDelegate (which every bead joins to destroy itself) and
 * deactivates.
 */
using UnityEngine;
using System.Collections;

public class Chip : MonoBehaviour {

	public Transform child1;
	public Transform child2;
	public Transform child3;
    public Transform child4;
    Transform myTransform;

    public GameObject bead;
    public string colour;
    public bool forward = true;
    public int plateNumber = 1;
    public int slotNumber = 1;

    private string chipName;
	public Vector3 movement;
    Vector3 originalPosition;
	public Color gemColour;
	public float beadTimeToCorner;
    public float beadDestructionTime;

	float position;
	int beadsCompleted;
	public bool independantSprite;
	bool collecting;

    public delegate void FinishDelegate();
    public FinishDelegate myDelegate;

	void Start () {
        // The key includes the world position, so moving the chip in the scene gives a new key and
        // an earlier saved pickup would no longer match it.
        chipName = Application.loadedLevelName + "," + gameObject.name + "," + gameObject.transform.position.x.ToString() + "," + gameObject.transform.position.y.ToString() + "," + gameObject.transform.position.z.ToString() + ",Plate" + plateNumber + ",Slot" + slotNumber;

        // In a challenge level during a deathrun, Start returns before the collection check, so
        // the child transforms are never assigned; the object is inactive, so Update never uses
        // them.
        if (Application.loadedLevelName.Contains("Chal")) {
            if (GameStats.stats.deathrunActive) {
                gameObject.SetActive(false);
                return;
            }
            else {
                PopulateChipUI();
            }
        }
        else if (Application.loadedLevelName == "Gen4Core2")
        {
            PopulateChipUI();
        }

        // The child lookups and originalPosition below are set only for uncollected chips, and
        // Update depends on them.
        if (GameStats.stats.save.CheckIfCollected(chipName)) {
            GameStats.stats.ui.AddChip(slotNumber);

            gameObject.SetActive(false);
        }
        else {
			myTransform = base.transform;
			child1 = base.transform.FindChild("Asset");
			child2 = child1.FindChild("Particle2");
			child3 = child1.FindChild("Particle3");
            child4 = child1.FindChild("ChipSprite");

            originalPosition = child1.position;
		}
	}


    /// <summary>
    /// Adds every chip already saved for this plate to the UI except this chip's own slot, which is
    /// added only by the collected check in Start or by Collect.
    /// </summary>
    void PopulateChipUI() {
        int[] Slots;
        GameStats.stats.save.PlateChipCount(plateNumber, out Slots);

        for (int ii = 0; ii < Slots.Length; ii++) {
            if (Slots[ii] != slotNumber) {
                GameStats.stats.ui.AddChip(Slots[ii]);
            }
        }
    }

	void Update () {
		// Both particle children orbit the Asset at 360 degrees per second, on different axes.
		child2.RotateAround(child1.position,Vector3.up, 360*Time.deltaTime);
		child3.RotateAround (child1.position,new Vector3(1,1,0), 360*Time.deltaTime);
		if (collecting == false) {
			// position runs back and forth and flips direction once it passes 1 or 0, so it
			// overshoots slightly; Vector3.Slerp clamps its t to 0..1, so the Asset rests briefly
			// at each end. Each leg takes about one second.
			if (forward == true){
				position += Time.deltaTime;
			} else {
				position -= Time.deltaTime;
			}

			// With independantSprite set, the bob uses the start position captured in Start;
			// otherwise it follows the root's current position every frame.
			if (independantSprite == true) {
				child1.position = Vector3.Slerp(originalPosition, originalPosition + movement, position);
			} else {
				child1.position = Vector3.Slerp(myTransform.position, myTransform.position + movement, position);
			}

			if (position > 1){
				forward = false;
			} else if (position < 0) {
				forward = true;
			}
		}
	}

    public string GetName {
        get { return chipName; }
    }

	void OnTriggerEnter(Collider other) {
        // The collecting flag and the disabled collider stop a second pickup, and the flag also
        // freezes the bob in Update.
        if (other.tag == "Player" && collecting == false)
        {
            //Pickup chip
            collecting = true;
            LevelAudioManager.Play("Chip Collect");
            collider.enabled = false;
            if (independantSprite == true)
            {
                // Moving the root drags its Asset child along, so the second assignment puts the
                // Asset back on the spot the root just moved to.
                myTransform.position = child1.position;
                child1.position = myTransform.position;
            }
            StartCoroutine(CalculateStepsToChip());
        }
    }
    
	IEnumerator CalculateStepsToChip () {
		float lerp = 0;
		Vector3 pos1 = myTransform.position;
		Vector3 pos2 = myTransform.position + new Vector3 (0, 2, 0);
        GetComponentInChildren<tk2dSpriteAnimator>().Play("Gem" + colour + "Collect");
        child2.gameObject.SetActive(false);
        child3.gameObject.SetActive(false);


		// Vector3.Lerp clamps at 1, so the chip reaches 2 units up after about one second and
		// holds there until lerp passes 1.4.
		while (lerp < 1.4f) {
			lerp += Time.deltaTime;
			transform.position = Vector3.Lerp(pos1, pos2, lerp);
			yield return false;
		}

        GameStats.stats.UI.OpenChips();
        // Each bead gets a section number from 1 to 8, which selects its sprite piece and target
        // on the UI gem, and the slot number, which selects the gem.
        CreateBead(new Vector3(1f, 0.125f, 0f), 1, slotNumber);
        CreateBead(new Vector3(-1.375f, 0.875f, 0f), 2, slotNumber);
        CreateBead(new Vector3(-0.875f, 0.625f, 0f), 3, slotNumber);
        CreateBead(new Vector3(-0.25f, 1.5f, 0f), 4, slotNumber);
        CreateBead(new Vector3(-1f, 0.25f, 0f), 5, slotNumber);
        CreateBead(new Vector3(0.875f, 0.75f, 0f), 6, slotNumber);
        CreateBead(new Vector3(0.25f, -1.25f, 0f), 7, slotNumber);
        CreateBead(new Vector3(1.125f, 1.25f, 0f), 8, slotNumber);
    }

    public void ChipIn() {
        tk2dSpriteAnimator anim = GetComponentInChildren<tk2dSpriteAnimator>();
        if (anim) {
            anim.Stop();
            anim.Play("Gem" + colour + "Idle");
        }
        LevelAudioManager.Play("Gem Appears");
    }

	void CreateBead (Vector3 position, int num, int gemNum) {
        GameObject beadObject = (GameObject) Instantiate(bead,myTransform.position + position, Quaternion.identity);

		ChipBeads beadScript = beadObject.GetComponent<ChipBeads>();
        beadScript.Constructor(gemColour, beadTimeToCorner, num, gemNum, this);
	}

	public void Collect() {
		beadsCompleted++;
		// Each bead calls this once. For example, beads one to seven raise the count to 7 and do
		// nothing more; the eighth makes it 8, which is greater than 7, and the pickup finishes.
		if (beadsCompleted > 7) {
			GameStats.stats.PickedUpChip(this);
			GameStats.stats.ui.AddChip(slotNumber);

            // The Memory notification is raised only while this plate has fewer than eight saved
            // chips; otherwise the notifications are cleared.
            if (GameStats.stats.save.PlateChipCount(plateNumber) < 8) {
                UINotificationManager.NewNotification(UINotificationManager.NotificationType.Memory, string.Empty, chipName);
            }
            else {
                UINotificationManager.ClearNotifications();
            }


            if (Application.loadedLevelName.Contains("Chal")) {
                GameStats.stats.ui.Fade(FadeboxScript.FadeboxState.fadingGameIn, 1f);
                // This handler is added here and then runs in the same call below, together with
                // the beads' DestroyCall handlers.
                myDelegate += ChallengeRoomFadeUI;

                GameStats.stats.save.Completed(Application.loadedLevelName);
            }
            else if (Application.loadedLevelName.Contains("Gen4Core2"))
            {
                GameStats.stats.save.SetSolve("Gen4Core2GemCollected");
                GameObject.FindGameObjectWithTag("MuralRoomDoor").GetComponent<MuralRoomDoor>().UnlockDoor();

                
            }
            else {
                GameObject mapObject = GameObject.FindGameObjectWithTag("MapManager");
                if (mapObject) {
                    MapManager mapScript = mapObject.GetComponent<MapManager>();
                    mapScript.CollectedChip(this);
                    mapScript.NewGem(chipName);
                }
                else {
                    Debug.LogError("Lamplight Error: No map");
                }
            }

            // Runs before deactivation so that every bead is destroyed and, in challenge levels,
            // the exit fade starts.
            if (myDelegate != null) {
                myDelegate();
            }
            gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Fades the game out over 2 seconds and tells the exit door that the challenge room is
    /// complete.
    /// </summary>
    void ChallengeRoomFadeUI() {
        GameStats.stats.ui.Fade(FadeboxScript.FadeboxState.fadingGameOut, 2f);

        GameObject.Find("ChallengeRoomDoorExit").GetComponent<ChallengeRoomTrigger>().ChallengeRoomComplete();
    }
}
