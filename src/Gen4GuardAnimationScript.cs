/*
 * Forwards per-guard commands by index to the Gen4GuardScript components among its children. On
 * Shoot it also asks the ClimbBoltGenerator for a bolt built from the PlayerBone child's position.
 */
using UnityEngine;

public class Gen4GuardAnimationScript : MonoBehaviour {

    private ClimbBoltGenerator boltGenerator;

    private Gen4GuardScript[] guardScripts;

    private Transform player;

	// Use this for initialization
	void Start () {
        // Indices follow GetComponentsInChildren order; an index outside that array throws.
        guardScripts = GetComponentsInChildren<Gen4GuardScript>();
        boltGenerator = GetComponent<ClimbBoltGenerator>();
        player = transform.FindChild("PlayerBone");
	}

    public void Die(int index)
    {
        guardScripts[index].Die();
    }

    public void AimAtPlayer(int index)
    {
        guardScripts[index].AimAtPlayer();
    }

    public void Shoot(int index)
    {
        guardScripts[index].Shoot();
        // E.g. index 0 with the bone at (1, 2, 3) produces "2#1#1#2#3".
        boltGenerator.CreateBolt((index + 2).ToString() + "#1#" + player.position.x + "#" + player.position.y + "#" + player.position.z);
    }
}
