using UnityEngine;
using System.Collections;
using PriveLio.Diagnostics;

public class BossShootHandler : BMRecycler
{
	public void DoDataExchange() { }

	/// <summary>
	/// The shot's flight is tweened by the caller; t is how long the effect stays before it returns
	/// itself to the pool.
	/// </summary>
	public void Play(float t)
	{
		StartCoroutine(StartAnimation(t));
	}

	IEnumerator StartAnimation(float t)
	{
		yield return new WaitForSeconds(t);
		Debugger.Assert(this != null, "BossShootHandler  == null");
		if(this != null) {
			BMPool.Abandon(gameObject);
		}
	}
}
