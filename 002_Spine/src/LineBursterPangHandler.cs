/*
 * Plays the Animator's Pang state, waits 0.8 seconds, and then returns the object through
 * BMPool.Abandon.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Diagnostics;

public class LineBursterPangHandler : BMRecycler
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
        animator.Play("Pang");
        yield return new WaitForSeconds(0.8f);

        // A destroyed object compares equal to null in Unity, so it is not pooled.
        Debugger.Assert(this != null, "LineBursterPangHandler  == null");
        if (this != null)
        {
            BMPool.Abandon(gameObject);
        }
    }
}
