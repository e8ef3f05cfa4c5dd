/*
 * A Unity component for an in-level switch that drives its child SwitchAction2 components. Players
 * or clones queue themselves in the player list, either by walking into the trigger or by calling
 * SwitchPressed, and Update drains that list through CheckToPerformAction into PerformAction, or
 * into GhostAction when the press came from a partner. A press by a player fans out to the partner
 * switches as ghost presses, which only flip the direction of their actions. The switch also
 * handles key unlocking and the interact prompt, and keeps a starting snapshot for Reset. A static
 * list shared by all switches tracks running timers, so that one switch at a time plays a looping
 * countdown sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

public class Switch : MonoBehaviour
{
		public enum SwitchType
		{
				Normal,
				InvisibleSwitch,
				KeySwitch
		}

		/// <summary>
		/// Snapshot taken by SaveStartingInformation in Start and written back field by field in
		/// Reset.
		/// </summary>
		private struct SavedInfo
		{
				public bool colliderWasEnabled;
                public bool savedActive;
				public bool savedCanUse;
				public bool savedUsedKey;

				public SavedInfo (bool colliderEnabled, bool wasActive, bool couldUse, bool wasKeyUsed)
				{
						colliderWasEnabled = colliderEnabled;
						savedActive = wasActive;
						savedCanUse = couldUse;
						savedUsedKey = wasKeyUsed;
				}
		}

		/// <summary>
		/// Stage of the countdown loop sound. CalculateCurrentTimerAudio moves it from Unset to
		/// FirstThird, then to SecondThird, then to LastThird.
		/// </summary>
		private enum SwitchTimeState
		{
				Unset,
				FirstThird,
				SecondThird,
				LastThird,
				End
		}

		/// <summary>
		/// The first three sounds are loops for the thirds of the countdown. The fourth is played
		/// once, when no running timer is left.
		/// </summary>
		private const string timeSound1 = "Switch Timer 1";
		private const string timeSound2 = "Switch Timer 2";
		private const string timeSound3 = "Switch Timer 3";
		private const string timeSound4 = "Switch Timer 4";

		/// <summary>
		/// Mirrors PlayerController.CanInteractChange through InteractChange. Update uses it to
		/// decide whether the prompt is visible.
		/// </summary>
		private bool canPlayerInteract = true;
		/// <summary>
		/// Objects that triggered the switch this frame. Update, or OnTriggerEnter for movement
		/// switches, consumes the list and clears it.
		/// </summary>
		private List<GameObject> player = new List<GameObject>();
		private bool switch1Active = true;

		public bool ActivatedOnMovement;
		public bool requiresKey;
		public bool markForPermanentSolve;

		private bool usedKey;
		private SwitchAction2[] Animations;
		private Key lastUsedKey;

		public List<Switch> partnerSwitches = new List<Switch> ();
		public bool requireSolve = true;
		public bool OnceOnly;
		public bool dontPerformWhenFwd;
		public bool dontPerformWhenBwd;
		private bool recordingCloneIn;

		public GameObject particle;
		
		private bool canUse;
		
		private bool playerIn;
		private tk2dSpriteAnimator button;
		private tk2dSpriteAnimator sprite;
		private BoneAnimation bone;

		/// <summary>
		/// Set on every press. It is true when the press was forwarded by a partner, and it makes
		/// CheckToPerformAction call GhostAction.
		/// </summary>
		private bool ghostAction;
		private int resetID;
		/// <summary>
		/// The partner whose readiness must also hold before this switch acts. CheckIfObjectsReady
		/// clears it once that partner is ready, and SetForward uses it as a marker for a forwarded
		/// call.
		/// </summary>
		private Switch callingPartner;
		
		public SolveScript solveObject;

		private string switchName;
		public SwitchType switchEra;

		private GameObject key;
		public bool unlocking;
		
		public delegate void CinematicFeedback ();

		public CinematicFeedback myDelegate;

		private System.Action FlickSwitch;

		/// <summary>
		/// Counts down from maxSwitchTime after each action. It is shared with other switches
		/// through the static currentSwitchTimes list.
		/// </summary>
		private float currentSwitchTime;
		private float maxSwitchTime = float.PositiveInfinity;
		private static List<Switch> currentSwitchTimes;
		private static Switch lowestTimeSwitch = null;
		/// <summary>
		/// -1 means no loop is playing. It holds the handle returned by LevelAudioManager.PlayLoop.
		/// </summary>
		private static int timerAudioIndex;
		private SwitchTimeState currentTimeState;

		private SavedInfo saveInfo;

		public float CurrentSwitchTime {
				get {
						return currentSwitchTime;
				}
		}

		// Use this for initialization
		void Awake ()
		{
				// The static list is created only once and is then shared by every Switch
				// instance.
				if (currentSwitchTimes == null) {
						currentSwitchTimes = new List<Switch> ();
						timerAudioIndex = -1;
				}

				GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerController> ().CanInteractChange += InteractChange;
				Animations = GetComponentsInChildren<SwitchAction2> ();

				// Finds the shortest positive cycle among repeating actions. Collider, openDoor
				// and particle actions count only Delay + FarDelay, and the others add both
				// movement times. For example, a collider action with 1 + 2 = 3 beats a mover with
				// 1 + 2 + 0.5 + 0.5 = 4, so maxSwitchTime becomes 3.
				for (int i = 0; i < Animations.Length; i++) {
						if (Animations [i].Repeats > 0) {
								float currentMaxTime;

								if (Animations [i].type == SwitchAction2.SwitchType.collider || Animations [i].type == SwitchAction2.SwitchType.openDoor || Animations [i].type == SwitchAction2.SwitchType.particle) {
										currentMaxTime = Animations [i].Delay + Animations [i].FarDelay;
								} else {
										currentMaxTime = Animations [i].Delay + Animations [i].FarDelay + Animations [i].MovementTimeFwd + Animations [i].MovementTimeBkwd;
								}

								if (currentMaxTime < maxSwitchTime && currentMaxTime > 0) {
										maxSwitchTime = currentMaxTime;
								}

						}
				}

				// When no action repeats, the timer length is 0.
				if (maxSwitchTime == float.PositiveInfinity) {
						maxSwitchTime = 0;
				}

				canUse = true;
				// Save key for permanent solves. Two switches share a solve state only if the
				// level, the object name and the position all match.
				switchName = Application.loadedLevelName + "," + gameObject.name + "," + gameObject.transform.position.x + "," + gameObject.transform.position.y + "," + gameObject.transform.position.z;
	
				// The child named "Button" is the interact prompt, hidden at first. Any other
				// animator becomes the switch sprite, and when there are several, the last one
				// found wins.
				tk2dSpriteAnimator[] sprites = GetComponentsInChildren<tk2dSpriteAnimator> ();
				for (int i = 0; i < sprites.Length; i++) {
						if (sprites [i].transform.name == "Button") {
								button = sprites [i].GetComponent<tk2dSpriteAnimator> ();
								button.Sprite.color = Color.clear;
								button.Play (GameInputManager.GetButtonName ("Interact", true));
						} else {
								sprite = sprites [i].GetComponent<tk2dSpriteAnimator> ();
						}
				}

				if (switchEra == SwitchType.Normal && button != null) {
						GameInputManager.AttachToDisplayChange (DisplayedInputChanged);
						DisplayedInputChanged ();
				}
		}

		void  Start ()
		{
				FlickSwitch = SpritePlay;
		
				// A switch that was already solved in a saved game replays its action silently
				// with an empty player list. It then becomes unusable, and disabling the component
				// stops Update.
				if (markForPermanentSolve && GameStats.stats.save.CheckSolve (switchName)) {
						PerformAction (false);
						canUse = false;

						this.enabled = false;

						if (requiresKey) {
								Transform solvedKey = transform.FindChild ("SolvedKey");
				
								if (solvedKey) {
										solvedKey.gameObject.SetActive (true);
								}
						} 
				} else

				if (requireSolve) {
						// Only switches with requireSolve take a snapshot and register with
						// LevelManager for level resets.
						SaveStartingInformation ();
						GetResetID ();
				}
		
		}
		
		/// <summary>
		/// Ghost presses skip the readiness check here. Only a press by a player forwards to the
		/// partners, so a chain of partners does not bounce back. The action itself waits for the
		/// next Update.
		/// </summary>
		public void SwitchPressed (GameObject _player, bool isGhost, Switch calledPartner)
		{
				ghostAction = isGhost;
				if (ghostAction) {
						callingPartner = calledPartner;
				}
		
				if (ghostAction || CheckIfObjectsReady ()) {
						player.Add (_player);
			
						if (!isGhost) {
								foreach (Switch callee in  partnerSwitches) {
										callee.SwitchPressed (_player, true, this);
								}
						}
				}
		}

		void Update ()
		{
				// The prompt shows only while a player is inside, the actions are ready and the
				// switch is usable. A recording clone lifts it to 3.25 units instead of 2.
				if (playerIn && switchEra == SwitchType.Normal) {
						if (CheckIfObjectsReady () && canUse) {	
								if (canPlayerInteract || recordingCloneIn) {
										button.Sprite.color = Color.white;
										button.transform.position = GameStats.stats.ui.WorldToUICameraLocal (transform, new Vector2 (0, 0.5f), Vector3.up * ((recordingCloneIn) ? 3.25f : 2))[0];
								} else {
										button.Sprite.color = Color.clear;
										button.transform.localPosition = Vector3.up * 2;
								}
						} else {
								button.Sprite.color = Color.clear;
								button.transform.localPosition = Vector3.up * 2;
						}
				}

				// Pending presses are handled once per frame and then dropped, so several presses
				// in one frame share one action.
				if (player.Count > 0) {
						CheckToPerformAction ();
						player.Clear ();
				}

				if (unlocking) {
						// The key moves at 20 units per second, and the step is clamped to the
						// remaining distance. The key therefore lands exactly on the switch, which
						// lets the equality test below succeed.
						key.transform.position = Vector3.MoveTowards (key.transform.position, transform.position, Mathf.Min (20f * Time.deltaTime, Vector3.Distance (key.transform.position, transform.position)));

						if (key.transform.position == transform.position) {
								key.gameObject.SetActive (false);
				
								Transform solvedKey = transform.FindChild ("SolvedKey");
				
								if (solvedKey) {
										solvedKey.gameObject.SetActive (true);
								}

								unlocking = false;
						}
				}

				if (currentSwitchTime > 0) {
						currentSwitchTime -= Time.deltaTime;
				}

				// An expired timer leaves the shared list.
				if (currentSwitchTime <= 0) {
						currentSwitchTimes.Remove (this);	
				}

				// Only the switch that currently owns the timer sound updates it. When its time
				// runs out, it hands the sound to the next lowest timer.
				if (lowestTimeSwitch == this) {
						if (currentSwitchTime <= 0) {
								FindNextLowestAudioTime ();
						} else {
								CalculateCurrentTimerAudio ();
						}
				}
		}

		/// <summary>
		/// The direction filters read only Animations[0].fwd, so at least one action is needed when
		/// a filter is set. dontPerformWhenBwd is tested first, so with both flags set the switch
		/// acts only while the first action is forward.
		/// </summary>
		public void CheckToPerformAction ()
		{
				if (!dontPerformWhenBwd && !dontPerformWhenFwd) {
						if (ghostAction) {
								GhostAction ();
						} else {
								PerformAction (true);
						}
				} else {
						if (dontPerformWhenBwd) {
								if (Animations [0].fwd) {
										if (ghostAction) {
												GhostAction ();
										} else {
												PerformAction (true);
										}
								}
						} else if (dontPerformWhenFwd && !Animations [0].fwd) {
								if (ghostAction) {
										GhostAction ();
								} else {
										PerformAction (true);
								}
						}
				}
		}

		/// <summary>
		/// Not ready if any unsolved action is busy, except a continuous action that is not
		/// returning. Also not ready when every action is permanently solved, which includes having
		/// no actions at all. The partner check recurses, and clearing callingPartner once it
		/// passes means later checks skip it.
		/// </summary>
		bool CheckIfObjectsReady ()
		{
				bool isReady = true;
				bool allSolved = true;
				foreach (SwitchAction2 anim in Animations) {
						if (anim.PermanentlySolvedSwitch) {
								continue;
						}

						allSolved = false;

						if (anim.IsInAction ()) {
								if (!anim.IsContinuous || (anim.IsContinuous && anim.IsReturning ())) {
										isReady = false;
								}
						}
				}

				if (allSolved) {
						isReady = false;
				}

				if (callingPartner) {
						if (!callingPartner.CheckIfObjectsReady ()) {
								isReady = false;
						} else {
								callingPartner = null;
						}
				}

				return isReady;
		}
	
		void PerformAction (bool playSound)
		{	
				if (canUse) {

						if (requiresKey) {
								// usedKey is set whether or not a queued player has a key. Each
								// player who holds one hands it over, and the key sprite starts
								// its flight in Update.
								usedKey = true;
								for (int i = 0; i < player.Count; i++) {
										PlayerKey key = player [i].GetComponent<PlayerKey> ();	
										if (key.GotKey ()) {
												lastUsedKey = key.Key.GetComponent<Key> ();
												this.key = key.KeySprite;
												unlocking = true;
												LevelAudioManager.Play ("Key Unlock", transform.position);
												player [i].GetComponent<PlayerKey> ().HasKey (null);	
										}
								}
						} else if (switchEra == SwitchType.Normal && playSound) {
								LevelAudioManager.Play ("Switch Pull", transform.position);
						}
		
						if (particle) {
								Instantiate (particle, transform.position + new Vector3 (0.8f, 0.8f, 1), Quaternion.identity);
						}

						foreach (SwitchAction2 animation in Animations) {
								if (!animation.targetsGot) {
										animation.DoStart ();
								}

								// Becomes true as soon as any queued object is tagged Clone.
								bool hasOnlyClones = false;
								for (int i = 0; i < player.Count; i++) {
										if (player [i].tag == "Clone") {
												hasOnlyClones = true;
										}
								}

								animation.DoAction (hasOnlyClones);

								// This sits inside the loop over actions, so each queued player
								// gets PlayerMechanics.Switch once per action.
								if (!ActivatedOnMovement) {
										for (int i = 0; i < player.Count; i++) {
												player [i].GetComponent<PlayerMechanics> ().Switch ();
										}
								}
						}

						if (OnceOnly) {
								canUse = false;
						}
		
						if (myDelegate != null) {
								myDelegate ();
						}
		
						if (switchEra == SwitchType.Normal) {
								FlickSwitch ();
						}

						// Restarts the countdown. TimedAudio may then take over the shared timer
						// sound.
						currentSwitchTime = maxSwitchTime;
						TimedAudio ();

				} else {
						return;
				}
		}

		/// <summary>
		/// A forwarded press runs no action itself. It only flips the direction of each child
		/// action and takes the key from the queued players.
		/// </summary>
		void GhostAction ()
		{
				if (canUse) {
		
						if (requiresKey) {
								for (int i = 0; i < player.Count; i++) {
										player [i].GetComponent<PlayerKey> ().HasKey (null);					
								}
								usedKey = true;

						}

						if (particle) {
								Instantiate (particle, transform.position + new Vector3 (0.8f, 0.8f, 1), Quaternion.identity);
						}

						foreach (SwitchAction2 animation in Animations) {
								animation.fwd = !animation.fwd;
						}

						if (OnceOnly) {
								canUse = false;
						}
		
						if (switchEra == SwitchType.Normal) {
								FlickSwitch ();
						}
				
				} else {
						return;
				}
		}

		/// <summary>
		/// Uses the full formula, delays plus both movement times, for every action type. This
		/// switch takes over the sound when nobody owns it, or when its cycle is no longer than the
		/// owner's remaining time. For example, with the owner 2 s from expiry, a 4 s cycle leaves
		/// the owner in place.
		/// </summary>
		void TimedAudio ()
		{
				float maxTime = float.PositiveInfinity;

				float currentMaxTime;

				bool isContinual = false;

				for (int i = 0; i < Animations.Length; i++) {
						if (Animations [i].Repeats > 0) {
								currentMaxTime = Animations [i].Delay + Animations [i].FarDelay + Animations [i].MovementTimeFwd + Animations [i].MovementTimeBkwd;

								if (currentMaxTime < maxTime && currentMaxTime > 0) {
										maxTime = currentMaxTime;
										isContinual = true;
								}
						}
				}

				if (isContinual) {
						currentSwitchTimes.Add (this);

						if (lowestTimeSwitch == null || maxTime <= lowestTimeSwitch.CurrentSwitchTime) {
								lowestTimeSwitch = this;
								LevelAudioManager.Delete (timerAudioIndex);
								NewTimerSwitch ();
						}
				}
		}

		public void NewTimerSwitch ()
		{
				currentTimeState = SwitchTimeState.Unset;
				CalculateCurrentTimerAudio ();
		}

		void CalculateCurrentTimerAudio ()
		{
				// The fraction of time remaining. For example, 3 s left of 6 s gives 0.5, which
				// moves FirstThird to SecondThird. The state only advances, and every change stops
				// the old loop before it starts the new one.
				float percentage = currentSwitchTime / maxSwitchTime;

				if (currentTimeState != SwitchTimeState.LastThird && percentage <= 0.33f) {
						currentTimeState = SwitchTimeState.LastThird;

						LevelAudioManager.Delete (timerAudioIndex);
						timerAudioIndex = LevelAudioManager.PlayLoop (timeSound3);

				} else if ((currentTimeState == SwitchTimeState.FirstThird || currentTimeState == SwitchTimeState.Unset) && percentage <= 0.66f) {
						currentTimeState = SwitchTimeState.SecondThird;

						LevelAudioManager.Delete (timerAudioIndex);
						timerAudioIndex = LevelAudioManager.PlayLoop (timeSound2);
				} else if (currentTimeState == SwitchTimeState.Unset) {
						currentTimeState = SwitchTimeState.FirstThird;
						LevelAudioManager.Delete (timerAudioIndex);
						timerAudioIndex = LevelAudioManager.PlayLoop (timeSound1);
				}
		}

		void FindNextLowestAudioTime ()
		{
				float minTime = float.PositiveInfinity;
				int index = -1;
		
				// Destroyed switches compare equal to null in Unity. They are removed during the
				// scan, and i steps back so the next entry is not skipped.
				for (var i = 0; i < currentSwitchTimes.Count; i++) {
						if (currentSwitchTimes [i] != null) {
								if (currentSwitchTimes [i].currentSwitchTime < minTime) {
										minTime = currentSwitchTimes [i].currentSwitchTime;
										index = i;
								}
						} else {
								currentSwitchTimes.RemoveAt (i);
								i--;
								continue;
						}
				}

				if (index > -1) {
						lowestTimeSwitch = currentSwitchTimes [index];
						lowestTimeSwitch.NewTimerSwitch ();
				} else {
						LevelAudioManager.Play (timeSound4);
						LevelAudioManager.Delete (timerAudioIndex);
						timerAudioIndex = -1;
						lowestTimeSwitch = null;
				}
		}

		public void SetForward (bool fwds)
		{
				// Called with no caller, this passes the direction on to the partners as their
				// caller. Only a partner that is mid-call sets its own actions.
				if (!callingPartner) {
						foreach (Switch partner in partnerSwitches) {
								Switch previousCaller = partner.callingPartner;
								partner.callingPartner = this;
								partner.SetForward (fwds);
								// Restoring the earlier caller keeps the partner's readiness link
								// from CheckIfObjectsReady intact.
								partner.callingPartner = previousCaller;
						}
				} else {
						foreach (SwitchAction2 animation in Animations) {
								animation.fwd = fwds;
						}
				}
		}

		void SpritePlay ()
		{
				sprite.Play ();
		}
		
		IEnumerator secondAnimDelay ()
		{
				yield return new WaitForSeconds (sprite.CurrentClip.fps / sprite.CurrentClip.frames.Length);
		}
			
		void  OnTriggerEnter (Collider other)
		{
				if (other.tag == "Player" || other.tag == "Clone") {
						if (ActivatedOnMovement) {
								player.Add (other.gameObject);
				
								if (!requiresKey) {
										CheckToPerformAction ();
										player.Clear ();
								} else if (other.GetComponent<PlayerKey> ().GotKey () && !usedKey) {
										CheckToPerformAction ();
										player.Clear ();
								}
				
								player.Clear ();
						} else {
								PlayerMechanics playerM = other.GetComponent<PlayerMechanics> ();

								if (switchEra == SwitchType.Normal && button) {
										if (other.tag == "Player" || playerM.IsRecordingClone) {
												playerIn = true;
												if (playerM.IsRecordingClone) {
														recordingCloneIn = true;
												}
												if (canUse) {
														button.Sprite.color = Color.white;
														button.transform.position = GameStats.stats.ui.WorldToUICameraLocal (transform, new Vector2 (0, 0.5f), Vector3.up * ((recordingCloneIn) ? 3.25f : 2))[0];
												}
										}
								}
				
								playerM.CurrentSwitch = this;
						}
				} else if (other.tag == "Bullet" && ActivatedOnMovement && requiresKey) {
						CheckToPerformAction ();
				}
		
		}

		void  OnTriggerExit (Collider other)
		{
				if (other.tag == "Player" || other.tag == "Clone") {
						ExitedTrigger (other.GetComponent<PlayerMechanics> ());
				}
		}

		/// <summary>
		/// Public so that a player can be released from the switch without a trigger exit event.
		/// </summary>
		public void ExitedTrigger (PlayerMechanics playerMechanics)
		{
				if (playerMechanics.CurrentSwitch == this) {
						playerMechanics.CurrentSwitch = null;
				}
				
				if (switchEra == SwitchType.Normal && button) {
						if (playerMechanics.tag == "Player" || playerMechanics.IsRecordingClone) {
								ButtonOff ();
						}
				}
		}

		public void ButtonOff ()
		{
				playerIn = false;
				recordingCloneIn = false;
				button.Sprite.color = Color.clear;
				button.transform.localPosition = Vector3.up * 2;
		}

		void GetResetID ()
		{
				// The LevelManager returns an ID. When a SolveScript is set, the ID and this
				// object are added to it, and the switch subscribes to its permanent solve only
				// when markForPermanentSolve is set.
				resetID = GameObject.FindGameObjectWithTag ("LevelManager").GetComponent<LevelManager> ().AddToList (gameObject, LevelManager.ResetType.Switch);

				if (solveObject) {
						solveObject.solvedIDs.Add (resetID);
						solveObject.solvees.Add (gameObject);

						if (markForPermanentSolve) {
								solveObject.MyPermanentSolves += PermanentSolve;
						}
				}
		}

		void SaveStartingInformation ()
		{
				saveInfo = new SavedInfo (collider.enabled, switch1Active, canUse, usedKey);
		}

		/// <summary>
		/// Writes back the Start snapshot and stops the countdown.
		/// </summary>
		public void Reset ()
		{
				usedKey = saveInfo.savedUsedKey;
				switch1Active = saveInfo.savedActive;
				canUse = saveInfo.savedCanUse;

				collider.enabled = saveInfo.colliderWasEnabled;

				currentSwitchTime = 0;
				currentTimeState = SwitchTimeState.Unset;

				// When this switch owns the timer sound, the loop stops and the whole shared list
				// is cleared, including other switches' entries.
				if (lowestTimeSwitch == this) {
						LevelAudioManager.Delete (timerAudioIndex);
						timerAudioIndex = -1;
						currentSwitchTimes.Clear ();
				}

				unlocking = false;

				// Destroys the key sprite taken during unlocking, and asks the used Key to reset
				// itself.
				if (key) {
						Destroy (key);
				}

				for (int i = 0; i < Animations.Length; i++) {
						Animations [i].Reset ();
				}

				if (lastUsedKey) {
						lastUsedKey.DoReset ();
				}

				Transform solvedKey = transform.FindChild ("SolvedKey");
				
				if (solvedKey) {
						solvedKey.gameObject.SetActive (false);
				}

		}

		void InteractChange (bool canInteract)
		{
				canPlayerInteract = canInteract;
		}

		void PermanentSolve ()
		{
				// Stored under switchName, which Start checks on the next load.
				GameStats.stats.save.SetSolve (switchName);

				if (lastUsedKey) {
						lastUsedKey.PermanentSolve ();
				}
		}

		void DisplayedInputChanged ()
		{
				button.GetComponent<tk2dSpriteAnimator> ().Play (GameInputManager.GetButtonName ("Interact", true));
		}

		void OnDestroy ()
		{
				// Pairs with AttachToDisplayChange in Awake.
				GameInputManager.RemoveFromDisplayChange (DisplayedInputChanged);
		}
}
