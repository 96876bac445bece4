/*
 * Moves this object along a BezierSpline in local space, taking duration seconds per pass, and can
 * turn it to face along the curve.
 */
using UnityEngine;

public class SplineWalker : MonoBehaviour
{

	public BezierSpline spline;
	public float duration;
	public bool lookForward;
	public SplineWalkerMode mode;
	private float progress;
	private bool goingForward = true;

	void Update()
	{
		if (goingForward)
		{
			progress += Time.deltaTime / duration;
			if (progress > 1f)
			{
				// Once clamps progress at 1 and stays there, while Loop wraps the overshoot back
				// to the start.
				if (mode == SplineWalkerMode.Once)
				{
					progress = 1f;
				}
				else if (mode == SplineWalkerMode.Loop)
				{
					progress -= 1f;
				}
				else
				{
					// Any other mode reflects the overshoot, so progress 1.1 becomes 0.9 and the
					// walker turns back; the same mirroring at 0 below turns it forward again.
					progress = 2f - progress;
					goingForward = false;
				}
			}
		}
		else
		{
			progress -= Time.deltaTime / duration;
			if (progress < 0f)
			{
				progress = -progress;
				goingForward = true;
			}
		}

		Vector3 position = spline.GetPoint(progress);
		transform.localPosition = position;
		if (lookForward)
		{
            transform.LookAt(position + spline.GetDirection(progress));
		}
	}
}
