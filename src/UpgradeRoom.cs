using UnityEngine;
using System.Collections;

/// <summary>
/// The upgrade machine of the upgrade room. It stays disabled until Pong.BeginUpgrade has put the
/// player on the machine's bone and enables it; it then plays its Animation's default clip and,
/// once the clip has ended, disables itself and hands the player back through FinishedUpgrade.
/// </summary>
public class UpgradeRoom : MonoBehaviour
{
	public System.Action<Transform> FinishedUpgrade;
	public Transform player;

	private bool upgrading;

	void Awake()
	{
		enabled = false;
	}

	void OnEnable()
	{
		if (animation)
		{
			animation.Play();
		}
		upgrading = true;
	}

	void Update()
	{
		// The clip plays from OnEnable, so the end is seen at the earliest the frame after.
		if (upgrading && (!animation || !animation.isPlaying))
		{
			upgrading = false;
			enabled = false;
			if (FinishedUpgrade != null)
			{
				FinishedUpgrade(player);
			}
		}
	}
}
