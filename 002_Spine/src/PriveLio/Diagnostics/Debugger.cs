using UnityEngine;

namespace PriveLio.Diagnostics
{
	/// <summary>
	/// Callers go on after a failed assert, so it only logs.
	/// </summary>
	public class Debugger
	{
		public static void Assert(bool condition, string message = null)
		{
			if (!condition) Debug.LogError("Assert failed: " + message);
		}
	}
}
