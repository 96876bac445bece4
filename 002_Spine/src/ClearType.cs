/*
 * Three ways to leave a clear screen, numbered 0 to 2.
 */
using UnityEngine;

public enum ClearType
{
	Next = 0,
	Replay,
	Close
}
