/*
 * An enum of three control-point modes, numbered 0 to 2 in order.
 */
using UnityEngine;

public enum BezierControlPointMode
{
	Free,
	Aligned,
	Mirrored
}
