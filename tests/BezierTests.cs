/*
 * Checks the Bezier helpers against the curve formulas: points at the ends and middle of a cubic,
 * clamping of t, and end tangents along the control legs.
 */
using UnityEngine;
using Xunit;

public class BezierTests
{
	static readonly Vector3 p0 = new Vector3(0, 0, 0), p1 = new Vector3(1, 2, 0), p2 = new Vector3(3, 2, 0), p3 = new Vector3(4, 0, 1);

	[Fact]
	public void CurvesStartAndEndOnTheirEndPointsAndClampT()
	{
		Assert.Equal(p0, Bezier.GetPoint(p0, p1, p2, p3, 0));
		Assert.Equal(p3, Bezier.GetPoint(p0, p1, p2, p3, 1));
		// A t of 2 here and -1 below both land on end points, so t is clamped to 0..1.
		Assert.Equal(p3, Bezier.GetPoint(p0, p1, p2, p3, 2));
		Assert.Equal(p0, Bezier.GetPoint(p0, p1, p2, -1));
		Assert.Equal(p2, Bezier.GetPoint(p0, p1, p2, 1));
		Assert.Equal((p0 + 3 * p1 + 3 * p2 + p3) / 8, Bezier.GetPoint(p0, p1, p2, p3, 0.5f));
	}

	[Fact]
	public void DerivativesAtTheEndsFollowTheControlLegs()
	{
		Assert.Equal(3 * (p1 - p0), Bezier.GetFirstDerivative(p0, p1, p2, p3, 0));
		Assert.Equal(3 * (p3 - p2), Bezier.GetFirstDerivative(p0, p1, p2, p3, 1));
		Assert.Equal(2 * (p1 - p0), Bezier.GetFirstDerivative(p0, p1, p2, 0));
		Assert.Equal(2 * (p2 - p1), Bezier.GetFirstDerivative(p0, p1, p2, 1));
	}
}
