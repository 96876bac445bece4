using UnityEngine;

/// <summary>
/// Cubic Bézier curves joined end to end: curve i uses points 3i to 3i + 3, so n curves need
/// 3n + 1 points, given in local space. t runs from 0 to 1 over the whole spline.
/// </summary>
public class BezierSpline : MonoBehaviour
{
	/// <summary>
	/// The prefab's points are not here; this default is one straight curve up the middle of the map.
	/// </summary>
	public Vector3[] points = {
		new Vector3(0f, 2f, 0f),
		new Vector3(0f, 7f, 0f),
		new Vector3(0f, 12f, 0f),
		new Vector3(0f, 17f, 0f)
	};
	public BezierControlPointMode[] modes;
	public bool Loop;

	public int CurveCount
	{
		get { return (points.Length - 1) / 3; }
	}

	public Vector3 GetPoint(float t)
	{
		int i = CurveStart(ref t);
		return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
	}

	public Vector3 GetVelocity(float t)
	{
		int i = CurveStart(ref t);
		return transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
	}

	public Vector3 GetDirection(float t)
	{
		return GetVelocity(t).normalized;
	}

	/// <summary>
	/// distance is a share of the spline's length, 0 at the start and 1 at the end, so equal steps
	/// give equally spaced points even where the curves bunch their t. The length is measured over
	/// 100 straight pieces per curve.
	/// </summary>
	public Vector3 GetPointByDistance(float distance)
	{
		int steps = CurveCount * 100;
		float[] lengths = new float[steps + 1];
		Vector3 last = GetPoint(0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 next = GetPoint((float)i / steps);
			lengths[i] = lengths[i - 1] + Vector3.Distance(last, next);
			last = next;
		}

		float target = Mathf.Clamp01(distance) * lengths[steps];
		int k = 1;
		while (k < steps && lengths[k] < target)
		{
			k++;
		}
		float piece = lengths[k] - lengths[k - 1];
		float f = piece > 0f ? (target - lengths[k - 1]) / piece : 0f;
		return GetPoint((k - 1 + f) / steps);
	}

	/// <summary>
	/// Turns the spline's t into the first point index of its curve and the t within that curve;
	/// t = 1 is the end of the last curve.
	/// </summary>
	int CurveStart(ref float t)
	{
		if (t >= 1f)
		{
			t = 1f;
			return points.Length - 4;
		}
		t = Mathf.Clamp01(t) * CurveCount;
		int i = (int)t;
		t -= i;
		return i * 3;
	}
}
