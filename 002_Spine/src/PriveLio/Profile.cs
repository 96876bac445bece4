using System;
using UnityEngine;

namespace PriveLio
{
	/// <summary>
	/// The install time and version are recorded in PlayerPrefs the first time either is read.
	/// Cheat mode is on only when the environment variable GAME_CHEAT is "1".
	/// </summary>
	public class Profile
	{
		public static DateTime InstallTime {
			get { Install(); return DateTime.Parse(PlayerPrefs.GetString("INSTALL_TIME")); }
		}

		public static string InstallVersion {
			get { Install(); return PlayerPrefs.GetString("INSTALL_VERSION"); }
		}

		public static bool IsEnableCheat {
			get { return Environment.GetEnvironmentVariable("GAME_CHEAT") == "1"; }
		}

		static void Install()
		{
			if (PlayerPrefs.HasKey("INSTALL_TIME")) return;
			PlayerPrefs.SetString("INSTALL_TIME", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
			PlayerPrefs.SetString("INSTALL_VERSION", Application.version);
			PlayerPrefs.Save();
		}
	}
}
