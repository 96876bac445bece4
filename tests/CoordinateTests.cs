/*
 * Checks the hex board's coordinate maths: puzzle to world positions and back, index round trips,
 * neighbour rings and the segment helpers.
 */
using UnityEngine;
using Xunit;

public class CoordinateTests
{
	/// <summary>
	/// A row height of 0.866, about the square root of 3 over 2, puts all six neighbours exactly
	/// one unit apart.
	/// </summary>
	static void UnitCells() { Coordinate.sizeX = 1; Coordinate.sizeY = 0.866f; }

	[Fact]
	public void OddRowsAreShiftedHalfACellAndWorldToPuzzleUndoesPuzzleToWorld()
	{
		UnitCells();
		Assert.Equal(new Vector3(-5, 0, 0), Coordinate.PuzzleToWorld(0, 0));
		Assert.Equal(new Vector3(-4.5f, -0.866f, 0), Coordinate.PuzzleToWorld(0, 1));
		for (int y = 0; y < Coordinate.height; y++)
			for (int x = 0; x < Coordinate.width - y % 2; x++)
			{
				var p = new Point(x, y);
				// The 0.3 offset stays inside the cell, so the conversion must come back to the
				// same point.
				Assert.Equal(p, Coordinate.WorldToPuzzle(Coordinate.PuzzleToWorld(p) + new Vector3(0.3f, -0.3f, 0)));
				Assert.Equal(p, Coordinate.IndexToPuzzle(Coordinate.PuzzleToIndex(p)));
			}
	}

	[Fact]
	public void NeighboursAreOneCellAwayEvenPastTheBoardsEdgesAndTwoRingsCoverRadiusTwo()
	{
		UnitCells();
		foreach (var p in new[] { new Point(0, 0), new Point(Coordinate.width - 2, 1), new Point(Coordinate.width - 1, Coordinate.height - 1) })
		{
			var n = Coordinate.GetNeighborPoints(p);
			Assert.Equal(6, n.Count);
			foreach (var q in n)
				Assert.Equal(1f, Vector3.Distance(Coordinate.PuzzleToWorld(p), Coordinate.PuzzleToWorld(q)), 2);
		}
		Assert.Contains(new Point(-1, 0), Coordinate.GetNeighborPoints(new Point(0, 0)));
		var area = Coordinate.GetNeighbor2Points(new Point(5, 6), 2);
		// Radius two covers 1 + 6 + 12 = 19 cells, the centre included.
		Assert.Equal(19, area.Count);
		Assert.Contains(new Point(5, 6), area);
	}

	[Fact]
	public void IntersectionIsZeroWithoutAHit()
	{
		Vector2 a = new Vector2(0, 0), b = new Vector2(2, 2);
		Assert.Equal(new Vector3(1, 1, 0), Coordinate.GetIntersectPoint(a, b, new Vector2(0, 2), new Vector2(2, 0)));
		Assert.Equal(Vector3.zero, Coordinate.GetIntersectPoint(a, b, new Vector2(0, 1), new Vector2(2, 3)));
		Assert.Equal(Vector3.zero, Coordinate.GetIntersectPoint(a, b, new Vector2(3, 0), new Vector2(5, -2)));
		// A point past the end of the segment, though on its line, gives 999.
		Assert.Equal(999, Coordinate.GetDistancePointToLine(new Vector2(5, 5), a, b));
	}
}
