/*
 * A pooled effect. Play waits 1.2 seconds in a coroutine and then returns the object through
 * BMPool.Abandon; DoDataExchange is empty.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Diagnostics;

public class IronCrashHandler : BMRecycler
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
        yield return new WaitForSeconds(1.2f);

        Debugger.Assert(this != null, "IronCrashHandler  == null");
        if (this != null)
        {
            BMPool.Abandon(gameObject);
        }
    }
}
