/*
 * A pooled paint effect that returns itself to the pool two seconds after StartAnimation.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class PaintHandler : BMRecycler
{
    public void DoDataExchange()
    {
    }

    public void StartAnimation()
    {
        Invoke("Destroy",2f);
    }

    void Destroy()
    {
        BMPool.Abandon(gameObject);
    }
}
