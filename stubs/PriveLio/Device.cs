// Stand-in for the maker's device, OS and analytics services (NativeInterface, Alarm, Platform, DWATTHelper, BMCommon.Share, BMConsent).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
	public static class NativeInterface
	{
		public static void ApplicationQuit()
		{
			Application.Quit();
		}
	}

	// Local notifications: the fire time kept by id, nothing fires.
	public static class Alarm
	{
		public static readonly Dictionary<string, DateTime> Registered = new Dictionary<string, DateTime>();

		public static void Register(string id, string title, string message, DateTime fireTime)
		{
			Debug.Log("Alarm: " + id + " at " + fireTime.ToString("yyyy/MM/dd HH:mm"));
			Registered[id] = fireTime;
		}

		public static void AllUnregister()
		{
			Registered.Clear();
		}
	}

	public static class Platform
	{
		public static void Init()
		{
		}

		public static void SetRecoverPoint(string name)
		{
			Debug.Log("Platform: recover point " + name);
		}
	}

	// Analytics: each event is logged.
	public static class DWATTHelper
	{
		public static void logEvent(string name, params object[] args)
		{
			Debug.Log("DWATT " + name + " " + string.Join(",", args));
		}

		public static void startStageEvent(string stage)
		{
			Debug.Log("DWATT startStage " + stage);
		}

		public static void endStageEvent(bool clear, int star = -1)
		{
			Debug.Log("DWATT endStage " + clear + " " + star);
		}
	}
}

namespace BMCommon
{
	public static class Share
	{
		public static void SendFeedback()
		{
			Debug.Log("Share: feedback mail");
		}

		public static void ShowPrivacyPolicyNotice()
		{
			Debug.Log("Share: privacy policy");
		}
	}
}

// Consent gate: consent is given, so it calls back at once.
public static class BMConsent
{
	public static void Begin(Action onDone)
	{
		onDone();
	}
}
