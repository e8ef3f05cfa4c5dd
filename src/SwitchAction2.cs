/*
 * Drives one switch-triggered effect on a list of scene objects, and the type field chooses the
 * effect: sliding or rotating them over time, toggling doors, magic platforms, colliders or
 * particle emission, playing legacy or SmoothMoves animations, or starting PatternedDeath
 * sequences. DoStart runs from Start unless targetsGot is already set; it records each object's
 * starting pose, puts doors, animations, colliders and particles in their initial state, builds
 * the cycle of MoveBy offsets and snapshots everything into savedInfo. Each DoAction call starts
 * an action, pauses or resumes it, or defers it through the Delayer coroutine, and
 * PerformInitialAction then sets the start and target poses or fires the instant effect.
 * FixedUpdate advances the shared lerpVal for the move and rotator types. Once AllReachTargetPos
 * reports completion, EndActionOrRepeat reverses direction, repeats or stops, and plays end audio.
 * Reset restores the saved snapshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// inAction, delaying and pausedFromSwitch together decide whether FixedUpdate steps. fwd picks
/// which of the paired forward and backward values applies: MoveBy sign, movement time, delay and
/// animation name.
/// </summary>
public class SwitchAction2 : MonoBehaviour {
    /// <summary>
    /// move and rotator are interpolated in FixedUpdate; the other values act at once in
    /// PerformInitialAction and finish when AllReachTargetPos says so.
    /// </summary>
    [System.Serializable]
    public enum SwitchType {
        disableMagic,
        rotator,
        move,
        openDoor,
        collider,
        unityAnimation,
        particle,
        SmoothMoveAnimation,
        PatternedDeath
    }

    //Held here so that if the switch has already been activated we don't change it back
    public bool PermanentlySolvedSwitch {
        // Becomes true only in DoStart or DoorActivate, when a DoorScript on a moved object
        // reports AlreadyPermanentlySolved; nothing here sets it back to false.
        get { return permanentlySolvedSwitch; }
    }

    /// <summary>
    /// When true, reaching the target flips fwd and passes it to the Switch on the parent
    /// transform, so successive actions alternate direction; the parent must carry a Switch
    /// component.
    /// </summary>
    public bool reverseMovementEachAction = true;
    //Mapping
    public string forwardAnimation;
    /// <summary>
    /// Used by unityAnimation, SmoothMoveAnimation and PlayEndAnimation; an empty name falls back
    /// to the default clip or to stopping, depending on the type.
    /// </summary>
    public string backAnimation;
    //Movement Limits
    public bool[] clampValue = new bool[0];
    /// <summary>
    /// The limit arrays are indexed by MovedObjects index and must be at least that long whenever
    /// clampValue is non-empty. DoStart adds each object's starting position (move) or Euler angles
    /// (rotator) to minValue and maxValue, so the inspector values are offsets from the start pose.
    /// Example: start y 3, minValue y 0 and maxValue y 4 give an allowed y of 3 to 7, widened by
    /// 0.5 on each side in the checks.
    /// </summary>
    public Vector3[] minValue = new Vector3[0];
    public Vector3[] maxValue = new Vector3[0];
    //Movement extra Variables
    public Vector3 MoveBy;
    private Vector3 movement;
    /// <summary>
    /// Must be at least additionalMoveBy.Length for DoStart's copy to fit; DoStart then increments
    /// it to count the prepended MoveBy.
    /// </summary>
    public int additionalMoveBySize;
    /// <summary>
    /// Index into additionalMoveBy of the offset the next action uses; it wraps to 0 at the end of
    /// the array.
    /// </summary>
    private int moveByCounter = 0;
    public Vector3[] additionalMoveBy = new Vector3[0];
    /// <summary>
    /// Repeats is the inspector count of extra legs per pull. repeats is the live counter: DoAction
    /// reloads it from Repeats whenever no action is running, and EndActionOrRepeat decrements it
    /// on each repeat.
    /// </summary>
    public int Repeats = 0;
    private int repeats = 0;

    /// <summary>
    /// Number of PatternedDeath components that have not yet reported completion; while it is above
    /// zero, AllReachTargetPos keeps the action open.
    /// </summary>
    private int waitingOnComplete;
    private int timerSoundIndex;

    /// <summary>
    /// Delay is waited before a forward action and FarDelay before a backward one, and only on
    /// paths that go through Delayer (see ShouldIDelay).
    /// </summary>
    public float Delay;
    public float FarDelay;
    /// <summary>
    /// Seconds for a full forward or backward leg. FixedUpdate adds deltaTime divided by these to
    /// lerpVal, and the animation types set normalizedSpeed to their reciprocal. With zero, the
    /// float division gives infinity, which the Lerp calls clamp, so a move finishes in one step.
    /// </summary>
    public float MovementTimeFwd;
    public float MovementTimeBkwd;
    /// <summary>
    /// Shared interpolation parameter: 0 at the start of a leg, 1 or more at the target. One value
    /// drives every moved object.
    /// </summary>
    private float lerpVal = 0.0f;
    private float emissionRate;

    public SwitchType type;

    /// <summary>
    /// When true, FixedUpdate keeps stepping even with no running action whenever
    /// ConstantShouldBeMoving allows, and each finished leg starts another at once.
    /// </summary>
    public bool IsContinuous = false;
    public bool expandArray;
    /// <summary>
    /// Current direction. True uses MoveBy, Delay, MovementTimeFwd and forwardAnimation; false uses
    /// their backward counterparts.
    /// </summary>
    public bool fwd;
    /// <summary>
    /// True while an action runs or waits in Delayer; FixedUpdate steps a non-continuous switch
    /// only while it is set.
    /// </summary>
    private bool inAction;
    /// <summary>
    /// With dynamicX or dynamicY set, Movements copies that axis of the target from the object's
    /// current position on every step; setting both logs an error each step.
    /// </summary>
    public bool dynamicX;
    public bool dynamicY;
    /// <summary>
    /// Set at the end of DoStart. Start skips DoStart when it is already true, so another script
    /// can run DoStart first.
    /// </summary>
    public bool targetsGot;
    /// <summary>
    /// True while Delayer waits; during that time FixedUpdate only clears movement.
    /// </summary>
    private bool delaying = false;

    /// <summary>
    /// freezeOnSwitch turns DoAction into a pause toggle, and startFrozen and returnToStart survive
    /// DoStart only when it is set. startFrozen begins paused; returnToStart sends objects back to
    /// their initial points when paused.
    /// </summary>
    public bool freezeOnSwitch;
    public bool startFrozen;
    public bool returnToStart;
    /// <summary>
    /// isReturning is true from the moment a returnToStart pause reverses the objects until that
    /// leg ends. pausedFromSwitch is the pause toggle read by ConstantShouldBeMoving.
    /// </summary>
    private bool isReturning = false;
    private bool pausedFromSwitch = false;
    /// <summary>
    /// Current state of each toggled effect; Reset restores these from savedInfo.
    /// </summary>
    public bool magicDisabled;
    public bool doorOpen;
    public bool particleOn;
    /// <summary>
    /// DoorActivate clears it and the door's ReturnState callback sets it, so an openDoor action
    /// counts as finished only after a door reports back.
    /// </summary>
    private bool recievedDoorState = false;
    private bool permanentlySolvedSwitch = false;

    /// <summary>
    /// Snapshot taken once at the end of DoStart and read by Reset.
    /// </summary>
    private SavedInfo savedInfo;
    //move pos, rotator is euler angle
    private List<Vector3> targetPositions = new List<Vector3>();
    /// <summary>
    /// These hold positions for move and Euler angles for rotator. initialPoint is the pose at
    /// DoStart and the destination of a returnToStart trip. startPoint and targetPositions are the
    /// two ends of the current leg, which Movements and Rotations interpolate between.
    /// </summary>
    private List<Vector3> initialPoint = new List<Vector3>();
    private List<Vector3> startPoint = new List<Vector3>();
    /// <summary>
    /// Every per-object list and array in this class is indexed in parallel with MovedObjects.
    /// </summary>
    public List<Transform> MovedObjects = new List<Transform>(); // used for everything else
    /*New Audio Integration*/
    public List<string> MovingObjectLoops = new List<string>();
    /// <summary>
    /// Indexed by MovedObjects index and may be shorter; missing or empty entries are skipped.
    /// LoopingAudioIndexes holds the handle returned by LevelAudioManager.PlayLoop, and a negative
    /// value means no loop is playing, so entries must start negative for a loop to begin.
    /// </summary>
    public List<string> MovingObjectReachTarget = new List<string>();
    public List<int> LoopingAudioIndexes = new List<int>();


    /// <summary>
    /// StandardPlatform components that GetTargets finds among the moved objects. Each is told to
    /// MovePlayer after every interpolation step and is Reset on a move reset.
    /// </summary>
    private List<StandardPlatform> platforms = new List<StandardPlatform>();

    #region SavedVariables
    /// <summary>
    /// State captured by SaveStartInformation so that Reset can return the switch to its starting
    /// condition.
    /// </summary>
    private struct SavedInfo {
        public bool wasParticleOn;
        public bool wasMagicDisabled;
        public bool wasFwd;
        public bool wasDoorOpen;
        public bool wasPausedFromSwitch;
        public List<bool> wereCollidersOn;
        public List<Vector3> originalTargetPositions;
        public List<Vector3> originalInitalPoints;
        public SavedInfo(bool particle, bool magic, bool isFwd, bool isPaused, bool isOpen, List<bool> collidersOn, List<Vector3> targets, List<Vector3> initials) {
            this.wasParticleOn = particle;
            this.wasMagicDisabled = magic;
            this.wasFwd = isFwd;
            this.wasDoorOpen = isOpen;
            this.wasPausedFromSwitch = isPaused;
            this.wereCollidersOn = collidersOn;
            this.originalTargetPositions = targets;
            this.originalInitalPoints = initials;
        }
    }
    #endregion
    // Use this for initialization
    void Start() {
        // When another script has already run DoStart, targetsGot is true and Start leaves the
        // recorded poses alone.
        if(!targetsGot) {
            DoStart();
        }
    }
    public void DoStart() {
        // Pads initialPoint and startPoint to one slot per moved object before GetTargets and the
        // interpolation code index them.
        for(int i = 0; i < MovedObjects.Count; i++) {
            if(initialPoint.Count - 1 < i) initialPoint.Add(Vector3.zero);

            if(startPoint.Count - 1 < i) startPoint.Add(Vector3.zero);

            if(type == SwitchType.move) {
                initialPoint[i] = MovedObjects[i].position;
            }
            else if(type == SwitchType.rotator) {
                initialPoint[i] = MovedObjects[i].rotation.eulerAngles;
            }
        }

        // Without freezeOnSwitch the pause toggle never runs, so both options are cleared and
        // startFrozen cannot leave the switch paused.
        if((startFrozen || returnToStart)) {
            if(!freezeOnSwitch) {
                startFrozen = false;
                returnToStart = false;
            }
        }
        if(startFrozen) pausedFromSwitch = true;

        // Puts every door in the configured doorOpen state and subscribes SetDoorState to its
        // ReturnState event; objects without a DoorScript only log a warning.
        if(type == SwitchType.openDoor) {
            if(doorOpen) {
                foreach(Transform _platform in MovedObjects) {
                    DoorScript d = _platform.GetComponent<DoorScript>();
                    if(d) {
                        if(d.AlreadyPermanentlySolved) {
                            permanentlySolvedSwitch = d.AlreadyPermanentlySolved;
                        }
                        d.ReturnState += SetDoorState;

                        d.Open(false);
                    }
                    else {
                        Debug.LogWarning("Lamplight Warning: No door Script found", gameObject);
                    }
                }
            }
            else {
                foreach(Transform _platform in MovedObjects) {
                    DoorScript d = _platform.GetComponent<DoorScript>();
                    if(d) {
                        if(d.AlreadyPermanentlySolved) {
                            permanentlySolvedSwitch = d.AlreadyPermanentlySolved;
                        }
                        d.ReturnState += SetDoorState;
                        d.Close(false);
                    }
                    else {
                        Debug.LogWarning("Lamplight Warning: No door Script found", gameObject);
                    }
                }//endforeach
            }//endelse
        }

        //set first animations
        if(type == SwitchType.unityAnimation) {
            // The object is posed with the clip of the opposite direction. If forward is next, it
            // is set to the last frame of backAnimation (normalizedTime 1, full weight, Sample,
            // then disabled), where a backward play would end. A normalizedSpeed of 1/MovementTime
            // makes a clip last MovementTime seconds: 1/2 = 0.5 for a two-second leg.
            if(fwd) {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(AnimationState state in _platform.animation) {
                        state.normalizedSpeed = 1 / MovementTimeFwd;
                    }
                    if(backAnimation != string.Empty) {
                        Animation anim = _platform.animation;
                        anim.Stop();
                        anim[backAnimation].normalizedTime = 1f;
                        anim[backAnimation].enabled = true;
                        anim[backAnimation].weight = 1;
                        anim.Sample();
                        anim[backAnimation].enabled = false;
                    }
                    else {
                        _platform.animation.Stop();
                    }
                }
            }
            else {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(AnimationState state in _platform.animation) {
                        state.normalizedSpeed = 1 / MovementTimeBkwd;
                    }
                    if(forwardAnimation != string.Empty) {
                        Animation anim = _platform.animation;
                        anim.Stop();
                        anim[forwardAnimation].normalizedTime = 1f;
                        anim[forwardAnimation].enabled = true;
                        anim[forwardAnimation].weight = 1;
                        anim.Sample();
                        anim[forwardAnimation].enabled = false;
                    }
                    else {
                        _platform.animation.Stop();
                    }
                }
            }
        } // SwitchType.Animation
        else if(type == SwitchType.SmoothMoveAnimation) {
            // For SmoothMoves the opposite clip is played rather than sampled, at the speed set by
            // the opposite direction's time.
            if(fwd) {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(SmoothMoves.AnimationStateSM state in _platform.GetComponent<SmoothMoves.BoneAnimation>()) {
                        state.normalizedSpeed = 1 / MovementTimeBkwd;
                    }
                    if(backAnimation != string.Empty) {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Play(backAnimation);
                    }
                    else {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Stop();
                    }
                }
            }
            else {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(SmoothMoves.AnimationStateSM state in _platform.GetComponent<SmoothMoves.BoneAnimation>()) {
                        state.normalizedSpeed = 1 / MovementTimeFwd;
                    }
                    if(forwardAnimation != string.Empty) {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Play(forwardAnimation);
                    }
                    else {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Stop();
                    }
                }
            }
        }// SmoothAnimation

        // Flips every collider once at startup; SaveStartInformation then records the flipped
        // states.
        if(type == SwitchType.collider) {
            foreach(Transform _platform in MovedObjects) {
                _platform.collider.enabled = !_platform.collider.enabled;
            }
        }
        #region particle
        if(type == SwitchType.particle) {
            if(particleOn) {
                foreach(Transform _platform in MovedObjects) {
                    _platform.particleSystem.enableEmission = true;
                }
            }
            else {
                foreach(Transform _platform in MovedObjects) {
                    _platform.particleSystem.enableEmission = false;
                }
            }
        }
        #endregion

        GetTargets();

        // Prepends MoveBy to the offset cycle. Example: MoveBy (0,2,0), additionalMoveBy [(1,0,0)]
        // and additionalMoveBySize 1 give vectors [(0,2,0),(1,0,0)] and a size of 2, so actions
        // alternate between the two offsets.
        Vector3[] vectors = new Vector3[additionalMoveBySize + 1];

        vectors[0] = MoveBy;

        for(int i = 0; i < additionalMoveBy.Length; i++) {
            vectors[i + 1] = additionalMoveBy[i];
        }


        additionalMoveBySize++;
        additionalMoveBy = vectors;

        #region movement limiting

        // Turns the inspector offsets into absolute bounds around each clamped object's starting
        // pose; clampValue, minValue and maxValue need an entry for every moved object.
        if(clampValue.Length > 0) {
            for(int j = 0; j < MovedObjects.Count; j++) {
                if(clampValue[j]) {
                    if(type == SwitchType.move) {
                        minValue[j] += MovedObjects[j].position;
                        maxValue[j] += MovedObjects[j].position;
                    }
                    else if(type == SwitchType.rotator) {
                        minValue[j] += MovedObjects[j].rotation.eulerAngles;
                        maxValue[j] += MovedObjects[j].rotation.eulerAngles;

                    }
                }
            }
        }
        #endregion

        // The snapshot comes after every initial state has been applied, so Reset returns to this
        // post-setup state.
        SaveStartInformation();
        targetsGot = true;
    }

    #region Targets and Info
    /// <summary>
    /// For move and rotator, makes the first leg run from the current pose to that pose plus
    /// MoveBy, and collects the StandardPlatform components to be carried. targetPositions is
    /// appended to, so each call adds one entry per object.
    /// </summary>
    private void GetTargets() {
        if(type == SwitchType.move) {
            for(int i = 0; i < MovedObjects.Count; i++) {
                startPoint[i] = MovedObjects[i].position;
                targetPositions.Add(MovedObjects[i].position + MoveBy);
                if(MovedObjects[i].GetComponent<StandardPlatform>()) {
                    platforms.Add(MovedObjects[i].GetComponent<StandardPlatform>());
                }
            }
        }
        else if(type == SwitchType.rotator) {
            for(int i = 0; i < MovedObjects.Count; i++) {
                startPoint[i] = MovedObjects[i].rotation.eulerAngles;
                targetPositions.Add(MovedObjects[i].rotation.eulerAngles + MoveBy);
                if(MovedObjects[i].GetComponent<StandardPlatform>()) {
                    platforms.Add(MovedObjects[i].GetComponent<StandardPlatform>());
                }
            }
        }

    }
    #endregion

    void FixedUpdate() {
        // Steps while an action runs, or without end for a continuous switch that is not paused,
        // but never while Delayer waits. Inside FixedUpdate, Time.deltaTime is the fixed step:
        // with MovementTimeFwd 2 and a 0.02 step, lerpVal grows by 0.01 per call and a leg takes
        // 100 calls.
        if(inAction || (IsContinuous && ConstantShouldBeMoving())) {
            if(!delaying) {
                if(fwd) {
                    lerpVal += Time.deltaTime / MovementTimeFwd;
                }
                else if(!fwd) {
                    lerpVal += Time.deltaTime / MovementTimeBkwd;
                }

                if(type == SwitchType.move) {
                    Movements();
                }
                else if(type == SwitchType.rotator) {
                    Rotations();
                }

                // Audio starts loops on the first step, and EndActionOrRepeat then checks for
                // completion; the return skips clearing movement.
                Audio();
                EndActionOrRepeat();
                return;
            }
        }
        // Clears the per-step movement when no step ran.
        if(movement != Vector3.zero) {
            movement = Vector3.zero;
        }
    }

    /// <summary>
    /// Places each object at lerpVal along its line from startPoint to target. Vector3.Lerp clamps
    /// lerpVal to 1, so any overshoot leaves the object exactly at the target.
    /// </summary>
    void Movements() {
        for(int i = 0; i < MovedObjects.Count; i++) {

            if(dynamicX) {
                targetPositions[i] = new Vector3(MovedObjects[i].position.x, targetPositions[i].y, targetPositions[i].z);
            }
            if(dynamicY) {
                targetPositions[i] = new Vector3(targetPositions[i].x, MovedObjects[i].position.y, targetPositions[i].z);
            }
            if(dynamicX && dynamicY) {
                Debug.LogError("Both dynamicX and dynamicY active");
            }

            MovedObjects[i].position = Vector3.Lerp(startPoint[i], targetPositions[i], lerpVal);
        }//endforeach
        // Platforms carry their player only after every object has moved this step.
        for(int i = 0; i < platforms.Count; i++) {
            platforms[i].MovePlayer();
        }
    }
    /// <summary>
    /// For move, rotator and particle, starts each object's loop clip once per action; a stored
    /// non-negative handle keeps later steps from starting it again.
    /// </summary>
    void Audio() {
        if(type == SwitchType.move || type == SwitchType.rotator || type == SwitchType.particle) {
            for(int i = 0; i < MovedObjects.Count; i++) {
                if(MovingObjectLoops.Count > i && LoopingAudioIndexes.Count > i && MovingObjectLoops[i] != string.Empty && LoopingAudioIndexes[i] < 0) {
                    LoopingAudioIndexes[i] = LevelAudioManager.PlayLoop(MovingObjectLoops[i], Vector3.zero, MovedObjects[i]);
                }
            }
        }
    }
    /// <summary>
    /// Runs after EndActionOrRepeat has updated inAction. If the switch has stopped, each loop is
    /// deleted and its handle reset to -1, and then the reach clip plays. If it keeps going (repeat
    /// or continuous), only the reach clip plays and the loop goes on.
    /// </summary>
    void EndAudio() {
        if(type == SwitchType.move || type == SwitchType.rotator || type == SwitchType.particle) {

            for(int i = 0; i < MovedObjects.Count; i++) {
                if(!inAction) {
                    if(LoopingAudioIndexes.Count > i && LoopingAudioIndexes[i] > -1) {
                        LevelAudioManager.Delete(LoopingAudioIndexes[i]);
                        LoopingAudioIndexes[i] = -1;
                    }
                    if(MovingObjectReachTarget.Count > i && MovingObjectReachTarget[i] != string.Empty) {
                        LevelAudioManager.Play(MovingObjectReachTarget[i], Vector3.zero, MovedObjects[i]);
                    }
                }
                else {
                    if(MovingObjectReachTarget.Count > i && MovingObjectReachTarget[i] != string.Empty) {
                        LevelAudioManager.Play(MovingObjectReachTarget[i], Vector3.zero, MovedObjects[i]);
                    }
                }


            }
        }
        else {
            for(int i = 0; i < MovedObjects.Count; i++) {
                // Doors and magic play the loop-list clip when opening or disabling, and the reach
                // clip otherwise.
                if(type == SwitchType.openDoor && doorOpen || type == SwitchType.disableMagic && magicDisabled) {
                    if(MovingObjectLoops.Count > i && MovingObjectLoops[i] != string.Empty) {

                        LevelAudioManager.Play(MovingObjectLoops[i], Vector3.zero, MovedObjects[i]);
                    }
                }
                else if(type == SwitchType.openDoor && !doorOpen || type == SwitchType.disableMagic && !magicDisabled) {
                    if(MovingObjectReachTarget.Count > i && MovingObjectReachTarget[i] != string.Empty) {

                        LevelAudioManager.Play(MovingObjectReachTarget[i], Vector3.zero, MovedObjects[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Interpolates each rotation between the two Euler poses with Quaternion.Lerp, which clamps
    /// lerpVal to 1. The rotation snaps to the exact target once its Euler angles are within 0.12
    /// of it.
    /// </summary>
    void Rotations() {
        for(int i = 0; i < MovedObjects.Count; i++) {
            MovedObjects[i].rotation = Quaternion.Lerp(
                Quaternion.Euler(startPoint[i]),
                Quaternion.Euler(targetPositions[i]),
                lerpVal
            );
            if((MovedObjects[i].rotation.eulerAngles - (targetPositions[i])).magnitude < 0.12f) {
                MovedObjects[i].rotation = Quaternion.Euler(targetPositions[i]);
            }
        }//endforeach

        for(int i = 0; i < platforms.Count; i++) {
            platforms[i].MovePlayer();
        }
    }

    /// <summary>
    /// Called on every FixedUpdate step of an action, but does nothing until AllReachTargetPos is
    /// true.
    /// </summary>
    void EndActionOrRepeat() {
        if(AllReachTargetPos()) {
            isReturning = false;
            // The direction flips before the repeat decision, so a repeat or the next pull runs
            // the opposite way.
            if(reverseMovementEachAction) {
                fwd = !fwd;
                transform.parent.GetComponent<Switch>().SetForward(fwd);
            }
            if(!IsContinuous) {
                // A non-continuous switch stops when no repeats remain. Otherwise it repeats only
                // while ConstantShouldBeMoving allows, so a pause cancels the remaining repeats.
                // Example: Repeats 2 gives the first leg plus two more, with repeats going 2, 1,
                // 0.
                if(repeats <= 0) {
                    inAction = false;
                    // The animation types already started their clip in PerformInitialAction, so
                    // only the other types play the end clip.
                    if(type != SwitchType.SmoothMoveAnimation && type != SwitchType.unityAnimation) {
                        PlayEndAnimation();
                    }
                }
                else {
                    if(ConstantShouldBeMoving()) {
                        repeats--;
                        // Because inAction is still true, InternalAction takes its restart path,
                        // which honours Delay or FarDelay for the new direction.
                        InternalAction();
                    }
                    else {
                        inAction = false;
                    }

                }
            }
            else if(IsContinuous) {
                // A continuous switch restarts on every arrival while it is not paused; on this
                // path repeats keeps falling below zero and nothing reads it.
                if(ConstantShouldBeMoving()) {
                    repeats--;
                    InternalAction();
                }
                else {
                    inAction = false;
                }
            }

            // EndAudio reads the updated inAction to tell a final stop from a run that continues.
            EndAudio();
        }
    }
    #region ending
    /// <summary>
    /// On each object's legacy Animation, plays forwardAnimation when fwd is true and the name is
    /// set, and otherwise backAnimation if it is named. fwd has already been flipped here when
    /// reverseMovementEachAction is set.
    /// </summary>
    void PlayEndAnimation() {
        foreach(Transform obj in MovedObjects) {
            if(fwd && forwardAnimation != string.Empty) {
                obj.animation.Play(forwardAnimation);
            }
            else {
                if(backAnimation != string.Empty) obj.animation.Play(backAnimation);
            }
        }
    }
    /// <summary>
    /// True when not paused. While paused, true only for a returnToStart switch travelling
    /// backward, so the return trip can finish.
    /// </summary>
    bool ConstantShouldBeMoving() {
        if(!pausedFromSwitch) { //not paused it work
            return true;
        }
        else {
            if(returnToStart && !fwd) {
                return true;
            }
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Check if all objects are at their target destinations
    /// </summary>
    /// <returns>True If reached</returns>
    public bool AllReachTargetPos() {
        // move and rotator finish once lerpVal reaches 1; a rotator with no objects returns true
        // at once.
        if(type == SwitchType.move) {
            if(lerpVal < 1) {
                return false;
            }
        }
        else if(type == SwitchType.rotator) {
            for(int i = 0; i < MovedObjects.Count; i++) {
                if(lerpVal < 1) {
                    return false;
                }
            }
        }
        else {
            // Other types finish immediately, except doors, which wait for a state callback, and
            // PatternedDeath, which waits for every pattern to complete.
            if(type == SwitchType.openDoor && !recievedDoorState) {
                return false;
            }
            if(type == SwitchType.PatternedDeath && waitingOnComplete > 0) {
                return false;
            }
        }
        return true;
    }

    public bool IsFwd() {
        return fwd;
    }

    void WaitingOnComplete() {

    }
    #region Action Handling
    /// <summary>
    /// Action that should be performed if the switch is set off
    /// </summary>
    /// <param name="clonePulled"> have we been pulled by a clone </param>
    public void DoAction(bool clonePulled) {
        // repeats is reloaded only when the switch is idle, so a pull during an action does not
        // add more repeats.
        if(!inAction) {
            repeats = Repeats;
        }
        // A positive delay for the current direction defers the action through Delayer, except on
        // pause-toggle switches.
        if(ShouldIDelay() && !freezeOnSwitch) {
            StartCoroutine("Delayer");
        }
        else if(freezeOnSwitch) {
            pausedFromSwitch = !pausedFromSwitch;
            // Pausing mid-forward with returnToStart reverses from where the object is. lerpVal is
            // chosen so the new leg, from the old target to initialPoint, begins at the current
            // spot: with the target 4 units from the start and the object 1 unit short of it,
            // lerpVal = 1/4 = 0.25. lerpVal is shared, so the last object's value is the one used.
            if(pausedFromSwitch && fwd && returnToStart) {
                isReturning = true;
                fwd = false;
                inAction = false;
                for(int i = 0; i < MovedObjects.Count; i++) {
                    lerpVal = Mathf.InverseLerp(0.0f, Vector3.Distance(targetPositions[i], initialPoint[i]), Vector3.Distance(targetPositions[i], MovedObjects[i].position));
                    startPoint[i] = targetPositions[i];
                    targetPositions[i] = initialPoint[i];
                    // The switch stays in action only if some object is away from its
                    // initialPoint.
                    if(MovedObjects[i].position != targetPositions[i]) {
                        inAction = true;
                    }
                }
                // Nothing needs to move back, so the reversal is undone and any pending delay is
                // cancelled.
                if(!inAction) {
                    fwd = true;
                    isReturning = false;
                    delaying = false;
                    StopCoroutine("Delayer");
                }
            }
            else if(!pausedFromSwitch && !fwd && returnToStart) {
                fwd = true;
                for(int i = 0; i < MovedObjects.Count; i++) {
                    targetPositions[i] = initialPoint[i] + MoveBy;
                    lerpVal = Mathf.InverseLerp(0.0f, Vector3.Distance(initialPoint[i], targetPositions[i]), Vector3.Distance(initialPoint[i], MovedObjects[i].position));
                    startPoint[i] = initialPoint[i];
                }
            }
            else if(!pausedFromSwitch && !inAction) {
                InternalAction();
            }
        }
        else if(!inAction) {

            inAction = true;
            PerformInitialAction(clonePulled);
        }
        else { inAction = false; } //do nothing return
    }

    /// <summary>
    /// Delay applies to forward actions and FarDelay to backward ones; zero or negative means no
    /// wait.
    /// </summary>
    bool ShouldIDelay() {
        if(Delay > 0 && fwd) {
            return true;
        }
        else if(FarDelay > 0 && !fwd) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starting from idle never waits. Called on a running action (repeat or continuous restart),
    /// it clears inAction and then either hands over to Delayer, which sets it again, or restarts
    /// at once.
    /// </summary>
    void InternalAction() {
        if(!inAction) {
            inAction = true;
            PerformInitialAction(false);
        }
        else {
            inAction = false;
            if(ShouldIDelay()) {
                StartCoroutine("Delayer");
            }
            else {
                inAction = true;
                PerformInitialAction(false);
            }
        }
    }

    void PerformInitialAction(bool wasClone) {
        lerpVal = 0.0f;

        if(type == SwitchType.move) {
            for(int i = 0; i < MovedObjects.Count; i++) {
                // Each leg starts at the object's current pose. If the clamp check refuses the
                // offset, targetPositions keeps its previous value and the check clears inAction.
                startPoint[i] = MovedObjects[i].position;
                if(fwd) {
                    if(CheckForMovementClamp(i, MoveBy)) {
                        targetPositions[i] = MovedObjects[i].position + MoveBy;
                    }
                }
                else {
                    if(CheckForMovementClamp(i, -MoveBy)) {
                        targetPositions[i] = MovedObjects[i].position - MoveBy;
                    }
                }
            }//endforeach

        }
        else if(type == SwitchType.rotator) {
            for(int i = 0; i < MovedObjects.Count; i++) {
                //rotator euler angle
                startPoint[i] = MovedObjects[i].rotation.eulerAngles;
                if(fwd) {
                    if(CheckForRotationClamp(i, MoveBy)) {
                        targetPositions[i] = MovedObjects[i].rotation.eulerAngles + MoveBy;
                    }
                }
                else {
                    if(CheckForRotationClamp(i, -MoveBy)) {
                        targetPositions[i] = MovedObjects[i].rotation.eulerAngles - MoveBy;
                    }
                }
            }//endforeach

        }

        // Advances the offset cycle after the current MoveBy has been used, so the next action, in
        // either direction, takes the next offset. Example: with offsets [A, B, C] the counter
        // goes 1, 2, then 3 wraps to 0, giving A, B, C, A.
        moveByCounter++;

        if(moveByCounter == additionalMoveBy.Length) { moveByCounter = 0; }

        MoveBy = additionalMoveBy[moveByCounter];

        // Instant effects. move and rotator have no case here because FixedUpdate carries them
        // out.
        switch(type) {
            case SwitchType.disableMagic:
            DisableMagic();
            break;
            case SwitchType.openDoor:
            DoorActivate(wasClone);
            break;
            case SwitchType.collider:
            foreach(Transform _platform in MovedObjects) {
                _platform.collider.enabled = !_platform.collider.enabled;
            }
            break;
            #region TypeAnimation
            case SwitchType.unityAnimation:
            if(fwd) {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(AnimationState state in _platform.animation) {
                        state.normalizedSpeed = 1 / MovementTimeFwd;
                    }
                    if(forwardAnimation != string.Empty) {
                        _platform.animation.Play(forwardAnimation);
                    }
                    else {
                        // With no clip name, the component's default clip plays.
                        _platform.animation.Play();
                    }

                }
            }
            else {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(AnimationState state in _platform.animation) {
                        state.normalizedSpeed = 1 / MovementTimeBkwd;
                    }
                    if(backAnimation != string.Empty) {
                        _platform.animation.Play(backAnimation);
                    }
                    else {
                        _platform.animation.Play();
                    }

                }
            }
            break;
            #endregion
            #region SmoothMoveAnimation
            case SwitchType.SmoothMoveAnimation:
            if(fwd) {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(SmoothMoves.AnimationStateSM state in _platform.GetComponent<SmoothMoves.BoneAnimation>()) {
                        state.normalizedSpeed = 1 / MovementTimeFwd;
                    }
                    if(forwardAnimation != string.Empty) {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Play(forwardAnimation);
                    }
                    else {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Stop();
                    }

                }
            }
            else {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(SmoothMoves.AnimationStateSM state in _platform.GetComponent<SmoothMoves.BoneAnimation>()) {
                        state.normalizedSpeed = 1 / MovementTimeBkwd;
                    }
                    if(backAnimation != string.Empty) {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Play(backAnimation);
                    }
                    else {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Stop();
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Stop(forwardAnimation);
                    }

                }
            }
            break;
            #endregion
            #region particle
            case SwitchType.particle:
            DisableParticle();
            break;
            #endregion
            #region PatternedDeath
            case SwitchType.PatternedDeath:
            StartPatternDeath();
            break;
            #endregion
        }
    }

    /// <summary>
    /// Allows the offset when clamping is off for this object, or when the resulting position lies
    /// between minValue and maxValue widened by 0.5 on every axis. Example: with y bounds 3 to 7
    /// and the object at y 7, an offset of y +2 gives 9 &gt; 7.5 and is refused. A refusal also
    /// clears inAction.
    /// </summary>
    bool CheckForMovementClamp(int i, Vector3 moveBy) {
        if(clampValue.Length > 0) {
            Vector3 target = MovedObjects[i].position + moveBy;
            if(!clampValue[i] || (
                clampValue[i] && (
                target.y >= (minValue[i].y - 0.5f) &&
                target.y <= (maxValue[i].y + 0.5f) &&
                target.x >= (minValue[i].x - 0.5f) &&
                target.x <= (maxValue[i].x + 0.5f) &&
                target.z >= (minValue[i].z - 0.5f) &&
                target.z <= (maxValue[i].z + 0.5f)
                )
                )) {
                return true;
            }
            else {
                inAction = false;
                return false;
            }
        }
        return true;

    }
    /// <summary>
    /// Same check on Euler angles, but an index past the end of clampValue counts as unclamped.
    /// Unity reports eulerAngles in the 0 to 360 range, so the bounds are compared in that range.
    /// </summary>
    bool CheckForRotationClamp(int i, Vector3 moveBy) {
        if(clampValue.Length <= i) {
            return true;
        }
        Vector3 target = (MovedObjects[i].rotation.eulerAngles) + moveBy;
        if(!clampValue[i] || (
            clampValue[i] && (
            target.y >= (minValue[i].y - 0.5f) &&
            target.y <= (maxValue[i].y + 0.5f) &&
            target.x >= (minValue[i].x - 0.5f) &&
            target.x <= (maxValue[i].x + 0.5f) &&
            target.z >= (minValue[i].z - 0.5f) &&
            target.z <= (maxValue[i].z + 0.5f)
            )
            )) {
            return true;
        }
        else {
            inAction = false;
            return false;
        }
    }


    /// <summary>
    /// Started and stopped by name, so StopCoroutine("Delayer") in DoAction and Reset can cancel
    /// it. It marks the switch busy and blocks FixedUpdate stepping during the wait. fwd is read
    /// once at the start to choose Delay or FarDelay.
    /// </summary>
    IEnumerator Delayer() {
        delaying = true;
        inAction = true;
        if(fwd) {
            yield return new WaitForSeconds(Delay); //plus = bigger = take longer time
        }
        else {
            yield return new WaitForSeconds(FarDelay);
        }
        PerformInitialAction(false);
        delaying = false;
    }
    #endregion
    public bool IsInAction() {
        return inAction;
    }
    public bool IsReturning() {
        return isReturning;
    }
    public Vector3 GetMovement() {
        return movement;
    }
    #region Type Enabling Disabling Functions
    /// <summary>
    /// Toggles in both directions. When magic is on, it hides each object's MagicPlatform and
    /// MagicPlatformGlow children and asks the HatScript on the object tagged CacheMarker to clear
    /// that platform; when off, it shows them again. Each object needs both children.
    /// </summary>
    void DisableMagic() {
        if(!magicDisabled) {
            foreach(Transform _platform in MovedObjects) {

                _platform.FindChild("MagicPlatform").gameObject.SetActive(false);
                _platform.FindChild("MagicPlatformGlow").gameObject.SetActive(false);
                GameObject _cacheMarker = GameObject.FindWithTag("CacheMarker");
                if(_cacheMarker) {
                    _cacheMarker.GetComponent<HatScript>().ClearPlatforms(_platform);
                }
            }
            magicDisabled = true;
        }
        else if(magicDisabled) {
            foreach(Transform _platform in MovedObjects) {

                _platform.FindChild("MagicPlatform").gameObject.SetActive(true);
                _platform.FindChild("MagicPlatformGlow").gameObject.SetActive(true);

            }
            magicDisabled = false;
        }
    }

    /// <summary>
    /// Toggles particle emission on every object and flips particleOn.
    /// </summary>
    void DisableParticle() {
        if(!particleOn) {
            foreach(Transform _platform in MovedObjects) _platform.particleSystem.enableEmission = true;
            particleOn = true;
        }
        else if(particleOn) {
            foreach(Transform _platform in MovedObjects) _platform.particleSystem.enableEmission = false;
            particleOn = false;
        }
    }

    /// <summary>
    /// Clears recievedDoorState so that completion waits for a callback, then opens closed doors or
    /// closes open ones. doorOpen itself changes only when SetDoorState is called back. Each call
    /// adds another ReturnState subscription.
    /// </summary>
    void DoorActivate(bool wasClone) {
        recievedDoorState = false;
        if(!doorOpen) {
            foreach(Transform _platform in MovedObjects) {
                DoorScript d = _platform.GetComponent<DoorScript>();
                if(d) {
                    if(d.AlreadyPermanentlySolved) {
                        permanentlySolvedSwitch = d.AlreadyPermanentlySolved;
                    }
                    d.ReturnState += SetDoorState;
                    d.Open(true, wasClone);
                }
                else {
                    Debug.LogWarning("Lamplight Warning: No door Script found", gameObject);
                }
            }
        }
        else { //open close door
            foreach(Transform _platform in MovedObjects) {
                DoorScript d = _platform.GetComponent<DoorScript>();
                if(d) {
                    if(d.AlreadyPermanentlySolved) {
                        permanentlySolvedSwitch = d.AlreadyPermanentlySolved;
                    }
                    d.ReturnState += SetDoorState;

                    d.Close(true);
                }
                else {
                    Debug.LogWarning("Lamplight Warning: No door Script found", gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Every object must carry a PatternedDeath. Each one is counted before it is triggered, and
    /// EndPattern removes it from the count when its CompleteDelegate fires.
    /// </summary>
    void StartPatternDeath() {
        foreach(Transform _platform in MovedObjects) {
            PatternedDeath pattern = _platform.GetComponent<PatternedDeath>();
            pattern.CompleteDelegate += this.EndPattern;
            waitingOnComplete++;
            pattern.PulledBySwitch();
        }
    }
    /// <summary>
    /// Decrements the pending count without going below zero, and unsubscribes so that pattern no
    /// longer reports to this switch.
    /// </summary>
    void EndPattern(PatternedDeath caller) {
        waitingOnComplete--;
        waitingOnComplete = Mathf.Max(waitingOnComplete, 0);
        caller.CompleteDelegate -= this.EndPattern;
    }

    /// <summary>
    /// ReturnState callback from DoorScript: records the door's actual state and marks the action
    /// complete.
    /// </summary>
    void SetDoorState(bool open) {
        this.doorOpen = open;
        recievedDoorState = true;
    }
    #endregion
    #region game resetting
    /// <summary>
    /// Collider states are recorded only for collider switches, and Reset's collider case depends
    /// on this list.
    /// </summary>
    void SaveStartInformation() {
        List<bool> collidersOn = new List<bool>();
        if(type == SwitchType.collider) {
            foreach(Transform _platform in MovedObjects) {
                collidersOn.Add(_platform.collider.enabled);
            }
        }
        savedInfo = new SavedInfo(particleOn, magicDisabled, fwd, pausedFromSwitch, doorOpen, collidersOn, targetPositions, initialPoint);
    }
    /// <summary>
    /// Cancels any running or delayed action and restores the flags from savedInfo, then puts each
    /// object back in its saved state according to type. A move reset aims the next leg at
    /// initialPoint plus whichever MoveBy the cycle currently holds.
    /// </summary>
    public void Reset() {
        inAction = false;
        repeats = 0;
        fwd = savedInfo.wasFwd;
        particleOn = savedInfo.wasParticleOn;
        pausedFromSwitch = savedInfo.wasPausedFromSwitch;
        targetPositions = savedInfo.originalTargetPositions;
        initialPoint = savedInfo.originalInitalPoints;
        delaying = false;
        lerpVal = 0;
        StopCoroutine("Delayer");

        switch(type) {
            case SwitchType.disableMagic:
            magicDisabled = savedInfo.wasMagicDisabled;
            // Re-applies the saved magic state; restoring the enabled state also asks the
            // CacheMarker's HatScript to clear each platform.
            if(!magicDisabled) {
                foreach(Transform _platform in MovedObjects) {

                    _platform.FindChild("MagicPlatform").gameObject.SetActive(true);
                    _platform.FindChild("MagicPlatformGlow").gameObject.SetActive(true);
                    GameObject _cacheMarker = GameObject.FindWithTag("CacheMarker");
                    if(_cacheMarker) {
                        _cacheMarker.GetComponent<HatScript>().ClearPlatforms(_platform);
                    }
                }
            }
            else if(magicDisabled) {
                foreach(Transform _platform in MovedObjects) {

                    _platform.FindChild("MagicPlatform").gameObject.SetActive(false);
                    _platform.FindChild("MagicPlatformGlow").gameObject.SetActive(false);

                }
            }
            break;
            case SwitchType.rotator:
            for(int i = 0; i < MovedObjects.Count; i++) {
                MovedObjects[i].rotation = Quaternion.Euler(initialPoint[i]);
            }
            break;
            case SwitchType.move:
            // Returns each object to its DoStart pose and rebuilds the first leg from there.
            for(int i = 0; i < MovedObjects.Count; i++) {
                MovedObjects[i].position = initialPoint[i];
                startPoint[i] = MovedObjects[i].position;
                targetPositions[i] = MovedObjects[i].position + MoveBy;
            }

            for(int i = 0; i < platforms.Count; i++) {
                platforms[i].Reset();
            }
            break;
            case SwitchType.openDoor:
            doorOpen = savedInfo.wasDoorOpen;
            // Doors are set here without subscribing to ReturnState again.
            if(doorOpen) {
                foreach(Transform _platform in MovedObjects) {
                    DoorScript d = _platform.GetComponent<DoorScript>();
                    if(d) {
                        d.Open(false);
                    }
                    else {
                        Debug.LogWarning("Lamplight Warning: No door Script found", gameObject);
                    }
                }
            }
            else {
                foreach(Transform _platform in MovedObjects) {
                    DoorScript d = _platform.GetComponent<DoorScript>();
                    if(d) {
                        d.Close(false);
                    }
                    else {
                        Debug.LogWarning("Lamplight Warning: No door Script found", gameObject);
                    }
                }//endforeach
            }//endelse
            break;
            case SwitchType.unityAnimation:
            // Same posing as in DoStart, using the restored fwd.
            if(fwd) {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(AnimationState state in _platform.animation) {
                        state.normalizedSpeed = 1 / MovementTimeFwd;
                    }
                    if(backAnimation != string.Empty) {
                        Animation anim = _platform.animation;
                        anim.Stop();
                        anim[backAnimation].normalizedTime = 1f;
                        anim[backAnimation].enabled = true;
                        anim[backAnimation].weight = 1;
                        anim.Sample();
                        anim[backAnimation].enabled = false;
                    }
                    else {
                        _platform.animation.Stop();
                    }
                }
            }
            else {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(AnimationState state in _platform.animation) {
                        state.normalizedSpeed = 1 / MovementTimeBkwd;
                    }
                    if(forwardAnimation != string.Empty) {
                        Animation anim = _platform.animation;
                        anim.Stop();
                        anim[forwardAnimation].normalizedTime = 1f;
                        anim[forwardAnimation].enabled = true;
                        anim[forwardAnimation].weight = 1;
                        anim.Sample();
                        anim[forwardAnimation].enabled = false;
                    }
                    else {
                        _platform.animation.Stop();
                    }
                }
            }
            break;
            case SwitchType.particle:
            foreach(Transform _platform in MovedObjects) {
                _platform.particleSystem.enableEmission = particleOn;
            }
            break;
            case SwitchType.SmoothMoveAnimation:
            if(fwd) {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(SmoothMoves.AnimationStateSM state in _platform.GetComponent<SmoothMoves.BoneAnimation>()) {
                        state.normalizedSpeed = 1 / MovementTimeBkwd;
                    }
                    if(backAnimation != string.Empty) {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Play(backAnimation);
                    }
                    else {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Stop();
                    }
                }
            }
            else {
                foreach(Transform _platform in MovedObjects) {
                    //Animation states should be matching to the active ones so we only have to normalized one of them
                    foreach(SmoothMoves.AnimationStateSM state in _platform.GetComponent<SmoothMoves.BoneAnimation>()) {
                        state.normalizedSpeed = 1 / MovementTimeFwd;
                    }
                    if(forwardAnimation != string.Empty) {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Play(forwardAnimation);
                    }
                    else {
                        _platform.GetComponent<SmoothMoves.BoneAnimation>().Stop();
                    }
                }
            }
            break;
            case SwitchType.PatternedDeath:
            // Objects without a PatternedDeath are skipped with a warning.
            foreach(Transform _platform in MovedObjects) {
                PatternedDeath pattern = _platform.GetComponent<PatternedDeath>();
                if(pattern) {
                    pattern.Reset();
                }
                else {
                    Debug.LogWarning("Lamplight Warning: No door Script found", gameObject);
                }
            }
            break;
            case SwitchType.collider:
            // Needs savedInfo.wereCollidersOn to hold one entry per object, which
            // SaveStartInformation fills only for collider switches.
            for(int i = 0; i < MovedObjects.Count; i++) {
                MovedObjects[i].collider.enabled = savedInfo.wereCollidersOn[i];
            }
            break;
        }
    }
    #endregion
}
