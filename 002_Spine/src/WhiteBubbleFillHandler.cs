/*
 * Play gives the particle renderer the material for the chosen color and then starts a coroutine.
 * After 0.65 seconds it runs the optional callback, and 0.1 seconds later it returns this object
 * to the pool.
 */
using UnityEngine;
using System.Collections;

using PriveLio.Diagnostics;
using System;

public class WhiteBubbleFillHandler : BMRecycler 
{
	public Material[] materials;
	public ParticleSystem material;
	
	public void DoDataExchange() { }

	public void Play(int color, Action callback)
	{
		
		// The color is used directly as an index into materials, so it must lie between 0 and
		// materials.Length - 1.
		material.GetComponent<Renderer>().material = materials[color];
		StartCoroutine(StartAnimation(callback));
	}

	IEnumerator StartAnimation(Action callback)
	{
		yield return new WaitForSeconds(0.65f);
		// A null callback is skipped, and the object still goes back to the pool.
		if(callback != null)
		{
			callback();
		}
		yield return new WaitForSeconds(0.1f);
		Debugger.Assert(this != null, "WhiteBubbleFillHandler  == null");
		if(this != null) {
			BMPool.Abandon(gameObject);
		}
	}
}
