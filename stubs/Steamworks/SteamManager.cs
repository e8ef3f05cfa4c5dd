// Stand-in for Steamworks.NET's SteamManager helper: tells the scripts whether Steam is up.
// Steam is not running until the host or a test starts the stand-in client (StartStandIn).
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	/// <summary>True while the stand-in Steam client runs.</summary>
	public static bool Initialized
	{
		get { return Steamworks.SteamAPI.IsSteamRunning(); }
	}

	/// <summary>Starts the stand-in Steam client (as if Steam were running and SteamAPI.Init succeeded).</summary>
	public static void StartStandIn()
	{
		Steamworks.SteamAPI.Init();
	}

	public static void StopStandIn()
	{
		Steamworks.SteamAPI.Shutdown();
	}
}
