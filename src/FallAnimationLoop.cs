using UnityEngine;

//this is a code adaptation to help improve the death/respawn of the player in feathers 1
//can't change it in the animation file (within unity), so changes are instead done by script
public class FallAnimationLoop : MonoBehaviour {

    private Animation[] animationLoops;
    private PlayerMechanics mechanics;

    void Awake()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        mechanics = player.GetComponent<PlayerMechanics>();
        // Loops stop on death and restart on respawn; the subscriptions are removed in OnDisable.
        mechanics.DeathDelegate += DeathFunc;
        mechanics.RespawnDelegate += RespawnFunc;

        animationLoops = GetComponentsInChildren<Animation>();
    }

    void DeathFunc()
    {
        foreach (Animation _animation in animationLoops)
        {
            _animation.Stop();
        }

    }

    void RespawnFunc()
    {
        foreach (Animation _animation in animationLoops)
        {
            _animation.Play();
        }
    }

    void OnDisable()
    {
        // Skipped outside play mode.
        if (Application.isPlaying)
        {
            mechanics.DeathDelegate -= DeathFunc;
            mechanics.RespawnDelegate -= RespawnFunc;

            foreach (Animation _animation in animationLoops)
            {
                _animation.Stop();
            }
        }
    }
}
