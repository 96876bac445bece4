/*
 * A pooled effect. Play waits one second in a coroutine and then returns the object through
 * BMPool.Abandon; DoDataExchange is empty.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Diagnostics;

public class PlusMinusPangHandler : BMRecycler
{
    public void DoDataExchange()
    {
    }
	
	public void Play()
	{
		StartCoroutine(StartAnimation());
	}

    private IEnumerator StartAnimation()
	{
		yield return new WaitForSeconds(1f);
		
		Debugger.Assert(this!=null,"LineBursterBubbleHandler  == null");
        if (this != null)
        {
            BMPool.Abandon(gameObject);
        }
    }
}
