/*
 * A pooled effect. Play waits two seconds in a coroutine and then returns the object through
 * BMPool.Abandon; DoDataExchange is empty.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Diagnostics;

public class RandomBubbleHandler : BMRecycler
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
        yield return new WaitForSeconds(2f);

        Debugger.Assert(this != null, "RandomBubbleHandler  == null");
        if (this != null)
        {
            BMPool.Abandon(gameObject);
        }
    }
}
