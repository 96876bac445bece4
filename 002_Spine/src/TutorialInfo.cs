using System.Collections.Generic;

/// <summary>
/// The tutorials of the shipped levels, looked up by the 1-based level number (levelNumber + 1).
/// GetActionTutorial is given on the levels that have a TutorialPuzzleCtrl demo ("CoLevel" + the
/// number); GetTutorial and GetTutorialStep2 give the arrow steps. Data set B runs without the
/// demos.
/// </summary>
public class TutorialInfo
{
	public class Tutorial
	{
		public bool enabled = true;
		public string arrowType;
		public Point[] points;

		public Tutorial(string arrowType, params Point[] points)
		{
			this.arrowType = arrowType;
			this.points = points;
		}
	}

	static bool isDataSetB;

	static readonly Dictionary<int, Tutorial> steps1 = new Dictionary<int, Tutorial> {
		{ 1, new Tutorial("point", new Point(-1, -1), new Point(5, 2)) },
		{ 2, new Tutorial("box") },
		{ 4, new Tutorial("mission") },
		{ 5, new Tutorial("mission") },
		{ 6, new Tutorial("chargingBooster") },
		{ 7, new Tutorial("mission") },
		{ 9, new Tutorial("rainbow") },
		{ 10, new Tutorial("mission") },
		{ 25, new Tutorial("lineBurster") },
		{ 30, new Tutorial("twinkleBomb") },
	};

	static readonly Dictionary<int, Tutorial> steps2 = new Dictionary<int, Tutorial> {
		{ 1, new Tutorial("mission") },
	};

	static readonly int[] demos = { 1, 3, 4, 5, 6, 7, 8, 9, 10, 12, 17, 20, 25, 30 };

	public static void SetTutorialData(bool isDataSetB)
	{
		TutorialInfo.isDataSetB = isDataSetB;
	}

	public static Tutorial GetActionTutorial(int levelNumber)
	{
		if (isDataSetB || System.Array.IndexOf(demos, levelNumber) < 0) return null;
		return new Tutorial(null);
	}

	public static Tutorial GetTutorial(int levelNumber)
	{
		return steps1.ContainsKey(levelNumber) ? steps1[levelNumber] : null;
	}

	public static Tutorial GetTutorialStep2(int levelNumber)
	{
		return steps2.ContainsKey(levelNumber) ? steps2[levelNumber] : null;
	}
}
