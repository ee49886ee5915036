// Stand-in for Steamworks.NET (namespace Steamworks) and its global SteamManager: the Steam client runs only when STEAM_STANDIN_DIR names a folder, which then holds the remote-storage files and the achievements.
using System.Collections.Generic;
using System.IO;

public class SteamManager : UnityEngine.MonoBehaviour
{
	public const string DirectoryVariable = "STEAM_STANDIN_DIR";

	internal static string Directory => global::System.Environment.GetEnvironmentVariable(DirectoryVariable);

	public static bool Initialized => !string.IsNullOrEmpty(Directory);
}

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		static string PathOf(string file)
		{
			string dir = Path.Combine(SteamManager.Directory, "remote");
			System.IO.Directory.CreateDirectory(dir);
			return Path.Combine(dir, file);
		}

		public static bool IsCloudEnabledForApp() => SteamManager.Initialized;
		public static bool IsCloudEnabledForAccount() => SteamManager.Initialized;
		public static bool FileExists(string pchFile) => SteamManager.Initialized && File.Exists(PathOf(pchFile));
		public static int GetFileSize(string pchFile) => FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;

		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			if (!FileExists(pchFile)) return 0;
			byte[] bytes = File.ReadAllBytes(PathOf(pchFile));
			int count = global::System.Math.Min(global::System.Math.Min(cubDataToRead, bytes.Length), pvData.Length);
			global::System.Array.Copy(bytes, pvData, count);
			return count;
		}

		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			if (!SteamManager.Initialized) return false;
			byte[] bytes = new byte[cubData];
			global::System.Array.Copy(pvData, bytes, cubData);
			File.WriteAllBytes(PathOf(pchFile), bytes);
			return true;
		}
	}

	// Achievements set or cleared are stored in the folder's achievements.txt (one name a line) by StoreStats.
	public static class SteamUserStats
	{
		static HashSet<string> _achievements;

		static string FilePath => Path.Combine(SteamManager.Directory, "achievements.txt");

		static HashSet<string> Achievements
		{
			get
			{
				if (_achievements == null) _achievements = new HashSet<string>(File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0]);
				return _achievements;
			}
		}

		/// <summary>
		/// This finishes at once: the cached set is dropped so the next use rereads the file, with
		/// no callback of the kind Steam sends.
		/// </summary>
		public static bool RequestCurrentStats()
		{
			if (!SteamManager.Initialized) return false;
			_achievements = null;
			return true;
		}

		/// <summary>
		/// This works without an earlier RequestCurrentStats, where Steam refuses until the current
		/// stats have arrived.
		/// </summary>
		public static bool SetAchievement(string pchName)
		{
			if (!SteamManager.Initialized) return false;
			Achievements.Add(pchName);
			return true;
		}

		public static bool ClearAchievement(string pchName)
		{
			if (!SteamManager.Initialized) return false;
			Achievements.Remove(pchName);
			return true;
		}

		/// <summary>
		/// Any name counts as a defined achievement, where Steam fails for names the app does not
		/// define.
		/// </summary>
		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = SteamManager.Initialized && Achievements.Contains(pchName);
			return SteamManager.Initialized;
		}

		public static bool StoreStats()
		{
			if (!SteamManager.Initialized) return false;
			System.IO.Directory.CreateDirectory(SteamManager.Directory);
			File.WriteAllLines(FilePath, Achievements);
			return true;
		}
	}
}
