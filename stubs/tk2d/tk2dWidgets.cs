// Stand-ins for 2D Toolkit's tk2dProgress, tk2dUIScrollableArea, tk2dUIScrollPage and tk2dSpriteAnimator: keep what the code sets (the scroll value held between 0 and 1).
using UnityEngine;

public class tk2dProgress : MonoBehaviour
{
	public float Percent;
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float ContentLength;
	public float VisibleAreaLength;
	float value;
	// The scroll position, held between 0 (top) and 1 (end) as the real area holds it.
	public float Value { get => value; set => this.value = Mathf.Clamp01(value); }
}

public class tk2dUIScrollPage : MonoBehaviour
{
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public void Play()
	{
	}
}
