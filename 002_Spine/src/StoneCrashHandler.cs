/*
 * Play starts a coroutine that waits 1.2 seconds and then hands this game object back to the pool
 * through BMPool.Abandon.
 */
using UnityEngine;
using System.Collections;
using PriveLio.Diagnostics;

public class StoneCrashHandler : BMRecycler 
{
	public void DoDataExchange() { }

	public void Play()
	{
		StartCoroutine(StartAnimation());
	}

	IEnumerator StartAnimation()
	{
		yield return new WaitForSeconds(1.2f);
		Debugger.Assert(this != null, "StoneCrashHandler  == null");
		// Unity's overloaded null check is false once the object is destroyed, so a destroyed
		// object is not handed back.
		if(this != null) {
			BMPool.Abandon(gameObject);
		}
	}
}
