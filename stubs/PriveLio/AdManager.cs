// Stand-in for the maker's ad service (PriveLio.AdManager, façade PriveLio.Context.AdManager): banner, interstitials on its own schedule, a rewarded video that ends watched; offline no video or interstitial is served.
using System;
using UnityEngine;

namespace PriveLio
{
	public class AdManager
	{
		public enum AdType { INTERSTITIAL, VIDEO }
	}
}

namespace PriveLio.Context
{
	public class AdManager
	{
		// Seconds of game time between two interstitials while they run (Run with AdManagerMode.Interstitial).
		const float InterstitialInterval = 60f;

		public static event Action<global::PriveLio.AdManager.AdType> OnClosed;

		// Not null while a banner shows.
		public static object BannerInst { get; private set; }

		static int mode;
		static float skip;
		static float elapsed;
		static Runner runner;

		public static void Run(int mode)
		{
			AdManager.mode = mode;
			if ((mode & 1) != 0 && BannerInst == null) {
				BannerInst = new object();
				Debug.Log("AdManager: banner shown");
			}
			if (runner == null) {
				GameObject go = new GameObject("AdManager");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
				elapsed = 0f;
			}
		}

		public static void Stop()
		{
			mode = 0;
			if (BannerInst != null)
				Debug.Log("AdManager: banner removed");
			BannerInst = null;
		}

		public static void SkipInterstitial(int seconds)
		{
			skip = seconds;
		}

		public static int GetBannerHeightInPixel()
		{
			return 100;
		}

		public static bool IsPossibleToShowVideo()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static void ShowVideo(string zone, Action<bool> callback)
		{
			if (!IsPossibleToShowVideo()) {
				Debug.Log("AdManager: no video " + zone + " offline");
				callback(false);
				return;
			}
			Debug.Log("AdManager: video " + zone + " watched");
			Closed(global::PriveLio.AdManager.AdType.VIDEO);
			callback(true);
		}

		static void Closed(global::PriveLio.AdManager.AdType type)
		{
			if (OnClosed != null)
				OnClosed(type);
		}

		class Runner : MonoBehaviour
		{
			void Update()
			{
				if ((mode & 16) == 0)
					return;
				if (skip > 0f) {
					skip -= Time.deltaTime;
					return;
				}
				elapsed += Time.deltaTime;
				if (elapsed < InterstitialInterval)
					return;
				elapsed = 0f;
				if (!IsPossibleToShowVideo())
					return;
				Debug.Log("AdManager: interstitial shown and closed");
				Closed(global::PriveLio.AdManager.AdType.INTERSTITIAL);
			}
		}
	}
}
