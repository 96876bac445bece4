// Stand-ins for 2D Toolkit's tk2dProgress, tk2dUIScrollableArea, tk2dUIScrollPage and tk2dSpriteAnimator: keep what the code sets.
using UnityEngine;

public class tk2dProgress : MonoBehaviour
{
	public float Percent;
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float ContentLength;
	public float Value;
	public float VisibleAreaLength;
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
