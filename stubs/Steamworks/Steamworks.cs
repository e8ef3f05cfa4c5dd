// Stand-in for Steamworks.NET (Steam client API): a small local Steam client for one run.
// Stats and achievements are kept in memory; remote storage keeps its files in a local folder.
// StoreStats answers at once through the registered Callback<T>s.
// The client is off (every call fails, as without Steam) until SteamAPI.Init (SteamManager.StartStandIn).
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultInvalidParam = 8
	}

	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value) { m_AppId = value; }
	}

	public struct CGameID
	{
		public ulong m_GameID;

		public CGameID(AppId_t appID) { m_GameID = appID.m_AppId; }

		public static explicit operator ulong(CGameID that) { return that.m_GameID; }
	}

	/// <summary>Answer to SteamUserStats.RequestCurrentStats.</summary>
	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	/// <summary>Answer to SteamUserStats.StoreStats.</summary>
	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	/// <summary>Sent by StoreStats for each achievement unlocked since the last store (both progress values 0).</summary>
	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}

	/// <summary>A registered handler of the Steam callback T.</summary>
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		readonly DispatchDelegate func;

		public Callback(DispatchDelegate func)
		{
			this.func = func;
			SteamAPI.Register(typeof(T), func);
		}

		public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }
	}

	public static class SteamAPI
	{
		/// <summary>The app id the stand-in client reports (the Steamworks SDK's example app).</summary>
		public const uint StandInAppId = 480;

		static bool running;
		static readonly Dictionary<System.Type, List<System.Delegate>> callbacks = new Dictionary<System.Type, List<System.Delegate>>();

		/// <summary>Starts the local client (Steam is "running" from now on).</summary>
		public static bool Init()
		{
			running = true;
			return true;
		}

		public static void Shutdown() { running = false; }

		public static bool IsSteamRunning() { return running; }

		/// <summary>Stops the client and forgets the stats, achievements and callbacks (not the remote files).</summary>
		public static void Reset()
		{
			running = false;
			callbacks.Clear();
			SteamUserStats.Clear();
		}

		internal static void Register(System.Type type, System.Delegate func)
		{
			List<System.Delegate> list;
			if (!callbacks.TryGetValue(type, out list))
			{
				list = new List<System.Delegate>();
				callbacks[type] = list;
			}
			list.Add(func);
		}

		internal static void Dispatch<T>(T param)
		{
			List<System.Delegate> list;
			if (!callbacks.TryGetValue(typeof(T), out list)) return;
			System.Delegate[] handlers = list.ToArray();
			for (int i = 0; i < handlers.Length; i++)
			{
				// A handler's exception is logged, as Unity logs one thrown from the callback pump.
				try { ((Callback<T>.DispatchDelegate)handlers[i])(param); }
				catch (System.Exception e) { UnityEngine.Engine.Report(e); }
			}
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() { return new AppId_t(SteamAPI.StandInAppId); }
	}

	public static class SteamUserStats
	{
		static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
		static readonly List<string> unlockedSinceStore = new List<string>();

		internal static void Clear()
		{
			achievements.Clear();
			intStats.Clear();
			unlockedSinceStore.Clear();
		}

		/// <summary>Every achievement name exists (locked until set).</summary>
		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = false;
			if (!SteamAPI.IsSteamRunning() || pchName == null) return false;
			achievements.TryGetValue(pchName, out pbAchieved);
			return true;
		}

		public static bool SetAchievement(string pchName)
		{
			if (!SteamAPI.IsSteamRunning() || pchName == null) return false;
			bool achieved;
			achievements.TryGetValue(pchName, out achieved);
			if (!achieved)
			{
				achievements[pchName] = true;
				if (!unlockedSinceStore.Contains(pchName)) unlockedSinceStore.Add(pchName);
			}
			return true;
		}

		public static bool ClearAchievement(string pchName)
		{
			if (!SteamAPI.IsSteamRunning() || pchName == null) return false;
			achievements[pchName] = false;
			unlockedSinceStore.Remove(pchName);
			return true;
		}

		/// <summary>Every stat name exists (0 until set).</summary>
		public static bool GetStat(string pchName, out int pData)
		{
			pData = 0;
			if (!SteamAPI.IsSteamRunning() || pchName == null) return false;
			intStats.TryGetValue(pchName, out pData);
			return true;
		}

		public static bool SetStat(string pchName, int nData)
		{
			if (!SteamAPI.IsSteamRunning() || pchName == null) return false;
			intStats[pchName] = nData;
			return true;
		}

		/// <summary>Stores the stats: UserAchievementStored_t for each new unlock, then UserStatsStored_t (OK).</summary>
		public static bool StoreStats()
		{
			if (!SteamAPI.IsSteamRunning()) return false;
			string[] unlocked = unlockedSinceStore.ToArray();
			unlockedSinceStore.Clear();
			for (int i = 0; i < unlocked.Length; i++)
			{
				UserAchievementStored_t achievement = new UserAchievementStored_t();
				achievement.m_nGameID = SteamAPI.StandInAppId;
				achievement.m_rgchAchievementName = unlocked[i];
				SteamAPI.Dispatch(achievement);
			}
			UserStatsStored_t stored = new UserStatsStored_t();
			stored.m_nGameID = SteamAPI.StandInAppId;
			stored.m_eResult = EResult.k_EResultOK;
			SteamAPI.Dispatch(stored);
			return true;
		}
	}

	/// <summary>Steam Cloud files, kept in localFolder (relative to the working directory unless rooted).</summary>
	public static class SteamRemoteStorage
	{
		public static string localFolder = "SteamRemote";

		static string PathOf(string pchFile)
		{
			return Path.Combine(localFolder, pchFile);
		}

		static bool Usable(string pchFile)
		{
			return SteamAPI.IsSteamRunning() && !string.IsNullOrEmpty(pchFile);
		}

		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			if (!Usable(pchFile) || pvData == null || cubData < 0 || cubData > pvData.Length) return false;
			Directory.CreateDirectory(localFolder);
			using (FileStream stream = File.Open(PathOf(pchFile), FileMode.Create, FileAccess.Write))
			{
				stream.Write(pvData, 0, cubData);
			}
			return true;
		}

		/// <summary>Reads up to cubDataToRead bytes into pvData; returns how many were read (0 if there is no such file).</summary>
		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			if (!Usable(pchFile) || pvData == null || !File.Exists(PathOf(pchFile))) return 0;
			byte[] content = File.ReadAllBytes(PathOf(pchFile));
			int count = System.Math.Min(content.Length, System.Math.Min(cubDataToRead, pvData.Length));
			if (count <= 0) return 0;
			System.Array.Copy(content, pvData, count);
			return count;
		}

		public static bool FileExists(string pchFile)
		{
			return Usable(pchFile) && File.Exists(PathOf(pchFile));
		}

		public static bool FileDelete(string pchFile)
		{
			if (!FileExists(pchFile)) return false;
			File.Delete(PathOf(pchFile));
			return true;
		}

		public static int GetFileSize(string pchFile)
		{
			if (!FileExists(pchFile)) return 0;
			return (int)new FileInfo(PathOf(pchFile)).Length;
		}
	}
}
