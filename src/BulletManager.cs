/*
 * Pools FireBallScript objects per prefab index under this object. Three parallel lists hold the
 * script, its in-use flag and its prefab index, and a bullet's list position is its identity.
 * GetUnusedBullet reuses the first free bullet of the requested type or instantiates a new one.
 * SetBulletNotInUse frees a slot, and on player respawn every in-use bullet is force-reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletManager : MonoBehaviour {

    public static BulletManager bulletManager;

	public List<GameObject> bulletPrefabs = new List<GameObject>();
	List<FireBallScript> bullets = new List<FireBallScript>();
    List<bool> bulletInUse = new List<bool>();
    List<int> bulletTypes = new List<int>();

    Transform myTransform;
    PlayerMechanics player;

	// Use this for initialization
	void Awake () {
        // Static access point; whichever manager wakes last is the one reached.
        bulletManager = this;
        myTransform = this.transform;
	}

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMechanics>();
        player.RespawnDelegate += OnPlayerRespawn;
    }

    public FireBallScript GetUnusedBullet(int prefabIndex) 
    {
        for (int i = 0; i < bulletInUse.Count; i++) 
        {
            if (bulletTypes[i] == prefabIndex && !bulletInUse[i])
            {
                bulletInUse[i] = true;
                return bullets[i];
            }
        }

        return InstantiateBullet(prefabIndex);
	}

    FireBallScript InstantiateBullet(int prefabIndex)
    {
        GameObject newBullet = Instantiate(bulletPrefabs[prefabIndex], myTransform.position, Quaternion.identity) as GameObject;
        newBullet.transform.parent = myTransform;

        FireBallScript script = newBullet.GetComponent<FireBallScript>();

        bullets.Add(script);
        // New bullets start marked in use because they go straight to the caller.
        bulletInUse.Add(true); // default it to in use so it doesnt call awake
        bulletTypes.Add(prefabIndex);

        // The bullet learns its list position so it can free its own slot through
        // SetBulletNotInUse.
        script.SetIndex(bullets.Count - 1);

        return script;
    }

    public void SetBulletNotInUse(int index)
    {
        bulletInUse[index] = false;
    }

    void OnPlayerRespawn()
    {
        for (int i = 0; i < bullets.Count; i++)
        {
            if(bulletInUse[i])
            {
                bullets[i].ForceReset();
            }
        }
    }

    void OnDestroy()
    {
        player.RespawnDelegate -= OnPlayerRespawn;
    }
}
