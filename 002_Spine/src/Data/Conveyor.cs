/*
 * A level's conveyor entry: its cell, its in and out cells, and its group number.
 */
namespace Data {
	public class Conveyor {
		public int x;
		public int y;
		public int inX;
		public int inY;
		public int outX;
		public int outY;
		public int group;
	}
}
