/*
 * A level's board settings as integer arrays, loaded with the level data.
 */
namespace Data {
	public class BoardCondition {
		public int[] color;
		public int[] startColor;
		public int[] item;
		public int[] starScore;
		public int[] bossMapBubbleProbability;
	}
}
