/*
 * A tutorial layout entry: shooter and board bubbles, a number and a key.
 */
namespace Data {
	public class TutorialLevel {
		public int num;
		public Bubble[] shooters;
		public Bubble[] bubbles;
		public string key;
	}
}
