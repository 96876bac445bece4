// Stand-in for 2D Toolkit's tk2dBaseSprite and tk2dSprite (sprite renderers): keeps the sprite name, colour and scale the code sets.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public string spriteName;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
}

public class tk2dSprite : tk2dBaseSprite
{
}
