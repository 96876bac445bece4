/*
 * A level's layout and conditions; Recorded keeps its progress, a LevelRecord, apart.
 */
namespace Data {
	public class Level : Recorded<LevelRecord> {
		public int num;
		public Bubble[] bubbles;
		public Conveyor[] conveyors;
		public ClearCondition clearCondition;
		public BoardCondition boardCondition;

		// Numbered from 0 across all packages by Director.InitLevelNumber.
		public int levelNumber;
	}

	/// <summary>
	/// A fresh record, before any save, is locked and uncleared.
	/// </summary>
	public class LevelRecord {
		public bool locked = true;
		public bool isClear;
		public int starCount;
		public int bestScore;
	}
}
