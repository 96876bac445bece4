// Small working replacement of HOTween (Holoville.HOTween.Plugins): plain values, paths and Euler rotations.
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public abstract class ABSTweenPlugin
	{
		internal EaseType? ease;
		internal abstract void Init(object current, bool isFrom);
		internal abstract object At(float e);
	}

	// A plain end value (or start value, for From): float, Vector3 or Color.
	internal class PlugValue : ABSTweenPlugin
	{
		object a, b;

		internal PlugValue(object p_endVal) { b = p_endVal; }

		internal override void Init(object current, bool isFrom)
		{
			a = current;
			if (isFrom) { a = b; b = current; }
		}

		internal override object At(float e)
		{
			if (a is float) return (float)a + ((float)b - (float)a) * e;
			if (a is Vector3) return (Vector3)a + ((Vector3)b - (Vector3)a) * e;
			if (a is Color)
			{
				Color c = (Color)a, d = (Color)b;
				return new Color(c.r + (d.r - c.r) * e, c.g + (d.g - c.g) * e, c.b + (d.b - c.b) * e, c.a + (d.a - c.a) * e);
			}
			return e < 1 ? a : b;
		}
	}

	// Moves through the points from where the target is, at an even speed along the path;
	// Curved passes through them on a Catmull-Rom curve.
	public class PlugVector3Path : ABSTweenPlugin
	{
		readonly Vector3[] path;
		readonly PathType type;
		Vector3[] pts;
		float[] len;

		public PlugVector3Path(Vector3[] p_path, PathType p_pathType) { path = p_path; type = p_pathType; }

		internal override void Init(object current, bool isFrom)
		{
			pts = new Vector3[path.Length + 1];
			pts[0] = (Vector3)current;
			path.CopyTo(pts, 1);
			len = new float[pts.Length];
			for (int i = 1; i < pts.Length; i++) len[i] = len[i - 1] + (pts[i] - pts[i - 1]).magnitude;
		}

		internal override object At(float e)
		{
			float d = e * len[len.Length - 1];
			int i = 1;
			while (i < pts.Length - 1 && len[i] < d) i++;
			float seg = len[i] - len[i - 1], u = seg > 0 ? (d - len[i - 1]) / seg : 1;
			Vector3 p0 = pts[System.Math.Max(i - 2, 0)], p1 = pts[i - 1], p2 = pts[i], p3 = pts[System.Math.Min(i + 1, pts.Length - 1)];
			if (type == PathType.Linear) return p1 + (p2 - p1) * u;
			return (p1 * 2 + (p2 - p0) * u + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (u * u) + (p1 * 3 - p0 - p2 * 3 + p3) * (u * u * u)) * 0.5f;
		}
	}

	// Turns through Euler angles (relative to the start when asked), with its own ease.
	public class PlugQuaternion : ABSTweenPlugin
	{
		readonly Vector3 end;
		readonly bool relative;
		Vector3 a, b;

		public PlugQuaternion(Vector3 p_endVal, EaseType p_easeType, bool p_isRelative) { end = p_endVal; ease = p_easeType; relative = p_isRelative; }

		// Angles are always tweened as given, so turns past 360 degrees keep their full size.
		public PlugQuaternion Beyond360() { return this; }

		internal override void Init(object current, bool isFrom)
		{
			a = ((Quaternion)current).eulerAngles;
			b = relative ? a + end : end;
		}

		internal override object At(float e) { return Quaternion.Euler(a + (b - a) * e); }
	}
}
