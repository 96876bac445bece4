/*
 * A pooled effect. Play starts a coroutine that waits two seconds and then hands the object back
 * through BMPool.Abandon; DoDataExchange is empty.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Diagnostics;

public class BurningSmallHandler : BMRecycler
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

        Debugger.Assert(this != null, "BurningBigHandler  == null");
        if (this != null)
        {
            BMPool.Abandon(gameObject);
        }
    }
}
