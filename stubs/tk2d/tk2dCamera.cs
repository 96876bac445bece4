// Stand-in for 2D Toolkit's tk2dCamera: ScreenExtents is the world rectangle the main camera shows.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public Rect ScreenExtents
	{
		get
		{
			Vector3 min = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
			Vector3 max = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
			return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		}
	}
}
