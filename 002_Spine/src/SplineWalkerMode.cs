/*
 * Three walker modes, numbered 0 to 2 in declared order.
 */
using UnityEngine;

public enum SplineWalkerMode
{
	Once,
	Loop,
	PingPong
}
