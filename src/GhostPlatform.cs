/*
 * Lets players and clones pass through the parent platform while inside this trigger. It also
 * keeps a short-lived list of players that register themselves each physics step.
 */
using System.Collections.Generic;
using UnityEngine;

public class GhostPlatform : MonoBehaviour
{
	private List<PlayerController> players = new List<PlayerController>();

	/// <summary>
	/// Runs parallel to players: tickers[i] counts the fixed steps left for players[i].
	/// </summary>
	private List<int> tickers = new List<int>();

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" || other.tag == "Clone")
		{
			Physics.IgnoreCollision(base.transform.parent.collider, other.collider, true);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player" || other.tag == "Clone")
		{
			if (other.collider.enabled)
			{
				Physics.IgnoreCollision(base.transform.parent.collider, other.collider, false);
			}
		}
	}

	public void RegisterPlayer(PlayerController player)
	{
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i] == player)
			{
				tickers[i] = 2;
				return;
			}
		}
		players.Add(player);
		tickers.Add(2);
	}

	private void FixedUpdate()
	{
		for (int i = 0; i < players.Count; i++)
		{
			// A player set to 2 drops out after two fixed steps unless RegisterPlayer resets it;
			// i-- stops the shifted next entry from being skipped.
			tickers[i]--;
			if (tickers[i] == 0)
			{
				players.RemoveAt(i);
				tickers.RemoveAt(i);
				i--;
			}
		}
	}
}
