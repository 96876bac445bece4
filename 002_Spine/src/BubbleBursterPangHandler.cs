/*
 * Pooled burst effect: Play starts a coroutine that waits two seconds, then hands the object back
 * to BMPool, which deactivates it.
 */
using UnityEngine;
using System.Collections;
using PriveLio.Diagnostics;

public class BubbleBursterPangHandler : BMRecycler
{
	public void DoDataExchange() { }

	public void Play()
	{
		StartCoroutine(StartAnimation());
	}

	IEnumerator StartAnimation()
	{
		yield return new WaitForSeconds(2f);
		Debugger.Assert(this != null, "BubbleBursterPangHandler  == null");
		if(this != null) {
			BMPool.Abandon(gameObject);
		}
	}
}
