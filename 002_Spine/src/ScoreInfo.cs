using System.Collections.Generic;
using UnityEngine;

public class ParkingStateInfo
{
	/// <summary>
	/// Resting spot starts at the origin until a destination is assigned.
	/// </summary>
	public Vector3 destPosition = Vector3.zero;
	public Point destPoint = new Point(0, 0);
}

public class ScoreInfo
{
	public int score;
	public int star;
	public int popCombo;
	public int popCount;
	public int popScore;
	public int dropScore;
	/// <summary>
	/// Lookup table by combo count: entry 0 is 0, so a zero combo scores nothing; a combo beyond 6
	/// would index past the end.
	/// </summary>
	public int[] popComboMultiple = new int[]{ 0, 1, 2, 3, 4, 5, 6 };
	public List<Vector3> popComboPositions = new List<Vector3>();
	public List<Vector3> dropComboPositions = new List<Vector3>();
	public List<BubbleHandler> matchBubbles = new List<BubbleHandler>();
}
