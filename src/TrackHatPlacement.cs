using UnityEngine;
using System.Collections;

/// <summary>
/// A trigger area that watches the player's hat. myDelegate is raised when the event set by
/// trackType happens in the area: the player enters it, places the hat in it, takes a hat lying
/// in it back (returning to it or cancelling it), or returns to a hat lying in it.
/// PlayerInDelegate is raised with true and false as the player enters and leaves.
/// </summary>
public class TrackHatPlacement : MonoBehaviour
{
	public enum TrackType
	{
		DropCache,
		EnterArea,
		TakeCache,
		CacheInto
	}

	public TrackType trackType;

	public System.Action myDelegate;
	public System.Action<bool> PlayerInDelegate;

	private PlayerMechanics player;
	private bool hatInArea;

	void Start()
	{
		GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
		if (playerObject)
		{
			player = playerObject.GetComponent<PlayerMechanics>();
			player.CacheDelegate += CachedBack;
		}
	}

	void OnDestroy()
	{
		if (player)
		{
			player.CacheDelegate -= CachedBack;
		}
	}

	/// <summary>
	/// The hat counts as in the area while it is placed and its position is inside the collider.
	/// </summary>
	void Update()
	{
		if (!player)
		{
			return;
		}

		GameObject hat = player.cache.isCached ? player.cache.cacheMarkerInstance : null;
		bool hatInNow = hat && collider.bounds.Contains(hat.transform.position);

		if (hatInNow && !hatInArea && trackType == TrackType.DropCache)
		{
			Raise();
		}
		else if (!hatInNow && hatInArea && trackType == TrackType.TakeCache)
		{
			Raise();
		}
		hatInArea = hatInNow;
	}

	/// <summary>
	/// The player's CacheDelegate: the player has just returned to the hat, which still lies
	/// where it was placed.
	/// </summary>
	void CachedBack()
	{
		if (trackType == TrackType.CacheInto && enabled && gameObject.activeInHierarchy && hatInArea)
		{
			Raise();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			if (PlayerInDelegate != null)
			{
				PlayerInDelegate(true);
			}
			if (trackType == TrackType.EnterArea)
			{
				Raise();
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			if (PlayerInDelegate != null)
			{
				PlayerInDelegate(false);
			}
		}
	}

	void Raise()
	{
		if (myDelegate != null)
		{
			myDelegate();
		}
	}
}
