/*
 * A widget that holds a mission icon sprite; its DoDataExchange does nothing.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class MissionIconHandler : MonoBehaviour,IWidget
{
	public tk2dSprite sprite;
	
	public void DoDataExchange()
	{
	}
}
