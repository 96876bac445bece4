/*
 * Plays the tk2d sprite animation, waits 0.8 seconds, and then returns the object to the pool
 * through BMPool.Abandon.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Diagnostics;

public class LightningHandler : BMRecycler
{
    public tk2dSpriteAnimator animator;

    public void DoDataExchange()
    {
    }

    public void Play()
    {
        StartCoroutine(StartAnimation());
    }

    private IEnumerator StartAnimation()
    {
        animator.Play();
        yield return new WaitForSeconds(0.8f);

        // A destroyed object compares equal to null in Unity, so it is not pooled.
        Debugger.Assert(this != null, "LightningHandler  == null");
        if (this != null)
        {
            BMPool.Abandon(gameObject);
        }
    }
}
