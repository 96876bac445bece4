/*
 * A pooled ice shine object whose DoDataExchange does nothing.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class IceShineHandler : BMRecycler
{
    public void DoDataExchange()
    {
    }
}
