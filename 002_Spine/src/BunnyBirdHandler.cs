/*
 * Plays a random rescue animation clip, waits 2.67 seconds, and then returns the object to the
 * pool.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Diagnostics;

public class BunnyBirdHandler : BMRecycler
{
    public Animator animator;

    public void DoDataExchange()
    {
    }

    public void Play()
    {
        StartCoroutine(StartAnimation());
    }

    private IEnumerator StartAnimation()
    {
        // The integer form of Random.Range excludes its upper bound, so the clip name ends in 1 to
        // 4.
        animator.Play("rescuePlay0" + Random.Range(1,5));
        yield return new WaitForSeconds(2.67f);

        Debugger.Assert(this != null, "BunnyBirdHandler  == null");
        if (this != null)
        {
            BMPool.Abandon(gameObject);
        }
    }
}
