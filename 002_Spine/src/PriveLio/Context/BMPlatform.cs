using UnityEngine;

namespace PriveLio.Context
{
	/// <summary>
	/// isFirstRun holds until Profile records the install.
	/// </summary>
	public class BMPlatform
	{
		public static string appID = "game";

		public static bool isFirstRun {
			get { return !PlayerPrefs.HasKey("INSTALL_TIME"); }
		}
	}
}
