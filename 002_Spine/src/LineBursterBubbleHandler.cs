/*
 * Restarts the Animator's play state every time the object becomes enabled.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LineBursterBubbleHandler : BMRecycler
{
	public Animator animator;

    public void DoDataExchange()
    {
    }

	public void OnEnable()
	{
		animator.Play("play");
	}
}
