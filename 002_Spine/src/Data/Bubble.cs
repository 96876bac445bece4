/*
 * One bubble entry of a layout, used by levels and by tutorial shooters.
 */
namespace Data {
	public class Bubble {
		public int x;
		public int y;
		public int t;
		public int c;
	}
}
