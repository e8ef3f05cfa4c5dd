/*
 * Drives the player characters through scripted inputs during a cinematic by feeding button
 * presses and horizontal movement to their PlayerControllers. Execute advances a step counter and
 * queues every command whose event number matches, enabling the component so Update can work
 * through the queue. Update sends each queued command's input to all players, removes the command
 * once done and disables the component again when the queue is empty. Completion is reported to
 * the CinematicManager either when a command is queued or when it finishes, depending on
 * finishExecuteAtStart.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CinematicMimicPlayerInput : MonoBehaviour {
    private int eventCounter = 0;
    private CinematicManager manager;
    /// <summary>
    /// Seconds a navigate command may run before the players are snapped to its target x.
    /// </summary>
    private float failsafeTimer = 5f;
    /// <summary>
    /// Shared by all navigate commands: queuing one restarts it, and a value of zero or below means
    /// no countdown is running.
    /// </summary>
    private float currentFailSafe;
    public List<Command> instances = new List<Command>();
    /// <summary>
    /// Commands queued by Execute and not yet finished; Update removes each one when it completes.
    /// </summary>
    private List<Command> executingCommands = new List<Command>();
    public Transform[] players;
    private PlayerController[] playerScripts;
    public bool multiGenMimic;
    
    // Use this for initialization
    public void Start ()
    {
        // With no players assigned, every object tagged Player is used instead.
        if(players.Length < 1)
        {
            players = GameObject.FindGameObjectsWithTag("Player").Select(go => go.transform).ToArray();
        }
        // Kept parallel to players, so index i refers to the same character in both arrays.
        playerScripts = new PlayerController[players.Length];
        for (int i = 0; i < players.Length; i++)
        {
            playerScripts[i] = players[i].GetComponent<PlayerController>();
        }
        manager = GetComponent<CinematicManager>();
    }
    public void Execute()
    {
        // Raised before matching, so the first call handles event number 1.
        eventCounter++;
        for (int a = 0; a < instances.Count; a++)
        {
            if(eventCounter==instances[a].eventNumber)
            {
                if(executingCommands.Count==0)
                {
                    // Update only runs while the component is enabled, so the first queued command
                    // wakes it up.
                    enabled = true;
                }
                if(instances[a].command==CommandType.leftRightNavigateToPoint)
                {
                    currentFailSafe = failsafeTimer;
                }
                executingCommands.Add(instances[a]);
                if(instances[a].finishExecuteAtStart)
                {
                    // Reports completion now, and Update then skips its own report for this
                    // command.
                    manager.ExecuteComplete();
                }
            }
        }
    }
    void Update()
    {
        for (int a = 0; a < executingCommands.Count; a++)
        {
            switch(executingCommands[a].command)
            {
                // One-shot presses are sent for a single frame and report completion unless
                // finishExecuteAtStart already reported it.
                case CommandType.cancel:
                    for (int i = 0; i < playerScripts.Length; i++)
                    {
                        // Sets only the fifth flag for one frame; jump, hat and use below set the
                        // first, fourth and sixth flags instead.
                        playerScripts[i].SetInput(false, false, false, false, true, false);
                    }
                    if (!executingCommands[a].finishExecuteAtStart)
                    {
                        manager.ExecuteComplete();
                    }
                    executingCommands.RemoveAt(a);
                    // Switches Update off once nothing is left to run, until Execute queues more.
                    if(executingCommands.Count==0)
                    {
                        enabled = false;
                    }
                    break;
                case CommandType.use:
                    for (int i = 0; i < playerScripts.Length; i++)
                    {
                        playerScripts[i].SetInput(false, false, false, false, false, true);
                    }
                    if (!executingCommands[a].finishExecuteAtStart)
                    {
                        manager.ExecuteComplete();
                    }
                    executingCommands.RemoveAt(a);
                    if (executingCommands.Count == 0)
                    {
                        enabled = false;
                    }
                    break;
                case CommandType.jump:
                    for (int i = 0; i < playerScripts.Length; i++)
                    {
                        playerScripts[i].SetInput(true, false, false, false, false, false);
                    }
                    if (!executingCommands[a].finishExecuteAtStart)
                    {
                        manager.ExecuteComplete();
                    }
                    executingCommands.RemoveAt(a);
                    if (executingCommands.Count == 0)
                    {
                        enabled = false;
                    }
                    break;
                case CommandType.hat:
                    for (int i = 0; i < playerScripts.Length; i++)
                    {
                        playerScripts[i].SetInput(false, false, false, true, false, false);
                    }
                    if (!executingCommands[a].finishExecuteAtStart)
                    {
                        manager.ExecuteComplete();
                    }
                    executingCommands.RemoveAt(a);
                    if (executingCommands.Count == 0)
                    {
                        enabled = false;
                    }
                    break;
                case CommandType.leftRightNavigateToPoint:
                    // Stays true only if every player is within leeway of the target on this
                    // frame.
                    bool finished = true;
                    for(int i = 0; i < playerScripts.Length; i++)
                    {
                        // A player still needs to move if it is outside leeway in world x, or,
                        // with localMovement, in local x instead.
                        float x = executingCommands[a].localMovement ? players[i].localPosition.x : players[i].position.x;
                        // The controller stops at a world x, so a local target is shifted by the
                        // parent's offset.
                        float worldTarget = executingCommands[a].navigateXPoint + (players[i].position.x - x);
                        // Example: target 5 with leeway 0.2 counts x = 4.9 as arrived, while x =
                        // 4.7 keeps moving.
                        if (Mathf.Abs(x-executingCommands[a].navigateXPoint) > executingCommands[a].leeway)
                        {
                            // Below the target sets the third flag, above it the second; in both
                            // cases the world stop point goes to the movement component.
                            if (x < executingCommands[a].navigateXPoint)
                            {
                                playerScripts[i].SetInput(false, false, true, false, false, false);
                                playerScripts[i].characterMovement.mimicMovementXPoint = worldTarget;
                            }
                            else if(x > executingCommands[a].navigateXPoint)
                            {
                                playerScripts[i].SetInput(false, true, false, false, false, false);
                                playerScripts[i].characterMovement.mimicMovementXPoint = worldTarget;
                            }
                            finished = false;
                        }
                        else if(!playerScripts[i].Grounded)
                        {
                            //clamp movement
                            playerScripts[i].characterMovement.velocity=new Vector3(0, playerScripts[i].characterMovement.velocity.y,0);
                        }
                    }
                    // The command ends for all players together, and each stop point is cleared so
                    // normal movement resumes.
                    if(finished)
                    {
                        for (int i = 0; i < playerScripts.Length; i++)
                        {
                            playerScripts[i].characterMovement.mimicMovementXPoint = null;
                        }
                        if (!executingCommands[a].finishExecuteAtStart)
                        {
                            manager.ExecuteComplete();
                        }
                        executingCommands.RemoveAt(a);
                        if (executingCommands.Count == 0)
                        {
                            enabled = false;
                        }
                        // Stops the shared countdown so it cannot fire after this command has
                        // ended.
                        if(currentFailSafe>0)
                        {
                            currentFailSafe = -1f;
                        }
                    }
                    else if(currentFailSafe>0f)
                    {
                        // Counts down only while a navigate command is still running and a
                        // countdown was started.
                        currentFailSafe -= Time.deltaTime;
                        if (currentFailSafe <= 0f)
                        {
                            for (int i = 0; i < playerScripts.Length; i++)
                            {
                                // After the timeout the players are placed at the target x, in
                                // local or world space as the command asks, keeping their other
                                // coordinates.
                                Vector3 temp =executingCommands[a].localMovement ? players[i].localPosition : players[i].position;
                                temp.x = executingCommands[a].navigateXPoint;
                                if (executingCommands[a].localMovement) players[i].localPosition=temp;
                                else players[i].position=temp;
                            }
                            
                                // The timeout path reports and removes the command just as normal
                                // arrival does.
                                if (!executingCommands[a].finishExecuteAtStart)
                            {
                                manager.ExecuteComplete();
                            }
                            executingCommands.RemoveAt(a);
                            if (executingCommands.Count == 0)
                            {
                                enabled = false;
                            }
                        }
                    }
                    break;
            }
        }
    }
    [System.Serializable]
    public class Command
    {
        /// <summary>
        /// Step on which Execute queues this command, counting from 1.
        /// </summary>
        public int eventNumber;
        /// <summary>
        /// When true the manager hears of completion as soon as the command is queued, letting the
        /// cinematic move on while it still runs.
        /// </summary>
        public bool finishExecuteAtStart;
        public CommandType command;
        /// <summary>
        /// Target x, in local space when localMovement is set, otherwise world space.
        /// </summary>
        public float navigateXPoint;
        /// <summary>
        /// Allowed distance from navigateXPoint that still counts as arrived.
        /// </summary>
        public float leeway;
        public bool localMovement;
       
    }
    public enum CommandType { jump, use, hat, cancel, leftRightNavigateToPoint};
    public void DoReset()
    {
        // Only the step counter is reset; commands already queued stay in the list.
        eventCounter = 0;
    }
}
