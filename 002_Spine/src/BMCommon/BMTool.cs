using UnityEngine;

namespace BMCommon
{
	public class BMTool
	{
		/// <summary>
		/// 0..n-1 from a number drawn once per install and kept in PlayerPrefs, so the same device
		/// always gets the same index.
		/// </summary>
		public static int GetUniqueIndex(int n)
		{
			if (!PlayerPrefs.HasKey("UNIQUE_NUMBER")) {
				PlayerPrefs.SetInt("UNIQUE_NUMBER", Random.Range(0, 1000000));
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetInt("UNIQUE_NUMBER") % n;
		}

		/// <summary>
		/// min..max-1.
		/// </summary>
		public static int Rand(int min, int max)
		{
			return Random.Range(min, max);
		}

		public static float ConvertPixelToWorldLength(Camera cam, int pixel)
		{
			return cam.ScreenToWorldPoint(new Vector3(0, pixel, 0)).y - cam.ScreenToWorldPoint(Vector3.zero).y;
		}
	}
}
