/// <summary>
/// Holds the positions of the level markers for one world map theme. Init fills levelPositions from
/// a built-in table chosen by index, unless positions are already set. Themes 1 to 9 share one
/// table, and themes 10 to 25 share another with any other index.
/// </summary>
public class WorldMapTheme : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Picks which built-in layout SetLevelPosition uses. It is read only when levelPositions is
	/// empty.
	/// </summary>
	[UnityEngine.HideInInspector]
	public int index;

	/// <summary>
	/// One point per level, in order. SetLevelPosition fills it only when it is empty, so positions
	/// that are already serialized win over the built-in tables.
	/// </summary>
	[UnityEngine.HideInInspector]
	public UnityEngine.Vector3[] levelPositions;

	[UnityEngine.HideInInspector]
	public System.Collections.Generic.List<UnityEngine.Vector3> levelPositionsForEditor;

	public BezierSpline path1;

	public BezierSpline path2;

	/// <summary>
	/// This is the only public setup step here. It does nothing beyond filling levelPositions, so
	/// that array should be read after this call.
	/// </summary>
	public void Init()
	{
		SetLevelPosition();
	}

	/// <summary>
	/// Leaves a non-empty array as it is and otherwise assigns a new array chosen by index. Calling
	/// it again therefore never replaces a layout once one is set.
	/// </summary>
	private void SetLevelPosition()
	{
		// The array must not be null, because Length is read without a check. An empty array falls
		// through to the table lookup.
		if (levelPositions.Length > 0)
		{
			return;
		}
		// For example, index 5 falls into the 20-point case and index 12 into the 30-point case.
		// Index 40 or -1 reaches default.
		switch (index)
		{
		case 0:
			// Index 0 gets 10 points. Every point shares z -5, and y climbs from 2.3 to 16.36.
			levelPositions = new UnityEngine.Vector3[]
			{
				new UnityEngine.Vector3(-0.74f, 2.3f, -5f),
				new UnityEngine.Vector3(-3.95f, 3.89f, -5f),
				new UnityEngine.Vector3(-1.27f, 5.97f, -5f),
				new UnityEngine.Vector3(2.91f, 5.87f, -5f),
				new UnityEngine.Vector3(2.78f, 9.06f, -5f),
				new UnityEngine.Vector3(-1.24f, 8.59f, -5f),
				new UnityEngine.Vector3(-3.91f, 10.63f, -5f),
				new UnityEngine.Vector3(-0.37f, 11.99f, -5f),
				new UnityEngine.Vector3(3.24f, 13.51f, -5f),
				new UnityEngine.Vector3(2.01f, 16.36f, -5f)
			};
			break;
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		case 7:
		case 8:
		case 9:
			// Indices 1 to 9 get 20 points. The y values run from 2.98 up to 36.
			levelPositions = new UnityEngine.Vector3[]
			{
				new UnityEngine.Vector3(-0.37f, 2.98f, -5f),
				new UnityEngine.Vector3(3.37f, 3.42f, -5f),
				new UnityEngine.Vector3(1.47f, 6.18f, -5f),
				new UnityEngine.Vector3(-3f, 6.03f, -5f),
				new UnityEngine.Vector3(-2.6f, 9.41f, -5f),
				new UnityEngine.Vector3(1.61f, 8.75f, -5f),
				new UnityEngine.Vector3(3.16f, 11.73f, -5f),
				new UnityEngine.Vector3(-1.28f, 12.41f, -5f),
				new UnityEngine.Vector3(-3.52f, 15.78f, -5f),
				new UnityEngine.Vector3(0.17f, 17.65f, -5f),
				new UnityEngine.Vector3(3.14f, 20.47f, -5f),
				new UnityEngine.Vector3(0.71f, 23.03f, -5f),
				new UnityEngine.Vector3(-3.53f, 23.5f, -5f),
				new UnityEngine.Vector3(-2.15f, 26.29f, -5f),
				new UnityEngine.Vector3(2.48f, 25.85f, -5f),
				new UnityEngine.Vector3(2.59f, 29.41f, -5f),
				new UnityEngine.Vector3(-1.48f, 28.74f, -5f),
				new UnityEngine.Vector3(-3.52f, 31.68f, -5f),
				new UnityEngine.Vector3(0.5f, 32.38f, -5f),
				new UnityEngine.Vector3(3.09f, 36f, -5f)
			};
			break;
		case 10:
		case 11:
		case 12:
		case 13:
		case 14:
		case 15:
		case 16:
		case 17:
		case 18:
		case 19:
		case 20:
		case 21:
		case 22:
		case 23:
		case 24:
		case 25:
			// Indices 10 to 25 get 30 points. This layout starts and ends at the same points as
			// the 20-point layout, (-0.37, 2.98) and (3.09, 36), and packs more levels between
			// them.
			levelPositions = new UnityEngine.Vector3[]
			{
				new UnityEngine.Vector3(-0.37f, 2.98f, -5f),
				new UnityEngine.Vector3(2.27f, 2.59f, -5f),
				new UnityEngine.Vector3(3.74f, 4.83f, -5f),
				new UnityEngine.Vector3(1.62f, 6.18f, -5f),
				new UnityEngine.Vector3(-1.27f, 5.7f, -5f),
				new UnityEngine.Vector3(-3.84f, 6.95f, -5f),
				new UnityEngine.Vector3(-2.82f, 9.33f, -5f),
				new UnityEngine.Vector3(-0.26f, 9.01f, -5f),
				new UnityEngine.Vector3(2.75f, 8.88f, -5f),
				new UnityEngine.Vector3(3.45f, 11.36f, -5f),
				new UnityEngine.Vector3(0.87f, 12.31f, -5f),
				new UnityEngine.Vector3(-2.03f, 12.99f, -5f),
				new UnityEngine.Vector3(-3.68f, 15.22f, -5f),
				new UnityEngine.Vector3(-1.84f, 17.2f, -5f),
				new UnityEngine.Vector3(0.9f, 17.89f, -5f),
				new UnityEngine.Vector3(2.95f, 19.78f, -5f),
				new UnityEngine.Vector3(2.67f, 22.74f, -5f),
				new UnityEngine.Vector3(0.18f, 22.95f, -5f),
				new UnityEngine.Vector3(-2.76f, 22.93f, -5f),
				new UnityEngine.Vector3(-3.97f, 25.39f, -5f),
				new UnityEngine.Vector3(-1.77f, 26.28f, -5f),
				new UnityEngine.Vector3(1.28f, 25.72f, -5f),
				new UnityEngine.Vector3(3.65f, 27.23f, -5f),
				new UnityEngine.Vector3(2.33f, 29.54f, -5f),
				new UnityEngine.Vector3(-0.14f, 29.08f, -5f),
				new UnityEngine.Vector3(-3.19f, 29.23f, -5f),
				new UnityEngine.Vector3(-3.42f, 31.79f, -5f),
				new UnityEngine.Vector3(-1.08f, 32.46f, -5f),
				new UnityEngine.Vector3(2.05f, 33.16f, -5f),
				new UnityEngine.Vector3(3.09f, 36f, -5f)
			};
			break;
		default:
			// Repeats the 30-point table of indices 10 to 25 value for value. Editing only one of
			// the two copies makes those indices differ from out-of-range ones.
			levelPositions = new UnityEngine.Vector3[]
			{
				new UnityEngine.Vector3(-0.37f, 2.98f, -5f),
				new UnityEngine.Vector3(2.27f, 2.59f, -5f),
				new UnityEngine.Vector3(3.74f, 4.83f, -5f),
				new UnityEngine.Vector3(1.62f, 6.18f, -5f),
				new UnityEngine.Vector3(-1.27f, 5.7f, -5f),
				new UnityEngine.Vector3(-3.84f, 6.95f, -5f),
				new UnityEngine.Vector3(-2.82f, 9.33f, -5f),
				new UnityEngine.Vector3(-0.26f, 9.01f, -5f),
				new UnityEngine.Vector3(2.75f, 8.88f, -5f),
				new UnityEngine.Vector3(3.45f, 11.36f, -5f),
				new UnityEngine.Vector3(0.87f, 12.31f, -5f),
				new UnityEngine.Vector3(-2.03f, 12.99f, -5f),
				new UnityEngine.Vector3(-3.68f, 15.22f, -5f),
				new UnityEngine.Vector3(-1.84f, 17.2f, -5f),
				new UnityEngine.Vector3(0.9f, 17.89f, -5f),
				new UnityEngine.Vector3(2.95f, 19.78f, -5f),
				new UnityEngine.Vector3(2.67f, 22.74f, -5f),
				new UnityEngine.Vector3(0.18f, 22.95f, -5f),
				new UnityEngine.Vector3(-2.76f, 22.93f, -5f),
				new UnityEngine.Vector3(-3.97f, 25.39f, -5f),
				new UnityEngine.Vector3(-1.77f, 26.28f, -5f),
				new UnityEngine.Vector3(1.28f, 25.72f, -5f),
				new UnityEngine.Vector3(3.65f, 27.23f, -5f),
				new UnityEngine.Vector3(2.33f, 29.54f, -5f),
				new UnityEngine.Vector3(-0.14f, 29.08f, -5f),
				new UnityEngine.Vector3(-3.19f, 29.23f, -5f),
				new UnityEngine.Vector3(-3.42f, 31.79f, -5f),
				new UnityEngine.Vector3(-1.08f, 32.46f, -5f),
				new UnityEngine.Vector3(2.05f, 33.16f, -5f),
				new UnityEngine.Vector3(3.09f, 36f, -5f)
			};
			break;
		}
	}
}
